namespace ElriLin
{
	partial class FormBulkProcessQuarantine
	{
		private System.Windows.Forms.GroupBox groupBoxAction;
		private System.Windows.Forms.RadioButton radioButtonRestore;
		private System.Windows.Forms.RadioButton radioButtonDelete;
		private System.Windows.Forms.ListView listViewQuarantine;
		private System.Windows.Forms.ColumnHeader columnHeaderEndpoint;
		private System.Windows.Forms.ColumnHeader columnHeaderDetection;
		private System.Windows.Forms.ColumnHeader columnHeaderPath;
		private System.Windows.Forms.ColumnHeader columnHeaderQuarantined;
		private System.Windows.Forms.CheckBox checkBoxAll;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.groupBoxAction = new System.Windows.Forms.GroupBox();
			this.radioButtonRestore = new System.Windows.Forms.RadioButton();
			this.radioButtonDelete = new System.Windows.Forms.RadioButton();
			this.listViewQuarantine = new System.Windows.Forms.ListView();
			this.columnHeaderEndpoint = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDetection = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPath = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderQuarantined = new System.Windows.Forms.ColumnHeader();
			this.checkBoxAll = new System.Windows.Forms.CheckBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxAction.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxAction
			// 
			this.groupBoxAction.Controls.Add(this.radioButtonRestore);
			this.groupBoxAction.Controls.Add(this.radioButtonDelete);
			this.groupBoxAction.Location = new System.Drawing.Point(12, 6);
			this.groupBoxAction.Name = "groupBoxAction";
			this.groupBoxAction.Size = new System.Drawing.Size(596, 45);
			this.groupBoxAction.Text = "Action";
			// 
			// radioButtonRestore
			// 
			this.radioButtonRestore.AutoSize = true;
			this.radioButtonRestore.Checked = true;
			this.radioButtonRestore.Location = new System.Drawing.Point(12, 18);
			this.radioButtonRestore.Name = "radioButtonRestore";
			this.radioButtonRestore.Text = "Restore";
			// 
			// radioButtonDelete
			// 
			this.radioButtonDelete.AutoSize = true;
			this.radioButtonDelete.Location = new System.Drawing.Point(112, 18);
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.Text = "Delete";
			// 
			// listViewQuarantine
			// 
			this.listViewQuarantine.CheckBoxes = true;
			this.listViewQuarantine.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderEndpoint,
			this.columnHeaderDetection,
			this.columnHeaderPath,
			this.columnHeaderQuarantined});
			this.listViewQuarantine.FullRowSelect = true;
			this.listViewQuarantine.Location = new System.Drawing.Point(12, 60);
			this.listViewQuarantine.Name = "listViewQuarantine";
			this.listViewQuarantine.Size = new System.Drawing.Size(596, 260);
			this.listViewQuarantine.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderEndpoint
			// 
			this.columnHeaderEndpoint.Text = "Endpoint";
			this.columnHeaderEndpoint.Width = 120;
			// 
			// columnHeaderDetection
			// 
			this.columnHeaderDetection.Text = "Detection Name";
			this.columnHeaderDetection.Width = 140;
			// 
			// columnHeaderPath
			// 
			this.columnHeaderPath.Text = "Path";
			this.columnHeaderPath.Width = 200;
			// 
			// columnHeaderQuarantined
			// 
			this.columnHeaderQuarantined.Text = "Quarantined";
			this.columnHeaderQuarantined.Width = 120;
			// 
			// checkBoxAll
			// 
			this.checkBoxAll.AutoSize = true;
			this.checkBoxAll.Location = new System.Drawing.Point(12, 332);
			this.checkBoxAll.Name = "checkBoxAll";
			this.checkBoxAll.Text = "Select all";
			this.checkBoxAll.CheckedChanged += new System.EventHandler(this.checkBoxAll_CheckedChanged);
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(452, 330);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(75, 23);
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(533, 330);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormBulkProcessQuarantine
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(620, 365);
			this.Controls.Add(this.groupBoxAction);
			this.Controls.Add(this.listViewQuarantine);
			this.Controls.Add(this.checkBoxAll);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkProcessQuarantine";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Restore or Delete Quarantine";
			this.groupBoxAction.ResumeLayout(false);
			this.groupBoxAction.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
