/*
 * Loads all machines, sorted by name, into a checklist. On Start it turns the checked rows back
 * into machine ids, asks for confirmation and posts one job to the cloud carrying the chosen
 * command and every selected id. The checklist positions must stay in step with the machines list,
 * and the combo box order must match Commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Takes a status action on endpoints: the user checks endpoints and picks an action (scan, scan and remediate,
    /// reboot, isolate, restore from isolation); once confirmed, the cloud starts a job for it on each endpoint.
    /// </summary>
    public partial class FormTakeActionEndpoints : Form
    {
        // The job command of each action of comboBoxAction, in the same order
        static readonly string[] Commands = { "scan", "scan_and_remediate", "reboot", "isolate", "restore_from_isolation" };

        MessageWindow Message = new MessageWindow();
        List<JObject> machines = new List<JObject>();

        public FormTakeActionEndpoints()
        {
            InitializeComponent();
            // Starting at index 0 keeps Commands[SelectedIndex] in range before the user picks an
            // action.
            comboBoxAction.SelectedIndex = 0;
        }

        private void FormTakeActionEndpoints_Load(object sender, EventArgs e)
        {
            try
            {
                // Sorting ignores case, so "alpha" comes before "Beta"; the checklist is filled
                // from this same list, which lets a checked index find its machine.
                machines = FormDeleteEndpoints.GetMachines().OrderBy(m => (string)m["name"], StringComparer.OrdinalIgnoreCase).ToList();
                foreach (JObject m in machines)
                    checkedListBoxEndpoints.Items.Add(FormDeleteEndpoints.Describe(m));
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }

        private void ButtonStart_Click(object sender, EventArgs e)
        {
            // Maps each checked position i to machines[i]; three checked rows give three ids.
            List<string> ids = checkedListBoxEndpoints.CheckedIndices.Cast<int>().Select(i => (string)machines[i]["id"]).ToList();
            if (ids.Count == 0)
            {
                Message.MessageBox("Please check the endpoints to take the action on.", "No endpoints selected", Globals.MessageType.Information);
                return;
            }
            string action = (string)comboBoxAction.SelectedItem;
            // The answer is read from YesNoDialog afterwards; anything but yes returns with no
            // request sent.
            Message.MessageBox(action + " on " + ids.Count + " endpoints?", "Please confirm", Globals.MessageType.YesNo);
            if (!Message.YesNoDialog) return;
            try
            {
                // Example: the third action with ids x and y gives {"command": "reboot",
                // "machine_ids": ["x", "y"]}, one job for all endpoints.
                JObject job = new JObject(new JProperty("command", Commands[comboBoxAction.SelectedIndex]), new JProperty("machine_ids", new JArray(ids)));
                // The response isn't inspected; the success message follows whenever MakeRequest
                // returns without throwing.
                new RestClientInterface(Globals.CloudServer + "/api/v1/jobs", HttpVerb.POST, job.ToString()).MakeRequest(Globals.Token);
                Message.MessageBox(action + " started on " + ids.Count + " endpoints.", "Take Status Actions", Globals.MessageType.Information);
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }
    }
}
