using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriLin
{
	partial class FormScheduleView
	{
		private ListView listViewSchedules;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderEnabled;
		private ColumnHeader columnHeaderNextRun;
		private Button buttonNew;
		private Button buttonDelete;
		private Button buttonEnable;
		private Button buttonRunNow;
		private Label labelName;
		private TextBox textBoxName;
		private Label labelStart;
		private DateTimePicker dateTimePickerStart;
		private Label labelEnd;
		private DateTimePicker dateTimePickerEnd;
		private Label labelTime;
		private DateTimePicker dateTimePickerTime;
		private Label labelRepeat;
		private ComboBox comboBoxRepeat;
		private Label labelFrom;
		private TextBox textBoxFrom;
		private Label labelTo;
		private TextBox textBoxTo;
		private Label labelSmtpHost;
		private TextBox textBoxSmtpHost;
		private NumericUpDown numericUpDownSmtpPort;
		private Label labelPeriod;
		private ComboBox comboBoxPeriod;
		private Label labelGroups;
		private CheckedListBox checkedListBoxGroups;
		private CheckBox checkBoxAgentInfo;
		private CheckBox checkBoxSoftware;
		private CheckBox checkBoxHtml;
		private CheckBox checkBoxPdf;
		private Button buttonSave;
		private Button buttonClose;

		private void InitializeComponent()
		{
			this.listViewSchedules = new ListView();
			this.columnHeaderName = new ColumnHeader();
			this.columnHeaderEnabled = new ColumnHeader();
			this.columnHeaderNextRun = new ColumnHeader();
			this.buttonNew = new Button();
			this.buttonDelete = new Button();
			this.buttonEnable = new Button();
			this.buttonRunNow = new Button();
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.labelStart = new Label();
			this.dateTimePickerStart = new DateTimePicker();
			this.labelEnd = new Label();
			this.dateTimePickerEnd = new DateTimePicker();
			this.labelTime = new Label();
			this.dateTimePickerTime = new DateTimePicker();
			this.labelRepeat = new Label();
			this.comboBoxRepeat = new ComboBox();
			this.labelFrom = new Label();
			this.textBoxFrom = new TextBox();
			this.labelTo = new Label();
			this.textBoxTo = new TextBox();
			this.labelSmtpHost = new Label();
			this.textBoxSmtpHost = new TextBox();
			this.numericUpDownSmtpPort = new NumericUpDown();
			this.labelPeriod = new Label();
			this.comboBoxPeriod = new ComboBox();
			this.labelGroups = new Label();
			this.checkedListBoxGroups = new CheckedListBox();
			this.checkBoxAgentInfo = new CheckBox();
			this.checkBoxSoftware = new CheckBox();
			this.checkBoxHtml = new CheckBox();
			this.checkBoxPdf = new CheckBox();
			this.buttonSave = new Button();
			this.buttonClose = new Button();
			this.SuspendLayout();
			// 
			// listViewSchedules
			// 
			this.listViewSchedules.Columns.AddRange(new ColumnHeader[] { this.columnHeaderName, this.columnHeaderEnabled, this.columnHeaderNextRun });
			this.listViewSchedules.FullRowSelect = true;
			this.listViewSchedules.Location = new Point(12, 12);
			this.listViewSchedules.Name = "listViewSchedules";
			this.listViewSchedules.Size = new Size(330, 330);
			this.listViewSchedules.View = View.Details;
			this.listViewSchedules.SelectedIndexChanged += new EventHandler(this.ListViewSchedules_SelectedIndexChanged);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Name";
			this.columnHeaderName.Width = 140;
			// 
			// columnHeaderEnabled
			// 
			this.columnHeaderEnabled.Text = "Enabled";
			this.columnHeaderEnabled.Width = 60;
			// 
			// columnHeaderNextRun
			// 
			this.columnHeaderNextRun.Text = "Next run";
			this.columnHeaderNextRun.Width = 125;
			// 
			// buttonNew
			// 
			this.buttonNew.Location = new Point(12, 350);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new Size(78, 23);
			this.buttonNew.Text = "New";
			this.buttonNew.Click += new EventHandler(this.ButtonNew_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new Point(96, 350);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new Size(78, 23);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new EventHandler(this.ButtonDelete_Click);
			// 
			// buttonEnable
			// 
			this.buttonEnable.Location = new Point(180, 350);
			this.buttonEnable.Name = "buttonEnable";
			this.buttonEnable.Size = new Size(78, 23);
			this.buttonEnable.Text = "Enable/Disable";
			this.buttonEnable.Click += new EventHandler(this.ButtonEnable_Click);
			// 
			// buttonRunNow
			// 
			this.buttonRunNow.Location = new Point(264, 350);
			this.buttonRunNow.Name = "buttonRunNow";
			this.buttonRunNow.Size = new Size(78, 23);
			this.buttonRunNow.Text = "Run Now";
			this.buttonRunNow.Click += new EventHandler(this.ButtonRunNow_Click);
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(360, 15);
			this.labelName.Name = "labelName";
			this.labelName.Text = "Name";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new Point(450, 12);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(250, 20);
			// 
			// labelStart
			// 
			this.labelStart.AutoSize = true;
			this.labelStart.Location = new Point(360, 41);
			this.labelStart.Name = "labelStart";
			this.labelStart.Text = "Start date";
			// 
			// dateTimePickerStart
			// 
			this.dateTimePickerStart.Format = DateTimePickerFormat.Short;
			this.dateTimePickerStart.Location = new Point(450, 38);
			this.dateTimePickerStart.Name = "dateTimePickerStart";
			this.dateTimePickerStart.Size = new Size(110, 20);
			// 
			// labelEnd
			// 
			this.labelEnd.AutoSize = true;
			this.labelEnd.Location = new Point(360, 67);
			this.labelEnd.Name = "labelEnd";
			this.labelEnd.Text = "End date";
			// 
			// dateTimePickerEnd
			// 
			this.dateTimePickerEnd.Format = DateTimePickerFormat.Short;
			this.dateTimePickerEnd.Location = new Point(450, 64);
			this.dateTimePickerEnd.Name = "dateTimePickerEnd";
			this.dateTimePickerEnd.Size = new Size(110, 20);
			// 
			// labelTime
			// 
			this.labelTime.AutoSize = true;
			this.labelTime.Location = new Point(360, 93);
			this.labelTime.Name = "labelTime";
			this.labelTime.Text = "Time";
			// 
			// dateTimePickerTime
			// 
			this.dateTimePickerTime.CustomFormat = "hh tt";
			this.dateTimePickerTime.Format = DateTimePickerFormat.Custom;
			this.dateTimePickerTime.Location = new Point(450, 90);
			this.dateTimePickerTime.Name = "dateTimePickerTime";
			this.dateTimePickerTime.ShowUpDown = true;
			this.dateTimePickerTime.Size = new Size(70, 20);
			// 
			// labelRepeat
			// 
			this.labelRepeat.AutoSize = true;
			this.labelRepeat.Location = new Point(360, 119);
			this.labelRepeat.Name = "labelRepeat";
			this.labelRepeat.Text = "Repeat";
			// 
			// comboBoxRepeat
			// 
			this.comboBoxRepeat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxRepeat.Items.AddRange(new object[] { "Daily", "Weekly", "Monthly" });
			this.comboBoxRepeat.Location = new Point(450, 116);
			this.comboBoxRepeat.Name = "comboBoxRepeat";
			this.comboBoxRepeat.Size = new Size(110, 21);
			// 
			// labelFrom
			// 
			this.labelFrom.AutoSize = true;
			this.labelFrom.Location = new Point(360, 145);
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.Text = "Mail from";
			// 
			// textBoxFrom
			// 
			this.textBoxFrom.Location = new Point(450, 142);
			this.textBoxFrom.Name = "textBoxFrom";
			this.textBoxFrom.Size = new Size(250, 20);
			// 
			// labelTo
			// 
			this.labelTo.AutoSize = true;
			this.labelTo.Location = new Point(360, 171);
			this.labelTo.Name = "labelTo";
			this.labelTo.Text = "Mail to";
			// 
			// textBoxTo
			// 
			this.textBoxTo.Location = new Point(450, 168);
			this.textBoxTo.Name = "textBoxTo";
			this.textBoxTo.Size = new Size(250, 20);
			// 
			// labelSmtpHost
			// 
			this.labelSmtpHost.AutoSize = true;
			this.labelSmtpHost.Location = new Point(360, 197);
			this.labelSmtpHost.Name = "labelSmtpHost";
			this.labelSmtpHost.Text = "SMTP server, port";
			// 
			// textBoxSmtpHost
			// 
			this.textBoxSmtpHost.Location = new Point(450, 194);
			this.textBoxSmtpHost.Name = "textBoxSmtpHost";
			this.textBoxSmtpHost.Size = new Size(170, 20);
			// 
			// numericUpDownSmtpPort
			// 
			this.numericUpDownSmtpPort.Location = new Point(630, 194);
			this.numericUpDownSmtpPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
			this.numericUpDownSmtpPort.Name = "numericUpDownSmtpPort";
			this.numericUpDownSmtpPort.Size = new Size(70, 20);
			this.numericUpDownSmtpPort.Value = new decimal(new int[] { 25, 0, 0, 0 });
			// 
			// labelPeriod
			// 
			this.labelPeriod.AutoSize = true;
			this.labelPeriod.Location = new Point(360, 223);
			this.labelPeriod.Name = "labelPeriod";
			this.labelPeriod.Text = "Detections";
			// 
			// comboBoxPeriod
			// 
			this.comboBoxPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPeriod.Items.AddRange(new object[] { "All Time", "Last 7 Days", "Last 30 Days", "Last 90 Days" });
			this.comboBoxPeriod.Location = new Point(450, 220);
			this.comboBoxPeriod.Name = "comboBoxPeriod";
			this.comboBoxPeriod.Size = new Size(110, 21);
			// 
			// labelGroups
			// 
			this.labelGroups.AutoSize = true;
			this.labelGroups.Location = new Point(360, 249);
			this.labelGroups.Name = "labelGroups";
			this.labelGroups.Text = "Groups";
			// 
			// checkedListBoxGroups
			// 
			this.checkedListBoxGroups.CheckOnClick = true;
			this.checkedListBoxGroups.Location = new Point(450, 246);
			this.checkedListBoxGroups.Name = "checkedListBoxGroups";
			this.checkedListBoxGroups.Size = new Size(250, 94);
			// 
			// checkBoxAgentInfo
			// 
			this.checkBoxAgentInfo.AutoSize = true;
			this.checkBoxAgentInfo.Location = new Point(360, 346);
			this.checkBoxAgentInfo.Name = "checkBoxAgentInfo";
			this.checkBoxAgentInfo.Text = "Agent info";
			// 
			// checkBoxSoftware
			// 
			this.checkBoxSoftware.AutoSize = true;
			this.checkBoxSoftware.Location = new Point(450, 346);
			this.checkBoxSoftware.Name = "checkBoxSoftware";
			this.checkBoxSoftware.Text = "Software installed";
			// 
			// checkBoxHtml
			// 
			this.checkBoxHtml.Checked = true;
			this.checkBoxHtml.CheckState = CheckState.Checked;
			this.checkBoxHtml.AutoSize = true;
			this.checkBoxHtml.Location = new Point(590, 346);
			this.checkBoxHtml.Name = "checkBoxHtml";
			this.checkBoxHtml.Text = "HTML";
			// 
			// checkBoxPdf
			// 
			this.checkBoxPdf.AutoSize = true;
			this.checkBoxPdf.Location = new Point(650, 346);
			this.checkBoxPdf.Name = "checkBoxPdf";
			this.checkBoxPdf.Text = "PDF";
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new Point(544, 376);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new Size(75, 23);
			this.buttonSave.Text = "Save";
			this.buttonSave.Click += new EventHandler(this.ButtonSave_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new Point(625, 376);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(75, 23);
			this.buttonClose.Text = "Close";
			this.buttonClose.DialogResult = DialogResult.Cancel;
			// 
			// FormScheduleView
			// 
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(712, 411);
			this.Controls.Add(this.listViewSchedules);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonEnable);
			this.Controls.Add(this.buttonRunNow);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.labelStart);
			this.Controls.Add(this.dateTimePickerStart);
			this.Controls.Add(this.labelEnd);
			this.Controls.Add(this.dateTimePickerEnd);
			this.Controls.Add(this.labelTime);
			this.Controls.Add(this.dateTimePickerTime);
			this.Controls.Add(this.labelRepeat);
			this.Controls.Add(this.comboBoxRepeat);
			this.Controls.Add(this.labelFrom);
			this.Controls.Add(this.textBoxFrom);
			this.Controls.Add(this.labelTo);
			this.Controls.Add(this.textBoxTo);
			this.Controls.Add(this.labelSmtpHost);
			this.Controls.Add(this.textBoxSmtpHost);
			this.Controls.Add(this.numericUpDownSmtpPort);
			this.Controls.Add(this.labelPeriod);
			this.Controls.Add(this.comboBoxPeriod);
			this.Controls.Add(this.labelGroups);
			this.Controls.Add(this.checkedListBoxGroups);
			this.Controls.Add(this.checkBoxAgentInfo);
			this.Controls.Add(this.checkBoxSoftware);
			this.Controls.Add(this.checkBoxHtml);
			this.Controls.Add(this.checkBoxPdf);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormScheduleView";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Report Schedules";
			this.Load += new EventHandler(this.FormScheduleView_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
