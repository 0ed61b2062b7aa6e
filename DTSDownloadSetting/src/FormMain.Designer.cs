namespace DTSDownloadSetting
{
    partial class FormMain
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
            this.listViewDataset = new System.Windows.Forms.ListView();
            this.columnHeaderOwnerCD = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDatasetCD = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDatasetName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderEnable = new System.Windows.Forms.ColumnHeader();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewDataset
            // 
            this.listViewDataset.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderOwnerCD,
            this.columnHeaderDatasetCD,
            this.columnHeaderDatasetName,
            this.columnHeaderEnable});
            this.listViewDataset.FullRowSelect = true;
            this.listViewDataset.HideSelection = false;
            this.listViewDataset.Location = new System.Drawing.Point(12, 12);
            this.listViewDataset.MultiSelect = false;
            this.listViewDataset.Name = "listViewDataset";
            this.listViewDataset.Size = new System.Drawing.Size(460, 200);
            this.listViewDataset.TabIndex = 0;
            this.listViewDataset.UseCompatibleStateImageBehavior = false;
            this.listViewDataset.View = System.Windows.Forms.View.Details;
            this.listViewDataset.DoubleClick += new System.EventHandler(this.buttonEdit_Click);
            // 
            // columnHeaderOwnerCD
            // 
            this.columnHeaderOwnerCD.Text = "Owner CD";
            this.columnHeaderOwnerCD.Width = 100;
            // 
            // columnHeaderDatasetCD
            // 
            this.columnHeaderDatasetCD.Text = "Dataset CD";
            this.columnHeaderDatasetCD.Width = 100;
            // 
            // columnHeaderDatasetName
            // 
            this.columnHeaderDatasetName.Text = "Dataset Name";
            this.columnHeaderDatasetName.Width = 180;
            // 
            // columnHeaderEnable
            // 
            this.columnHeaderEnable.Text = "Enable";
            this.columnHeaderEnable.Width = 60;
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new System.Drawing.Point(12, 222);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(75, 23);
            this.buttonNew.TabIndex = 1;
            this.buttonNew.Text = "New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(93, 222);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonEdit.TabIndex = 2;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(174, 222);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 23);
            this.buttonRemove.TabIndex = 3;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(316, 222);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(397, 222);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 257);
            this.Controls.Add(this.listViewDataset);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DTS Download Setting";
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView listViewDataset;
        private System.Windows.Forms.ColumnHeader columnHeaderOwnerCD;
        private System.Windows.Forms.ColumnHeader columnHeaderDatasetCD;
        private System.Windows.Forms.ColumnHeader columnHeaderDatasetName;
        private System.Windows.Forms.ColumnHeader columnHeaderEnable;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
