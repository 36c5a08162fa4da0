/*
 * Loads the groups into a checked list and the policies into a combo box. Then, for each ticked
 * group, it sends a PUT that sets the chosen policy on that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Sets a policy on the groups the user ticks.
    /// </summary>
    public partial class FormBulkMoveGroupPolicy : Form
    {
        private readonly MessageWindow Message = new MessageWindow();

        public FormBulkMoveGroupPolicy()
        {
            InitializeComponent();
        }

        private void FormBulkMoveGroupPolicy_Load(object sender, EventArgs e)
        {
            try
            {
                ExcelHelper helper = new ExcelHelper();
                // Here the groups come from FillGroups' return value, not from Globals.GroupsAll.
                checkedListBoxGroups.Items.AddRange(helper.FillGroups().ToArray());
                comboBoxPolicies.Items.AddRange(helper.FillPolicies().ToArray());
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error reading groups and policies", Globals.MessageType.Error);
            }
        }

        private void buttonChange_Click(object sender, EventArgs e)
        {
            List<Group> groups = checkedListBoxGroups.CheckedItems.Cast<Group>().ToList();
            Policy policy = comboBoxPolicies.SelectedItem as Policy;
            // Both a policy and at least one group are needed before any request is sent.
            if (groups.Count == 0 || policy == null)
            {
                Message.MessageBox("Please select at least one group and a policy.", "Nothing selected", Globals.MessageType.Information);
                return;
            }
            try
            {
                // Built once, because every group receives the same body, {"policy_id": ...}.
                string body = new JObject { { "policy_id", policy.Value } }.ToString();
                // One request per group, in order; if one fails, the loop stops, the groups before
                // it keep the new policy, and the error message does not say how many were
                // changed.
                foreach (Group group in groups)
                    new RestClientInterface(Globals.CloudServer + "/api/v1/groups/" + group.Value, HttpVerb.PUT, body).MakeRequest(Globals.Token);
                Message.MessageBox("The policy " + policy.Text + " is now set on " + groups.Count + " group(s).", "Group policy changed", Globals.MessageType.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error changing the group policy", Globals.MessageType.Error);
            }
        }
    }
}
