/*
 * Lists the older records of each computer name among the cloud's endpoints and deletes them once
 * the user confirms. On load, FindDuplicates fetches every machine through FormDeleteEndpoints,
 * keeps the most recently seen record of each name, and stores the others in duplicates, which the
 * list box mirrors. ButtonDelete_Click sends exactly those ids for deletion and then calls
 * FindDuplicates again, so the list and the field match the cloud afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Deletes duplicate endpoints: of the endpoints that share a computer name, the one seen last is kept
    /// and the others are listed, and deleted once the user confirms.
    /// </summary>
    public partial class FormDuplicateEndpoints : Form
    {
        MessageWindow Message = new MessageWindow();
        /// <summary>
        /// Holds what the list box shows. ButtonDelete_Click deletes these records and no others,
        /// so this list is refilled whenever the list box is.
        /// </summary>
        List<JObject> duplicates = new List<JObject>();

        public FormDuplicateEndpoints()
        {
            InitializeComponent();
        }

        private void FormDuplicateEndpoints_Load(object sender, EventArgs e)
        {
            FindDuplicates();
        }

        private void FindDuplicates()
        {
            listBoxDuplicates.Items.Clear();
            try
            {
                List<JObject> machines = FormDeleteEndpoints.GetMachines();
                // Names are compared ignoring case, so "PC-01" and "pc-01" form one group. Each
                // group is ordered by LastSeen, newest first, and Skip(1) drops the newest. For
                // example, three records of one name give two duplicates, and a name seen once
                // gives none.
                duplicates = machines.GroupBy(m => (string)m["name"], StringComparer.OrdinalIgnoreCase)
                    .SelectMany(g => g.OrderByDescending(FormDeleteEndpoints.LastSeen).Skip(1)).ToList();
                foreach (JObject m in duplicates)
                    listBoxDuplicates.Items.Add(FormDeleteEndpoints.Describe(m));
                labelCount.Text = duplicates.Count + " duplicates among " + machines.Count + " endpoints (of each name the one seen last is kept)";
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (duplicates.Count == 0)
            {
                Message.MessageBox("There are no duplicate endpoints to delete.", "Delete Duplicate Endpoints", Globals.MessageType.Information);
                return;
            }
            Message.MessageBox("Delete " + duplicates.Count + " duplicate endpoints from the Draberia Cloud?", "Please confirm", Globals.MessageType.YesNo);
            // Message.YesNoDialog holds the answer to the YesNo box just shown; any answer but yes
            // stops here.
            if (!Message.YesNoDialog) return;
            try
            {
                FormDeleteEndpoints.DeleteMachines(duplicates.Select(m => (string)m["id"]).ToList());
                Message.MessageBox(duplicates.Count + " duplicate endpoints deleted.", "Delete Duplicate Endpoints", Globals.MessageType.Information);
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
            // Runs after both success and failure, so after a partly failed delete the list shows
            // what remains.
            FindDuplicates();
        }
    }
}
