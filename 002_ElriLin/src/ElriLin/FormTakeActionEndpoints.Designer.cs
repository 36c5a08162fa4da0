namespace ElriLin
{
	partial class FormTakeActionEndpoints
	{
		private System.Windows.Forms.Label labelAction;
		private System.Windows.Forms.ComboBox comboBoxAction;
		private System.Windows.Forms.CheckedListBox checkedListBoxEndpoints;
		private System.Windows.Forms.Button buttonStart;

		private void InitializeComponent()
		{
			this.labelAction = new System.Windows.Forms.Label();
			this.comboBoxAction = new System.Windows.Forms.ComboBox();
			this.checkedListBoxEndpoints = new System.Windows.Forms.CheckedListBox();
			this.buttonStart = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelAction
			// 
			this.labelAction.AutoSize = true;
			this.labelAction.Location = new System.Drawing.Point(12, 15);
			this.labelAction.Name = "labelAction";
			this.labelAction.Text = "Action:";
			// 
			// comboBoxAction
			// 
			this.comboBoxAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAction.Items.AddRange(new object[] {
			"Scan",
			"Scan and remediate",
			"Reboot",
			"Isolate",
			"Restore from isolation"});
			this.comboBoxAction.Location = new System.Drawing.Point(60, 12);
			this.comboBoxAction.Name = "comboBoxAction";
			this.comboBoxAction.Size = new System.Drawing.Size(200, 21);
			// 
			// checkedListBoxEndpoints
			// 
			this.checkedListBoxEndpoints.CheckOnClick = true;
			this.checkedListBoxEndpoints.Location = new System.Drawing.Point(12, 42);
			this.checkedListBoxEndpoints.Name = "checkedListBoxEndpoints";
			this.checkedListBoxEndpoints.Size = new System.Drawing.Size(400, 326);
			// 
			// buttonStart
			// 
			this.buttonStart.Location = new System.Drawing.Point(337, 380);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(75, 23);
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.ButtonStart_Click);
			// 
			// FormTakeActionEndpoints
			// 
			this.ClientSize = new System.Drawing.Size(424, 415);
			this.Controls.Add(this.labelAction);
			this.Controls.Add(this.comboBoxAction);
			this.Controls.Add(this.checkedListBoxEndpoints);
			this.Controls.Add(this.buttonStart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormTakeActionEndpoints";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Take Status Actions";
			this.Load += new System.EventHandler(this.FormTakeActionEndpoints_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
