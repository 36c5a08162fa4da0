namespace ElriLin
{
	partial class FormBulkLoadExclusions
	{
		private System.Windows.Forms.Label labelExclusions;
		private System.Windows.Forms.TextBox textBoxExclusions;
		private System.Windows.Forms.Button buttonLoad;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelExclusions = new System.Windows.Forms.Label();
			this.textBoxExclusions = new System.Windows.Forms.TextBox();
			this.buttonLoad = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelExclusions
			// 
			this.labelExclusions.AutoSize = true;
			this.labelExclusions.Location = new System.Drawing.Point(12, 9);
			this.labelExclusions.Name = "labelExclusions";
			this.labelExclusions.Text = "Exclusions, one a line (type,value), type: path, extension, registry, website or md5";
			// 
			// textBoxExclusions
			// 
			this.textBoxExclusions.Location = new System.Drawing.Point(12, 28);
			this.textBoxExclusions.Multiline = true;
			this.textBoxExclusions.Name = "textBoxExclusions";
			this.textBoxExclusions.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxExclusions.Size = new System.Drawing.Size(460, 250);
			this.textBoxExclusions.WordWrap = false;
			// 
			// buttonLoad
			// 
			this.buttonLoad.Location = new System.Drawing.Point(12, 290);
			this.buttonLoad.Name = "buttonLoad";
			this.buttonLoad.Size = new System.Drawing.Size(90, 23);
			this.buttonLoad.Text = "Load File...";
			this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(316, 290);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(397, 290);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormBulkLoadExclusions
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(484, 325);
			this.Controls.Add(this.labelExclusions);
			this.Controls.Add(this.textBoxExclusions);
			this.Controls.Add(this.buttonLoad);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBulkLoadExclusions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Load Exclusions";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
