/*
 * Fetches all the endpoints once and caches them. The list shows those last seen on or before the
 * cut-off chosen in days, oldest first. Changing the days filters the cache again, without a new
 * fetch. Delete sends the checked ids in one POST and then reloads from the server. The static
 * helpers are shared with FormBulkDeleteEndpointsByName and other forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Deletes inactive endpoints: lists the endpoints not seen for the chosen number of days, the oldest first;
    /// the user checks some and confirms, and they are deleted from the cloud.
    /// Also holds the endpoint calls that the other endpoint action forms share.
    /// </summary>
    public partial class FormDeleteEndpoints : Form
    {
        MessageWindow Message = new MessageWindow();
        /// <summary>
        /// Every endpoint fetched; shown holds the filtered subset in the order of the list box, so
        /// the list box's index i is shown[i].
        /// </summary>
        List<JObject> machines = new List<JObject>();
        List<JObject> shown = new List<JObject>();

        public FormDeleteEndpoints()
        {
            InitializeComponent();
        }

        private void FormDeleteEndpoints_Load(object sender, EventArgs e)
        {
            LoadEndpoints();
        }

        private void LoadEndpoints()
        {
            try
            {
                // If the fetch fails, machines keeps its previous contents (empty at first), and
                // FillList still runs on them.
                machines = GetMachines();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
            FillList();
        }

        private void FillList()
        {
            // Endpoints last seen before the cut-off, the oldest first
            DateTime before = DateTime.UtcNow.AddDays(-(double)numericUpDownDays.Value);
            // An endpoint with no last_seen_at counts as DateTime.MinValue, so it is always listed
            // and comes first; with 30 days, one last seen 31 days ago is listed and one seen 29
            // days ago is not.
            shown = machines.Where(m => LastSeen(m) <= before).OrderBy(LastSeen).ToList();
            // Rebuilt from scratch each time, so the checks are cleared whenever the days change.
            checkedListBoxEndpoints.Items.Clear();
            foreach (JObject m in shown)
                checkedListBoxEndpoints.Items.Add(Describe(m));
            labelCount.Text = shown.Count + " of " + machines.Count + " endpoints not seen for " + numericUpDownDays.Value + " days or more";
        }

        private void NumericUpDownDays_ValueChanged(object sender, EventArgs e)
        {
            FillList();
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            // Checked indices map to ids through shown, which is why shown must stay in step with
            // the list box.
            List<string> ids = checkedListBoxEndpoints.CheckedIndices.Cast<int>().Select(i => (string)shown[i]["id"]).ToList();
            if (ids.Count == 0)
            {
                Message.MessageBox("Please check the endpoints to delete.", "No endpoints selected", Globals.MessageType.Information);
                return;
            }
            Message.MessageBox("Delete " + ids.Count + " endpoints from the Draberia Cloud?", "Please confirm", Globals.MessageType.YesNo);
            if (!Message.YesNoDialog) return;
            try
            {
                DeleteMachines(ids);
                Message.MessageBox(ids.Count + " endpoints deleted.", "Delete Endpoints", Globals.MessageType.Information);
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
            // Reloads even after an error, so the list matches what the server holds now.
            LoadEndpoints();
        }

        /// <summary>
        /// All the endpoints of the account, fetched page by page.
        /// </summary>
        public static List<JObject> GetMachines()
        {
            return FormImportEndpoints.GetList("/api/v1/machines", "", "machines").Cast<JObject>().ToList();
        }

        public static void DeleteMachines(List<string> ids)
        {
            // Body {"machine_ids": [...]}; all the ids go in a single request.
            string postData = new JObject(new JProperty("machine_ids", new JArray(ids))).ToString();
            new RestClientInterface(Globals.CloudServer + "/api/v1/machines/delete", HttpVerb.POST, postData).MakeRequest(Globals.Token);
        }

        public static DateTime LastSeen(JObject machine)
        {
            // A missing or null date becomes MinValue; converting to UTC lets it be compared with
            // DateTime.UtcNow.
            return ((DateTime?)machine["last_seen_at"] ?? DateTime.MinValue).ToUniversalTime();
        }

        public static string Describe(JObject machine)
        {
            DateTime lastSeen = LastSeen(machine);
            // Shows the time in UTC or local time as Globals.UTC says, in the 24-hour form
            // "yyyy-MM-dd HH:mm".
            return machine["name"] + "    last seen " + (Globals.UTC ? lastSeen : lastSeen.ToLocalTime()).ToString("yyyy-MM-dd HH:mm");
        }
    }
}
