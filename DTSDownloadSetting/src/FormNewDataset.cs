/*
 * Runs a dialog that takes an owner code and a dataset code, checks them locally, then asks the
 * REST service for the dataset and whether it may be downloaded. The OK path runs buttonOK_Click,
 * then doCheckData, then doCheckDataset, then doCheckPermit, then a duplicate check against the
 * main form's list. doCheckPermit reads the OwnerID and DatasetID that doCheckDataset has just
 * stored in INIDownloadSRV_Setting_Dataset, so the two must run in that order. After an OK result
 * the caller reads JsonDataset and INIDownloadSRV_Setting_Dataset from the closed dialog.
 */
using System;
using System.Windows.Forms;

using lorrevia.com.Bridge.Common;

using lorrevia.com.UCS.Rest;

using lorrevia.com.Bridge.Rest;

using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;

namespace DTSDownloadSetting
{
    /// <summary>
    /// 新規データセットダイアログを表すクラスです。
    /// </summary>
    public partial class FormNewDataset : FormBase
    {
        /// <summary>
        /// フォーム画面を取得又は設定します。
        /// </summary>
        public FormMain FormMain { get; private set; }

        /// <summary>
        /// ダウンロードサービスデータセット設定を取得又は設定します。
        /// </summary>
        public INIDownloadSRV_Setting_Dataset INIDownloadSRV_Setting_Dataset { get; private set; }

        /// <summary>
        /// JSONデータセットを取得又は設定します。
        /// </summary>
        public JsonDataset JsonDataset { get; private set; }

        /// <summary>
        /// FormNewDatasetクラスのコンストラクタです。
        /// デザイナ用です。
        /// </summary>
        public FormNewDataset()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FormNewDatasetクラスのコンストラクタです。
        /// </summary>
        /// <param name="inFormMain">フォーム画面</param>
        public FormNewDataset(FormMain inFormMain)
        {
            InitializeComponent();

            // doCheckData relies on this form: its INIRelayENV builds the REST client, and its
            // view list is searched for duplicates.
            FormMain = inFormMain;
        }

