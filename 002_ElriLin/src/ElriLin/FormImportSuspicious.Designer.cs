namespace ElriLin
{
	partial class FormImportSuspicious
	{
		private System.Windows.Forms.CheckBox checkBoxOpenOnly;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.checkBoxOpenOnly = new System.Windows.Forms.CheckBox();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxOpenOnly
			// 
			this.checkBoxOpenOnly.AutoSize = true;
			this.checkBoxOpenOnly.Checked = true;
			this.checkBoxOpenOnly.Location = new System.Drawing.Point(12, 15);
			this.checkBoxOpenOnly.Name = "checkBoxOpenOnly";
			this.checkBoxOpenOnly.Text = "Open incidents only";
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(116, 50);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(197, 50);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportSuspicious
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 85);
			this.Controls.Add(this.checkBoxOpenOnly);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportSuspicious";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Suspicious Activity - Import Data";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
