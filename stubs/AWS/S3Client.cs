// Stand-in for the maker's library lorrevia.com.AWS.Common (not available): a plain HTTP client for object
// GET and HEAD. The endpoint is the S3Endpoint key of <root>/AWS/INI/AWSCommon.ini (for example the relay
// stand-in's http://127.0.0.1:18080/s3).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.AWS.Common
{
    public class S3ResultInfo
    {
        public HttpStatusCode HttpStatus { get; set; }
        public byte[] Content { get; set; }
        public IDictionary<string, string> Headers { get; set; }
    }

    public class S3Client
    {
        public const string c_FileName = "AWSCommon.ini";

        public string Endpoint { get; private set; }
        public string RegionSystemName { get; private set; }
        public int TimeoutMilliseconds { get; set; }

        public S3Client(string inRegionSystemName)
        {
            RegionSystemName = inRegionSystemName;
            INIFile file = new INIFile(BRGEnvironments.GetSystemFolder("AWS", "INI").FullName, c_FileName, false);
            Endpoint = file["S3Endpoint"].GetStringSingleValue(string.Empty).TrimEnd('/');
            TimeoutMilliseconds = 120000;
        }

        /// <summary>GET of an object; a non-2xx answer comes back as a result.</summary>
        public S3ResultInfo Get(string inBucketName, string inKey, Dictionary<string, string> inParameters, Dictionary<string, string> inHeaders)
        {
            return doCall("GET", inBucketName, inKey, inHeaders);
        }

        /// <summary>HEAD of an object; a non-2xx answer comes back as a result.</summary>
        public S3ResultInfo Head(string inBucketName, string inKey, Dictionary<string, string> inParameters, Dictionary<string, string> inHeaders)
        {
            return doCall("HEAD", inBucketName, inKey, inHeaders);
        }

        /// <summary>SSE-C headers for a customer key given as Base64.</summary>
        public void SetEncryptHeaders(string inKey, Dictionary<string, string> inHeaders)
        {
            using (MD5 md5 = MD5.Create())
            {
                inHeaders["x-amz-server-side-encryption-customer-algorithm"] = "AES256";
                inHeaders["x-amz-server-side-encryption-customer-key"] = inKey;
                inHeaders["x-amz-server-side-encryption-customer-key-MD5"] = Convert.ToBase64String(md5.ComputeHash(Convert.FromBase64String(inKey)));
            }
        }

        public void SetRangeHeaders(long inPosition, int inLength, Dictionary<string, string> inHeaders)
        {
            inHeaders["Range"] = "bytes=" + inPosition.ToString() + "-" + (inPosition + inLength - 1).ToString();
        }

        private S3ResultInfo doCall(string inMethod, string inBucketName, string inKey, Dictionary<string, string> inHeaders)
        {
            // This stub sends the request with no signature or Authorization header. Amazon S3
            // itself requires a signature on any request that is not anonymous.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Endpoint + "/" + inBucketName + inKey);
            request.Method = inMethod;
            request.Timeout = TimeoutMilliseconds;
            request.ReadWriteTimeout = TimeoutMilliseconds;
            foreach (KeyValuePair<string, string> header in inHeaders ?? new Dictionary<string, string>())
            {
                if (header.Key == "Range")
                {
                    string[] bounds = header.Value.Substring(6).Split('-');
                    request.AddRange(long.Parse(bounds[0]), long.Parse(bounds[1]));
                }
                else
                {
                    request.Headers[header.Key] = header.Value;
                }
            }
            HttpWebResponse response = WebResponseMethod.GetAnyResponse(request);
            using (response)
            using (MemoryStream content = new MemoryStream())
            {
                S3ResultInfo result = new S3ResultInfo { HttpStatus = response.StatusCode, Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
                foreach (string name in response.Headers.AllKeys)
                {
                    result.Headers[name] = response.Headers[name];
                }
                if (inMethod != "HEAD")
                {
                    response.GetResponseStream().CopyTo(content);
                }
                result.Content = content.ToArray();
                return result;
            }
        }
    }
}
