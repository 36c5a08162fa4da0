namespace ElriLin
{
	partial class FormMessages
	{
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormMessages
			// 
			this.ClientSize = new System.Drawing.Size(400, 200);
			this.Name = "FormMessages";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Messages";
			this.ResumeLayout(false);
		}
	}
}
