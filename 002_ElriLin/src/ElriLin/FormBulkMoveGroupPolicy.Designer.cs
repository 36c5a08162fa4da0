namespace ElriLin
{
	partial class FormBulkMoveGroupPolicy
	{
		private System.Windows.Forms.Label labelGroups;
		private System.Windows.Forms.CheckedListBox checkedListBoxGroups;
		private System.Windows.Forms.Label labelPolicy;
		private System.Windows.Forms.ComboBox comboBoxPolicies;
		private System.Windows.Forms.Button buttonChange;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelGroups = new System.Windows.Forms.Label();
			this.checkedListBoxGroups = new System.Windows.Forms.CheckedListBox();
			this.labelPolicy = new System.Windows.Forms.Label();
			this.comboBoxPolicies = new System.Windows.Forms.ComboBox();
			this.buttonChange = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new System.Drawing.Point(12, 9);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups:";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new System.Drawing.Point(12, 28);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new System.Drawing.Size(400, 214);
			// 
			// labelPolicy
			// 
			this.labelPolicy.AutoSize = true;
			this.labelPolicy.Location = new System.Drawing.Point(12, 255);
			this.labelPolicy.Name = "labelPolicy";
			this.labelPolicy.Text = "New policy:";
			// 
			// comboBoxPolicies
			// 
			this.comboBoxPolicies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPolicies.Location = new System.Drawing.Point(90, 252);
			this.comboBoxPolicies.Name = "comboBoxPolicies";
			this.comboBoxPolicies.Size = new System.Drawing.Size(322, 21);
			// 
			// buttonChange
			// 
			this.buttonChange.Location = new System.Drawing.Point(256, 287);
			this.buttonChange.Name = "buttonChange";
			this.buttonChange.Size = new System.Drawing.Size(75, 23);
			this.buttonChange.Text = "Change";
			this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(337, 287);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormBulkMoveGroupPolicy
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(424, 322);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.labelPolicy);
			this.Controls.Add(this.comboBoxPolicies);
			this.Controls.Add(this.buttonChange);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkMoveGroupPolicy";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Group Policy";
			this.Load += new System.EventHandler(this.FormBulkMoveGroupPolicy_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
