// Stand-in for the relay REST server and the storage it points at, which can't be had here. It is not the
// real server: one small program on HttpListener, bound to 127.0.0.1, that computes every answer from the
// files of its data folder (see the README).
//   RelayStandIn.exe <port> <data-folder>                                serve
//   RelayStandIn.exe center <data-folder> <DownloadID> Restart|Abort     act as the center on a download
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Json;
using lorrevia.com.UCS.Rest;

namespace RelayStandIn
{
    public class Program
    {
        private const string c_DTSAPI = "^/dtsapi/2017-12-27/Owners/(?<owner>[0-9A-Fa-f]{32})/";
        private readonly RelayData m_Data;

        public Program(RelayData inData)
        {
            m_Data = inData;
        }

        public static int Main(string[] args)
        {
            if (args.Length == 4 && args[0] == "center")
            {
                return Center(new RelayData(args[1]), args[2], (DownloadCenterActionCode)Enum.Parse(typeof(DownloadCenterActionCode), args[3], true));
            }
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: RelayStandIn.exe <port> <data-folder> | center <data-folder> <DownloadID> Restart|Abort");
                return 2;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]).ToString() + "/");
            listener.Start();
            Program program = new Program(new RelayData(args[1]));
            Console.WriteLine("RelayStandIn listening on http://127.0.0.1:" + args[0] + "/ with data " + program.m_Data.Folder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => program.Handle(context));
            }
        }

        /// <summary>The center asks the host to restart a download (status 800) or aborts it (the heartbeat then answers Agent_Abort).</summary>
        public static int Center(RelayData inData, string inDownloadID, DownloadCenterActionCode inAction)
        {
            DownloadRecord record = GUID.CheckGUIDString_UnFormat(inDownloadID) ? inData.UpdateDownload(inDownloadID, r =>
                r.Download.DownloadStatus = (inAction == DownloadCenterActionCode.Restart) ? DownloadStatusCode.Restart : DownloadStatusCode.Agent_Abort) : null;
            Console.WriteLine(record == null ? "No such download: " + inDownloadID : inDownloadID + " -> " + record.Download.DownloadStatus.ToString());
            return record == null ? 1 : 0;
        }

        public static void Answer(HttpListenerResponse inResponse, HttpStatusCode inStatus, JsonBase inBody)
        {
            inResponse.StatusCode = (int)inStatus;
            byte[] body = Encoding.UTF8.GetBytes(inBody == null ? string.Empty : inBody.GetJsonString());
            inResponse.ContentType = "application/json; charset=utf-8";
            inResponse.ContentLength64 = body.Length;
            inResponse.OutputStream.Write(body, 0, body.Length);
            inResponse.Close();
        }

        private static void BadRequest(HttpListenerResponse inResponse, int inErrorCD, string inDescription)
        {
            Answer(inResponse, HttpStatusCode.BadRequest, new JsonBadRequest { ErrorCD = inErrorCD, Description = inDescription });
        }

        public void Handle(HttpListenerContext inContext)
        {
            try
            {
                string path = inContext.Request.Url.AbsolutePath;
                if (path.StartsWith("/s3/"))
                {
                    Storage.Serve(m_Data, inContext, path.Substring(4));
                    return;
                }
                doHandleAPI(inContext, path);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                try
                {
                    inContext.Response.StatusCode = 500;
                    inContext.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void doHandleAPI(HttpListenerContext inContext, string inPath)
        {
            HttpListenerRequest request = inContext.Request;
            HttpListenerResponse response = inContext.Response;
            List<Owner> owners;
            List<Dataset> datasets = m_Data.LoadDatasets(out owners);
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String((request.Headers["Authorization"] ?? "Basic ").Substring(6))).Split(new[] { ':' }, 2);
            Func<Owner, bool> authorized = o => credentials.Length == 2 && o.AccessID == credentials[0] && o.AccessPassword == credentials[1];
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();

            if (inPath == "/api/2014-11-23/Owners" && request.HttpMethod == "GET")
            {
                JsonOwner[] visible = owners.Where(authorized).Select(o => new JsonOwner { OwnerID = o.OwnerID, OwnerCD = o.OwnerCD }).ToArray();
                if (visible.Length == 0)
                {
                    Answer(response, HttpStatusCode.Unauthorized, null);
                    return;
                }
                bool hasNext;
                Answer(response, HttpStatusCode.OK, new JsonOwners { Owners = Page(visible, request, out hasNext), hasNext = hasNext });
                return;
            }
            Match match = Regex.Match(inPath, c_DTSAPI + "(?<rest>.*)$");
            if (!match.Success)
            {
                Answer(response, HttpStatusCode.NotFound, null);
                return;
            }
            Owner owner = owners.FirstOrDefault(o => o.OwnerID == match.Groups["owner"].Value.ToUpperInvariant());
            if (owner == null)
            {
                BadRequest(response, (int)Error_Code.C9202_OwnerCD, "Owner not found");
                return;
            }
            if (!authorized(owner))
            {
                Answer(response, HttpStatusCode.Unauthorized, null);
                return;
            }
            List<Dataset> ownDatasets = datasets.Where(d => d.Owner == owner).ToList();
            List<Upload> uploads = ownDatasets.SelectMany(m_Data.LoadUploads).ToList();
            string rest = match.Groups["rest"].Value;
            string method = request.HttpMethod;
            Match part;

            if ((part = Regex.Match(rest, "^Datasets/cd@(?<cd>[^/]+)$")).Success && method == "GET")
            {
                Dataset dataset = ownDatasets.FirstOrDefault(d => d.DatasetCD == Uri.UnescapeDataString(part.Groups["cd"].Value));
                if (dataset == null)
                {
                    BadRequest(response, (int)Error_Code.C7002_DatasetID, "Dataset not found");
                    return;
                }
                Answer(response, HttpStatusCode.OK, new JsonDataset { DatasetID = dataset.DatasetID, DatasetCD = dataset.DatasetCD, DatasetName = dataset.DatasetName, DatasetType = dataset.DatasetType, StorageType = dataset.StorageType });
            }
            else if ((part = Regex.Match(rest, "^Datasets/(?<id>[^/]+)/Permit$")).Success && method == "GET")
            {
                Dataset dataset = ownDatasets.FirstOrDefault(d => d.DatasetID == part.Groups["id"].Value.ToUpperInvariant());
                if (dataset == null)
                {
                    BadRequest(response, (int)Error_Code.C7002_DatasetID, "Dataset not found");
                    return;
                }
                Answer(response, HttpStatusCode.OK, new JsonDataset_Permit_Result { AllowUpload = false, AllowDownload = dataset.AllowDownload });
            }
            else if (rest == "Uploads" && method == "GET")
            {
                doSearchUploads(request, response, uploads);
            }
            else if ((part = Regex.Match(rest, "^Uploads/(?<id>[^/]+)$")).Success && method == "GET")
            {
                Upload upload = uploads.FirstOrDefault(u => u.UploadID == part.Groups["id"].Value.ToUpperInvariant());
                if (upload == null)
                {
                    BadRequest(response, DownloadSRVResult.NE_NO_UPLOAD, "Upload not found");
                    return;
                }
                Answer(response, HttpStatusCode.OK, upload.ToJson());
            }
            else if (rest == "Downloads" && method == "GET")
            {
                IEnumerable<JsonDownload> found = m_Data.LoadDownloads(owner.OwnerID).Select(r => r.Download);
                foreach (string name in new[] { "UploadID", "HostID" })
                {
                    string value = request.QueryString[name];
                    if (value != null)
                    {
                        found = found.Where(d => string.Equals(name == "UploadID" ? d.UploadID : d.HostID, value, StringComparison.OrdinalIgnoreCase));
                    }
                }
                if (request.QueryString["Status"] != null)
                {
                    found = found.Where(d => (int)d.DownloadStatus == int.Parse(request.QueryString["Status"]));
                }
                bool hasNext;
                Answer(response, HttpStatusCode.OK, new JsonDownloads { Downloads = Page(found.ToArray(), request, out hasNext), hasNext = hasNext });
            }
            else if ((rest == "Downloads/" || rest == "Downloads") && method == "POST")
            {
                JsonDownload_Start start = JsonDownload_Start.GetObject(body);
                Upload upload = uploads.FirstOrDefault(u => u.UploadID == (start.UploadID ?? string.Empty).ToUpperInvariant());
                if (upload == null)
                {
                    BadRequest(response, DownloadSRVResult.NE_NO_UPLOAD, "Upload not found");
                    return;
                }
                JsonDownload download = new JsonDownload
                {
                    DatasetID = upload.Dataset.DatasetID, UploadID = upload.UploadID, DownloadID = GUID.GetGUID(),
                    DownloadAgentType = start.DownloadAgentType, HostID = start.HostID, HostName = start.HostName,
                    DownloadStatus = DownloadStatusCode.Downloading, Progress = 0,
                };
                string keyFile2nd = m_Data.PrepareKeyFile2nd(upload);
                m_Data.AddDownload(new DownloadRecord { OwnerID = owner.OwnerID, Download = download, CreateTicks = DateTime.UtcNow.Ticks });
                Answer(response, HttpStatusCode.OK, StorageResult(new JsonDownload_Start_Result { DownloadID = download.DownloadID }, upload, keyFile2nd));
            }
            else if ((part = Regex.Match(rest, "^Downloads/(?<id>[0-9A-Fa-f]{32})(?<action>/Agent|/HeartBeat)?$")).Success && method == (part.Groups["action"].Success ? "PUT" : "POST"))
            {
                doDownload(response, part.Groups["id"].Value.ToUpperInvariant(), part.Groups["action"].Value, body, uploads);
            }
            else
            {
                Answer(response, HttpStatusCode.NotFound, null);
            }
        }

        /// <summary>Restart (POST), agent action (PUT /Agent) and heartbeat (PUT /HeartBeat) of one download.</summary>
        private void doDownload(HttpListenerResponse inResponse, string inDownloadID, string inAction, string inBody, List<Upload> inUploads)
        {
            DownloadRecord record = m_Data.UpdateDownload(inDownloadID, r =>
            {
                if (inAction == "/Agent")
                {
                    JsonDownload_AgentAction action = JsonDownload_AgentAction.GetObject(inBody);
                    r.Download.Comments = action.Comments;
                    r.Download.DownloadStatus = (action.Action == DownloadAgentActionCode.Complete) ? DownloadStatusCode.Complete
                        : (action.Action == DownloadAgentActionCode.Abort) ? DownloadStatusCode.Agent_Abort : (DownloadStatusCode)RelayData.c_Status_Canceled;
                }
                else if (inAction == "/HeartBeat")
                {
                    r.Download.Progress = JsonDownload_HeartBeat.GetObject(inBody).Progress;
                }
                else
                {
                    JsonDownload_Restart restart = JsonDownload_Restart.GetObject(inBody);
                    r.Download.HostID = restart.HostID;
                    r.Download.HostName = restart.HostName;
                    r.Download.DownloadStatus = DownloadStatusCode.Downloading;
                }
            });
            if (record == null)
            {
                BadRequest(inResponse, DownloadSRVResult.NE_NO_UPLOAD, "Download not found");
                return;
            }
            if (inAction == "/HeartBeat")
            {
                Answer(inResponse, HttpStatusCode.OK, new JsonDownload_HeartBeat_Result { DownloadStatus = record.Download.DownloadStatus });
                return;
            }
            if (inAction == "/Agent")
            {
                Answer(inResponse, HttpStatusCode.OK, record.Download);
                return;
            }
            Upload upload = inUploads.FirstOrDefault(u => u.UploadID == record.Download.UploadID);
            if (upload == null)
            {
                BadRequest(inResponse, DownloadSRVResult.NE_NO_UPLOAD, "Upload not found");
                return;
            }
            Answer(inResponse, HttpStatusCode.OK, StorageResult(new JsonDownload_Restart_Result(), upload, m_Data.PrepareKeyFile2nd(upload)));
        }

        /// <summary>The key text and storage fields of a start or restart answer.</summary>
        private static T StorageResult<T>(T inResult, Upload inUpload, string inKeyFile2nd) where T : JsonDownload_Restart_Result
        {
            inResult.KeyFileString = inKeyFile2nd;
            inResult.AllowPipelineDownload = inUpload.Status == RelayData.c_Status_Uploading;
            inResult.ServerSideEncoding = inUpload.Dataset.ServerSideEncoding;
            inResult.S3ServerSideEncoding = inUpload.Dataset.ServerSideEncoding;
            inResult.S3RegionSystemName = RelayData.c_Region;
            inResult.S3BucketName = RelayData.c_Bucket;
            return inResult;
        }

        /// <summary>Uploads of one dataset by Status (700 complete, 100 in progress), end time window and SortOrder (300: end time, else name).</summary>
        private static void doSearchUploads(HttpListenerRequest inRequest, HttpListenerResponse inResponse, List<Upload> inUploads)
        {
            IEnumerable<Upload> found = inUploads.Where(u => u.Dataset.DatasetID == (inRequest.QueryString["DatasetID"] ?? string.Empty).ToUpperInvariant());
            if (inRequest.QueryString["Status"] != null)
            {
                found = found.Where(u => u.Status == int.Parse(inRequest.QueryString["Status"]));
            }
            if (inRequest.QueryString["EndTimeFrom"] != null)
            {
                DateTime from = UTCDateTime.Parse(inRequest.QueryString["EndTimeFrom"]).DateTime;
                found = found.Where(u => JsonBase.GetUTCDateTime(u.EndTime).DateTime >= from);
            }
            if (inRequest.QueryString["EndTimeTo"] != null)
            {
                DateTime to = UTCDateTime.Parse(inRequest.QueryString["EndTimeTo"]).DateTime;
                found = found.Where(u => JsonBase.GetUTCDateTime(u.EndTime).DateTime <= to);
            }
            found = (inRequest.QueryString["SortOrder"] == "300") ? found.OrderBy(u => u.EndTime).ThenBy(u => u.File.Name, StringComparer.Ordinal) : found.OrderBy(u => u.File.Name, StringComparer.Ordinal);
            bool hasNext;
            Answer(inResponse, HttpStatusCode.OK, new JsonUploads { Uploads = Page(found.Select(u => u.ToJson()).ToArray(), inRequest, out hasNext), hasNext = hasNext });
        }

        /// <summary>The Skip/Count page of a list.</summary>
        private static T[] Page<T>(T[] inItems, HttpListenerRequest inRequest, out bool outHasNext)
        {
            int skip;
            int count;
            int.TryParse(inRequest.QueryString["Skip"], out skip);
            if (!int.TryParse(inRequest.QueryString["Count"], out count))
            {
                count = inItems.Length;
            }
            outHasNext = inItems.Length > skip + count;
            return inItems.Skip(skip).Take(count).ToArray();
        }
    }
}
