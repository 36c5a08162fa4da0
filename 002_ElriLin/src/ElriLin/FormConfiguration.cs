/*
 * Loads each setting as the saved registry value, falling back to the value in use when none is
 * saved. Save first checks that the three number fields hold whole numbers of 1 or more. It then
 * writes every field back, and applies the cloud server and the analytics choice at once.
 */
using System;
using System.Windows.Forms;

namespace ElriLin
{
    /// <summary>
    /// Edits the settings under HKCU\Software\Draberia\ExcelAddin that GetServerInfo and CheckIfLoggedIn read
    /// (the next ribbon action takes them), the OneView portal that FormLogin uses, and whether usage stats are sent.
    /// </summary>
    public partial class FormConfiguration : Form
    {
        /// <summary>
        /// Used here only for plain registry reads and writes; nothing on this form is encrypted.
        /// </summary>
        private readonly Crypto crypto = new Crypto();

        public FormConfiguration()
        {
            InitializeComponent();
            textBoxCloudServer.Text = Setting("ConfigCloudServer", Globals.CloudServer);
            textBoxEprServer.Text = Setting("ConfigEprServer", Globals.EprServer);
            textBoxOneViewServer.Text = Setting("ConfigOneViewServer", "");
            textBoxApiBatch.Text = Setting("ApiBatch", Globals.ApiBatch);
            textBoxApiBatchSuspicious.Text = Setting("ApiBatchSuspicious", Globals.ApiBatchSuspicious);
            textBoxMaximumRowsToStripe.Text = Setting("MaximumRowsToStripe", Globals.MaximumRowsToStripe);
            // Convert.ToBoolean accepts "True" and "False" in any case, which is what Save writes;
            // any other text throws a FormatException, and the form then fails to open.
            checkBoxUTC.Checked = Convert.ToBoolean(Setting("UTC", Globals.UTC));
            checkBoxConfigIds.Checked = Convert.ToBoolean(Setting("ConfigIds", Globals.ConfigIds));
            checkBoxNoCombine.Checked = Convert.ToBoolean(Setting("NoCombineDetections", Globals.NoCombine));
            checkBoxGroupNoChildren.Checked = Convert.ToBoolean(Setting("GroupNoChildren", Globals.GroupNoChildren));
            checkBoxGroupZero.Checked = Convert.ToBoolean(Setting("GroupZero", Globals.GroupZero));
            checkBoxMask.Checked = Convert.ToBoolean(Setting("Mask", Globals.Mask));
            checkBoxAnalytics.Checked = Convert.ToBoolean(Setting("Analytics", Globals.SendAnalytics));
        }

        // the saved value, or the one in use when none is saved
        private string Setting(string name, object inUse)
        {
            // Falls back only when the value is absent; a saved "" is shown as empty, because
            // SetSettings writes "" in place of null.
            return crypto.GetSettings("ExcelAddin", name) ?? inUse.ToString();
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // All three numbers are checked before anything is written, so a bad entry such as
            // "0", "1.5" or "abc" saves none of the settings.
            foreach (TextBox number in new[] { textBoxApiBatch, textBoxApiBatchSuspicious, textBoxMaximumRowsToStripe })
            {
                int value;
                // TryParse also rejects text outside the int range, and value < 1 rules out zero
                // and negative numbers.
                if (!int.TryParse(number.Text, out value) || value < 1)
                {
                    new MessageWindow().MessageBox("\"" + number.Text + "\" is not a number: please enter a whole number greater than zero.", "Configuration", Globals.MessageType.Warning);
                    number.Focus();
                    return;
                }
            }
            // TrimEnd('/') strips every trailing slash, even "//", so the code can append paths
            // that begin with "/".
            crypto.SetSettings("ExcelAddin", "ConfigCloudServer", textBoxCloudServer.Text.TrimEnd('/'));
            crypto.SetSettings("ExcelAddin", "ConfigEprServer", textBoxEprServer.Text.TrimEnd('/'));
            crypto.SetSettings("ExcelAddin", "ConfigOneViewServer", textBoxOneViewServer.Text.TrimEnd('/'));
            // Stored as typed, so "007" is kept as "007"; it has already parsed to 7.
            crypto.SetSettings("ExcelAddin", "ApiBatch", textBoxApiBatch.Text);
            crypto.SetSettings("ExcelAddin", "ApiBatchSuspicious", textBoxApiBatchSuspicious.Text);
            crypto.SetSettings("ExcelAddin", "MaximumRowsToStripe", textBoxMaximumRowsToStripe.Text);
            crypto.SetSettings("ExcelAddin", "UTC", checkBoxUTC.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "ConfigIds", checkBoxConfigIds.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "NoCombineDetections", checkBoxNoCombine.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "GroupNoChildren", checkBoxGroupNoChildren.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "GroupZero", checkBoxGroupZero.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "Mask", checkBoxMask.Checked.ToString());
            crypto.SetSettings("ExcelAddin", "Analytics", checkBoxAnalytics.Checked.ToString());

            // a login (FormLogin) and the usage stats do not wait for the next ribbon action
            Globals.CloudServer = textBoxCloudServer.Text.TrimEnd('/');
            // Every other setting changes nothing until it is read again.
            Globals.SendAnalytics = checkBoxAnalytics.Checked;
            // Closes a modally shown form with OK; Cancel leaves the registry untouched.
            DialogResult = DialogResult.OK;
        }
    }
}
