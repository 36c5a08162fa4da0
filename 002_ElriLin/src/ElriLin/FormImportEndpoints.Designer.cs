namespace ElriLin
{
	partial class FormImportEndpoints
	{
		private System.Windows.Forms.Label labelGroups;
		private System.Windows.Forms.CheckedListBox checkedListBoxGroups;
		private System.Windows.Forms.RadioButton radioButtonData;
		private System.Windows.Forms.RadioButton radioButtonReports;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelGroups = new System.Windows.Forms.Label();
			this.checkedListBoxGroups = new System.Windows.Forms.CheckedListBox();
			this.radioButtonData = new System.Windows.Forms.RadioButton();
			this.radioButtonReports = new System.Windows.Forms.RadioButton();
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new System.Drawing.Point(12, 12);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups of endpoints to import:";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new System.Drawing.Point(12, 32);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new System.Drawing.Size(400, 184);
			// 
			// radioButtonData
			// 
			this.radioButtonData.AutoSize = true;
			this.radioButtonData.Checked = true;
			this.radioButtonData.Location = new System.Drawing.Point(12, 226);
			this.radioButtonData.Name = "radioButtonData";
			this.radioButtonData.Text = "Import Data";
			// 
			// radioButtonReports
			// 
			this.radioButtonReports.AutoSize = true;
			this.radioButtonReports.Location = new System.Drawing.Point(12, 249);
			this.radioButtonReports.Name = "radioButtonReports";
			this.radioButtonReports.Text = "Import Data and Generate Reports";
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.Location = new System.Drawing.Point(12, 282);
			this.labelStatus.Name = "labelStatus";
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(256, 277);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.ButtonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(337, 277);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportEndpoints
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(424, 312);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.radioButtonData);
			this.Controls.Add(this.radioButtonReports);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportEndpoints";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Endpoint Computers";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
