using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DTSDownloadSetting;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using Xunit;

namespace Tests
{
    /// <summary>The settings program's forms as FormMain joins them, on Xvfb, against the relay stand-in.</summary>
    public class SettingsProgramTests
    {
        public SettingsProgramTests()
        {
            Assert.NotEqual(0, RelayStandInHost.Port);
        }

        private static string SettingsFile
        {
            // Built from the product's INI folder, so it follows whichever root DTSEnvironments
            // resolves.
            get { return Path.Combine(DTSEnvironments.Instance.INIFolderInfo.FullName, INIDownloadSRV.c_FileName); }
        }

        private static FormScript NewDataset(FormScript inScript, string inOwnerCD, string inDatasetCD, bool inExpectClose)
        {
            // Presses New on FormMain and fills in owner and dataset codes before pressing OK on
            // the new dataset form.
            inScript.Click<FormMain>("buttonNew").On<FormNewDataset>(form =>
            {
                FormScript.Control<TextBox>(form, "textBoxOwnerCD").Text = inOwnerCD;
                FormScript.Control<TextBox>(form, "textBoxDatasetCD").Text = inDatasetCD;
                FormScript.Control<Button>(form, "buttonOK").PerformClick();
            });
            // When the lookup is expected to fail, the dialog is expected to stay open, so Cancel
            // is queued to close it.
            return inExpectClose ? inScript : inScript.Click<FormNewDataset>("buttonCancel");
        }

        private static ListView List(FormMain inForm)
        {
            return FormScript.Control<ListView>(inForm, "listViewDataset");
        }

        private static void Select(FormMain inForm, string inDatasetCD)
        {
            // SubItems[1] is the dataset code column; Single throws unless exactly one row has
            // that code.
            List(inForm).Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == inDatasetCD).Selected = true;
        }

        [Fact]
        public void NewDatasetIsLookedUpOnTheRelayAndListedButCancelSavesNothing()
        {
            // Snapshots the settings file so the test can later prove that Cancel on FormMain
            // saved nothing.
            string before = File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : string.Empty;
            FormScript script = new FormScript();
            // The first DS02 is found and closes the dialog; UNKNOWN and the repeated DS02 are
            // each refused while the dialog stays open.
            NewDataset(script, "OWNER01", "DS02", true);
            NewDataset(script, "OWNER01", "UNKNOWN", false);
            NewDataset(script, "OWNER01", "DS02", false);
            string[] listed = null;
            // Each row's columns are joined with "|" and captured before FormMain's Cancel closes
            // the form.
            script.On<FormMain>(form => listed = List(form).Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray())
                .Click<FormMain>("buttonCancel");
            script.Run(() => new FormMain());

            Assert.Contains("OWNER01|DS02|Server encoded|True", listed);
            // One message per refused attempt, in the order the attempts ran.
            Assert.Equal(new[] { "[2030]", "[2200]" }, script.Messages);
            // The added dataset is kept in memory with the relay's ID and type, even though
            // nothing reached the file.
            INIDownloadSRV_Setting_Dataset added = INIDownloadSRV.INIInstance.INIDownloadSRV_Setting_Datasets.Single(d => d.DatasetCD == "DS02");
            Assert.Equal(RelayStandInHost.ServerDatasetID, added.DatasetID);
            Assert.Equal(lorrevia.com.DTS.Json.DatasetTypeCode.JMA_CACHE, added.DatasetType);
            Assert.Equal(before, File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : string.Empty);
            // Removed so the shared instance does not carry DS02 into other tests.
            INIDownloadSRV.INIInstance.RemoveINIDownloadSRV_Setting_Dataset(added);
        }

