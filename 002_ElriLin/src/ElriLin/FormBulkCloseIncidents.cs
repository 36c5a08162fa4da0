/*
 * Lists the open suspicious activity incidents in a checkable list. On the button press, it sends
 * the ids of the checked ones to the EPR server in a single request, either to remediate or to
 * close them. The form closes only when that request succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Remediates or closes the open suspicious activity incidents that the user checks.
    /// </summary>
    public partial class FormBulkCloseIncidents : Form
    {
        private readonly MessageWindow Message = new MessageWindow();

        public FormBulkCloseIncidents()
        {
            InitializeComponent();
            // Only incidents whose status is exactly "open" are listed; any other status is
            // skipped.
            foreach (JToken incident in FormImportSuspicious.GetSuspicious().Where(s => (string)s["status"] == "open"))
                listViewIncidents.Items.Add(new ListViewItem(new[] { (string)incident["machine_name"], (string)incident["process_name"], (string)incident["score"], (string)incident["detected_at"] })
                {
                    // The id is kept in Tag so the checked rows can be turned back into ids
                    // without looking the incidents up again.
                    Tag = (string)incident["id"]
                });
        }

        private void checkBoxAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewIncidents.Items)
                item.Checked = checkBoxAll.Checked;
        }

        private void radioButtonAction_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the button's caption in step with the chosen action.
            buttonClose.Text = (radioButtonRemediate.Checked ? "Remediate" : "Close") + " Incidents";
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // The verb serves both as the last segment of the URL and as the word in the messages:
            // "remediate" + "d" reads "remediated", and "close" + "d" reads "closed".
            string action = radioButtonRemediate.Checked ? "remediate" : "close";
            List<string> ids = listViewIncidents.CheckedItems.Cast<ListViewItem>().Select(item => (string)item.Tag).ToList();
            if (ids.Count == 0)
            {
                Message.MessageBox("Please check the incidents to " + action + ".", Text, Globals.MessageType.Information);
                return;
            }
            try
            {
                // One POST with a body of the form {"ids": [...]} covers all the checked
                // incidents; unlike the quarantine form, it asks for no confirmation first.
                new RestClientInterface(Globals.EprServer + "/api/v1/suspicious_activity/" + action, HttpVerb.POST, new JObject(new JProperty("ids", new JArray(ids))).ToString())
                    .MakeRequest(Globals.Token);
                Message.MessageBox(ids.Count + " incident(s) " + action + "d.", Text, Globals.MessageType.Information);
                Close();
            }
            catch (Exception ex)
            {
                // On failure the form stays open with the checks kept, so the user can try again.
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }
    }
}
