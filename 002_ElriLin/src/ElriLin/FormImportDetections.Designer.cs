namespace ElriLin
{
	partial class FormImportDetections
	{
		private System.Windows.Forms.Label labelPeriod;
		private System.Windows.Forms.ComboBox comboBoxPeriod;
		private System.Windows.Forms.Label labelStart;
		private System.Windows.Forms.DateTimePicker dateTimePickerStart;
		private System.Windows.Forms.Label labelEnd;
		private System.Windows.Forms.DateTimePicker dateTimePickerEnd;
		private System.Windows.Forms.Label labelGroups;
		private System.Windows.Forms.CheckedListBox checkedListBoxGroups;
		private System.Windows.Forms.CheckBox checkBoxReports;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelPeriod = new System.Windows.Forms.Label();
			this.comboBoxPeriod = new System.Windows.Forms.ComboBox();
			this.labelStart = new System.Windows.Forms.Label();
			this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
			this.labelEnd = new System.Windows.Forms.Label();
			this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
			this.labelGroups = new System.Windows.Forms.Label();
			this.checkedListBoxGroups = new System.Windows.Forms.CheckedListBox();
			this.checkBoxReports = new System.Windows.Forms.CheckBox();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPeriod
			// 
			this.labelPeriod.AutoSize = true;
			this.labelPeriod.Location = new System.Drawing.Point(12, 15);
			this.labelPeriod.Name = "labelPeriod";
			this.labelPeriod.Text = "Period:";
			// 
			// comboBoxPeriod
			// 
			this.comboBoxPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPeriod.Items.AddRange(new object[] {
			"Last 24 hours",
			"Last 7 days",
			"Last 30 days",
			"Last 90 days",
			"All time"});
			this.comboBoxPeriod.Location = new System.Drawing.Point(80, 12);
			this.comboBoxPeriod.Name = "comboBoxPeriod";
			this.comboBoxPeriod.Size = new System.Drawing.Size(200, 21);
			this.comboBoxPeriod.SelectedIndexChanged += new System.EventHandler(this.comboBoxPeriod_SelectedIndexChanged);
			// 
			// labelStart
			// 
			this.labelStart.AutoSize = true;
			this.labelStart.Location = new System.Drawing.Point(12, 45);
			this.labelStart.Name = "labelStart";
			this.labelStart.Text = "From:";
			// 
			// dateTimePickerStart
			// 
			this.dateTimePickerStart.CustomFormat = "yyyy-MM-dd HH:mm";
			this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerStart.Location = new System.Drawing.Point(80, 42);
			this.dateTimePickerStart.Name = "dateTimePickerStart";
			this.dateTimePickerStart.Size = new System.Drawing.Size(200, 20);
			// 
			// labelEnd
			// 
			this.labelEnd.AutoSize = true;
			this.labelEnd.Location = new System.Drawing.Point(12, 75);
			this.labelEnd.Name = "labelEnd";
			this.labelEnd.Text = "To:";
			// 
			// dateTimePickerEnd
			// 
			this.dateTimePickerEnd.CustomFormat = "yyyy-MM-dd HH:mm";
			this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerEnd.Location = new System.Drawing.Point(80, 72);
			this.dateTimePickerEnd.Name = "dateTimePickerEnd";
			this.dateTimePickerEnd.Size = new System.Drawing.Size(200, 20);
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new System.Drawing.Point(12, 105);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups:";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new System.Drawing.Point(12, 125);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new System.Drawing.Size(360, 150);
			// 
			// checkBoxReports
			// 
			this.checkBoxReports.AutoSize = true;
			this.checkBoxReports.Checked = true;
			this.checkBoxReports.Location = new System.Drawing.Point(12, 285);
			this.checkBoxReports.Name = "checkBoxReports";
			this.checkBoxReports.Text = "Generate reports with charts";
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(216, 315);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(297, 315);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportDetections
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 350);
			this.Controls.Add(this.labelPeriod);
			this.Controls.Add(this.comboBoxPeriod);
			this.Controls.Add(this.labelStart);
			this.Controls.Add(this.dateTimePickerStart);
			this.Controls.Add(this.labelEnd);
			this.Controls.Add(this.dateTimePickerEnd);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.checkBoxReports);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportDetections";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Detections - Import Data or Generate Reports";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
