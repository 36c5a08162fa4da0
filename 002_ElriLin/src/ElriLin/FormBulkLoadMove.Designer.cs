namespace ElriLin
{
	partial class FormBulkLoadMove
	{
		private System.Windows.Forms.Label labelList;
		private System.Windows.Forms.TextBox textBoxList;
		private System.Windows.Forms.Button buttonLoad;
		private System.Windows.Forms.Button buttonMove;
		private System.Windows.Forms.Button buttonClose;

		private void InitializeComponent()
		{
			this.labelList = new System.Windows.Forms.Label();
			this.textBoxList = new System.Windows.Forms.TextBox();
			this.buttonLoad = new System.Windows.Forms.Button();
			this.buttonMove = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelList
			// 
			this.labelList.AutoSize = true;
			this.labelList.Location = new System.Drawing.Point(12, 14);
			this.labelList.Name = "labelList";
			this.labelList.Text = "Computer name and target group, one endpoint a line (tab or comma between):";
			// 
			// textBoxList
			// 
			this.textBoxList.AcceptsTab = true;
			this.textBoxList.Location = new System.Drawing.Point(12, 36);
			this.textBoxList.Multiline = true;
			this.textBoxList.Name = "textBoxList";
			this.textBoxList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxList.Size = new System.Drawing.Size(460, 332);
			this.textBoxList.WordWrap = false;
			// 
			// buttonLoad
			// 
			this.buttonLoad.Location = new System.Drawing.Point(12, 380);
			this.buttonLoad.Name = "buttonLoad";
			this.buttonLoad.Size = new System.Drawing.Size(75, 23);
			this.buttonLoad.Text = "Load...";
			this.buttonLoad.Click += new System.EventHandler(this.ButtonLoad_Click);
			// 
			// buttonMove
			// 
			this.buttonMove.Location = new System.Drawing.Point(316, 380);
			this.buttonMove.Name = "buttonMove";
			this.buttonMove.Size = new System.Drawing.Size(75, 23);
			this.buttonMove.Text = "Move";
			this.buttonMove.Click += new System.EventHandler(this.ButtonMove_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(397, 380);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.Text = "Close";
			// 
			// FormBulkLoadMove
			// 
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(484, 415);
			this.Controls.Add(this.labelList);
			this.Controls.Add(this.textBoxList);
			this.Controls.Add(this.buttonLoad);
			this.Controls.Add(this.buttonMove);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkLoadMove";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Move Endpoints";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
