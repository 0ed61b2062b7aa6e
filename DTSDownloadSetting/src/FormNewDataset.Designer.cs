namespace DTSDownloadSetting
{
    partial class FormNewDataset
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDatasetCD = new System.Windows.Forms.Label();
            this.textBoxDatasetCD = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxOwnerCD = new System.Windows.Forms.TextBox();
            this.labelOwnerCD = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelDatasetCD
            // 
            this.labelDatasetCD.AutoSize = true;
            this.labelDatasetCD.Location = new System.Drawing.Point(12, 49);
            this.labelDatasetCD.Name = "labelDatasetCD";
            this.labelDatasetCD.Size = new System.Drawing.Size(65, 12);
            this.labelDatasetCD.TabIndex = 2;
            this.labelDatasetCD.Text = "Dataset CD";
            // 
            // textBoxDatasetCD
            // 
            this.textBoxDatasetCD.Location = new System.Drawing.Point(12, 65);
            this.textBoxDatasetCD.Name = "textBoxDatasetCD";
            this.textBoxDatasetCD.Size = new System.Drawing.Size(326, 19);
            this.textBoxDatasetCD.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(182, 106);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(264, 106);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxOwnerCD
            // 
            this.textBoxOwnerCD.Location = new System.Drawing.Point(12, 24);
            this.textBoxOwnerCD.Name = "textBoxOwnerCD";
            this.textBoxOwnerCD.Size = new System.Drawing.Size(326, 19);
            this.textBoxOwnerCD.TabIndex = 1;
            // 
            // labelOwnerCD
            // 
            this.labelOwnerCD.AutoSize = true;
            this.labelOwnerCD.Location = new System.Drawing.Point(12, 9);
            this.labelOwnerCD.Name = "labelOwnerCD";
            this.labelOwnerCD.Size = new System.Drawing.Size(57, 12);
            this.labelOwnerCD.TabIndex = 0;
            this.labelOwnerCD.Text = "Owner CD";
            // 
            // FormNewDataset
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(351, 141);
            this.ControlBox = false;
            this.Controls.Add(this.textBoxOwnerCD);
            this.Controls.Add(this.labelOwnerCD);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxDatasetCD);
            this.Controls.Add(this.labelDatasetCD);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNewDataset";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Dataset";
            this.Shown += new System.EventHandler(this.FormNewDataset_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDatasetCD;
        private System.Windows.Forms.TextBox textBoxDatasetCD;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxOwnerCD;
        private System.Windows.Forms.Label labelOwnerCD;
    }
}
