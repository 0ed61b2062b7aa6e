using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using DTSDownloadSRV;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Resource;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        private static void WaitFor(Func<bool> inCondition, string inWhat)
        {
            for (int i = 0; i < 600 && !inCondition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(inCondition(), inWhat);
        }

        [Fact]
        public void ServiceDownloadsANewCompletedUploadAndRunsTheCommand()
        {
            Assert.NotEqual(0, RelayStandInHost.Port);
            string ini = DTSEnvironments.Instance.INIFolderInfo.FullName;
            string output = Path.Combine(TestRoot.Path, "service-output");
            string datasetID = RelayStandInHost.ClientDatasetID;
            File.WriteAllText(Path.Combine(ini, INIDownloadSRV.c_FileName), string.Join("\n", "ServiceStartWaitSeconds_Boot=0", "OffsetSeconds=0",
                "CheckEnqueueIntervalMilliSeconds=500", "WorkerThreadIntervalMilliSeconds=100", "DatasetInfos=" + RelayStandInHost.OwnerCD + "," + datasetID, ""));
            File.WriteAllText(Path.Combine(ini, string.Format(INIDownloadSRV_Setting_Dataset.c_FileName, RelayStandInHost.OwnerCD, datasetID)), string.Join("\n",
                "DatasetCD=DS01", "OutputFolderPath=" + output, "OutputFileName=%YYYY%_%UPLOADFILENAME%", "CommandEnable=True", "CommandPath=/bin/cp",
                "CommandArguments=" + lorrevia.com.Bridge.Common.ConvertMethod.String2Base64_UTF8("%DOWNLOADFILEPATH% " + Path.Combine(output, "copied.bin")), ""));
            string statusFile = Path.Combine(ini, string.Format(INIDownloadSRV_Status_Dataset.c_FileName, RelayStandInHost.OwnerCD, datasetID));

            Service1 service = new Service1("DTS", new DTSResource("DTSDownloadSRV"));
            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });
            try
            {
                WaitFor(() => File.Exists(statusFile) && File.ReadAllText(statusFile).Contains("NextFromTime="), "the first poll sets NextFromTime");
                Thread.Sleep(1100);
                byte[] content = RelayStandInHost.RandomBytes(1024 * 1024 + 4321);
                RelayStandInHost.AddUpload(datasetID, "service.bin", content, true, DateTime.UtcNow);

                string downloaded = Path.Combine(output, DateTime.UtcNow.Year + "_service.bin");
                WaitFor(() => File.Exists(Path.Combine(output, "copied.bin")), "the download and its command");
                Assert.Equal(content, File.ReadAllBytes(downloaded));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(output, "copied.bin")));
                WaitFor(() => !File.ReadAllText(statusFile).Contains("SavedInstances="), "the upload leaves the status file");
            }
            finally
            {
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
            }
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(TestRoot.Path, "DTS", "Log"), "DTSDownloadSRV" + "_*.log").Single());
            Assert.Contains("[290]", log);
            Assert.Contains("[301] 0", log);
        }
    }
}
