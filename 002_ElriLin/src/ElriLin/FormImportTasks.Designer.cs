namespace ElriLin
{
	partial class FormImportTasks
	{
		private System.Windows.Forms.Label labelPeriod;
		private System.Windows.Forms.ComboBox comboBoxPeriod;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelPeriod = new System.Windows.Forms.Label();
			this.comboBoxPeriod = new System.Windows.Forms.ComboBox();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPeriod
			// 
			this.labelPeriod.AutoSize = true;
			this.labelPeriod.Location = new System.Drawing.Point(12, 15);
			this.labelPeriod.Name = "labelPeriod";
			this.labelPeriod.Text = "Tasks of the:";
			// 
			// comboBoxPeriod
			// 
			this.comboBoxPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPeriod.Items.AddRange(new object[] { "Last 24 Hours", "Last 7 Days", "Last 30 Days", "Last 90 Days" });
			this.comboBoxPeriod.Location = new System.Drawing.Point(120, 12);
			this.comboBoxPeriod.Name = "comboBoxPeriod";
			this.comboBoxPeriod.Size = new System.Drawing.Size(180, 21);
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(144, 50);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(225, 50);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportTasks
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(312, 85);
			this.Controls.Add(this.labelPeriod);
			this.Controls.Add(this.comboBoxPeriod);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportTasks";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import Tasks";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
