namespace ElriLin
{
	partial class FormBulkDeleteEndpointsByName
	{
		private System.Windows.Forms.Label labelNames;
		private System.Windows.Forms.TextBox textBoxNames;
		private System.Windows.Forms.Button buttonDelete;

		private void InitializeComponent()
		{
			this.labelNames = new System.Windows.Forms.Label();
			this.textBoxNames = new System.Windows.Forms.TextBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelNames
			// 
			this.labelNames.AutoSize = true;
			this.labelNames.Location = new System.Drawing.Point(12, 14);
			this.labelNames.Name = "labelNames";
			this.labelNames.Text = "Computer names of the endpoints to delete, one a line:";
			// 
			// textBoxNames
			// 
			this.textBoxNames.Location = new System.Drawing.Point(12, 36);
			this.textBoxNames.Multiline = true;
			this.textBoxNames.Name = "textBoxNames";
			this.textBoxNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxNames.Size = new System.Drawing.Size(400, 332);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(337, 380);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
			// 
			// FormBulkDeleteEndpointsByName
			// 
			this.ClientSize = new System.Drawing.Size(424, 415);
			this.Controls.Add(this.labelNames);
			this.Controls.Add(this.textBoxNames);
			this.Controls.Add(this.buttonDelete);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkDeleteEndpointsByName";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Delete Endpoints by Names";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
