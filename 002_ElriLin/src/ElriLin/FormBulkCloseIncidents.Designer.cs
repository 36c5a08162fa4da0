namespace ElriLin
{
	partial class FormBulkCloseIncidents
	{
		private System.Windows.Forms.GroupBox groupBoxAction;
		private System.Windows.Forms.RadioButton radioButtonRemediate;
		private System.Windows.Forms.RadioButton radioButtonClose;
		private System.Windows.Forms.ListView listViewIncidents;
		private System.Windows.Forms.ColumnHeader columnHeaderEndpoint;
		private System.Windows.Forms.ColumnHeader columnHeaderProcess;
		private System.Windows.Forms.ColumnHeader columnHeaderScore;
		private System.Windows.Forms.ColumnHeader columnHeaderDetected;
		private System.Windows.Forms.CheckBox checkBoxAll;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.groupBoxAction = new System.Windows.Forms.GroupBox();
			this.radioButtonRemediate = new System.Windows.Forms.RadioButton();
			this.radioButtonClose = new System.Windows.Forms.RadioButton();
			this.listViewIncidents = new System.Windows.Forms.ListView();
			this.columnHeaderEndpoint = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderProcess = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderScore = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDetected = new System.Windows.Forms.ColumnHeader();
			this.checkBoxAll = new System.Windows.Forms.CheckBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxAction.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxAction
			// 
			this.groupBoxAction.Controls.Add(this.radioButtonRemediate);
			this.groupBoxAction.Controls.Add(this.radioButtonClose);
			this.groupBoxAction.Location = new System.Drawing.Point(12, 6);
			this.groupBoxAction.Name = "groupBoxAction";
			this.groupBoxAction.Size = new System.Drawing.Size(496, 45);
			this.groupBoxAction.Text = "Action";
			// 
			// radioButtonRemediate
			// 
			this.radioButtonRemediate.AutoSize = true;
			this.radioButtonRemediate.Location = new System.Drawing.Point(12, 18);
			this.radioButtonRemediate.Name = "radioButtonRemediate";
			this.radioButtonRemediate.Text = "Remediate";
			// 
			// radioButtonClose
			// 
			this.radioButtonClose.AutoSize = true;
			this.radioButtonClose.Checked = true;
			this.radioButtonClose.Location = new System.Drawing.Point(112, 18);
			this.radioButtonClose.Name = "radioButtonClose";
			this.radioButtonClose.Text = "Close";
			this.radioButtonClose.CheckedChanged += new System.EventHandler(this.radioButtonAction_CheckedChanged);
			// 
			// listViewIncidents
			// 
			this.listViewIncidents.CheckBoxes = true;
			this.listViewIncidents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderEndpoint,
			this.columnHeaderProcess,
			this.columnHeaderScore,
			this.columnHeaderDetected});
			this.listViewIncidents.FullRowSelect = true;
			this.listViewIncidents.Location = new System.Drawing.Point(12, 60);
			this.listViewIncidents.Name = "listViewIncidents";
			this.listViewIncidents.Size = new System.Drawing.Size(496, 260);
			this.listViewIncidents.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderEndpoint
			// 
			this.columnHeaderEndpoint.Text = "Endpoint";
			this.columnHeaderEndpoint.Width = 130;
			// 
			// columnHeaderProcess
			// 
			this.columnHeaderProcess.Text = "Process";
			this.columnHeaderProcess.Width = 170;
			// 
			// columnHeaderScore
			// 
			this.columnHeaderScore.Text = "Score";
			this.columnHeaderScore.Width = 50;
			// 
			// columnHeaderDetected
			// 
			this.columnHeaderDetected.Text = "Detected";
			this.columnHeaderDetected.Width = 120;
			// 
			// checkBoxAll
			// 
			this.checkBoxAll.AutoSize = true;
			this.checkBoxAll.Location = new System.Drawing.Point(12, 332);
			this.checkBoxAll.Name = "checkBoxAll";
			this.checkBoxAll.Text = "Select all";
			this.checkBoxAll.CheckedChanged += new System.EventHandler(this.checkBoxAll_CheckedChanged);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(297, 330);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(130, 23);
			this.buttonClose.Text = "Close Incidents";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(433, 330);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormBulkCloseIncidents
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(520, 365);
			this.Controls.Add(this.groupBoxAction);
			this.Controls.Add(this.listViewIncidents);
			this.Controls.Add(this.checkBoxAll);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkCloseIncidents";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Remediate or Close Incidents";
			this.groupBoxAction.ResumeLayout(false);
			this.groupBoxAction.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
