using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriLin
{
	partial class FormConfiguration
	{
		private Label labelCloudServer;
		private TextBox textBoxCloudServer;
		private Label labelEprServer;
		private TextBox textBoxEprServer;
		private Label labelOneViewServer;
		private TextBox textBoxOneViewServer;
		private Label labelApiBatch;
		private TextBox textBoxApiBatch;
		private Label labelApiBatchSuspicious;
		private TextBox textBoxApiBatchSuspicious;
		private Label labelMaximumRowsToStripe;
		private TextBox textBoxMaximumRowsToStripe;
		private CheckBox checkBoxUTC;
		private CheckBox checkBoxConfigIds;
		private CheckBox checkBoxNoCombine;
		private CheckBox checkBoxGroupNoChildren;
		private CheckBox checkBoxGroupZero;
		private CheckBox checkBoxMask;
		private CheckBox checkBoxAnalytics;
		private Button buttonSave;
		private Button buttonCancel;

		private void InitializeComponent()
		{
			this.labelCloudServer = new Label();
			this.textBoxCloudServer = new TextBox();
			this.labelEprServer = new Label();
			this.textBoxEprServer = new TextBox();
			this.labelOneViewServer = new Label();
			this.textBoxOneViewServer = new TextBox();
			this.labelApiBatch = new Label();
			this.textBoxApiBatch = new TextBox();
			this.labelApiBatchSuspicious = new Label();
			this.textBoxApiBatchSuspicious = new TextBox();
			this.labelMaximumRowsToStripe = new Label();
			this.textBoxMaximumRowsToStripe = new TextBox();
			this.checkBoxUTC = new CheckBox();
			this.checkBoxConfigIds = new CheckBox();
			this.checkBoxNoCombine = new CheckBox();
			this.checkBoxGroupNoChildren = new CheckBox();
			this.checkBoxGroupZero = new CheckBox();
			this.checkBoxMask = new CheckBox();
			this.checkBoxAnalytics = new CheckBox();
			this.buttonSave = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelCloudServer
			// 
			this.labelCloudServer.AutoSize = true;
			this.labelCloudServer.Location = new Point(12, 15);
			this.labelCloudServer.Name = "labelCloudServer";
			this.labelCloudServer.Text = "Cloud server";
			// 
			// textBoxCloudServer
			// 
			this.textBoxCloudServer.Location = new Point(160, 12);
			this.textBoxCloudServer.Name = "textBoxCloudServer";
			this.textBoxCloudServer.Size = new Size(300, 20);
			// 
			// labelEprServer
			// 
			this.labelEprServer.AutoSize = true;
			this.labelEprServer.Location = new Point(12, 43);
			this.labelEprServer.Name = "labelEprServer";
			this.labelEprServer.Text = "EPR server";
			// 
			// textBoxEprServer
			// 
			this.textBoxEprServer.Location = new Point(160, 40);
			this.textBoxEprServer.Name = "textBoxEprServer";
			this.textBoxEprServer.Size = new Size(300, 20);
			// 
			// labelOneViewServer
			// 
			this.labelOneViewServer.AutoSize = true;
			this.labelOneViewServer.Location = new Point(12, 71);
			this.labelOneViewServer.Name = "labelOneViewServer";
			this.labelOneViewServer.Text = "OneView portal";
			// 
			// textBoxOneViewServer
			// 
			this.textBoxOneViewServer.Location = new Point(160, 68);
			this.textBoxOneViewServer.Name = "textBoxOneViewServer";
			this.textBoxOneViewServer.Size = new Size(300, 20);
			// 
			// labelApiBatch
			// 
			this.labelApiBatch.AutoSize = true;
			this.labelApiBatch.Location = new Point(12, 99);
			this.labelApiBatch.Name = "labelApiBatch";
			this.labelApiBatch.Text = "API page size";
			// 
			// textBoxApiBatch
			// 
			this.textBoxApiBatch.Location = new Point(220, 96);
			this.textBoxApiBatch.Name = "textBoxApiBatch";
			this.textBoxApiBatch.Size = new Size(80, 20);
			// 
			// labelApiBatchSuspicious
			// 
			this.labelApiBatchSuspicious.AutoSize = true;
			this.labelApiBatchSuspicious.Location = new Point(12, 127);
			this.labelApiBatchSuspicious.Name = "labelApiBatchSuspicious";
			this.labelApiBatchSuspicious.Text = "API page size (suspicious activity)";
			// 
			// textBoxApiBatchSuspicious
			// 
			this.textBoxApiBatchSuspicious.Location = new Point(220, 124);
			this.textBoxApiBatchSuspicious.Name = "textBoxApiBatchSuspicious";
			this.textBoxApiBatchSuspicious.Size = new Size(80, 20);
			// 
			// labelMaximumRowsToStripe
			// 
			this.labelMaximumRowsToStripe.AutoSize = true;
			this.labelMaximumRowsToStripe.Location = new Point(12, 155);
			this.labelMaximumRowsToStripe.Name = "labelMaximumRowsToStripe";
			this.labelMaximumRowsToStripe.Text = "Maximum rows to stripe";
			// 
			// textBoxMaximumRowsToStripe
			// 
			this.textBoxMaximumRowsToStripe.Location = new Point(220, 152);
			this.textBoxMaximumRowsToStripe.Name = "textBoxMaximumRowsToStripe";
			this.textBoxMaximumRowsToStripe.Size = new Size(80, 20);
			// 
			// checkBoxUTC
			// 
			this.checkBoxUTC.AutoSize = true;
			this.checkBoxUTC.Location = new Point(12, 180);
			this.checkBoxUTC.Name = "checkBoxUTC";
			this.checkBoxUTC.Text = "Show dates in UTC";
			// 
			// checkBoxConfigIds
			// 
			this.checkBoxConfigIds.AutoSize = true;
			this.checkBoxConfigIds.Location = new Point(242, 180);
			this.checkBoxConfigIds.Name = "checkBoxConfigIds";
			this.checkBoxConfigIds.Text = "Show id columns";
			// 
			// checkBoxNoCombine
			// 
			this.checkBoxNoCombine.AutoSize = true;
			this.checkBoxNoCombine.Location = new Point(12, 204);
			this.checkBoxNoCombine.Name = "checkBoxNoCombine";
			this.checkBoxNoCombine.Text = "Do not combine detections";
			// 
			// checkBoxGroupNoChildren
			// 
			this.checkBoxGroupNoChildren.AutoSize = true;
			this.checkBoxGroupNoChildren.Location = new Point(242, 204);
			this.checkBoxGroupNoChildren.Name = "checkBoxGroupNoChildren";
			this.checkBoxGroupNoChildren.Text = "Groups without their children";
			// 
			// checkBoxGroupZero
			// 
			this.checkBoxGroupZero.AutoSize = true;
			this.checkBoxGroupZero.Location = new Point(12, 228);
			this.checkBoxGroupZero.Name = "checkBoxGroupZero";
			this.checkBoxGroupZero.Text = "Include groups with no endpoints";
			// 
			// checkBoxMask
			// 
			this.checkBoxMask.AutoSize = true;
			this.checkBoxMask.Location = new Point(242, 228);
			this.checkBoxMask.Name = "checkBoxMask";
			this.checkBoxMask.Text = "Mask account, name and email";
			// 
			// checkBoxAnalytics
			// 
			this.checkBoxAnalytics.AutoSize = true;
			this.checkBoxAnalytics.Location = new Point(12, 252);
			this.checkBoxAnalytics.Name = "checkBoxAnalytics";
			this.checkBoxAnalytics.Text = "Send anonymous usage statistics";
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new Point(304, 286);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new Size(75, 23);
			this.buttonSave.Text = "Save";
			this.buttonSave.Click += new EventHandler(this.ButtonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new Point(385, 286);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			// 
			// FormConfiguration
			// 
			this.AcceptButton = this.buttonSave;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(472, 321);
			this.Controls.Add(this.labelCloudServer);
			this.Controls.Add(this.textBoxCloudServer);
			this.Controls.Add(this.labelEprServer);
			this.Controls.Add(this.textBoxEprServer);
			this.Controls.Add(this.labelOneViewServer);
			this.Controls.Add(this.textBoxOneViewServer);
			this.Controls.Add(this.labelApiBatch);
			this.Controls.Add(this.textBoxApiBatch);
			this.Controls.Add(this.labelApiBatchSuspicious);
			this.Controls.Add(this.textBoxApiBatchSuspicious);
			this.Controls.Add(this.labelMaximumRowsToStripe);
			this.Controls.Add(this.textBoxMaximumRowsToStripe);
			this.Controls.Add(this.checkBoxUTC);
			this.Controls.Add(this.checkBoxConfigIds);
			this.Controls.Add(this.checkBoxNoCombine);
			this.Controls.Add(this.checkBoxGroupNoChildren);
			this.Controls.Add(this.checkBoxGroupZero);
			this.Controls.Add(this.checkBoxMask);
			this.Controls.Add(this.checkBoxAnalytics);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormConfiguration";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Configuration";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
