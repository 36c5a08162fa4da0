namespace ElriLin
{
	partial class FormImportAssetInfo
	{
		private System.Windows.Forms.Label labelProgress;

		private void InitializeComponent()
		{
			this.labelProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(12, 12);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(400, 23);
			this.labelProgress.Text = "Importing...";
			// 
			// FormImportAssetInfo
			// 
			this.ClientSize = new System.Drawing.Size(424, 47);
			this.ControlBox = false;
			this.Controls.Add(this.labelProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormImportAssetInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Asset Information";
			this.ResumeLayout(false);
		}
	}
}