        [Fact]
        public void EditWritesValidSettingsIntoTheDatasetAndRefusesABandwidthOffEight()
        {
            // Added only in memory and never saved, so the edits are checked on this object.
            INIDownloadSRV_Setting_Dataset dataset = new INIDownloadSRV_Setting_Dataset("OWNER01", RelayStandInHost.ClientDatasetID) { DatasetCD = "EDIT01" };
            INIDownloadSRV.INIInstance.AddINIDownloadSRV_Setting_Dataset(dataset);
            string folder = Path.Combine(TestRoot.Path, "edited");
            FormScript script = new FormScript()
                .On<FormMain>(form => Select(form, "EDIT01")).Click<FormMain>("buttonEdit")
                .On<FormDataset>(form =>
                {
                    FormScript.Control<TextBox>(form, "textBoxFolderPath").Text = folder;
                    FormScript.Control<TextBox>(form, "textBoxFileName").Text = "%YYYYMMDD%_%UPLOADFILENAME%";
                    // 16 is accepted; the second edit's 12 is expected to be refused as not a
                    // multiple of eight.
                    FormScript.Control<ComboBox>(form, "comboBoxBandwidth").Text = "16";
                    FormScript.Control<CheckBox>(form, "checkBoxUseCommand").Checked = true;
                    FormScript.Control<TextBox>(form, "textBoxCommandPath").Text = "/bin/true";
                    FormScript.Control<TextBox>(form, "textBoxAcceptReturnCDs").Text = "0,1";
                    FormScript.Control<Button>(form, "buttonOK").PerformClick();
                })
                .On<FormMain>(form => Select(form, "EDIT01")).Click<FormMain>("buttonEdit")
                .On<FormDataset>(form =>
                {
                    FormScript.Control<TextBox>(form, "textBoxFolderPath").Text = "/elsewhere";
                    FormScript.Control<ComboBox>(form, "comboBoxBandwidth").Text = "12";
                    FormScript.Control<Button>(form, "buttonOK").PerformClick();
                })
                .Click<FormDataset>("buttonCancel")
                .Click<FormMain>("buttonCancel");
            script.Run(() => new FormMain());
            INIDownloadSRV.INIInstance.RemoveINIDownloadSRV_Setting_Dataset(dataset);

            // The only message must be the bandwidth refusal, [2070].
            Assert.StartsWith("[2070]", Assert.Single(script.Messages));
            // The refused edit changed nothing, so the values from the first edit remain, not
            // "/elsewhere".
            Assert.Equal(folder, dataset.OutputFolderPath);
            Assert.Equal("%YYYYMMDD%_%UPLOADFILENAME%", dataset.OutputFileName);
            Assert.Equal(16, dataset.NetworkBandwidthMbps);
            Assert.True(dataset.CommandEnable);
            Assert.Equal("/bin/true", dataset.CommandPath);
            Assert.Equal("0,1", dataset.CommandReturnCodesString);
        }

        [Fact]
        public void RemoveThenOKDeletesTheDatasetAndItsFiles()
        {
            INIDownloadSRV_Setting_Dataset dataset = new INIDownloadSRV_Setting_Dataset("OWNER01", RelayStandInHost.ClosedDatasetID) { DatasetCD = "REMOVE01" };
            INIDownloadSRV.INIInstance.AddINIDownloadSRV_Setting_Dataset(dataset);
            // Save writes the dataset into the settings file, and AddInstance writes its status
            // file, giving the two files matched below.
            INIDownloadSRV.INIInstance.Save();
            dataset.INIDownloadSRV_Status_Dataset.AddInstance(RunModeCode.Simple, "UPLOAD");
            string[] files = Directory.GetFiles(DTSEnvironments.Instance.INIFolderInfo.FullName, "*_OWNER01_" + RelayStandInHost.ClosedDatasetID + ".ini");
            Assert.Equal(2, files.Length);
            Assert.Contains(RelayStandInHost.ClosedDatasetID, File.ReadAllText(SettingsFile));

            // Remove marks the dataset, and OK on FormMain carries the removal out.
            new FormScript().On<FormMain>(form => Select(form, "REMOVE01")).Click<FormMain>("buttonRemove").Click<FormMain>("buttonOK").Run(() => new FormMain());

            Assert.DoesNotContain(RelayStandInHost.ClosedDatasetID, File.ReadAllText(SettingsFile));
            // Both of the dataset's INI files must be deleted along with its entry in the settings
            // file.
            Assert.All(files, f => Assert.False(File.Exists(f)));
        }
    }
}
