namespace ElriLin
{
	partial class AboutBox
	{
		private System.Windows.Forms.Label labelVersion;
		public System.Windows.Forms.RichTextBox MoreRichTextBox;
		private System.Windows.Forms.Button buttonOK;

		private void InitializeComponent()
		{
			this.labelVersion = new System.Windows.Forms.Label();
			this.MoreRichTextBox = new System.Windows.Forms.RichTextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(12, 12);
			this.labelVersion.Name = "labelVersion";
			// 
			// MoreRichTextBox
			// 
			this.MoreRichTextBox.Location = new System.Drawing.Point(12, 36);
			this.MoreRichTextBox.Name = "MoreRichTextBox";
			this.MoreRichTextBox.ReadOnly = true;
			this.MoreRichTextBox.Size = new System.Drawing.Size(400, 150);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(337, 195);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(424, 230);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.MoreRichTextBox);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
