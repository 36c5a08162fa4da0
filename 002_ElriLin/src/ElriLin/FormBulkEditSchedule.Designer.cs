namespace ElriLin
{
	partial class FormBulkEditSchedule
	{
		private System.Windows.Forms.Label labelSchedule;
		private System.Windows.Forms.ComboBox comboBoxSchedules;
		private System.Windows.Forms.Label labelGroups;
		private System.Windows.Forms.CheckedListBox checkedListBoxGroups;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelSchedule = new System.Windows.Forms.Label();
			this.comboBoxSchedules = new System.Windows.Forms.ComboBox();
			this.labelGroups = new System.Windows.Forms.Label();
			this.checkedListBoxGroups = new System.Windows.Forms.CheckedListBox();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelSchedule
			// 
			this.labelSchedule.AutoSize = true;
			this.labelSchedule.Location = new System.Drawing.Point(12, 15);
			this.labelSchedule.Name = "labelSchedule";
			this.labelSchedule.Text = "Scan schedule:";
			// 
			// comboBoxSchedules
			// 
			this.comboBoxSchedules.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSchedules.Location = new System.Drawing.Point(100, 12);
			this.comboBoxSchedules.Name = "comboBoxSchedules";
			this.comboBoxSchedules.Size = new System.Drawing.Size(312, 21);
			this.comboBoxSchedules.SelectedIndexChanged += new System.EventHandler(this.comboBoxSchedules_SelectedIndexChanged);
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new System.Drawing.Point(12, 45);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups it runs on:";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new System.Drawing.Point(12, 64);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new System.Drawing.Size(400, 214);
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(256, 290);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.Text = "Save";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(337, 290);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormBulkEditSchedule
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(424, 325);
			this.Controls.Add(this.labelSchedule);
			this.Controls.Add(this.comboBoxSchedules);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkEditSchedule";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit Groups in Schedule";
			this.Load += new System.EventHandler(this.FormBulkEditSchedule_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
