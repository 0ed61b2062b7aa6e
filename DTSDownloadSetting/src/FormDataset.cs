/*
 * Lets the user edit one dataset's download settings held in the object passed to the constructor.
 * Shown copies that object's values into the controls, and checkBoxUseCommand switches the command
 * controls on or off. The output-path and argument buttons validate the inputs and preview results
 * through DTSDownloadFunc, using the current UTC time and a placeholder upload file name. OK runs
 * doCheckData, which checks the output path, then the bandwidth, then the command. Only when all
 * pass does OK write the control values back into that same object and close with DialogResult.OK;
 * Cancel closes without writing anything.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Download;
using lorrevia.com.DTS.Json;

namespace DTSDownloadSetting
{
    public partial class FormDataset : FormBase
    {
        /// <summary>
        /// Indices passed to tabControl1.SelectTab, which counts pages in the order they were added
        /// to the tab control (Output File, Performance, Command), not by their TabIndex
        /// properties, where Command is 1 and Performance is 2.
        /// </summary>
        int c_Tab_OutputFile = 0;
        int c_Tab_Performance = 1;
        int c_Tab_Command = 2;
        /// <summary>
        /// Placeholder upload file name handed to DTSDownloadFunc so the path and argument previews
        /// can be built without a real download.
        /// </summary>
        const string c_DummyUploadFileName = "UploadFile.dat";   //ファイル作成チェック用

        /// <summary>
        /// INIファイルのDTSDownload内容
        /// </summary>
        public INIDownloadSRV_Setting_Dataset INIDownloadSRV_Setting_Dataset { get; private set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public FormDataset(INIDownloadSRV_Setting_Dataset inINIDownloadSRV_Setting_Dataset)
        {
            // Controls are created here but stay empty until FormDataset_Shown fills them from the
            // settings object stored below.
            InitializeComponent();

            //初期化
            INIDownloadSRV_Setting_Dataset = inINIDownloadSRV_Setting_Dataset;
        }

        /// <summary>
        /// フォーム　ロード　イベント
        /// </summary>
        private void FormDataset_Load(object sender, EventArgs e)
        {
            // The try block is empty, so Load only switches the cursor to waiting and back.
            SetCursorWait();
            try
            {
            }
            finally
            {
                SetCursorNormal();
            }
        }

        /// <summary>
        /// フォーム　シヨン　イベント
        /// </summary>
        private void FormDataset_Shown(object sender, EventArgs e)
        {
            // Loading happens here, after the form is visible, and any exception is reported by
            // ExceptionMessage while the form stays open with whatever fields were already filled.
            SetCursorWait();
            try
            {
                //テキスト
                textBoxOwnerCD.Text = INIDownloadSRV_Setting_Dataset.OwnerCD;
                textBoxDatasetCD.Text = INIDownloadSRV_Setting_Dataset.DatasetCD;
                textBoxDatasetName.Text = INIDownloadSRV_Setting_Dataset.DatasetName;
                // JMA_CACHE shows the bare type name, and every other type gets an S3 suffix; a
                // type named X would display as "X[Amazon S3]".
                if (INIDownloadSRV_Setting_Dataset.DatasetType == DatasetTypeCode.JMA_CACHE)
                {
                    textBoxDatasetType.Text = INIDownloadSRV_Setting_Dataset.DatasetType.ToString();
                }
                else
                {
                    StringBuilder fSB = new StringBuilder(INIDownloadSRV_Setting_Dataset.DatasetType.ToString());
                    fSB.Append("[");
                    fSB.Append("Amazon S3");
                    fSB.Append("]");
                    textBoxDatasetType.Text = fSB.ToString();
                }
                //有効
                checkBoxEnable.Checked = INIDownloadSRV_Setting_Dataset.Enable;
                //出力ファイルパス
                textBoxFolderPath.Text = INIDownloadSRV_Setting_Dataset.OutputFolderPath;
                textBoxFileName.Text = INIDownloadSRV_Setting_Dataset.OutputFileName;
                checkBoxRewrite.Checked = INIDownloadSRV_Setting_Dataset.Rewrite;
                // The output folder browser starts at the stored folder only when one is set;
                // folderBrowserDialog2 is never seeded this way.
                if (!string.IsNullOrEmpty(textBoxFolderPath.Text))
                {
                    folderBrowserDialog1.SelectedPath = textBoxFolderPath.Text;
                }
                //コマンド情報
                checkBoxUseCommand.Checked = INIDownloadSRV_Setting_Dataset.CommandEnable;
                textBoxCommandPath.Text = INIDownloadSRV_Setting_Dataset.CommandPath;
                textBoxCommandArguments.Text = INIDownloadSRV_Setting_Dataset.CommandArguments;
                textBoxWorkingDirectoryPath.Text = INIDownloadSRV_Setting_Dataset.CommandWorkingDirectoryPath;
                textBoxAcceptReturnCDs.Text = INIDownloadSRV_Setting_Dataset.CommandReturnCodesString;
                //ネットワーク帯域
                if (!INIDownloadSRV_Setting_Dataset.NetworkBandwidthMbps.HasValue)
                {
                    // A null stored bandwidth falls back to the INI default; the combo box accepts
                    // free text, so the value need not be one of its listed items.
                    comboBoxBandwidth.Text = INIDownload.INIInstance.Default_NetworkBandwidthMbps.ToString();
                }
                else
                {
                    comboBoxBandwidth.Text = INIDownloadSRV_Setting_Dataset.NetworkBandwidthMbps.Value.ToString();
                }
                //転送速度向上
                if (INIDownloadSRV_Setting_Dataset.DatasetType == DatasetTypeCode.JMA_CACHE)
                {
                    // For JMA_CACHE the acceleration box is forced off and locked, and because
                    // buttonOK_Click saves its Checked state, such datasets are always saved with
                    // TransferAcceleration false.
                    checkBoxTransferAcceleration.Enabled = false;
                    checkBoxTransferAcceleration.Checked = false;
                }
                else
                {
                    checkBoxTransferAcceleration.Enabled = true;
                    checkBoxTransferAcceleration.Checked = INIDownloadSRV_Setting_Dataset.TransferAcceleration;
                }

                //OKボタンにフォーカス
                buttonOK.Focus();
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
        /// チェック　ボックス　ユーズ　コマンド　チェンジド　イベント
        /// </summary>
        private void checkBoxUseCommand_CheckedChanged(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // textBoxCommandPath.Enabled is set first and then serves as the single source
                // that every other command control copies; checkBoxUseCommand itself always stays
                // enabled.
                if (checkBoxUseCommand.Checked)
                {
                    textBoxCommandPath.Enabled = true;
                }
                else
                {
                    textBoxCommandPath.Enabled = false;
                }
                labelCommandPath.Enabled = textBoxCommandPath.Enabled;
                buttonCommandPath.Enabled = textBoxCommandPath.Enabled;
                labelCommandArguments.Enabled = textBoxCommandPath.Enabled;
                textBoxCommandArguments.Enabled = textBoxCommandPath.Enabled;
                buttonCommandArguments.Enabled = textBoxCommandPath.Enabled;

                labelWorkingDirectoryPath.Enabled = textBoxCommandPath.Enabled;
                textBoxWorkingDirectoryPath.Enabled = textBoxCommandPath.Enabled;
                buttonWorkingDirectoryPath.Enabled = textBoxCommandPath.Enabled;

                labelAcceptReturnCDs.Enabled = textBoxCommandPath.Enabled;
                textBoxAcceptReturnCDs.Enabled = textBoxCommandPath.Enabled;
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
        /// ボタン　フォルダー　パス　クリック　イベント
        /// </summary>
        private void buttonFolderPath_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                folderBrowserDialog1.Description = "Select Output Folder";
                folderBrowserDialog1.ShowNewFolderButton = true;
                // Any result other than OK leaves the folder text box unchanged.
                if (folderBrowserDialog1.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                textBoxFolderPath.Text = folderBrowserDialog1.SelectedPath;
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
        /// ボタン　コマンド　パス　クリック　イベント
        /// </summary>
        private void buttonCommandPath_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // FileName is cleared so the dialog opens with no preselected name, and
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes.
                openFileDialog1.FileName = "";
                openFileDialog1.Filter = "Command file (*.exe;*.bat;*.cmd)|*.exe;*.bat;*.cmd|All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Title = "Select Command File";

                // Only Cancel aborts; any other result copies the chosen file name into the
                // command path.
                if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
                textBoxCommandPath.Text = openFileDialog1.FileName;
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
        /// ボタン　ワーキング　ディレクトリー　パス　クリック　イベント
        /// </summary>
        private void buttonWorkingDirectoryPath_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // Uses its own dialog, separate from the output folder browser, and starts
                // wherever the dialog last was rather than at the text box value.
                folderBrowserDialog2.Description = "Select Working Directory";
                folderBrowserDialog2.ShowNewFolderButton = true;
                if (folderBrowserDialog2.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                textBoxWorkingDirectoryPath.Text = folderBrowserDialog2.SelectedPath;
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
        /// ボタン　ファイル　パス　クリック　イベント
        /// </summary>
        private void buttonFilePath_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                //出力ファイルパスのチェック
                if (!doCheckOutputFilePath())
                {
                    return;
                }
                //出力ファイルのパスを表示
                tabControl1.SelectTab(c_Tab_OutputFile);
                // The preview is built for the current UTC time, so any time-dependent parts of
                // the folder or file name resolve to now and not to a real download time.
                string fOutputFilePath = DTSDownloadFunc.GetDownloadFilePath(UTCDateTime.NowDateTime, textBoxFolderPath.Text, textBoxFileName.Text, c_DummyUploadFileName);
                InformationMessage(3000, fOutputFilePath);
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
        /// 出力ファイルパスのチェック
        /// </summary>
        /// <returns></returns>
        private bool doCheckOutputFilePath()
        {
            //出力ファイルパス-フォルダーパス
            textBoxFolderPath.Text = textBoxFolderPath.Text.Trim();
            // The trimmed value is written back into the text box, so whatever is later saved on
            // OK is already trimmed.
            if (string.IsNullOrEmpty(textBoxFolderPath.Text))
            {
                tabControl1.SelectTab(c_Tab_OutputFile);
                ErrorMessage(2000, labelFolderPath.Text);
                textBoxFolderPath.Focus();
                return false;
            }
            // The folder check accepts OK or TASKPATH_SECCESS; any other code is shown by its enum
            // name with message 2090, and the file name is not examined at all.
            CheckPathResultCode checkPathResultCode = FileControl.CheckFolderPath(textBoxFolderPath.Text);
            switch (checkPathResultCode)
            {
                case CheckPathResultCode.OK:
                case CheckPathResultCode.TASKPATH_SECCESS:
                    //出力ファイルパス-ファイル名
                    textBoxFileName.Text = textBoxFileName.Text.Trim();
                    if (string.IsNullOrEmpty(textBoxFileName.Text))
                    {
                        tabControl1.SelectTab(c_Tab_OutputFile);
                        ErrorMessage(2000, labelFileName.Text);
                        textBoxFileName.Focus();
                        return false;
                    }
                    // The combined folder and file path gets the same two accepted codes; other
                    // codes are reported by name with message 2091 and focus moves to the file
                    // name.
                    CheckPathResultCode checkFilePathResultCode = FileControl.CheckFilePath(textBoxFolderPath.Text, textBoxFileName.Text);
                    switch (checkFilePathResultCode)
                    {
                        case CheckPathResultCode.OK:
                        case CheckPathResultCode.TASKPATH_SECCESS:
                            break;
                        default:
                            tabControl1.SelectTab(c_Tab_OutputFile);
                            ErrorMessage(2091, checkFilePathResultCode.ToString());
                            textBoxFileName.Focus();
                            return false;
                    }
                    break;
                default:
                    tabControl1.SelectTab(c_Tab_OutputFile);
                    ErrorMessage(2090, checkPathResultCode.ToString());
                    textBoxFolderPath.Focus();
                    return false;
            }
            return true;
        }

        /// <summary>
        /// ボタン　コマンド　アスギュミント　クリック　イベント
        /// </summary>
        private void buttonCommandArguments_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // An empty argument text gets only information message 3020 and skips the output
                // path check, so no error is shown in that case.
                textBoxCommandArguments.Text = textBoxCommandArguments.Text.Trim();
                //コマンド引数が空の場合
                if (string.IsNullOrEmpty(textBoxCommandArguments.Text))
                {
                    tabControl1.SelectTab(c_Tab_Command);
                    InformationMessage(3020);
                    return;
                }
                //出力ファイルパスのチェック
                if (!doCheckOutputFilePath())
                {
                    return;
                }
                string fCommandArguments = DTSDownloadFunc.GetCommandArguments(UTCDateTime.NowDateTime, textBoxCommandArguments.Text, textBoxFolderPath.Text, textBoxFileName.Text, c_DummyUploadFileName);
                tabControl1.SelectTab(c_Tab_Command);
                InformationMessage(3010, fCommandArguments);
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
        /// ボタン　ＯＫ　クリック　イベント
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // If validation fails, none of the settings below are written and the dialog stays
                // open.
                if (!doCheckData())
                {
                    return;
                }
                //設定
                INIDownloadSRV_Setting_Dataset.Enable = checkBoxEnable.Checked;
                INIDownloadSRV_Setting_Dataset.OutputFolderPath = textBoxFolderPath.Text;
                INIDownloadSRV_Setting_Dataset.OutputFileName = textBoxFileName.Text;
                INIDownloadSRV_Setting_Dataset.Rewrite = checkBoxRewrite.Checked;
                //コマンド情報
                INIDownloadSRV_Setting_Dataset.CommandEnable = checkBoxUseCommand.Checked;
                // When the command is off, path, arguments and return codes are stored as empty
                // strings; otherwise all four command fields are copied from their already-trimmed
                // text boxes.
                if (!INIDownloadSRV_Setting_Dataset.CommandEnable)
                {
                    INIDownloadSRV_Setting_Dataset.CommandPath = string.Empty;
                    INIDownloadSRV_Setting_Dataset.CommandArguments = string.Empty;
                    INIDownloadSRV_Setting_Dataset.CommandReturnCodesString = string.Empty;
                }
                else
                {
                    INIDownloadSRV_Setting_Dataset.CommandPath = textBoxCommandPath.Text;
                    INIDownloadSRV_Setting_Dataset.CommandArguments = textBoxCommandArguments.Text;
                    INIDownloadSRV_Setting_Dataset.CommandWorkingDirectoryPath = textBoxWorkingDirectoryPath.Text;
                    INIDownloadSRV_Setting_Dataset.CommandReturnCodesString = textBoxAcceptReturnCDs.Text;
                }
                //ネットワーク帯域
                INIDownloadSRV_Setting_Dataset.NetworkBandwidthMbps = int.Parse(comboBoxBandwidth.Text);
                //転送速度向上
                INIDownloadSRV_Setting_Dataset.TransferAcceleration = checkBoxTransferAcceleration.Checked;
                //OKの場合
                DialogResult = DialogResult.OK;
                // Because the settings object is the caller's own instance, the values written
                // above are what the caller sees after the dialog returns OK.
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

        /// <summary>
        /// データのチェック
        /// </summary>
        /// <returns></returns>
        private bool doCheckData()
        {
            //出力ファイルパスのチェック
            if (!doCheckOutputFilePath())
            {
                // Checks run in a fixed order and stop at the first failure, so only one error
                // message appears per OK press, starting from the Output File tab.
                return false;
            }
            //ネットワーク帯域
            if (!doCheckPerformance())
            {
                return false;
            }
            //コマンド設定
            if (!doCheckCommand())
            {
                return false;
            }
            //推奨外
            if (checkBoxUseCommand.Checked && string.IsNullOrEmpty(textBoxAcceptReturnCDs.Text))
            {
                // Using a command with no accepted return codes is allowed only after a warning;
                // OK continues saving, while Cancel returns to the Command tab with focus on the
                // command path.
                if (ResultMessage(MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, 2050) == DialogResult.Cancel)
                {
                    tabControl1.SelectTab(c_Tab_Command);
                    textBoxCommandPath.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ネットワーク帯域のチェック
        /// </summary>
        private bool doCheckPerformance()
        {
            // Trimmed text is written back into the combo box so the later int.Parse in
            // buttonOK_Click reads exactly what passed here.
            comboBoxBandwidth.Text = comboBoxBandwidth.Text.Trim();
            if (string.IsNullOrEmpty(comboBoxBandwidth.Text))
            {
                tabControl1.SelectTab(c_Tab_Performance);
                ErrorMessage(2000, labelBandwidth.Text);
                comboBoxBandwidth.Focus();
                return false;
            }
            int fNetworkBandwidth;
            if (!int.TryParse(comboBoxBandwidth.Text, out fNetworkBandwidth))
            {
                tabControl1.SelectTab(c_Tab_Performance);
                ErrorMessage(2010, labelBandwidth.Text);
                comboBoxBandwidth.Focus();
                return false;
            }
            // The lower bound of 8 is fixed in code while the upper bound comes from
            // INIDTSEnvironments; both failures use message 2060 with the maximum as its argument.
            if (fNetworkBandwidth < 8)
            {
                tabControl1.SelectTab(c_Tab_Performance);
                ErrorMessage(2060, labelBandwidth.Text, INIDTSEnvironments.INIInstance.MaximumNetworkBandwidthMbps.ToString());
                comboBoxBandwidth.Focus();
                return false;
            }
            if (fNetworkBandwidth > INIDTSEnvironments.INIInstance.MaximumNetworkBandwidthMbps)
            {
                tabControl1.SelectTab(c_Tab_Performance);
                ErrorMessage(2060, labelBandwidth.Text, INIDTSEnvironments.INIInstance.MaximumNetworkBandwidthMbps.ToString());
                comboBoxBandwidth.Focus();
                return false;
            }
            // Integer division tests for a multiple of 8: for 20, 20 / 8 = 2 and 2 * 8 = 16, which
            // is not 20, so error 2070; for 24, 3 * 8 = 24 and the value passes.
            int fByte = fNetworkBandwidth / 8;
            if (fNetworkBandwidth != fByte * 8)
            {
                tabControl1.SelectTab(c_Tab_Performance);
                ErrorMessage(2070, labelBandwidth.Text);
                comboBoxBandwidth.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// コマンド設定のチェック
        /// </summary>
        private bool doCheckCommand()
        {
            // All four command fields are trimmed before the Use Command test, so they are written
            // back trimmed even when the command is off.
            textBoxCommandPath.Text = textBoxCommandPath.Text.Trim();
            textBoxCommandArguments.Text = textBoxCommandArguments.Text.Trim();
            textBoxWorkingDirectoryPath.Text = textBoxWorkingDirectoryPath.Text.Trim();
            textBoxAcceptReturnCDs.Text = textBoxAcceptReturnCDs.Text.Trim();
            if (!checkBoxUseCommand.Checked)
            {
                return true;
            }
            //コマンド　パス
            if (string.IsNullOrEmpty(textBoxCommandPath.Text))
            {
                tabControl1.SelectTab(c_Tab_Command);
                ErrorMessage(2000, labelCommandPath.Text);
                textBoxCommandPath.Focus();
                return false;
            }
            FileInfo fFileInfo;
            // Unlike the output path checks, only CheckPathResultCode.OK is accepted here, and the
            // file must also exist (message 2040).
            CheckPathResultCode checkPathResultCode = FileControl.CheckFilePath(textBoxCommandPath.Text, out fFileInfo);
            if (checkPathResultCode != CheckPathResultCode.OK)
            {
                tabControl1.SelectTab(c_Tab_Command);
                ErrorMessage(2010, labelCommandPath.Text);
                textBoxCommandPath.Focus();
                return false;
            }
            if (!fFileInfo.Exists)
            {
                tabControl1.SelectTab(c_Tab_Command);
                ErrorMessage(2040);
                textBoxCommandPath.Focus();
                return false;
            }
            //ワーキング　ディレクトリー
            if (!string.IsNullOrEmpty(textBoxWorkingDirectoryPath.Text))
            {
                DirectoryInfo fDirectoryInfo;
                checkPathResultCode = FileControl.CheckFolderPath(textBoxWorkingDirectoryPath.Text, out fDirectoryInfo);
                if (checkPathResultCode != CheckPathResultCode.OK)
                {
                    tabControl1.SelectTab(c_Tab_Command);
                    ErrorMessage(2010, labelWorkingDirectoryPath.Text);
                    textBoxWorkingDirectoryPath.Focus();
                    return false;
                }
                if (!fDirectoryInfo.Exists)
                {
                    tabControl1.SelectTab(c_Tab_Command);
                    ErrorMessage(2080);
                    textBoxWorkingDirectoryPath.Focus();
                    return false;
                }
            }
            //カンマのチェック
            StringTable stringTable = new CSV(textBoxAcceptReturnCDs.Text, CSV.StringStyle.Split);
            foreach (string returnCode in stringTable.Items)
            {
                int fReturnCode;
                if (!int.TryParse(returnCode, out fReturnCode))
                {
                    tabControl1.SelectTab(c_Tab_Command);
                    ErrorMessage(2010, labelAcceptReturnCDs.Text);
                    textBoxAcceptReturnCDs.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ボタン　キャンセル　クリック　イベント
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            SetCursorWait();
            try
            {
                // Nothing is written to the settings object here; the designer also makes this the
                // form's CancelButton, so Esc reaches this handler.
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
