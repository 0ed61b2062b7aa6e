using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using Xunit;

namespace Tests
{
    public class RelayStandInTests
    {
        private readonly INIRelayENV m_Relay;

        public RelayStandInTests()
        {
            Assert.NotEqual(0, RelayStandInHost.Port);
            INIDTSEnvironments.INIInstance.API_RetryIntervalMilliseconds = 0;
            m_Relay = new INIRelayENV();
        }

        private string OwnerPath(string inRest)
        {
            return "/dtsapi/2017-12-27/Owners/" + RelayStandInHost.OwnerID + "/" + inRest;
        }

        [Fact]
        public void UploadIsFoundStartedAndItsPiecesServedWithTheirHash()
        {
            byte[] content = RelayStandInHost.RandomBytes(1024 * 1024 + 100);
            DateTime endTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            string uploadID = RelayStandInHost.AddUpload(RelayStandInHost.ClientDatasetID, "found.bin", content, true, endTime);

            using (UCSAPIControl4Enqueue enqueue = new UCSAPIControl4Enqueue(m_Relay))
            using (UCSAPIControl control = new UCSAPIControl(m_Relay))
            {
                Dictionary<string, string> search = new Dictionary<string, string> { { "DatasetID", RelayStandInHost.ClientDatasetID }, { "Status", "700" },
                    { "EndTimeFrom", new UTCDateTime(endTime).SaveDateTimeWithMillisec }, { "EndTimeTo", new UTCDateTime(endTime.AddSeconds(1)).SaveDateTimeWithMillisec }, { "SortOrder", "300" } };
                JsonUploads uploads = JsonUploads.GetObject(enqueue.Get(OwnerPath("Uploads"), search).Content);
                JsonUpload upload = uploads.Uploads.Single();
                Assert.Equal(uploadID, upload.UploadID);
                Assert.Equal(endTime, upload.UploadEndTime_UTCDateTime.DateTime);
                search["EndTimeFrom"] = new UTCDateTime(endTime.AddMilliseconds(1)).SaveDateTimeWithMillisec;
                Assert.Empty(JsonUploads.GetObject(enqueue.Get(OwnerPath("Uploads"), search).Content).Uploads);

                Assert.Equal(content.Length, JsonUpload.GetObject(control.CallAPI_RetryControl(c => c.Get(OwnerPath("Uploads/" + uploadID))).Content).UploadLength);

                JsonDownload_Start start = new JsonDownload_Start { UploadID = uploadID, DownloadAgentType = DownloadAgentTypeCode.Download, HostID = DTSEnvironments.Instance.HostID, HostName = "test" };
                JsonDownload_Start_Result result = JsonDownload_Start_Result.GetObject(control.CallAPI_RetryControl(c => c.Post(OwnerPath("Downloads/"), start)).Content);
                KeyFile keyFile2nd = new KeyFile(result.KeyFileString);
                KeyRec keyRec = keyFile2nd.KeyRecs.Single();

                S3Client s3 = new S3Client(result.S3RegionSystemName);
                S3ResultInfo piece = s3.Get(result.S3BucketName, "/" + keyRec.AccessKey, null, new Dictionary<string, string>());
                Assert.Equal(HttpStatusCode.OK, piece.HttpStatus);
                byte[] plainKeyFile = keyRec.Decode(piece.Content);
                Assert.Equal(DTSEnvironments.GetHash(plainKeyFile), piece.Headers[DTSEnvironments.S3Header_Hash]);

                KeyFile dataKeyFile = new KeyFile(System.Text.Encoding.UTF8.GetString(plainKeyFile));
                Assert.Equal(2, dataKeyFile.KeyRecs.Length);
                KeyRec last = dataKeyFile.KeyRecs[1];
                Dictionary<string, string> range = new Dictionary<string, string>();
                s3.SetRangeHeaders(16, last.SavePieceLength - 16, range);
                S3ResultInfo tail = s3.Get(result.S3BucketName, "/" + last.AccessKey, null, range);
                Assert.Equal(HttpStatusCode.PartialContent, tail.HttpStatus);
                S3ResultInfo head = s3.Head(result.S3BucketName, "/" + last.AccessKey, null, null);
                byte[] whole = s3.Get(result.S3BucketName, "/" + last.AccessKey, null, null).Content;
                Assert.Equal(whole.Skip(16).ToArray(), tail.Content);
                Assert.Equal(content.Skip(1024 * 1024).ToArray(), last.Decode(whole));
                Assert.Equal(DTSEnvironments.GetHash(last.Decode(whole)), head.Headers[DTSEnvironments.S3Header_Hash]);
                Assert.Equal(HttpStatusCode.NotFound, s3.Head(result.S3BucketName, "/" + last.AccessKey + "x", null, null).HttpStatus);
            }
        }

