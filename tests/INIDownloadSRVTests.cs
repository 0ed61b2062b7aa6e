/*
 * Checks that INIDownloadSRV keeps per-dataset settings and status across fresh instances, each of
 * which reads the ini files as another process would. Status changes made after Save, such as
 * NextFromTime and the instance list, are seen by a new instance without a second Save. A removed
 * dataset loses its two per-dataset files only if it is still removed when Save runs, and an older
 * instance picks up the change through Refresh.
 */
using System;
using System.IO;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using Xunit;

namespace Tests
{
    public class INIDownloadSRVTests
    {
        /// <summary>
        /// Part of the per-dataset file names that the test later searches for.
        /// </summary>
        private const string c_DatasetID = "FEDCBA9876543210FEDCBA9876543210";

        public INIDownloadSRVTests()
        {
            Assert.NotNull(TestRoot.Path);
        }

        /// <summary>A fresh read of DTSDownloadSRV.ini, as another process would see it.</summary>
        private static INIDownloadSRV NewINIDownloadSRV()
        {
            return (INIDownloadSRV)Activator.CreateInstance(typeof(INIDownloadSRV), true);
        }

        [Fact]
        public void DatasetsAndTheirFilesAreSavedReloadedAndRemoved()
        {
            INIDownloadSRV ini = NewINIDownloadSRV();
            // The dataset count before this test, which the end of the test must match again.
            int datasetCount = ini.INIDownloadSRV_Setting_Datasets.Length;
            INIDownloadSRV_Setting_Dataset dataset = new INIDownloadSRV_Setting_Dataset("INIOWNER", c_DatasetID);
            dataset.DatasetCD = "INI01";
            dataset.OutputFolderPath = "/data/out";
            dataset.CommandReturnCodesString = string.Empty;
            ini.AddINIDownloadSRV_Setting_Dataset(dataset);
            ini.OffsetSeconds = 5;
            ini.Save();

            dataset.INIDownloadSRV_Status_Dataset.NextFromTime = new UTCDateTime(new DateTime(2026, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc));
            dataset.INIDownloadSRV_Status_Dataset.AddInstance(RunModeCode.Pipeline, "UPLOAD1");
            dataset.INIDownloadSRV_Status_Dataset.AddInstance(RunModeCode.Restart, "UPLOAD2");
            // Removing UPLOAD1 leaves only the Restart entry for UPLOAD2.
            dataset.INIDownloadSRV_Status_Dataset.RemoveInstance("UPLOAD1");

            INIDownloadSRV reloaded = NewINIDownloadSRV();
            Assert.Equal(5, reloaded.OffsetSeconds);
            INIDownloadSRV_Setting_Dataset back = reloaded.INIDownloadSRV_Setting_Datasets.Single(d => d.DatasetID == c_DatasetID);
            Assert.Equal("INIOWNER", back.OwnerCD);
            Assert.Equal("INI01", back.DatasetCD);
            Assert.Equal("/data/out", back.OutputFolderPath);
            Assert.Equal(string.Empty, back.CommandReturnCodesString);
            // The milliseconds survive the reload. DateTime equality compares ticks only, so the
            // missing UTC kind on the expected value does not matter.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, 678), back.INIDownloadSRV_Status_Dataset.NextFromTime.DateTime);
            SavedInstance saved = back.INIDownloadSRV_Status_Dataset.SavedInstances.Single();
            Assert.Equal(RunModeCode.Restart, saved.RunMode);
            Assert.Equal("UPLOAD2", saved.UploadID);
            // A changed dataset property marks the owning instance as Updated, and so does a
            // changed flag on the dataset itself.
            back.HttpTimeoutSeconds += 1;
            Assert.True(reloaded.Updated);
            reloaded.Save();
            back.CommandCheckStandardErrorOutput = !back.CommandCheckStandardErrorOutput;
            Assert.True(back.Updated);
            reloaded.Save();

            // Each dataset has two files whose names end in _<owner>_<dataset ID>.ini.
            string[] files = Directory.GetFiles(DTSEnvironments.Instance.INIFolderInfo.FullName, "*_INIOWNER_" + c_DatasetID + ".ini");
            Assert.Equal(2, files.Length);
            // Removed, then added back before the save: it keeps its files and settings.
            reloaded.RemoveINIDownloadSRV_Setting_Dataset(back);
            // A new object with the same owner and ID is added back before Save. The files stay,
            // and the earlier output folder is read back.
            INIDownloadSRV_Setting_Dataset addedBack = new INIDownloadSRV_Setting_Dataset("INIOWNER", c_DatasetID);
            reloaded.AddINIDownloadSRV_Setting_Dataset(addedBack);
            reloaded.Save();
            Assert.All(files, f => Assert.True(File.Exists(f)));
            Assert.Equal("/data/out", NewINIDownloadSRV().INIDownloadSRV_Setting_Datasets.Single(d => d.DatasetID == c_DatasetID).OutputFolderPath);
            // This removal is saved, so both files are deleted and the count returns to where it
            // started.
            reloaded.RemoveINIDownloadSRV_Setting_Dataset(addedBack);
            reloaded.Save();
            Assert.All(files, f => Assert.False(File.Exists(f)));
            Assert.Equal(datasetCount, NewINIDownloadSRV().INIDownloadSRV_Setting_Datasets.Length);
            // The first instance still lists the dataset until it reads the changed file again.
            Assert.True(ini.Refresh());
            // After Refresh reports a change, the first instance lists the original number of
            // datasets.
            Assert.Equal(datasetCount, ini.INIDownloadSRV_Setting_Datasets.Length);
        }
    }
}
