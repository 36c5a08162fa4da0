using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using OneView;

namespace ElriLin
{
    /// <summary>
    /// Logs in to the Draberia Cloud with an email and password, an API token or a OneView account (then one of its sites),
    /// and stores the login under HKCU\Software\Draberia\ExcelAddin where GetServerInfo and CheckIfLoggedIn read it.
    /// A failed login shows the server's message and stores nothing.
    /// </summary>
    public partial class FormLogin : Form
    {
        private readonly Crypto crypto = new Crypto();
        private OneViewLogin oneView;
        /// <summary>
        /// Parallel to comboBoxSites.Items: the same index gives a site's id, so both are filled
        /// and cleared together.
        /// </summary>
        private readonly List<string> siteIds = new List<string>();

        public FormLogin()
        {
            InitializeComponent();
            // Convert.ToBoolean of a missing setting (null) is false. Setting Checked raises
            // RadioButton_CheckedChanged, which enables the fields of the loaded mode.
            radioButtonToken.Checked = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "UseToken"));
            // Set after the token flag so that, were both stored as True, OneView wins, the radio
            // buttons unchecking each other.
            radioButtonOneView.Checked = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "OneViewAccount"));
            // Must follow 661 so the OneView username comes from its own subkey.
            textBoxEmail.Text = crypto.GetSettings(radioButtonOneView.Checked ? "ExcelAddin\\OneView" : "ExcelAddin", "Username") ?? "";
        }

        private void ButtonLogin_Click(object sender, EventArgs e)
        {
            try
            {
                if (radioButtonToken.Checked)
                {
                    // the token is valid when the cloud answers with its user
                    new RestClientInterface(Globals.CloudServer + "/api/v1/user", HttpVerb.GET).MakeRequest(textBoxToken.Text);
                    // Reached only if the request did not throw, so a failed check leaves the
                    // token unstored.
                    crypto.SetSettings("ExcelAddin", "TokenOnly", crypto.Encrypt(textBoxToken.Text));
                    crypto.SetSettings("ExcelAddin", "UseToken", "True");
                    crypto.SetSettings("ExcelAddin", "OneViewAccount", "False");
                }
                else if (radioButtonOneView.Checked)
                {
                    // False once the site list is filled: the dialog stays open for the second
                    // click.
                    if (!LoginOneView())
                        return;
                }
                else
                {
                    string json = new RestClientInterface(Globals.CloudServer + "/api/v1/auth/login", HttpVerb.POST,
                        JsonConvert.SerializeObject(new { email = textBoxEmail.Text, password = textBoxPassword.Text })).MakeRequest();
                    dynamic response = JsonConvert.DeserializeObject(json);
                    crypto.SetSettings("ExcelAddin", "Username", textBoxEmail.Text);
                    crypto.SetSettings("ExcelAddin", "Password", crypto.Encrypt(textBoxPassword.Text));
                    crypto.SetSettings("ExcelAddin", "Token", crypto.Encrypt(response.tokens.auth_token.token.ToString()));
                    crypto.SetSettings("ExcelAddin", "UseToken", "False");
                    crypto.SetSettings("ExcelAddin", "OneViewAccount", "False");
                    // the password alone was enough: no second factor on this account
                    crypto.SetSettings("ExcelAddin", "2FA", "False");
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new MessageWindow().MessageBox(ex.Message, "Login failed", Globals.MessageType.Error);
            }
        }

        // First click: logs in to the portal and lists the account's sites; next click: the token of the chosen site.
        private bool LoginOneView()
        {
            if (oneView == null)
            {
                OneViewLogin login = NewOneViewLogin(Globals.CloudServer);
                // kept only once the portal has answered, so that a failed login is tried again on the next click
                Dictionary<string, string> sites = login.Login(textBoxEmail.Text, textBoxPassword.Text);
                oneView = login;
                foreach (KeyValuePair<string, string> site in sites)
                {
                    siteIds.Add(site.Key);
                    comboBoxSites.Items.Add(site.Value);
                }
                // With no sites nothing is selected, and the next click fails at siteIds[-1] and
                // is shown as a failed login.
                if (comboBoxSites.Items.Count > 0)
                    comboBoxSites.SelectedIndex = 0;
                new MessageWindow().MessageBox("Please choose the site and log in again.", "OneView", Globals.MessageType.Information);
                return false;
            }
            string siteId = siteIds[comboBoxSites.SelectedIndex];
            string token = oneView.GetToken(siteId);
            crypto.SetSettings("ExcelAddin\\OneView", "Username", textBoxEmail.Text);
            crypto.SetSettings("ExcelAddin\\OneView", "Password", crypto.Encrypt(textBoxPassword.Text));
            crypto.SetSettings("ExcelAddin\\OneView", "Token", crypto.Encrypt(token));
            // the site is what a report schedule logs in to
            crypto.SetSettings("ExcelAddin\\OneView", "SiteId", siteId);
            crypto.SetSettings("ExcelAddin", "OneViewAccount", "True");
            return true;
        }

        /// <summary>
        /// A OneViewLogin pointed at the configured portal (ConfigOneViewServer) and at the cloud's SSO login;
        /// the report service makes its own the same way.
        /// </summary>
        public static OneViewLogin NewOneViewLogin(string cloudServer)
        {
            OneViewLogin login = new OneViewLogin { nebulaSsoUrl = cloudServer + "/api/v1/auth/sso/login" };
            string portal = new Crypto().GetSettings("ExcelAddin", "ConfigOneViewServer");
            if (!string.IsNullOrEmpty(portal))
            {
                // The portal setting is joined as it stands; a trailing slash in it would double
                // the slash in each URL.
                login.loginUrl = portal + "/authentication/login";
                login.accountUrl = portal + "/account/";
                login.customerUrl = portal + "/customer/s/";
                login.contactUrl = portal + "/contact/";
                login.samlUrl = portal + "/nebula/signIn/";
            }
            return login;
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            textBoxToken.Enabled = radioButtonToken.Checked;
            textBoxEmail.Enabled = textBoxPassword.Enabled = !radioButtonToken.Checked;
            comboBoxSites.Enabled = radioButtonOneView.Checked;
            // Any change of mode drops the first OneView step, so a portal login and site list are
            // never reused across modes.
            oneView = null;
            siteIds.Clear();
            comboBoxSites.Items.Clear();
        }
    }
}