        /// <summary>
        /// フォーム画面が初めて表示されたときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormNewDataset_Shown(object sender, EventArgs e)
        {
            this.SetCursorWait();

            try
            {
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        #region ボタンイベント

        /// <summary>
        /// [OK] ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The finally block puts the normal cursor back on every path, whether validation
            // fails, the dialog closes or an exception is caught.
            this.SetCursorWait();

            try
            {
                // When validation fails, doCheckData has already shown the message and moved focus
                // to the bad field, so the dialog just stays open.
                if (!doCheckData())
                {
                    return;
                }

                // DialogResult is set to OK before Close so that the ShowDialog caller sees OK and
                // knows the two result properties are filled.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Exceptions that doCheckData rethrows, such as non-REST errors, are shown here
                // and the dialog stays open.
                ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        /// <summary>
        /// データチェックを行います。
        /// </summary>
        private bool doCheckData()
        {
            // The trimmed text is written back into the box, so the user sees the cleaned value
            // and later checks and the request path use it.
            textBoxOwnerCD.Text = textBoxOwnerCD.Text.Trim();
            if (string.IsNullOrEmpty(textBoxOwnerCD.Text))
            {
                ErrorMessage(2000, labelOwnerCD.Text);
                textBoxOwnerCD.Focus();
                return false;
            }

            string vOwnerCDTarget;
            // Check_All gives back a normalized form of the code in vOwnerCDTarget. Any result
            // other than OK is reported as message 2010. The normalized value replaces the box
            // text.
            if (Code_OwnerCD.Check_All(textBoxOwnerCD.Text, out vOwnerCDTarget) != Code_OwnerCD.CheckResultCode.OK)
            {
                ErrorMessage(2010, labelOwnerCD.Text);
                textBoxOwnerCD.Focus();
                return false;
            }
            Code_OwnerCD.GetID(vOwnerCDTarget);
            textBoxOwnerCD.Text = vOwnerCDTarget;

            // The dataset code is handled like the owner code: it is trimmed, must not be empty
            // (2000), and must pass Check (2010), whose normalized output replaces the text.
            textBoxDatasetCD.Text = textBoxDatasetCD.Text.Trim();
            if (string.IsNullOrEmpty(textBoxDatasetCD.Text))
            {
                ErrorMessage(2000, labelDatasetCD.Text);
                textBoxDatasetCD.Focus();
                return false;
            }

            string vDatasetCDTarget;
            if (Code_DatasetCD.Check(textBoxDatasetCD.Text, out vDatasetCDTarget) != Code_DatasetCD.CheckResultCode.OK)
            {
                ErrorMessage(2010, labelDatasetCD.Text);
                textBoxDatasetCD.Focus();
                return false;
            }
            textBoxDatasetCD.Text = vDatasetCDTarget;

            try
            {
                // A single client serves both requests. The using block disposes it after both
                // checks, and also when either one returns early or throws.
                using (UCSRestClient vUCSRestClient = FormMain.INIRelayENV.GetUCSRestClient())
                {
                    if (!doCheckDataset(vUCSRestClient))
                    {
                        return false;
                    }
                    if (!doCheckPermit(vUCSRestClient))
                    {
                        return false;
                    }
                }
            }
            catch (UCSUnauthorizedException)
            {
                // An unauthorized response shows message 9810. Other BRGRestException errors show
                // 9800 with their text. All other exceptions are rethrown to buttonOK_Click.
                ErrorMessage(9810);
                return false;
            }
            catch (BRGRestException ex)
            {
                ErrorMessage(9800, ex.Message);
                return false;
            }
            catch
            {
                throw;
            }

            // This check uses the setting built by doCheckDataset. A dataset already in the main
            // form's list is refused with message 2200.
            if (FormMain.FindViewList(INIDownloadSRV_Setting_Dataset))
            {
                ErrorMessage(2200);
                textBoxDatasetCD.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// データセットのチェックを行います。
        /// </summary>
        /// <param name="inUCSRestClient">UCS REST クライアントオブジェクト</param>
        /// <returns>true=正常、false=エラー</returns>
        private bool doCheckDataset(UCSRestClient inUCSRestClient)
        {
            // The dataset is looked up by its code through the "cd@" path form, with the owner
            // code turned into an ID by GetID. An owner error maps to 2020 and a dataset-ID error
            // to 2030. Any other failure throws the exception carried in the result.
            UCSResultInfo vUCSResultInfo = inUCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/cd@{1}", Code_OwnerCD.GetID(textBoxOwnerCD.Text), textBoxDatasetCD.Text));
            if (vUCSResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
            {
                if ((Error_Code)vUCSResultInfo.BadRequest_ErrorCD == Error_Code.C9202_OwnerCD)
                {
                    ErrorMessage(2020);
                    textBoxOwnerCD.Focus();
                    return false;
                }
                if ((Error_Code)vUCSResultInfo.BadRequest_ErrorCD == Error_Code.C7002_DatasetID)
                {
                    ErrorMessage(2030);
                    textBoxDatasetCD.Focus();
                    return false;
                }

                throw vUCSResultInfo.UCSBadRequestException;
            }

            // The new setting takes the owner code text and the DatasetID from the service, then
            // copies the code, name, type and storage type. Both properties stay set even if the
            // later checks fail.
            JsonDataset = JsonDataset.GetObject(vUCSResultInfo.Content);
            INIDownloadSRV_Setting_Dataset = new INIDownloadSRV_Setting_Dataset(textBoxOwnerCD.Text, JsonDataset.DatasetID);
            INIDownloadSRV_Setting_Dataset.DatasetCD = JsonDataset.DatasetCD;
            INIDownloadSRV_Setting_Dataset.DatasetName = JsonDataset.DatasetName;
            INIDownloadSRV_Setting_Dataset.DatasetType = JsonDataset.DatasetType;
            INIDownloadSRV_Setting_Dataset.StorageType = JsonDataset.StorageType;

            return true;
        }

        /// <summary>
        /// データセット権限のチェックを行います。
        /// </summary>
        /// <param name="inUCSRestClient">UCS REST クライアントオブジェクト</param>
        /// <returns>true=正常、false=エラー</returns>
        private bool doCheckPermit(UCSRestClient inUCSRestClient)
        {
            // The permission request uses the IDs set by doCheckDataset, not the text boxes. Error
            // codes are mapped the same way as in doCheckDataset.
            UCSResultInfo vUCSResultInfo = inUCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/{1}/Permit", INIDownloadSRV_Setting_Dataset.OwnerID, INIDownloadSRV_Setting_Dataset.DatasetID));
            if (vUCSResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
            {
                if ((Error_Code)vUCSResultInfo.BadRequest_ErrorCD == Error_Code.C9202_OwnerCD)
                {
                    ErrorMessage(2020);
                    textBoxOwnerCD.Focus();
                    return false;
                }
                if ((Error_Code)vUCSResultInfo.BadRequest_ErrorCD == Error_Code.C7002_DatasetID)
                {
                    ErrorMessage(2030);
                    textBoxDatasetCD.Focus();
                    return false;
                }

                throw vUCSResultInfo.UCSBadRequestException;
            }

            JsonDataset_Permit_Result vResult = JsonDataset_Permit_Result.GetObject(vUCSResultInfo.Content);
            // A successful response can still deny access. When AllowDownload is false, message
            // 2100 is shown.
            if (!vResult.AllowDownload)
            {
                ErrorMessage(2100);
                textBoxDatasetCD.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// [取消] ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();

            try
            {
                // The button also carries DialogResult.Cancel, and the form uses it as its
                // CancelButton, so Escape reaches this same result.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        #endregion
    }
}
