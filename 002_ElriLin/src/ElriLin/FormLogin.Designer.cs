using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriLin
{
	partial class FormLogin
	{
		private RadioButton radioButtonEmail;
		private RadioButton radioButtonToken;
		private RadioButton radioButtonOneView;
		private Label labelEmail;
		private TextBox textBoxEmail;
		private Label labelPassword;
		private TextBox textBoxPassword;
		private Label labelToken;
		private TextBox textBoxToken;
		private Label labelSite;
		private ComboBox comboBoxSites;
		private Button buttonLogin;
		private Button buttonCancel;

		private void InitializeComponent()
		{
			this.radioButtonEmail = new RadioButton();
			this.radioButtonToken = new RadioButton();
			this.radioButtonOneView = new RadioButton();
			this.labelEmail = new Label();
			this.textBoxEmail = new TextBox();
			this.labelPassword = new Label();
			this.textBoxPassword = new TextBox();
			this.labelToken = new Label();
			this.textBoxToken = new TextBox();
			this.labelSite = new Label();
			this.comboBoxSites = new ComboBox();
			this.buttonLogin = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// radioButtonEmail
			// 
			this.radioButtonEmail.AutoSize = true;
			this.radioButtonEmail.Checked = true;
			this.radioButtonEmail.Location = new Point(12, 12);
			this.radioButtonEmail.Name = "radioButtonEmail";
			this.radioButtonEmail.TabStop = true;
			this.radioButtonEmail.Text = "Email and password";
			this.radioButtonEmail.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonToken
			// 
			this.radioButtonToken.AutoSize = true;
			this.radioButtonToken.Location = new Point(150, 12);
			this.radioButtonToken.Name = "radioButtonToken";
			this.radioButtonToken.Text = "API token";
			this.radioButtonToken.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonOneView
			// 
			this.radioButtonOneView.AutoSize = true;
			this.radioButtonOneView.Location = new Point(250, 12);
			this.radioButtonOneView.Name = "radioButtonOneView";
			this.radioButtonOneView.Text = "OneView account";
			this.radioButtonOneView.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// labelEmail
			// 
			this.labelEmail.AutoSize = true;
			this.labelEmail.Location = new Point(12, 47);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Text = "Email";
			// 
			// textBoxEmail
			// 
			this.textBoxEmail.Location = new Point(90, 44);
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new Size(290, 20);
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new Point(12, 75);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Text = "Password";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new Point(90, 72);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.Size = new Size(290, 20);
			this.textBoxPassword.UseSystemPasswordChar = true;
			// 
			// labelToken
			// 
			this.labelToken.AutoSize = true;
			this.labelToken.Location = new Point(12, 103);
			this.labelToken.Name = "labelToken";
			this.labelToken.Text = "API token";
			// 
			// textBoxToken
			// 
			this.textBoxToken.Enabled = false;
			this.textBoxToken.Location = new Point(90, 100);
			this.textBoxToken.Name = "textBoxToken";
			this.textBoxToken.Size = new Size(290, 20);
			this.textBoxToken.UseSystemPasswordChar = true;
			// 
			// labelSite
			// 
			this.labelSite.AutoSize = true;
			this.labelSite.Location = new Point(12, 131);
			this.labelSite.Name = "labelSite";
			this.labelSite.Text = "Site";
			// 
			// comboBoxSites
			// 
			this.comboBoxSites.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSites.Enabled = false;
			this.comboBoxSites.Location = new Point(90, 128);
			this.comboBoxSites.Name = "comboBoxSites";
			this.comboBoxSites.Size = new Size(290, 21);
			// 
			// buttonLogin
			// 
			this.buttonLogin.Location = new Point(224, 165);
			this.buttonLogin.Name = "buttonLogin";
			this.buttonLogin.Size = new Size(75, 23);
			this.buttonLogin.Text = "Log In";
			this.buttonLogin.Click += new EventHandler(this.ButtonLogin_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(305, 165);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormLogin
			// 
			this.AcceptButton = this.buttonLogin;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(392, 200);
			this.Controls.Add(this.radioButtonEmail);
			this.Controls.Add(this.radioButtonToken);
			this.Controls.Add(this.radioButtonOneView);
			this.Controls.Add(this.labelEmail);
			this.Controls.Add(this.textBoxEmail);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.labelToken);
			this.Controls.Add(this.textBoxToken);
			this.Controls.Add(this.labelSite);
			this.Controls.Add(this.comboBoxSites);
			this.Controls.Add(this.buttonLogin);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLogin";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Log in to the Draberia Cloud";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
