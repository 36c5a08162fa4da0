namespace ElriLin
{
	partial class FormImportAnyObjects
	{
		private System.Windows.Forms.Label labelObjects;
		private System.Windows.Forms.ComboBox comboBoxObjects;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelObjects = new System.Windows.Forms.Label();
			this.comboBoxObjects = new System.Windows.Forms.ComboBox();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelObjects
			// 
			this.labelObjects.AutoSize = true;
			this.labelObjects.Location = new System.Drawing.Point(12, 15);
			this.labelObjects.Name = "labelObjects";
			this.labelObjects.Text = "Objects to import:";
			// 
			// comboBoxObjects
			// 
			this.comboBoxObjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxObjects.Location = new System.Drawing.Point(120, 12);
			this.comboBoxObjects.Name = "comboBoxObjects";
			this.comboBoxObjects.Size = new System.Drawing.Size(180, 21);
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(144, 50);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(75, 23);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(225, 50);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormImportAnyObjects
			// 
			this.AcceptButton = this.buttonImport;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(312, 85);
			this.Controls.Add(this.labelObjects);
			this.Controls.Add(this.comboBoxObjects);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImportAnyObjects";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Import Objects";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
