namespace ElriLin
{
	partial class FormAPI
	{
		private System.Windows.Forms.TextBox textBoxAPI;

		private void InitializeComponent()
		{
			this.textBoxAPI = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBoxAPI
			// 
			this.textBoxAPI.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxAPI.Multiline = true;
			this.textBoxAPI.Name = "textBoxAPI";
			this.textBoxAPI.ReadOnly = true;
			this.textBoxAPI.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxAPI.WordWrap = false;
			// 
			// FormAPI
			// 
			this.ClientSize = new System.Drawing.Size(700, 400);
			this.Controls.Add(this.textBoxAPI);
			this.Name = "FormAPI";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "API Calls";
			this.VisibleChanged += new System.EventHandler(this.FormAPI_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
