namespace ElriLin
{
	partial class FormDuplicateEndpoints
	{
		private System.Windows.Forms.Label labelCount;
		private System.Windows.Forms.ListBox listBoxDuplicates;
		private System.Windows.Forms.Button buttonDelete;

		private void InitializeComponent()
		{
			this.labelCount = new System.Windows.Forms.Label();
			this.listBoxDuplicates = new System.Windows.Forms.ListBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelCount
			// 
			this.labelCount.AutoSize = true;
			this.labelCount.Location = new System.Drawing.Point(12, 14);
			this.labelCount.Name = "labelCount";
			// 
			// listBoxDuplicates
			// 
			this.listBoxDuplicates.Location = new System.Drawing.Point(12, 36);
			this.listBoxDuplicates.Name = "listBoxDuplicates";
			this.listBoxDuplicates.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.listBoxDuplicates.Size = new System.Drawing.Size(400, 329);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(337, 380);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
			// 
			// FormDuplicateEndpoints
			// 
			this.ClientSize = new System.Drawing.Size(424, 415);
			this.Controls.Add(this.labelCount);
			this.Controls.Add(this.listBoxDuplicates);
			this.Controls.Add(this.buttonDelete);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDuplicateEndpoints";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Delete Duplicate Endpoints";
			this.Load += new System.EventHandler(this.FormDuplicateEndpoints_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
