/*
 * Editor window for the download service's dataset settings; on Shown it lists every dataset of
 * INIDownloadSRV.INIInstance, and each list item's Tag holds the dataset object itself. New, Edit
 * and Remove change that in-memory configuration and the list together. OK writes the
 * configuration with Save and closes, while Cancel closes without calling Save. Every handler sets
 * the wait cursor, reports exceptions through ExceptionMessage and restores the normal cursor in
 * finally, including on early returns.
 */
using System;
using System.Windows.Forms;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.UCS.Relay.Common;

namespace DTSDownloadSetting
{
    public partial class FormMain : FormBase
    {
        /// <summary>
        /// UCS-API 中継クライアント
        /// </summary>
        public INIRelayENV INIRelayENV { get; private set; }

        public FormMain()
        {
            InitializeComponent();

            INIRelayENV = INIRelayENV.GetInstance();
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                //データセット一覧
                foreach (INIDownloadSRV_Setting_Dataset dataset in INIDownloadSRV.INIInstance.INIDownloadSRV_Setting_Datasets)
                {
                    // An exception stops the loop, so the list may show only the datasets added
                    // before it.
                    doAddViewItem(dataset);
                }
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }

        /// <summary>
        /// 同じ企業CD・データセットIDのデータセットが一覧にあるか
        /// </summary>
        public bool FindViewList(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            // Matches on OwnerCD and DatasetID, while the list shows DatasetCD. Each Tag is cast
            // to a dataset, so every item must have been added by doAddViewItem.
            foreach (ListViewItem item in listViewDataset.Items)
            {
                INIDownloadSRV_Setting_Dataset dataset = (INIDownloadSRV_Setting_Dataset)item.Tag;
                if (dataset.OwnerCD == inINIDownloadSRV_Setting_Dataset.OwnerCD && dataset.DatasetID == inINIDownloadSRV_Setting_Dataset.DatasetID)
                {
                    return true;
                }
            }
            return false;
        }

        private ListViewItem doAddViewItem(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            // Cells follow the designer's column order OwnerCD, DatasetCD, DatasetName, Enable;
            // the returned item lets the caller select it.
            ListViewItem item = listViewDataset.Items.Add(inINIDownloadSRV_Setting_Dataset.OwnerCD);
            item.SubItems.Add(inINIDownloadSRV_Setting_Dataset.DatasetCD);
            item.SubItems.Add(inINIDownloadSRV_Setting_Dataset.DatasetName);
            item.SubItems.Add(inINIDownloadSRV_Setting_Dataset.Enable.ToString());
            item.Tag = inINIDownloadSRV_Setting_Dataset;
            return item;
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                using (FormNewDataset form = new FormNewDataset(this))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    // Runs only after the dialog returns OK, adding to the configuration before
                    // the list; Cancel leaves both unchanged.
                    INIDownloadSRV.INIInstance.AddINIDownloadSRV_Setting_Dataset(form.INIDownloadSRV_Setting_Dataset);
                    doAddViewItem(form.INIDownloadSRV_Setting_Dataset).Selected = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // Also reached by double-clicking the list; with nothing selected it just returns.
                if (listViewDataset.SelectedItems.Count == 0)
                {
                    return;
                }
                ListViewItem item = listViewDataset.SelectedItems[0];
                // The dialog gets the Tag object itself, and afterwards only the Enable cell,
                // index 3, is refreshed from the dialog's dataset.
                using (FormDataset form = new FormDataset((INIDownloadSRV_Setting_Dataset)item.Tag))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    //有効
                    item.SubItems[3].Text = form.INIDownloadSRV_Setting_Dataset.Enable.ToString();
                }
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                if (listViewDataset.SelectedItems.Count == 0)
                {
                    return;
                }
                ListViewItem item = listViewDataset.SelectedItems[0];
                // The dataset's two files are deleted on Save.
                INIDownloadSRV.INIInstance.RemoveINIDownloadSRV_Setting_Dataset((INIDownloadSRV_Setting_Dataset)item.Tag);
                // Runs after removal from the configuration, so if that call throws, the item
                // stays in the list.
                listViewDataset.Items.Remove(item);
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // If Save throws, the form stays open with its changes in memory, so the user can
                // retry or cancel.
                INIDownloadSRV.INIInstance.Save();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // Closes without calling Save, so this form does not write the changes made in
                // this session.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception exception)
            {
                ExceptionMessage(exception);
            }
            finally
            {
                SetCursorNormal();
            }
        }
    }
}
