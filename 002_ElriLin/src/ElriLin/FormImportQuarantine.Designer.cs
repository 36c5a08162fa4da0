namespace ElriLin
{
	partial class FormImportQuarantine
	{
		private System.Windows.Forms.Label labelGroups;
		private System.Windows.Forms.CheckedListBox checkedListBoxGroups;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelGroups = new System.Windows.Forms.Label();
			this.checkedListBoxGroups = new System.Windows.Forms.CheckedListBox();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new System.Drawing.Point(12, 12);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups:";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new System.Drawing.Point(12, 32);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new System.Drawing.Size(360, 180);
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(216, 222);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(297, 222);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportQuarantine
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 257);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportQuarantine";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Quarantine - Import Data";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
