/*
 * Reads exclusion lines from the text box, which the user types into or fills from a file, and
 * checks each for a known type and a non-empty value. Each good line is posted as its own JSON
 * request to the cloud's exclusions endpoint. Lines that fail the check, or whose request throws,
 * are collected with their line numbers and shown in one message. The dialog closes with OK only
 * when no line failed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Adds a loaded or pasted list of exclusions to the cloud, one a line: its type, a comma (or tab) and its value.
    /// Lines that are not added are reported.
    /// </summary>
    public partial class FormBulkLoadExclusions : Form
    {
        /// <summary>
        /// The accepted types. The first field is trimmed and lower-cased before it is matched
        /// against them, and the message for bad lines lists them.
        /// </summary>
        private static readonly string[] Types = { "path", "extension", "registry", "website", "md5" };
        private readonly MessageWindow Message = new MessageWindow();

        public FormBulkLoadExclusions()
        {
            InitializeComponent();
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Text and CSV files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    try
                    {
                        textBoxExclusions.Text = File.ReadAllText(dialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
                    }
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            string[] lines = textBoxExclusions.Lines;
            // All is also true for an empty text box, so an empty box gets the same hint.
            if (lines.All(string.IsNullOrWhiteSpace))
            {
                Message.MessageBox("Please load or paste the exclusions to add, one a line: type,value", "Nothing to add", Globals.MessageType.Information);
                return;
            }
            int added = 0;
            StringBuilder bad = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i])) continue;
                // Splitting into at most two parts at the first comma or tab lets a value hold
                // commas: "path,C:\a,b" gives type "path" and value "C:\a,b".
                string[] parts = lines[i].Split(new[] { ',', '\t' }, 2);
                string type = parts[0].Trim().ToLower();
                if (parts.Length < 2 || parts[1].Trim() == "" || !Types.Contains(type))
                {
                    // Line numbers count from 1 and include blank lines, so they match the lines
                    // the user sees.
                    bad.AppendLine("Line " + (i + 1) + ": " + lines[i]);
                    continue;
                }
                // Each line is posted on its own, so a failed request is reported and the lines
                // after it are still sent.
                try
                {
                    string body = new JObject { { "type", type }, { "value", parts[1].Trim() } }.ToString();
                    new RestClientInterface(Globals.CloudServer + "/api/v1/exclusions", HttpVerb.POST, body).MakeRequest(Globals.Token);
                    added++;
                }
                catch (Exception ex)
                {
                    bad.AppendLine("Line " + (i + 1) + ": " + lines[i] + " (" + ex.Message + ")");
                }
            }
            string text = added + " exclusion(s) added.";
            if (bad.Length > 0)
                text += "\r\n\r\nThese lines were not added (a line needs a type: " + string.Join(", ", Types) + ", a comma and a value):\r\n" + bad;
            Message.MessageBox(text, "Load Exclusions", bad.Length > 0 ? Globals.MessageType.Warning : Globals.MessageType.Information);
            // If any line was bad, the form stays open with its text.
            if (bad.Length == 0) DialogResult = DialogResult.OK;
        }
    }
}