        [Fact]
        public void ServerSideEncodedPiecesNeedTheirCustomerKey()
        {
            string uploadID = RelayStandInHost.AddUpload(RelayStandInHost.ServerDatasetID, "sse.bin", RelayStandInHost.RandomBytes(5000), true, DateTime.UtcNow.AddMinutes(-5));
            using (UCSAPIControl control = new UCSAPIControl(m_Relay))
            {
                JsonDownload_Start start = new JsonDownload_Start { UploadID = uploadID, DownloadAgentType = DownloadAgentTypeCode.Download, HostID = DTSEnvironments.Instance.HostID, HostName = "test" };
                JsonDownload_Start_Result result = JsonDownload_Start_Result.GetObject(control.CallAPI_RetryControl(c => c.Post(OwnerPath("Downloads"), start)).Content);
                Assert.True(result.S3ServerSideEncoding);
                KeyRec keyRec = new KeyFile(result.KeyFileString).KeyRecs[0];
                S3Client s3 = new S3Client(result.S3RegionSystemName);
                Assert.Equal(HttpStatusCode.Forbidden, s3.Get(result.S3BucketName, "/" + keyRec.AccessKey, null, null).HttpStatus);
                Dictionary<string, string> headers = new Dictionary<string, string>();
                s3.SetEncryptHeaders(keyRec.EncodeKey, headers);
                S3ResultInfo piece = s3.Get(result.S3BucketName, "/" + keyRec.AccessKey, null, headers);
                Assert.Equal(keyRec.PieceLength, piece.Content.Length);
                Assert.Equal(DTSEnvironments.GetHash(piece.Content), piece.Headers[DTSEnvironments.S3Header_Hash]);
            }
        }

        [Fact]
        public void UnknownUploadOwnerAndDatasetAreBadRequestsAndWrongCredentialsUnauthorized()
        {
            using (UCSRestClient client = m_Relay.GetUCSRestClient())
            {
                UCSResultInfo result = client.Get(OwnerPath("Uploads/FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF"));
                Assert.Equal(HttpStatusCode.BadRequest, result.HttpStatus);
                Assert.Equal(DownloadSRVResult.NE_NO_UPLOAD, result.BadRequest_ErrorCD);
                Assert.Equal(Error_Code.C7002_DatasetID, (Error_Code)client.Get(OwnerPath("Datasets/cd@NONE")).BadRequest_ErrorCD);
                Assert.Equal(Error_Code.C9202_OwnerCD, (Error_Code)client.Get("/dtsapi/2017-12-27/Owners/" + Code_OwnerCD.GetID("NOBODY") + "/Datasets/cd@DS01").BadRequest_ErrorCD);
            }
            using (UCSRestClient client = new UCSRestClient("127.0.0.1", RelayStandInHost.Port, 10000, RelayStandInHost.OwnerCD, "relay-user", "wrong"))
            {
                Assert.Throws<UCSUnauthorizedException>(() => client.Get(OwnerPath("Datasets/cd@DS01")));
            }
        }
    }
}
