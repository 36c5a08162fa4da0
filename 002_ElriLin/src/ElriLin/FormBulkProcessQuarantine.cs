/*
 * Lists every quarantined item, with no filter, in a checkable list. After the user confirms, it
 * sends the ids of the checked items in one POST that either restores or deletes them. The action
 * comes either from the radio buttons or, once SetForm has been called, from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Restores or deletes the quarantined items that the user checks.
    /// </summary>
    public partial class FormBulkProcessQuarantine : Form
    {
        private readonly MessageWindow Message = new MessageWindow();

        public FormBulkProcessQuarantine()
        {
            InitializeComponent();
            foreach (JToken item in FormImportQuarantine.GetQuarantine())
                listViewQuarantine.Items.Add(new ListViewItem(new[] { (string)item["machine_name"], (string)item["threat_name"], (string)item["path"], (string)item["quarantined_at"] })
                {
                    Tag = (string)item["id"]
                });
        }

        // "Restore" or "Delete", as the ribbon button chose it; without it the user chooses
        public void SetForm(string action)
        {
            // Both buttons are set from the argument, so any text other than "Restore" or "Delete"
            // leaves both unchecked, and buttonApply then falls back to restore.
            radioButtonRestore.Checked = action == "Restore";
            radioButtonDelete.Checked = action == "Delete";
            // Locks the choice so the user can't switch to the other action.
            groupBoxAction.Enabled = false;
        }

        private void checkBoxAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listViewQuarantine.Items)
                item.Checked = checkBoxAll.Checked;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Anything but a checked Delete button means restore.
            string action = radioButtonDelete.Checked ? "delete" : "restore";
            List<string> ids = listViewQuarantine.CheckedItems.Cast<ListViewItem>().Select(item => (string)item.Tag).ToList();
            if (ids.Count == 0)
            {
                Message.MessageBox("Please check the quarantined items to " + action + ".", Text, Globals.MessageType.Information);
                return;
            }
            // Asks before acting, because both actions change the items on the server.
            Message.MessageBox("Do you want to " + action + " " + ids.Count + " quarantined item(s)?", "Please confirm", Globals.MessageType.YesNo);
            if (!Message.YesNoDialog) return;

            try
            {
                new RestClientInterface(Globals.CloudServer + "/api/v1/quarantine/" + action, HttpVerb.POST, new JObject(new JProperty("ids", new JArray(ids))).ToString())
                    .MakeRequest(Globals.Token);
                // The verb plus "d" gives "restored" or "deleted".
                Message.MessageBox(ids.Count + " quarantined item(s) " + action + "d.", Text, Globals.MessageType.Information);
                // Closes only on success; after an error the checked items stay, ready for another
                // try.
                Close();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }
    }
}
