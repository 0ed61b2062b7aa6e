/*
 * Runs DownloadControl end to end against the relay process that RelayStandInHost starts. Each
 * test drops an upload into the relay data folder and reads it back as JsonUpload through a
 * UCSRestClient. It then runs a download and checks the output file, the download status the relay
 * reports and the files the control leaves behind. Exec_Start has finished by the time it returns
 * (Running is false), so the assertions follow it directly. The ProgressStart hook lets a test act
 * mid-run, by corrupting a stored piece or sending a center Abort. The last test resumes from the
 * continue file with Exec_Restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using RelayStandIn;
using Xunit;

namespace Tests
{
    public class DownloadControlTests
    {
        /// <summary>
        /// Source of the REST clients for the helper reads, and the relay settings handed to every
        /// DownloadControl.
        /// </summary>
        private readonly INIRelayENV m_Relay;
        /// <summary>
        /// A fresh folder under TestRoot for each test instance keeps the output files of different
        /// tests apart.
        /// </summary>
        private readonly string m_OutputFolder;
        // 8 Mbps shared by 3 workers gives 349,525-byte requests, so each 1 MiB piece is fetched in fragments.
        private readonly SpecifiedInfo m_SpecifiedInfo = new SpecifiedInfo(8, 3, null, null, false, 30);
        private readonly CommandInfo m_CommandInfo = new CommandInfo(false, string.Empty, string.Empty, string.Empty, false, Encoding.UTF8, Encoding.UTF8, "0");

        public DownloadControlTests()
        {
            // Reading Port starts the relay on first use. A value of 0 would mean there is no data
            // folder.
            Assert.NotEqual(0, RelayStandInHost.Port);
            // No retry wait and a short pipeline interval keep each run brief.
            INIDTSEnvironments.INIInstance.API_RetryIntervalMilliseconds = 0;
            INIDownload.INIInstance.PipelineIntervalMilliseconds = 100;
            m_Relay = new INIRelayENV();
            m_OutputFolder = Path.Combine(TestRoot.Path, "output", Guid.NewGuid().ToString("N"));
        }

        private static string OwnerPath(string inRest)
        {
            return "/dtsapi/2017-12-27/Owners/" + RelayStandInHost.OwnerID + "/" + inRest;
        }

        /// <summary>The upload as the service reads it before a download.</summary>
        private JsonUpload GetUpload(string inUploadID)
        {
            using (UCSRestClient client = m_Relay.GetUCSRestClient())
            {
                return JsonUpload.GetObject(client.Get(OwnerPath("Uploads/" + inUploadID)).Content);
            }
        }

        private JsonDownload GetDownload(string inDownloadID)
        {
            using (UCSRestClient client = m_Relay.GetUCSRestClient())
            {
                // Lists the downloads for this host's HostID and picks the one with the given ID.
                // Single throws if it is missing or appears twice.
                return JsonDownloads.GetObject(client.Get(OwnerPath("Downloads"), new System.Collections.Generic.Dictionary<string, string> { { "HostID", DTSEnvironments.Instance.HostID } }).Content)
                    .Downloads.Single(d => d.DownloadID == inDownloadID);
            }
        }

        private DownloadControl Start(JsonUpload inUpload, string inOutputPath, bool inRewrite, Action<DownloadControl> inProgressStart = null)
        {
            DownloadControl control = new DownloadControl(m_Relay, DownloadAgentTypeCode.Download, RelayStandInHost.OwnerID);
            if (inProgressStart != null)
            {
                // The callback is wrapped so it receives the control itself, which it needs to
                // read DownloadID or act on the upload.
                control.ProgressStart = () => inProgressStart(control);
            }
            // The whole download runs inside this call, so callers inspect the final state right
            // after it returns.
            control.Exec_Start(m_SpecifiedInfo, m_CommandInfo, inUpload, inOutputPath, inRewrite);
            return control;
        }

        [Theory]
        [InlineData(RelayStandInHost.ClientDatasetID)]
        [InlineData(RelayStandInHost.ServerDatasetID)]
        public void ExecStartDownloadsEveryPieceToTheOutputPath(string inDatasetID)
        {
            // The last piece, 2 × 349,525 − 1 bytes, takes a third fragment once padded for the cipher.
            byte[] content = RelayStandInHost.RandomBytes(2 * 1024 * 1024 + 699049);
            // The file name ends with the dataset ID's last character, so the two theory cases use
            // different names. The upload is complete and ended a minute ago.
            JsonUpload upload = GetUpload(RelayStandInHost.AddUpload(inDatasetID, "data" + inDatasetID.Last() + ".bin", content, true, DateTime.UtcNow.AddMinutes(-1)));
            UTCDateTime now = new UTCDateTime(new DateTime(2026, 12, 13, 1, 2, 3, DateTimeKind.Utc));
            // %YYYYMMDD% becomes the date of now as eight digits and %UPLOADFILENAME% becomes the
            // upload's file name, joined under the output folder.
            string outputPath = DTSDownloadFunc.GetDownloadFilePath(now, m_OutputFolder, "%YYYYMMDD%_%UPLOADFILENAME%", upload.FileName);
            Assert.Equal(Path.Combine(m_OutputFolder, "20261213_" + upload.FileName), outputPath);

            using (DownloadControl control = Start(upload, outputPath, false))
            {
                Assert.False(control.Abort, control.AbortComments);
                Assert.False(control.Running);
                // 10000 is full progress.
                Assert.Equal(10000, control.Progress);
                Assert.Equal(content, File.ReadAllBytes(outputPath));
                Assert.Equal(DownloadStatusCode.Complete, GetDownload(control.DownloadID).DownloadStatus);
                // After a clean finish, the continue file, the key file and the temp file are all
                // removed.
                Assert.False(File.Exists(DownloadContinueFile.GetContinueFilePath(RelayStandInHost.OwnerID, control.DownloadID)));
                Assert.False(File.Exists(control.KeyFilePath));
                Assert.False(File.Exists(control.DownloadContinueFile.TempFilePath));
            }
        }

        [Fact]
        public void ExistingOutputWithoutRewriteAborts()
        {
            JsonUpload upload = GetUpload(RelayStandInHost.AddUpload(RelayStandInHost.ClientDatasetID, "exists.bin", RelayStandInHost.RandomBytes(1000), true, DateTime.UtcNow.AddMinutes(-1)));
            Directory.CreateDirectory(m_OutputFolder);
            string outputPath = Path.Combine(m_OutputFolder, "exists.bin");
            // The existing output with rewrite off makes the run abort, and the relay records
            // Agent_Abort. The final check shows the file content is left untouched.
            File.WriteAllText(outputPath, "keep");
            using (DownloadControl control = Start(upload, outputPath, false))
            {
                Assert.True(control.Abort);
                Assert.Contains("Not Allow Rewrite", control.AbortComments);
                Assert.Equal(DownloadStatusCode.Agent_Abort, GetDownload(control.DownloadID).DownloadStatus);
            }
            Assert.Equal("keep", File.ReadAllText(outputPath));
        }

        [Fact]
        public void ChangedObjectFailsTheHashCheckAndTheRelayIsTold()
        {
            JsonUpload upload = GetUpload(RelayStandInHost.AddUpload(RelayStandInHost.ServerDatasetID, "tampered.bin", RelayStandInHost.RandomBytes(3000), true, DateTime.UtcNow.AddMinutes(-1)));
            string outputPath = Path.Combine(m_OutputFolder, "tampered.bin");
            using (DownloadControl control = Start(upload, outputPath, false, c =>
                {
                    // The first stored piece of the upload, under the relay's storage bucket
                    // folder, has its first byte flipped after the run starts, so its hash no
                    // longer matches.
                    string piece = Path.Combine(RelayStandInHost.DataFolder, "storage", RelayData.c_Bucket, upload.UploadID, "data", "00001");
                    byte[] bytes = File.ReadAllBytes(piece);
                    bytes[0] ^= 0xFF;
                    File.WriteAllBytes(piece, bytes);
                }))
            {
                Assert.True(control.Abort);
                Assert.Contains("Hash Header Unmatch", control.AbortComments);
                JsonDownload download = GetDownload(control.DownloadID);
                Assert.Equal(DownloadStatusCode.Agent_Abort, download.DownloadStatus);
                // The abort text is reported to the relay as the download's comments.
                Assert.Equal(control.AbortComments, download.Comments);
            }
            // A failed hash check leaves no output file behind.
            Assert.False(File.Exists(outputPath));
        }

        [Fact]
        public void CenterAbortStopsTheRunAndACenterRestartResumesFromTheContinueFile()
        {
            byte[] content = RelayStandInHost.RandomBytes(1024 * 1024 + 777);
            JsonUpload upload = GetUpload(RelayStandInHost.AddUpload(RelayStandInHost.ClientDatasetID, "restart.bin", content, true, DateTime.UtcNow.AddMinutes(-1)));
            string outputPath = Path.Combine(m_OutputFolder, "restart.bin");
            RelayData relayData = new RelayData(RelayStandInHost.DataFolder);
            string downloadID;
            // A center Abort sent mid-run stops the control but keeps its continue file, and no
            // output file is written.
            using (DownloadControl control = Start(upload, outputPath, false, c => Program.Center(relayData, c.DownloadID, DownloadCenterActionCode.Abort)))
            {
                Assert.True(control.Abort);
                downloadID = control.DownloadID;
                Assert.True(File.Exists(DownloadContinueFile.GetContinueFilePath(RelayStandInHost.OwnerID, downloadID)));
            }
            Assert.False(File.Exists(outputPath));

            // A center Restart returns 0 and sets the status to Restart. A new control then
            // resumes with Exec_Restart, using the upload and the relay's download record.
            Assert.Equal(0, Program.Center(relayData, downloadID, DownloadCenterActionCode.Restart));
            JsonDownload download = GetDownload(downloadID);
            Assert.Equal(DownloadStatusCode.Restart, download.DownloadStatus);
            using (DownloadControl control = new DownloadControl(m_Relay, DownloadAgentTypeCode.Download, RelayStandInHost.OwnerID))
            {
                control.Exec_Restart(upload, download);
                Assert.False(control.Abort, control.AbortComments);
            }
            // The resumed run produces the full content, completes, and deletes the continue file.
            Assert.Equal(content, File.ReadAllBytes(outputPath));
            Assert.Equal(DownloadStatusCode.Complete, GetDownload(downloadID).DownloadStatus);
            Assert.False(File.Exists(DownloadContinueFile.GetContinueFilePath(RelayStandInHost.OwnerID, downloadID)));
        }
    }
}
