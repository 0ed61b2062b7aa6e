/*
 * Tests the retry rules of UCSAPIControl.CallAPI_RetryControl, the field checks in JsonCommon,
 * saving and reloading INIDTSEnvironments, and the JSON round trip of JsonDataset_Permit_Result.
 * The UCSAPIControl and INI test classes read TestRoot.Path in their constructors before they
 * touch any shared settings. The retry tests also lower the shared INIInstance retry count and
 * wait, so failing calls finish quickly and their count is known. Each JsonCommon check either
 * returns the normalized value or throws JsonCheckException. The tests put passing values next to
 * failing ones on each side of a limit.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;
using Xunit;

namespace Tests
{
    public class UCSAPIControlTests
    {
        public UCSAPIControlTests()
        {
            // TestRoot.Path is read first, and the constructor fails if it is null, so no test
            // here runs without it.
            Assert.NotNull(TestRoot.Path);
            // Two retries and no wait between tries mean a call that keeps failing is made exactly
            // three times, without delay, as the first Fact counts.
            INIDTSEnvironments.INIInstance.API_MaximumRetry = 2;
            INIDTSEnvironments.INIInstance.API_RetryIntervalMilliseconds = 0;
        }

        /// <summary>
        /// The content is an empty JSON object, so code that parses Content still gets valid JSON
        /// whatever the status is.
        /// </summary>
        private static UCSResultInfo Result(HttpStatusCode inStatus)
        {
            return new UCSResultInfo { HttpStatus = inStatus, Content = "{}" };
        }

        [Fact]
        public void FailingCallIsTriedMaximumRetryPlusOneTimesThenThrows()
        {
            int calls = 0;
            using (UCSAPIControl control = new UCSAPIControl("OWNER", "ID", "PW"))
            {
                // Every try returns 500. Once the retries are used up, CallAPI_RetryControl throws
                // UCSAPIControlException instead of returning the last result.
                Assert.Throws<UCSAPIControlException>(() => control.CallAPI_RetryControl(c => { calls++; return Result(HttpStatusCode.InternalServerError); }));
            }
            // One first try plus API_MaximumRetry (2) gives 3 calls.
            Assert.Equal(3, calls);
        }

        [Fact]
        public void OkAndBadRequestResultsComeBackAfterEarlierFailures()
        {
            int calls = 0;
            bool badRequest2Throw = false;
            using (UCSAPIControl control = new UCSAPIControl("OWNER", "ID", "PW"))
            {
                // The first try throws IOException and the second returns OK, so an IOException is
                // retried. The callback also records BadRequest2Throw from the client object it is
                // handed.
                UCSResultInfo result = control.CallAPI_RetryControl(c => { badRequest2Throw = c.BadRequest2Throw; if (++calls < 2) { throw new IOException("down"); } return Result(HttpStatusCode.OK); });
                // The client passed to the callback has BadRequest2Throw switched on.
                Assert.True(badRequest2Throw);
                Assert.Equal(HttpStatusCode.OK, result.HttpStatus);
                // A BadRequest result that is returned rather than thrown comes back unchanged.
                // This callback does not count, so calls stays at 2.
                Assert.Equal(HttpStatusCode.BadRequest, control.CallAPI_RetryControl(c => Result(HttpStatusCode.BadRequest)).HttpStatus);
            }
            Assert.Equal(2, calls);
        }

        [Fact]
        public void BadRequestAndUnauthorizedBecomeUCSAPIControlBadRequestWithoutRetry()
        {
            int calls = 0;
            using (UCSAPIControl control = new UCSAPIControl("OWNER", "ID", "PW"))
            {
                UCSResultInfo badRequest = Result(HttpStatusCode.BadRequest);
                // The error code must reappear in brackets in the message of the wrapped
                // exception.
                badRequest.BadRequest_ErrorCD = 7002;
                // A thrown UCSBadRequestException becomes UCSAPIControlBadRequest after a single
                // call.
                UCSAPIControlBadRequest error = Assert.Throws<UCSAPIControlBadRequest>(() => control.CallAPI_RetryControl(c => { calls++; throw new UCSBadRequestException(badRequest); }));
                Assert.Contains("[7002]", error.Message);
                // The original exception is kept as InnerException, and CheckUnauthorized reports
                // false for a bad request.
                Assert.False(UCSAPIControl4Enqueue.CheckUnauthorized(error.InnerException));

                // A thrown UCSUnauthorizedException is wrapped into the same
                // UCSAPIControlBadRequest type, and CheckUnauthorized tells it apart through the
                // inner exception.
                error = Assert.Throws<UCSAPIControlBadRequest>(() => control.CallAPI_RetryControl(c => { calls++; throw new UCSUnauthorizedException(Result(HttpStatusCode.Unauthorized)); }));
                Assert.True(UCSAPIControl4Enqueue.CheckUnauthorized(error.InnerException));
            }
            // Two calls, one per thrown exception, show that neither error was retried.
            Assert.Equal(2, calls);
        }
    }

    public class JsonCommonTests
    {
        [Fact]
        public void CodesAndNamesAreCheckedAndTrimmed()
        {
            // Surrounding spaces are trimmed. An empty code and a code with an inner space are
            // both rejected.
            Assert.Equal("DS01", JsonCommon.CheckDatasetCD(" DS01 "));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDatasetCD(""));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDatasetCD("DS 01"));
            // A name may contain a space but not a tab.
            Assert.Equal("Sample data", JsonCommon.CheckDatasetName("Sample data"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDatasetName("a\tb"));
            // A null type defaults to Standard, while the cast value (DatasetTypeCode)1 is
            // rejected.
            Assert.Equal(DatasetTypeCode.Standard, JsonCommon.CheckDatasetType(null));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDatasetType((DatasetTypeCode)1));
            // A 32-digit hex ID comes back in upper case. The first argument names the item being
            // checked, and a short dashed value is rejected.
            Assert.Equal("0123456789ABCDEF0123456789ABCDEF", JsonCommon.CheckGUID("ID", "0123456789abcdef0123456789abcdef"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckGUID("ID", "0123-4567"));
        }

        [Fact]
        public void StorageFieldsFollowTheStorageType()
        {
            // A Standard dataset must have no storage type, and JMA_CACHE must have one.
            Assert.Null(JsonCommon.CheckStorageType(DatasetTypeCode.Standard, null));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckStorageType(DatasetTypeCode.Standard, StorageTypeCode.AmazonS3_Users));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckStorageType(DatasetTypeCode.JMA_CACHE, null));
            StorageTypeCode? s3 = StorageTypeCode.AmazonS3_Users;
            // The region is taken in its system-name form. A display name, or any region given
            // without a storage type, is rejected.
            Assert.Equal("ap-northeast-1", JsonCommon.CheckS3RegionSystemName(s3, "ap-northeast-1"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckS3RegionSystemName(s3, "Tokyo"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckS3RegionSystemName(null, "ap-northeast-1"));
            // With S3 storage, a bucket name and a server-side encoding are required. A
            // certificate ID given without a storage type is rejected.
            Assert.Equal("dts-bucket", JsonCommon.CheckS3BucketName(s3, "dts-bucket"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckS3BucketName(s3, null));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckS3ServerSideEncoding(s3, null));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckAWSCertificateID(null, "X"));
        }

        [Fact]
        public void IntRangesAndTheTimeoutRepeatPairing()
        {
            // A missing timeout becomes -1. 7200 passes, while 4 and an expire-days value of 3651
            // are out of range.
            Assert.Equal(-1, JsonCommon.CheckUploadTimeout(null));
            Assert.Equal(7200, JsonCommon.CheckDownloadTimeout(7200));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDownloadTimeout(4));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDataExpireDays(3651));
            // A repeat count passes when its timeout is set (60). It is rejected when the timeout
            // is -1, and a missing repeat becomes -1.
            Assert.Equal(15, JsonCommon.CheckUploadTimeoutRepeat(60, 15));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckUploadTimeoutRepeat(-1, 15));
            Assert.Equal(-1, JsonCommon.CheckDownloadTimeoutRepeat(60, null));
            // 10001 is above the range. DownloadControlTests treats 10000 as a finished download.
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckProgress(10001));
        }

        [Fact]
        public void KeyFileAndPieceLength()
        {
            // The first line is a header whose third field, 2, matches the two records below it.
            // The fourth record field is the AccessKey, and the second record starts at 1048576,
            // which is the first record's start plus its second field.
            string keyFile = "1048576,1048580,2\n0,1048576,1048592,K1,E1\n1048576,4,16,K2,E2\n";
            KeyFile parsed = JsonCommon.CheckKeyFile(keyFile);
            Assert.Equal(2, parsed.KeyRecs.Length);
            Assert.Equal("K2", parsed.KeyRecs[1].AccessKey);
            // Only 1048576, the first record's second field, passes as the piece length. The two
            // larger values are rejected.
            JsonCommon.CheckPieceLength(parsed, 1048576);
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckPieceLength(parsed, 1572864));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckPieceLength(parsed, 2097152));
            // A header count of 3 with only two records is rejected, and so is a second record
            // that starts at 9 instead of 1048576.
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckKeyFile("1048576,1048580,3\n0,1048576,1048592,K1,E1\n1048576,4,16,K2,E2"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckKeyFile("1048576,1048580,2\n0,1048576,1048592,K1,E1\n9,4,16,K2,E2"));
            // A single non-numeric field cannot be parsed as a key file.
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckKeyFile("x"));
        }

        [Fact]
        public void AnonymousDownloadAndRemoveOrderFields()
        {
            // Unix seconds one day ahead; past is one day behind now.
            long future = (long)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalSeconds;
            long past = future - 2 * 86400;
            // AllowAnonymous needs an expiry time that lies in the future. RemoveOrder must not
            // carry an expiry time.
            JsonCommon.CheckAnonymousDownloadExpireTime(UploadCenterActionCode.AllowAnonymous, future);
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckAnonymousDownloadExpireTime(UploadCenterActionCode.AllowAnonymous, null));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckAnonymousDownloadExpireTime(UploadCenterActionCode.AllowAnonymous, past));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckAnonymousDownloadExpireTime(UploadCenterActionCode.RemoveOrder, future));
            // An 11-character password passes and a 5-character one is rejected. For RemoveOrder a
            // null password stays null.
            Assert.Equal("secret-pass", JsonCommon.CheckAnonymousDownloadPassword(UploadCenterActionCode.AllowAnonymous, "secret-pass"));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckAnonymousDownloadPassword(UploadCenterActionCode.AllowAnonymous, "short"));
            Assert.Null(JsonCommon.CheckAnonymousDownloadPassword(UploadCenterActionCode.RemoveOrder, null));
            // RemoveOrder accepts -1 as the remove time but rejects a time in the past.
            // AllowAnonymous must not carry a remove time.
            JsonCommon.CheckDataRemoveOrderTime(UploadCenterActionCode.RemoveOrder, -1);
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDataRemoveOrderTime(UploadCenterActionCode.RemoveOrder, past));
            Assert.Throws<JsonCheckException>(() => JsonCommon.CheckDataRemoveOrderTime(UploadCenterActionCode.AllowAnonymous, future));
        }
    }

    public class INIDTSEnvironmentsTests
    {
        public INIDTSEnvironmentsTests()
        {
            Assert.NotNull(TestRoot.Path);
        }

        /// <summary>
        /// Activator with nonPublic true calls the hidden constructor, so each call gives a new
        /// instance that reads the file again instead of the shared INIInstance.
        /// </summary>
        private static INIDTSEnvironments NewInstance()
        {
            return (INIDTSEnvironments)Activator.CreateInstance(typeof(INIDTSEnvironments), true);
        }

        [Fact]
        public void DefaultsThenOnlyChangedKeysAreSavedAndReadBack()
        {
            // The assertion keeps every write of this test under the test root.
            string iniPath = Path.Combine(DTSEnvironments.Instance.INIFolderInfo.FullName, INIDTSEnvironments.c_FileName);
            Assert.StartsWith(TestRoot.Path, iniPath);
            // The file is rewritten with only HostID, so every other key falls back to its
            // default.
            File.WriteAllText(iniPath, "HostID=" + DTSEnvironments.Instance.HostID + Environment.NewLine);

            INIDTSEnvironments environments = NewInstance();
            Assert.Equal(120000, environments.API_HttpTimeoutMilliseconds);
            Assert.Equal(24, environments.API_MaximumRetry);
            Assert.Equal(500, environments.API_RetryIntervalMilliseconds);
            Assert.Equal(1024, environments.MaximumNetworkBandwidthMbps);

            environments.API_MaximumRetry = 3;
            // This equals the default, so Save leaves it out of the file, while the changed retry
            // count is written and HostID is kept.
            environments.API_HttpTimeoutMilliseconds = 120000;
            environments.Save();
            string text = File.ReadAllText(iniPath);
            Assert.Contains("API_MaximumRetry=3", text);
            Assert.DoesNotContain("API_HttpTimeoutMilliseconds", text);
            Assert.Contains("HostID=" + DTSEnvironments.Instance.HostID, text);

            // A new instance reads the saved 3 back.
            Assert.Equal(3, NewInstance().API_MaximumRetry);
        }
    }

    public class JsonDataset_Permit_ResultTests
    {
        [Fact]
        public void JsonRoundTrip()
        {
            JsonDataset_Permit_Result result = new JsonDataset_Permit_Result { AllowUpload = false, AllowDownload = true };
            // The result survives a round trip. JSON without AllowDownload throws
            // SerializationException, so that member is required.
            JsonDataset_Permit_Result back = JsonDataset_Permit_Result.GetObject(result.GetJsonString());
            Assert.True(back.AllowDownload);
            Assert.False(back.AllowUpload);
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => JsonDataset_Permit_Result.GetObject("{\"AllowUpload\":true}"));
        }
    }
}
