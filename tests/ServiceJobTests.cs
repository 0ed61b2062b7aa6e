using System;
using System.IO;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Download;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One service under mono-service with a pipeline dataset whose command fails and writes to stderr, a
    /// server-side-encoded dataset whose command writes to stderr, a disabled dataset, and two saved instances
    /// the relay refuses.
    /// </summary>
    public class ServiceJobsFixture : IDisposable
    {
        public ServiceHost Host { get; private set; }
        public string Output { get; private set; }
        public byte[] PipelineContent { get; private set; }

        public ServiceJobsFixture()
        {
            Host = new ServiceHost("jobs");
            Output = Path.Combine(Host.Root, "output");
            string owner = RelayStandInHost.OwnerCD;
            // Zero boot wait and short intervals keep the run well inside WaitFor's limit; each
            // DatasetInfos line names one owner and dataset ID pair.
            Host.WriteINI(INIDownloadSRV.c_FileName, "ServiceStartWaitSeconds_Boot=0", "CheckEnqueueIntervalMilliSeconds=500", "WorkerThreadIntervalMilliSeconds=100",
                "DatasetInfos=" + owner + "," + RelayStandInHost.PipelineDatasetID, "DatasetInfos=" + owner + "," + RelayStandInHost.ServerDatasetID,
                "DatasetInfos=" + owner + "," + RelayStandInHost.ClosedDatasetID);
            // ls on a path that does not exist exits with 2 and writes to stderr, so with only 0
            // accepted the command fails. Command arguments are stored as Base64 of their UTF-8
            // text.
            Host.WriteINI(string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, owner, RelayStandInHost.PipelineDatasetID), "DatasetCD=DS04",
                "OutputFolderPath=" + Output, "OutputFileName=%UPLOADFILENAME%", "CommandEnable=True", "CommandPath=/bin/ls",
                "CommandArguments=" + ConvertMethod.String2Base64_UTF8("/nonexistent-dts-path"), "CommandReturnCodes=0", "CommandCheckStandardErrorOutput=True");
            // The same failing command with no accepted return codes listed; the tests expect this
            // one's failure to be logged as [303] rather than [302].
            Host.WriteINI(string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, owner, RelayStandInHost.ServerDatasetID), "DatasetCD=DS02",
                "OutputFolderPath=" + Output, "OutputFileName=%UPLOADFILENAME%", "CommandEnable=True", "CommandPath=/bin/ls",
                "CommandArguments=" + ConvertMethod.String2Base64_UTF8("/nonexistent-dts-path"), "CommandReturnCodes=", "CommandCheckStandardErrorOutput=True");
            // Enable=False is expected to make the service skip this dataset with a [905] entry
            // naming DS03.
            Host.WriteINI(string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, owner, RelayStandInHost.ClosedDatasetID), "DatasetCD=DS03", "Enable=False");
            // This upload is used only for its ID, which the status file below refers to.
            string closedUploadID = RelayStandInHost.AddUpload(RelayStandInHost.ClosedDatasetID, "closed.bin", new byte[10], true, DateTime.UtcNow.AddHours(-1));
            // Two saved instances on the pipeline dataset, a made-up all-F ID and the closed
            // upload's ID; the tests expect both to be reported at start, as [112] and [111].
            Host.WriteINI(string.Format(INIDownloadSRV_Status_Dataset.c_FileName, owner, RelayStandInHost.PipelineDatasetID),
                "SavedInstances=100,FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF", "SavedInstances=100," + closedUploadID);

            // Just over 1 MiB (1048576 + 99 = 1048675 bytes); both uploads below share this
            // content.
            PipelineContent = RelayStandInHost.RandomBytes(1024 * 1024 + 99);
            // The false argument leaves these uploads in progress, which the test name says must
            // still be downloaded.
            RelayStandInHost.AddUpload(RelayStandInHost.PipelineDatasetID, "pipeline.bin", PipelineContent, false, DateTime.UtcNow);
            RelayStandInHost.AddUpload(RelayStandInHost.ServerDatasetID, "in-progress.bin", PipelineContent, false, DateTime.UtcNow);
            Host.Start();
            // Host.Log rereads the log files on each poll, and the failure message carries the
            // whole log for diagnosis.
            ServiceHost.WaitFor(() => new[] { "[302]", "[303]", "[112]", "[111]", "[905]" }.All(Host.Log.Contains), "every job of the run has ended: " + Host.Log);
        }

        public void Dispose()
        {
            // Runs once, after every test in the class has finished.
            Host.Dispose();
        }
    }

    public class ServiceJobTests : IClassFixture<ServiceJobsFixture>
    {
        private readonly ServiceJobsFixture m_Run;

        public ServiceJobTests(ServiceJobsFixture inRun)
        {
            m_Run = inRun;
        }

        [Fact]
        public void InProgressUploadsAreDownloadedThroughThePipeline()
        {
            // %UPLOADFILENAME% names each output after its upload, so each file must match the
            // content byte for byte.
            Assert.Equal(m_Run.PipelineContent, File.ReadAllBytes(Path.Combine(m_Run.Output, "pipeline.bin")));
            Assert.Equal(m_Run.PipelineContent, File.ReadAllBytes(Path.Combine(m_Run.Output, "in-progress.bin")));
        }

        [Fact]
        public void CommandFailuresAreLoggedByExitCodeAndByStandardError()
        {
            // Exit code 2 from ls appears under both failure codes, and [301], the code
            // ServiceTests sees for a successful command, must not appear.
            Assert.Contains("[302] 2", m_Run.Host.Log);
            Assert.Contains("[303] 2", m_Run.Host.Log);
            Assert.DoesNotContain("[301]", m_Run.Host.Log);
        }

        [Fact]
        public void SavedInstancesAreCheckedAtStartAndDisabledDatasetsSkipped()
        {
            Assert.Contains("[112] RunMode:Simple", m_Run.Host.Log);
            Assert.Contains("[111] RunMode:Simple", m_Run.Host.Log);
            Assert.Contains("[905] DatasetCD:DS03", m_Run.Host.Log);
            // Neither the disabled dataset nor the saved instance pointing at its upload may
            // produce closed.bin.
            Assert.False(File.Exists(Path.Combine(m_Run.Output, "closed.bin")));
        }
    }
}
