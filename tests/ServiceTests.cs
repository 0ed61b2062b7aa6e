using System;
using System.IO;
using System.Linq;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Download;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ServiceDownloadsANewCompletedUploadAndRunsTheCommand()
        {
            using (ServiceHost host = new ServiceHost("simple"))
            {
                string output = Path.Combine(host.Root, "output");
                string datasetID = RelayStandInHost.ClientDatasetID;
                // OffsetSeconds=0 and short intervals let the new upload be picked up within
                // seconds.
                host.WriteINI(INIDownloadSRV.c_FileName, "ServiceStartWaitSeconds_Boot=0", "OffsetSeconds=0", "CheckEnqueueIntervalMilliSeconds=500",
                    "WorkerThreadIntervalMilliSeconds=100", "DatasetInfos=" + RelayStandInHost.OwnerCD + "," + datasetID);
                // %YYYY% in the file name makes the output "<year>_service.bin", and cp copies the
                // download to copied.bin.
                host.WriteINI(string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, RelayStandInHost.OwnerCD, datasetID),
                    "DatasetCD=DS01", "OutputFolderPath=" + output, "OutputFileName=%YYYY%_%UPLOADFILENAME%", "CommandEnable=True", "CommandPath=/bin/cp",
                    "CommandArguments=" + ConvertMethod.String2Base64_UTF8("%DOWNLOADFILEPATH% " + Path.Combine(output, "copied.bin")));
                string statusFile = Path.Combine(host.INIFolder, string.Format(INIDownloadSRV_Status_Dataset.c_FileName, RelayStandInHost.OwnerCD, datasetID));

                host.Start();
                // Waits for the first poll's mark in the status file, and the pause puts more than
                // a second between that poll and the upload's timestamp.
                ServiceHost.WaitFor(() => File.Exists(statusFile) && File.ReadAllText(statusFile).Contains("NextFromTime="), "the first poll sets NextFromTime");
                Thread.Sleep(1100);
                byte[] content = RelayStandInHost.RandomBytes(1024 * 1024 + 4321);
                // true adds the upload as completed; the content is 1048576 + 4321 = 1052897
                // bytes.
                RelayStandInHost.AddUpload(datasetID, "service.bin", content, true, DateTime.UtcNow);

                // copied.bin appears only after both the download and the command have run.
                ServiceHost.WaitFor(() => File.Exists(Path.Combine(output, "copied.bin")), "the download and its command: " + host.Log);
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(output, DateTime.UtcNow.Year + "_service.bin")));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(output, "copied.bin")));
                // The saved instance has to leave the status file once the download is done.
                ServiceHost.WaitFor(() => !File.ReadAllText(statusFile).Contains("SavedInstances="), "the upload leaves the status file");
                // Gives the service time to write its remaining log entries before the log is
                // checked.
                Thread.Sleep(1500);
                Assert.Contains("[290]", host.Log);
                Assert.Contains("[301] 0", host.Log);
                // Splitting on the marker and skipping the first piece counts its occurrences, so
                // exactly one "[100] RunMode:Simple" entry must appear.
                Assert.Single(host.Log.Split(new[] { "[100] RunMode:Simple" }, StringSplitOptions.None).Skip(1));
            }
        }
    }
}
