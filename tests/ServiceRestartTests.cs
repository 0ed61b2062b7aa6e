using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;
using RelayStandIn;
using Xunit;

namespace Tests
{
    public class ServiceRestartTests
    {
        [Fact]
        public void ADownloadTheCenterAsksToRestartResumesFromItsContinueFile()
        {
            using (ServiceHost host = new ServiceHost("restart"))
            {
                string owner = RelayStandInHost.OwnerCD;
                string output = Path.Combine(host.Root, "output");
                // Only the restart dataset is listed, so every log entry comes from this one
                // download.
                host.WriteINI(INIDownloadSRV.c_FileName, "ServiceStartWaitSeconds_Boot=0", "CheckEnqueueIntervalMilliSeconds=500", "WorkerThreadIntervalMilliSeconds=100",
                    "DatasetInfos=" + owner + "," + RelayStandInHost.RestartDatasetID);
                host.WriteINI(string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, owner, RelayStandInHost.RestartDatasetID), "DatasetCD=DS05",
                    "OutputFolderPath=" + output, "OutputFileName=%UPLOADFILENAME%");
                // One retry with 100 ms pauses and a one-second owner check keep the abort and the
                // restart within WaitFor's 60 seconds.
                host.WriteINI("DTSDownload.ini", "PipelineMaximumRetryCount=1", "PipelineIntervalMilliseconds=100", "CheckOwnerIntervalSeconds=1");

                // The relay's prepared key text points at a piece that is not in storage, so the first run aborts.
                byte[] content = RelayStandInHost.RandomBytes(1024 * 1024 + 55);
                string uploadID = RelayStandInHost.AddUpload(RelayStandInHost.RestartDatasetID, "restart.bin", content, false, DateTime.UtcNow);
                FileInfo file = new FileInfo(Path.Combine(RelayStandInHost.DataFolder, "uploading", RelayStandInHost.RestartDatasetID, "restart.bin"));
                string state = Path.Combine(RelayStandInHost.DataFolder, "state");
                Directory.CreateDirectory(state);
                // The record is "length,ticks,False" taken from the stored file, for example
                // "1048631,<ticks>,False" for this 1048576 + 55 byte content.
                File.WriteAllText(Path.Combine(state, uploadID + ".source"), file.Length + "," + file.LastWriteTimeUtc.Ticks + ",False");
                File.WriteAllText(Path.Combine(state, uploadID + ".keyfile2nd"), "1048576,10,1\n0,10,16," + uploadID + "/missing/00001," + Convert.ToBase64String(new byte[48]) + "\n");

                host.Start();
                // [291] marks the aborted download.
                ServiceHost.WaitFor(() => host.Log.Contains("[291]"), "the first run aborts: " + host.Log);
                RelayData relayData = new RelayData(RelayStandInHost.DataFolder);
                // Single throws unless exactly one download exists for this upload.
                JsonDownload download = relayData.LoadDownloads(RelayStandInHost.OwnerID).Select(r => r.Download).Single(d => d.UploadID == uploadID);
                Assert.Equal(DownloadStatusCode.Agent_Abort, download.DownloadStatus);
                // The abort must leave exactly one continue file, the one the restart will resume
                // from.
                Assert.Single(Directory.GetFiles(Path.Combine(host.Root, "DTS", "Temp", "DTSDownload"), "*.downloadcontinue"));

                // With the prepared key text gone, the resumed download is expected to fetch the
                // real stored content.
                File.Delete(Path.Combine(state, uploadID + ".keyfile2nd"));
                // Records a Restart action on this download for the center, with 0 as the expected
                // success code.
                Assert.Equal(0, Program.Center(relayData, download.DownloadID, DownloadCenterActionCode.Restart));
                // Both [201] and [290] must be logged before the output is checked.
                ServiceHost.WaitFor(() => host.Log.Contains("[201]") && host.Log.Contains("[290]"), "the restart completes: " + host.Log);
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(output, "restart.bin")));
                // Completing the resumed download must also remove its continue file, leaving the
                // temp folder empty.
                Assert.Empty(Directory.GetFiles(Path.Combine(host.Root, "DTS", "Temp", "DTSDownload")));
                // Reloaded from disk, so this sees the status written after the restart.
                Assert.Equal(DownloadStatusCode.Complete, relayData.LoadDownloads(RelayStandInHost.OwnerID).Single(r => r.Download.DownloadID == download.DownloadID).Download.DownloadStatus);
            }
        }

        [Fact]
        public void CleanupRemovesLeftoverContinueFilesAndOldLogs()
        {
            using (ServiceHost host = new ServiceHost("cleanup"))
            {
                // The three-second boot wait leaves room for the second continue file, written one
                // second after start, to land before the first cleanup. The owner and dataset here
                // are ones the relay does not know.
                host.WriteINI(INIDownloadSRV.c_FileName, "ServiceStartWaitSeconds_Boot=3", "CheckEnqueueIntervalMilliSeconds=500", "WorkerThreadIntervalMilliSeconds=100",
                    "DatasetInfos=OWNER99,FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF");
                // Logs older than 7 days are to be removed; the old logs below are backdated by 8
                // days, one past the limit.
                host.WriteINI("DTSDownload.ini", "Remove_LogFileKeepLimitDays=7");
                string temp = Path.Combine(host.Root, "DTS", "Temp", "DTSDownload");
                Directory.CreateDirectory(temp);
                string keyFile = Path.Combine(temp, "OWNER_1.keyfile");
                string tempFile = Path.Combine(temp, "OWNER_1.tmp");
                File.WriteAllText(keyFile, "k");
                File.WriteAllText(tempFile, "t");
                // Seven fields: key file path, encoded SpecifiedInfo, encoded CommandInfo, output
                // path, "False", temp file path and "0". Cleanup is expected to delete the key and
                // temp files named here.
                BSTRX record = new BSTRX(7);
                record[0] = keyFile;
                record[1] = new SpecifiedInfo(null, null, null, null, false, 120).EncodeString;
                record[2] = new CommandInfo(false, "", "", "", false, Encoding.UTF8, Encoding.UTF8, "0").EncodeString;
                record[3] = Path.Combine(host.Root, "out.bin");
                record[4] = "False";
                record[5] = tempFile;
                record[6] = "0";
                string continueFile = Path.Combine(temp, "OWNER_1" + DownloadContinueFile.c_ContinueFileExtension);
                // A header line, then the record in its Base64 form, each followed by a newline.
                File.WriteAllText(continueFile, "010000\n" + record.Base64Extension + "\n");
                // Backdated an hour, so it predates this run's start.
                File.SetLastWriteTime(continueFile, DateTime.Now.AddHours(-1));

                string log = Path.Combine(host.Root, "DTS", "Log");
                Directory.CreateDirectory(log);
                // Two logs of the download programs and one of DTSUploadSRV, all with the same old
                // date in their names.
                string[] oldLogs = { Path.Combine(log, "DTSDownloadSRV_20200101.log"), Path.Combine(log, "DTSDownloadSetting_20200101.log"), Path.Combine(log, "DTSUploadSRV_20200101.log") };
                foreach (string oldLog in oldLogs)
                {
                    File.WriteAllText(oldLog, "old");
                    File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-8));
                }

                host.Start();
                // A continue file written since the start (a second later, before the first cleanup) belongs to a
                // download of this run and stays.
                System.Threading.Thread.Sleep(1000);
                // Same content as the stale file, but written after start, so only its time
                // separates the two.
                string runningContinueFile = Path.Combine(temp, "OWNER_2" + DownloadContinueFile.c_ContinueFileExtension);
                File.WriteAllText(runningContinueFile, "010000\n" + record.Base64Extension + "\n");
                // [490] marks the end of the continue file cleanup.
                ServiceHost.WaitFor(() => host.Log.Contains("[490]"), "the continue file cleanup ends");
                Assert.True(File.Exists(runningContinueFile));
                Assert.False(File.Exists(continueFile));
                Assert.False(File.Exists(keyFile));
                Assert.False(File.Exists(tempFile));
                // Waits up to 90 seconds, since the log cleanup ends later than the continue file
                // cleanup.
                ServiceHost.WaitFor(() => host.Log.Contains("[590]"), "the log cleanup ends", 90);
                Assert.False(File.Exists(oldLogs[0]));
                Assert.False(File.Exists(oldLogs[1]));
                // The DTSUploadSRV log stays even though it is just as old, so removal covers only
                // the download programs' logs.
                Assert.True(File.Exists(oldLogs[2]));
                // The library's messages (here the relay's refusal of an unknown owner) stand in the service's log.
                Assert.Contains("[5000]", host.Log);
            }
        }
    }
}
