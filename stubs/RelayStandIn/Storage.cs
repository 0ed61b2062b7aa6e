// Stand-in for the storage (S3) that the relay server points at: objects are files under storage/<bucket>/,
// each with a .meta file holding the hash header and the MD5 of its SSE-C customer key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using lorrevia.com.DTS.Common;

namespace RelayStandIn
{
    public static class Storage
    {
        public const string c_SSECKeyMD5 = "x-amz-server-side-encryption-customer-key-MD5";

        public static string KeyMD5(byte[] inKey)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(inKey));
            }
        }

        private static string doPath(RelayData inData, string inBucket, string inKey)
        {
            string root = Path.Combine(inData.Folder, "storage", inBucket);
            string path = Path.GetFullPath(Path.Combine(root, inKey.TrimStart('/')));
            if (!path.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar))
            {
                throw new ArgumentException("Invalid key");
            }
            return path;
        }

        public static void Put(RelayData inData, string inKey, byte[] inContent, string inHash, string inSSECKeyMD5)
        {
            string path = doPath(inData, RelayData.c_Bucket, inKey);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, inContent);
            File.WriteAllLines(path + ".meta", new[] { DTSEnvironments.S3Header_Hash + "=" + inHash, c_SSECKeyMD5 + "=" + (inSSECKeyMD5 ?? string.Empty) });
        }

        /// <summary>GET or HEAD of /s3/&lt;bucket&gt;/&lt;key&gt;, with Range answered by 206.</summary>
        public static void Serve(RelayData inData, HttpListenerContext inContext, string inBucketAndKey)
        {
            HttpListenerResponse response = inContext.Response;
            int slash = inBucketAndKey.IndexOf('/');
            string path = (slash > 0) ? doPath(inData, inBucketAndKey.Substring(0, slash), inBucketAndKey.Substring(slash + 1)) : null;
            if (path == null || !File.Exists(path) || !File.Exists(path + ".meta"))
            {
                Program.Answer(response, HttpStatusCode.NotFound, null);
                return;
            }
            Dictionary<string, string> meta = File.ReadAllLines(path + ".meta").Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            string keyMD5 = meta[c_SSECKeyMD5];
            if (keyMD5.Length > 0)
            {
                // Reading an SSE-C object from S3 takes the customer key together with its
                // algorithm header and its key-MD5 header; this stub reads only the key header and
                // compares that key's MD5 with the one stored in the .meta file.
                string key = inContext.Request.Headers["x-amz-server-side-encryption-customer-key"];
                if (key == null || KeyMD5(Convert.FromBase64String(key)) != keyMD5)
                {
                    Program.Answer(response, HttpStatusCode.Forbidden, null);
                    return;
                }
            }
            byte[] content = File.ReadAllBytes(path);
            HttpStatusCode status = HttpStatusCode.OK;
            string range = inContext.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                // Only the bytes=first-last form is parsed here; S3 also accepts open forms such
                // as bytes=100- or bytes=-500, which this stub does not handle.
                string[] bounds = range.Substring(6).Split('-');
                long first = long.Parse(bounds[0]);
                long last = Math.Min(long.Parse(bounds[1]), content.Length - 1);
                if (first > last)
                {
                    Program.Answer(response, HttpStatusCode.RequestedRangeNotSatisfiable, null);
                    return;
                }
                response.AddHeader("Content-Range", "bytes " + first + "-" + last + "/" + content.Length);
                content = content.Skip((int)first).Take((int)(last - first + 1)).ToArray();
                status = HttpStatusCode.PartialContent;
            }
            response.AddHeader(DTSEnvironments.S3Header_Hash, meta[DTSEnvironments.S3Header_Hash]);
            response.StatusCode = (int)status;
            if (inContext.Request.HttpMethod == "HEAD")
            {
                response.Close();
                return;
            }
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }
    }
}
