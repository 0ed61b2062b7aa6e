namespace DTSDownloadSetting
{
    partial class FormDataset
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxEnable = new System.Windows.Forms.CheckBox();
            this.groupBoxDataset = new System.Windows.Forms.GroupBox();
            this.textBoxDatasetType = new System.Windows.Forms.TextBox();
            this.labelDatasetType = new System.Windows.Forms.Label();
            this.textBoxOwnerCD = new System.Windows.Forms.TextBox();
            this.labelOwnerCD = new System.Windows.Forms.Label();
            this.textBoxDatasetCD = new System.Windows.Forms.TextBox();
            this.labelDatasetCD = new System.Windows.Forms.Label();
            this.textBoxDatasetName = new System.Windows.Forms.TextBox();
            this.labelDatasetName = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageOutputFile = new System.Windows.Forms.TabPage();
            this.buttonFilePath = new System.Windows.Forms.Button();
            this.checkBoxRewrite = new System.Windows.Forms.CheckBox();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelFileName = new System.Windows.Forms.Label();
            this.buttonFolderPath = new System.Windows.Forms.Button();
            this.textBoxFolderPath = new System.Windows.Forms.TextBox();
            this.labelFolderPath = new System.Windows.Forms.Label();
            this.tabPagePerformance = new System.Windows.Forms.TabPage();
            this.labelMbps = new System.Windows.Forms.Label();
            this.checkBoxTransferAcceleration = new System.Windows.Forms.CheckBox();
            this.comboBoxBandwidth = new System.Windows.Forms.ComboBox();
            this.labelBandwidth = new System.Windows.Forms.Label();
            this.tabPageCommand = new System.Windows.Forms.TabPage();
            this.buttonWorkingDirectoryPath = new System.Windows.Forms.Button();
            this.textBoxWorkingDirectoryPath = new System.Windows.Forms.TextBox();
            this.labelWorkingDirectoryPath = new System.Windows.Forms.Label();
            this.textBoxAcceptReturnCDs = new System.Windows.Forms.TextBox();
            this.labelAcceptReturnCDs = new System.Windows.Forms.Label();
            this.buttonCommandArguments = new System.Windows.Forms.Button();
            this.textBoxCommandArguments = new System.Windows.Forms.TextBox();
            this.labelCommandArguments = new System.Windows.Forms.Label();
            this.buttonCommandPath = new System.Windows.Forms.Button();
            this.textBoxCommandPath = new System.Windows.Forms.TextBox();
            this.labelCommandPath = new System.Windows.Forms.Label();
            this.checkBoxUseCommand = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog2 = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBoxDataset.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageOutputFile.SuspendLayout();
            this.tabPagePerformance.SuspendLayout();
            this.tabPageCommand.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(183, 491);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(264, 491);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // checkBoxEnable
            // 
            this.checkBoxEnable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxEnable.AutoSize = true;
            this.checkBoxEnable.Location = new System.Drawing.Point(12, 495);
            this.checkBoxEnable.Name = "checkBoxEnable";
            this.checkBoxEnable.Size = new System.Drawing.Size(58, 16);
            this.checkBoxEnable.TabIndex = 2;
            this.checkBoxEnable.Text = "Enable";
            this.checkBoxEnable.UseVisualStyleBackColor = true;
            // 
            // groupBoxDataset
            // 
            this.groupBoxDataset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetType);
            this.groupBoxDataset.Controls.Add(this.labelDatasetType);
            this.groupBoxDataset.Controls.Add(this.textBoxOwnerCD);
            this.groupBoxDataset.Controls.Add(this.labelOwnerCD);
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetCD);
            this.groupBoxDataset.Controls.Add(this.labelDatasetCD);
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetName);
            this.groupBoxDataset.Controls.Add(this.labelDatasetName);
            this.groupBoxDataset.Location = new System.Drawing.Point(12, 12);
            this.groupBoxDataset.Name = "groupBoxDataset";
            this.groupBoxDataset.Size = new System.Drawing.Size(327, 202);
            this.groupBoxDataset.TabIndex = 0;
            this.groupBoxDataset.TabStop = false;
            this.groupBoxDataset.Text = "Dataset Information";
            // 
            // textBoxDatasetType
            // 
            this.textBoxDatasetType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetType.Location = new System.Drawing.Point(6, 171);
            this.textBoxDatasetType.Name = "textBoxDatasetType";
            this.textBoxDatasetType.ReadOnly = true;
            this.textBoxDatasetType.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetType.TabIndex = 7;
            this.textBoxDatasetType.TabStop = false;
            // 
            // labelDatasetType
            // 
            this.labelDatasetType.AutoSize = true;
            this.labelDatasetType.Location = new System.Drawing.Point(6, 156);
            this.labelDatasetType.Name = "labelDatasetType";
            this.labelDatasetType.Size = new System.Drawing.Size(74, 12);
            this.labelDatasetType.TabIndex = 6;
            this.labelDatasetType.Text = "Dataset Type";
            // 
            // textBoxOwnerCD
            // 
            this.textBoxOwnerCD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOwnerCD.Location = new System.Drawing.Point(6, 36);
            this.textBoxOwnerCD.Name = "textBoxOwnerCD";
            this.textBoxOwnerCD.ReadOnly = true;
            this.textBoxOwnerCD.Size = new System.Drawing.Size(315, 19);
            this.textBoxOwnerCD.TabIndex = 1;
            this.textBoxOwnerCD.TabStop = false;
            // 
            // labelOwnerCD
            // 
            this.labelOwnerCD.AutoSize = true;
            this.labelOwnerCD.Location = new System.Drawing.Point(7, 21);
            this.labelOwnerCD.Name = "labelOwnerCD";
            this.labelOwnerCD.Size = new System.Drawing.Size(57, 12);
            this.labelOwnerCD.TabIndex = 0;
            this.labelOwnerCD.Text = "Owner CD";
            // 
            // textBoxDatasetCD
            // 
            this.textBoxDatasetCD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetCD.Location = new System.Drawing.Point(6, 81);
            this.textBoxDatasetCD.Name = "textBoxDatasetCD";
            this.textBoxDatasetCD.ReadOnly = true;
            this.textBoxDatasetCD.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetCD.TabIndex = 3;
            this.textBoxDatasetCD.TabStop = false;
            // 
            // labelDatasetCD
            // 
            this.labelDatasetCD.AutoSize = true;
            this.labelDatasetCD.Location = new System.Drawing.Point(7, 66);
            this.labelDatasetCD.Name = "labelDatasetCD";
            this.labelDatasetCD.Size = new System.Drawing.Size(65, 12);
            this.labelDatasetCD.TabIndex = 2;
            this.labelDatasetCD.Text = "Dataset CD";
            // 
            // textBoxDatasetName
            // 
            this.textBoxDatasetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetName.Location = new System.Drawing.Point(6, 126);
            this.textBoxDatasetName.Name = "textBoxDatasetName";
            this.textBoxDatasetName.ReadOnly = true;
            this.textBoxDatasetName.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetName.TabIndex = 5;
            this.textBoxDatasetName.TabStop = false;
            // 
            // labelDatasetName
            // 
            this.labelDatasetName.AutoSize = true;
            this.labelDatasetName.Location = new System.Drawing.Point(7, 111);
            this.labelDatasetName.Name = "labelDatasetName";
            this.labelDatasetName.Size = new System.Drawing.Size(78, 12);
            this.labelDatasetName.TabIndex = 4;
            this.labelDatasetName.Text = "Dataset Name";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPageOutputFile);
            this.tabControl1.Controls.Add(this.tabPagePerformance);
            this.tabControl1.Controls.Add(this.tabPageCommand);
            this.tabControl1.Location = new System.Drawing.Point(12, 220);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(327, 265);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPageOutputFile
            // 
            this.tabPageOutputFile.Controls.Add(this.buttonFilePath);
            this.tabPageOutputFile.Controls.Add(this.checkBoxRewrite);
            this.tabPageOutputFile.Controls.Add(this.textBoxFileName);
            this.tabPageOutputFile.Controls.Add(this.labelFileName);
            this.tabPageOutputFile.Controls.Add(this.buttonFolderPath);
            this.tabPageOutputFile.Controls.Add(this.textBoxFolderPath);
            this.tabPageOutputFile.Controls.Add(this.labelFolderPath);
            this.tabPageOutputFile.Location = new System.Drawing.Point(4, 22);
            this.tabPageOutputFile.Name = "tabPageOutputFile";
            this.tabPageOutputFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOutputFile.Size = new System.Drawing.Size(319, 239);
            this.tabPageOutputFile.TabIndex = 0;
            this.tabPageOutputFile.Text = "Output File";
            this.tabPageOutputFile.UseVisualStyleBackColor = true;
            // 
            // buttonFilePath
            // 
            this.buttonFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFilePath.Location = new System.Drawing.Point(200, 95);
            this.buttonFilePath.Name = "buttonFilePath";
            this.buttonFilePath.Size = new System.Drawing.Size(113, 23);
            this.buttonFilePath.TabIndex = 5;
            this.buttonFilePath.Text = "Show File Path";
            this.buttonFilePath.UseVisualStyleBackColor = true;
            this.buttonFilePath.Click += new System.EventHandler(this.buttonFilePath_Click);
            // 
            // checkBoxRewrite
            // 
            this.checkBoxRewrite.AutoSize = true;
            this.checkBoxRewrite.Location = new System.Drawing.Point(13, 105);
            this.checkBoxRewrite.Name = "checkBoxRewrite";
            this.checkBoxRewrite.Size = new System.Drawing.Size(63, 16);
            this.checkBoxRewrite.TabIndex = 6;
            this.checkBoxRewrite.Text = "Rewrite";
            this.checkBoxRewrite.UseVisualStyleBackColor = true;
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFileName.Location = new System.Drawing.Point(8, 70);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(305, 19);
            this.textBoxFileName.TabIndex = 4;
            // 
            // labelFileName
            // 
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new System.Drawing.Point(6, 54);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(57, 12);
            this.labelFileName.TabIndex = 3;
            this.labelFileName.Text = "File Name";
            // 
            // buttonFolderPath
            // 
            this.buttonFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFolderPath.Location = new System.Drawing.Point(261, 26);
            this.buttonFolderPath.Name = "buttonFolderPath";
            this.buttonFolderPath.Size = new System.Drawing.Size(52, 23);
            this.buttonFolderPath.TabIndex = 2;
            this.buttonFolderPath.Text = "Ref...";
            this.buttonFolderPath.UseVisualStyleBackColor = true;
            this.buttonFolderPath.Click += new System.EventHandler(this.buttonFolderPath_Click);
            // 
            // textBoxFolderPath
            // 
            this.textBoxFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFolderPath.Location = new System.Drawing.Point(6, 28);
            this.textBoxFolderPath.Name = "textBoxFolderPath";
            this.textBoxFolderPath.Size = new System.Drawing.Size(247, 19);
            this.textBoxFolderPath.TabIndex = 1;
            // 
            // labelFolderPath
            // 
            this.labelFolderPath.AutoSize = true;
            this.labelFolderPath.Location = new System.Drawing.Point(7, 12);
            this.labelFolderPath.Name = "labelFolderPath";
            this.labelFolderPath.Size = new System.Drawing.Size(64, 12);
            this.labelFolderPath.TabIndex = 0;
            this.labelFolderPath.Text = "Folder Path";
            // 
            // tabPagePerformance
            // 
            this.tabPagePerformance.Controls.Add(this.labelMbps);
            this.tabPagePerformance.Controls.Add(this.checkBoxTransferAcceleration);
            this.tabPagePerformance.Controls.Add(this.comboBoxBandwidth);
            this.tabPagePerformance.Controls.Add(this.labelBandwidth);
            this.tabPagePerformance.Location = new System.Drawing.Point(4, 22);
            this.tabPagePerformance.Name = "tabPagePerformance";
            this.tabPagePerformance.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePerformance.Size = new System.Drawing.Size(319, 209);
            this.tabPagePerformance.TabIndex = 2;
            this.tabPagePerformance.Text = "Performance";
            this.tabPagePerformance.UseVisualStyleBackColor = true;
            // 
            // labelMbps
            // 
            this.labelMbps.AutoSize = true;
            this.labelMbps.Location = new System.Drawing.Point(124, 35);
            this.labelMbps.Name = "labelMbps";
            this.labelMbps.Size = new System.Drawing.Size(32, 12);
            this.labelMbps.TabIndex = 2;
            this.labelMbps.Text = "Mbps";
            // 
            // checkBoxTransferAcceleration
            // 
            this.checkBoxTransferAcceleration.AutoSize = true;
            this.checkBoxTransferAcceleration.Location = new System.Drawing.Point(9, 69);
            this.checkBoxTransferAcceleration.Name = "checkBoxTransferAcceleration";
            this.checkBoxTransferAcceleration.Size = new System.Drawing.Size(135, 16);
            this.checkBoxTransferAcceleration.TabIndex = 4;
            this.checkBoxTransferAcceleration.Text = "Transfer Acceleration";
            this.checkBoxTransferAcceleration.UseVisualStyleBackColor = true;
            // 
            // comboBoxBandwidth
            // 
            this.comboBoxBandwidth.FormattingEnabled = true;
            this.comboBoxBandwidth.Items.AddRange(new object[] {
            "8",
            "16",
            "32",
            "64",
            "128",
            "256",
            "512",
            "1024"});
            this.comboBoxBandwidth.Location = new System.Drawing.Point(9, 32);
            this.comboBoxBandwidth.Name = "comboBoxBandwidth";
            this.comboBoxBandwidth.Size = new System.Drawing.Size(109, 20);
            this.comboBoxBandwidth.TabIndex = 1;
            // 
            // labelBandwidth
            // 
            this.labelBandwidth.AutoSize = true;
            this.labelBandwidth.Location = new System.Drawing.Point(7, 16);
            this.labelBandwidth.Name = "labelBandwidth";
            this.labelBandwidth.Size = new System.Drawing.Size(181, 12);
            this.labelBandwidth.TabIndex = 0;
            this.labelBandwidth.Text = "Network Bandwidth Average Level";
            // 
            // tabPageCommand
            // 
            this.tabPageCommand.Controls.Add(this.buttonWorkingDirectoryPath);
            this.tabPageCommand.Controls.Add(this.textBoxWorkingDirectoryPath);
            this.tabPageCommand.Controls.Add(this.labelWorkingDirectoryPath);
            this.tabPageCommand.Controls.Add(this.textBoxAcceptReturnCDs);
            this.tabPageCommand.Controls.Add(this.labelAcceptReturnCDs);
            this.tabPageCommand.Controls.Add(this.buttonCommandArguments);
            this.tabPageCommand.Controls.Add(this.textBoxCommandArguments);
            this.tabPageCommand.Controls.Add(this.labelCommandArguments);
            this.tabPageCommand.Controls.Add(this.buttonCommandPath);
            this.tabPageCommand.Controls.Add(this.textBoxCommandPath);
            this.tabPageCommand.Controls.Add(this.labelCommandPath);
            this.tabPageCommand.Controls.Add(this.checkBoxUseCommand);
            this.tabPageCommand.Location = new System.Drawing.Point(4, 22);
            this.tabPageCommand.Name = "tabPageCommand";
            this.tabPageCommand.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCommand.Size = new System.Drawing.Size(319, 239);
            this.tabPageCommand.TabIndex = 1;
            this.tabPageCommand.Text = "Command";
            this.tabPageCommand.UseVisualStyleBackColor = true;
            // 
            // buttonWorkingDirectoryPath
            // 
            this.buttonWorkingDirectoryPath.Location = new System.Drawing.Point(261, 157);
            this.buttonWorkingDirectoryPath.Name = "buttonWorkingDirectoryPath";
            this.buttonWorkingDirectoryPath.Size = new System.Drawing.Size(52, 23);
            this.buttonWorkingDirectoryPath.TabIndex = 9;
            this.buttonWorkingDirectoryPath.Text = "Ref...";
            this.buttonWorkingDirectoryPath.UseVisualStyleBackColor = true;
            this.buttonWorkingDirectoryPath.Click += new System.EventHandler(this.buttonWorkingDirectoryPath_Click);
            // 
            // textBoxWorkingDirectoryPath
            // 
            this.textBoxWorkingDirectoryPath.Location = new System.Drawing.Point(6, 159);
            this.textBoxWorkingDirectoryPath.Name = "textBoxWorkingDirectoryPath";
            this.textBoxWorkingDirectoryPath.Size = new System.Drawing.Size(249, 19);
            this.textBoxWorkingDirectoryPath.TabIndex = 8;
            // 
            // labelWorkingDirectoryPath
            // 
            this.labelWorkingDirectoryPath.AutoSize = true;
            this.labelWorkingDirectoryPath.Location = new System.Drawing.Point(7, 144);
            this.labelWorkingDirectoryPath.Name = "labelWorkingDirectoryPath";
            this.labelWorkingDirectoryPath.Size = new System.Drawing.Size(123, 12);
            this.labelWorkingDirectoryPath.TabIndex = 7;
            this.labelWorkingDirectoryPath.Text = "Working Directory Path";
            // 
            // textBoxAcceptReturnCDs
            // 
            this.textBoxAcceptReturnCDs.Location = new System.Drawing.Point(6, 205);
            this.textBoxAcceptReturnCDs.Name = "textBoxAcceptReturnCDs";
            this.textBoxAcceptReturnCDs.Size = new System.Drawing.Size(304, 19);
            this.textBoxAcceptReturnCDs.TabIndex = 11;
            // 
            // labelAcceptReturnCDs
            // 
            this.labelAcceptReturnCDs.AutoSize = true;
            this.labelAcceptReturnCDs.Location = new System.Drawing.Point(7, 189);
            this.labelAcceptReturnCDs.Name = "labelAcceptReturnCDs";
            this.labelAcceptReturnCDs.Size = new System.Drawing.Size(115, 12);
            this.labelAcceptReturnCDs.TabIndex = 10;
            this.labelAcceptReturnCDs.Text = "Accept Return Codes";
            // 
            // buttonCommandArguments
            // 
            this.buttonCommandArguments.Location = new System.Drawing.Point(199, 127);
            this.buttonCommandArguments.Name = "buttonCommandArguments";
            this.buttonCommandArguments.Size = new System.Drawing.Size(113, 23);
            this.buttonCommandArguments.TabIndex = 6;
            this.buttonCommandArguments.Text = "Show Arguments";
            this.buttonCommandArguments.UseVisualStyleBackColor = true;
            this.buttonCommandArguments.Click += new System.EventHandler(this.buttonCommandArguments_Click);
            // 
            // textBoxCommandArguments
            // 
            this.textBoxCommandArguments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCommandArguments.Location = new System.Drawing.Point(7, 102);
            this.textBoxCommandArguments.Name = "textBoxCommandArguments";
            this.textBoxCommandArguments.Size = new System.Drawing.Size(306, 19);
            this.textBoxCommandArguments.TabIndex = 5;
            // 
            // labelCommandArguments
            // 
            this.labelCommandArguments.AutoSize = true;
            this.labelCommandArguments.Location = new System.Drawing.Point(7, 87);
            this.labelCommandArguments.Name = "labelCommandArguments";
            this.labelCommandArguments.Size = new System.Drawing.Size(114, 12);
            this.labelCommandArguments.TabIndex = 4;
            this.labelCommandArguments.Text = "Command Arguments";
            // 
            // buttonCommandPath
            // 
            this.buttonCommandPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCommandPath.Location = new System.Drawing.Point(261, 55);
            this.buttonCommandPath.Name = "buttonCommandPath";
            this.buttonCommandPath.Size = new System.Drawing.Size(52, 23);
            this.buttonCommandPath.TabIndex = 3;
            this.buttonCommandPath.Text = "Ref...";
            this.buttonCommandPath.UseVisualStyleBackColor = true;
            this.buttonCommandPath.Click += new System.EventHandler(this.buttonCommandPath_Click);
            // 
            // textBoxCommandPath
            // 
            this.textBoxCommandPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCommandPath.Location = new System.Drawing.Point(6, 57);
            this.textBoxCommandPath.Name = "textBoxCommandPath";
            this.textBoxCommandPath.Size = new System.Drawing.Size(249, 19);
            this.textBoxCommandPath.TabIndex = 2;
            // 
            // labelCommandPath
            // 
            this.labelCommandPath.AutoSize = true;
            this.labelCommandPath.Location = new System.Drawing.Point(7, 42);
            this.labelCommandPath.Name = "labelCommandPath";
            this.labelCommandPath.Size = new System.Drawing.Size(82, 12);
            this.labelCommandPath.TabIndex = 1;
            this.labelCommandPath.Text = "Command Path";
            // 
            // checkBoxUseCommand
            // 
            this.checkBoxUseCommand.AutoSize = true;
            this.checkBoxUseCommand.Checked = true;
            this.checkBoxUseCommand.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseCommand.Location = new System.Drawing.Point(6, 12);
            this.checkBoxUseCommand.Name = "checkBoxUseCommand";
            this.checkBoxUseCommand.Size = new System.Drawing.Size(98, 16);
            this.checkBoxUseCommand.TabIndex = 0;
            this.checkBoxUseCommand.Text = "Use Command";
            this.checkBoxUseCommand.UseVisualStyleBackColor = true;
            this.checkBoxUseCommand.CheckedChanged += new System.EventHandler(this.checkBoxUseCommand_CheckedChanged);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // FormDataset
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(351, 526);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.groupBoxDataset);
            this.Controls.Add(this.checkBoxEnable);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(367, 563);
            this.Name = "FormDataset";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dataset";
            this.Load += new System.EventHandler(this.FormDataset_Load);
            this.Shown += new System.EventHandler(this.FormDataset_Shown);
            this.groupBoxDataset.ResumeLayout(false);
            this.groupBoxDataset.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPageOutputFile.ResumeLayout(false);
            this.tabPageOutputFile.PerformLayout();
            this.tabPagePerformance.ResumeLayout(false);
            this.tabPagePerformance.PerformLayout();
            this.tabPageCommand.ResumeLayout(false);
            this.tabPageCommand.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox checkBoxEnable;
        private System.Windows.Forms.GroupBox groupBoxDataset;
        private System.Windows.Forms.TextBox textBoxDatasetType;
        private System.Windows.Forms.Label labelDatasetType;
        private System.Windows.Forms.TextBox textBoxOwnerCD;
        private System.Windows.Forms.Label labelOwnerCD;
        private System.Windows.Forms.TextBox textBoxDatasetCD;
        private System.Windows.Forms.Label labelDatasetCD;
        private System.Windows.Forms.TextBox textBoxDatasetName;
        private System.Windows.Forms.Label labelDatasetName;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageOutputFile;
        private System.Windows.Forms.CheckBox checkBoxRewrite;
        private System.Windows.Forms.TextBox textBoxFileName;
        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.Button buttonFolderPath;
        private System.Windows.Forms.TextBox textBoxFolderPath;
        private System.Windows.Forms.Label labelFolderPath;
        private System.Windows.Forms.TabPage tabPageCommand;
        private System.Windows.Forms.TextBox textBoxCommandArguments;
        private System.Windows.Forms.Label labelCommandArguments;
        private System.Windows.Forms.Button buttonCommandPath;
        private System.Windows.Forms.TextBox textBoxCommandPath;
        private System.Windows.Forms.Label labelCommandPath;
        private System.Windows.Forms.CheckBox checkBoxUseCommand;
        private System.Windows.Forms.TabPage tabPagePerformance;
        private System.Windows.Forms.CheckBox checkBoxTransferAcceleration;
        private System.Windows.Forms.ComboBox comboBoxBandwidth;
        private System.Windows.Forms.Label labelBandwidth;
        private System.Windows.Forms.Button buttonFilePath;
        private System.Windows.Forms.Button buttonCommandArguments;
        private System.Windows.Forms.Label labelMbps;
        private System.Windows.Forms.TextBox textBoxAcceptReturnCDs;
        private System.Windows.Forms.Label labelAcceptReturnCDs;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button buttonWorkingDirectoryPath;
        private System.Windows.Forms.TextBox textBoxWorkingDirectoryPath;
        private System.Windows.Forms.Label labelWorkingDirectoryPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog2;
    }
}
