namespace ElriLin
{
	partial class FormDeleteEndpoints
	{
		private System.Windows.Forms.Label labelDays;
		private System.Windows.Forms.NumericUpDown numericUpDownDays;
		private System.Windows.Forms.Label labelCount;
		private System.Windows.Forms.CheckedListBox checkedListBoxEndpoints;
		private System.Windows.Forms.Button buttonDelete;

		private void InitializeComponent()
		{
			this.labelDays = new System.Windows.Forms.Label();
			this.numericUpDownDays = new System.Windows.Forms.NumericUpDown();
			this.labelCount = new System.Windows.Forms.Label();
			this.checkedListBoxEndpoints = new System.Windows.Forms.CheckedListBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).BeginInit();
			this.SuspendLayout();
			// 
			// labelDays
			// 
			this.labelDays.AutoSize = true;
			this.labelDays.Location = new System.Drawing.Point(12, 14);
			this.labelDays.Name = "labelDays";
			this.labelDays.Text = "Not seen for (days):";
			// 
			// numericUpDownDays
			// 
			this.numericUpDownDays.Location = new System.Drawing.Point(130, 12);
			this.numericUpDownDays.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
			this.numericUpDownDays.Name = "numericUpDownDays";
			this.numericUpDownDays.Size = new System.Drawing.Size(60, 20);
			this.numericUpDownDays.Value = new decimal(new int[] { 30, 0, 0, 0 });
			this.numericUpDownDays.ValueChanged += new System.EventHandler(this.NumericUpDownDays_ValueChanged);
			// 
			// labelCount
			// 
			this.labelCount.AutoSize = true;
			this.labelCount.Location = new System.Drawing.Point(12, 42);
			this.labelCount.Name = "labelCount";
			// 
			// checkedListBoxEndpoints
			// 
			this.checkedListBoxEndpoints.CheckOnClick = true;
			this.checkedListBoxEndpoints.Location = new System.Drawing.Point(12, 64);
			this.checkedListBoxEndpoints.Name = "checkedListBoxEndpoints";
			this.checkedListBoxEndpoints.Size = new System.Drawing.Size(400, 304);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(337, 380);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
			// 
			// FormDeleteEndpoints
			// 
			this.ClientSize = new System.Drawing.Size(424, 415);
			this.Controls.Add(this.labelDays);
			this.Controls.Add(this.numericUpDownDays);
			this.Controls.Add(this.labelCount);
			this.Controls.Add(this.checkedListBoxEndpoints);
			this.Controls.Add(this.buttonDelete);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDeleteEndpoints";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Delete Inactive Endpoints";
			this.Load += new System.EventHandler(this.FormDeleteEndpoints_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
