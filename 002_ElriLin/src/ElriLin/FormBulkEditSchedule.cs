/*
 * Loads the schedules into a combo box and all the groups into a checked list. Picking a schedule
 * ticks the groups it runs on, as read from the server. Save sends the whole set of ticked groups
 * for that schedule in one PUT. Read errors and save errors are each reported in a message box,
 * and the form then stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Shows the groups that a scan schedule runs on, ticked among all the groups, and saves the groups the user ticks.
    /// </summary>
    public partial class FormBulkEditSchedule : Form
    {
        private readonly MessageWindow Message = new MessageWindow();
        /// <summary>
        /// One helper serves the loading, the reading of a schedule's groups, and nothing else.
        /// </summary>
        private readonly ExcelHelper helper = new ExcelHelper();

        public FormBulkEditSchedule()
        {
            InitializeComponent();
        }

        private void FormBulkEditSchedule_Load(object sender, EventArgs e)
        {
            try
            {
                comboBoxSchedules.Items.AddRange(helper.FillSchedules().ToArray());
                // Called for its side effect: it fills Globals.GroupsAll, which the next line
                // reads, so the order of these two lines matters.
                helper.FillGroups();
                checkedListBoxGroups.Items.AddRange(Globals.GroupsAll.ToArray());
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error reading schedules and groups", Globals.MessageType.Error);
            }
        }

        private void comboBoxSchedules_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Asks the server for the group ids of the picked schedule; each group in the list
                // is then ticked if its Value is among them and unticked otherwise.
                List<string> groupIds = helper.GetGroupsForSchedule(((Schedule)comboBoxSchedules.SelectedItem).Value);
                for (int i = 0; i < checkedListBoxGroups.Items.Count; i++)
                    checkedListBoxGroups.SetItemChecked(i, groupIds.Contains(((Group)checkedListBoxGroups.Items[i]).Value));
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error reading the schedule", Globals.MessageType.Error);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            Schedule schedule = comboBoxSchedules.SelectedItem as Schedule;
            List<Group> groups = checkedListBoxGroups.CheckedItems.Cast<Group>().ToList();
            // Saving needs both a schedule and at least one group, so a schedule can't be left
            // with no groups from here.
            if (schedule == null || groups.Count == 0)
            {
                Message.MessageBox("Please select a schedule and at least one group.", "Nothing selected", Globals.MessageType.Information);
                return;
            }
            try
            {
                // Sends the full list of ticked groups, e.g. {"group_ids": ["a","b"]}, rather than
                // only what changed.
                string body = new JObject { { "group_ids", new JArray(groups.Select(g => g.Value)) } }.ToString();
                new RestClientInterface(Globals.CloudServer + "/api/v1/schedules/" + schedule.Value, HttpVerb.PUT, body).MakeRequest(Globals.Token);
                Message.MessageBox("The schedule " + schedule.Text + " now runs on " + groups.Count + " group(s).", "Schedule saved", Globals.MessageType.Information);
                // Setting DialogResult closes a form shown with ShowDialog and tells the caller
                // the save went through.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error saving the schedule", Globals.MessageType.Error);
            }
        }
    }
}
