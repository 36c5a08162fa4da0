/*
 * Lets the user pick groups, fetches the account's quarantined items with a timed call, keeps
 * those in the checked groups and writes six columns per item to the Quarantine Data sheet. The
 * group list is filled at construction. A failed import shows an error and leaves the form open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the items quarantined on the endpoints of the chosen groups into "Quarantine Data".
    /// </summary>
    public partial class FormImportQuarantine : Form
    {
        /// <summary>
        /// Column titles in the order of each row's six values; index 5, Quarantined, is the only
        /// value built by ParseDateTime.
        /// </summary>
        private static readonly string[] Headers = { "Endpoint", "Group", "Detection Name", "Category", "Path", "Quarantined" };

        private readonly MessageWindow Message = new MessageWindow();

        public FormImportQuarantine()
        {
            InitializeComponent();
            FormImportDetections.FillGroups(checkedListBoxGroups);
        }

        // the items of the account still in quarantine
        internal static List<JToken> GetQuarantine()
        {
            // Keeps only items whose status is exactly "quarantined", so items with any other
            // status, or with none, are dropped.
            return FormImportEndpoints.GetList("/api/v1/quarantine", "", "quarantine")
                .Where(q => (string)q["status"] == "quarantined").ToList();
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            // Returns before any request when GroupsChecked reports false.
            if (!FormImportDetections.GroupsChecked(checkedListBoxGroups, Message)) return;
            try
            {
                Cursor = Cursors.WaitCursor;
                // Times only the fetch; filtering and sheet writing after api.Stop() are not
                // counted in what WriteSheet receives.
                Stopwatch api = Stopwatch.StartNew();
                List<JToken> items = GetQuarantine();
                api.Stop();

                HashSet<string> groups = FormImportDetections.CheckedGroupIds(checkedListBoxGroups);
                ExcelHelper helper = new ExcelHelper();
                // A null set means no group filter, so every item passes; otherwise an item is
                // kept only if its group_id is in the set. Example: checked ids {a, b} keep an
                // item of group a and drop one of group c.
                List<object[]> rows = items
                    .Where(q => groups == null || groups.Contains((string)q["group_id"]))
                    .Select(q => new object[]
                    {
                        (string)q["machine_name"], (string)q["group_name"], (string)q["threat_name"], (string)q["category"],
                        (string)q["path"], helper.ParseDateTime((string)q["quarantined_at"])
                    })
                    .ToList();
                // new[] { 5 } points at the Quarantined column, the zero-based position of the
                // parsed date in each row.
                FormImportAnyObjects.WriteSheet("Quarantine Data", Headers, rows, new[] { 5 }, api);
                // Reached only when the whole import succeeded; after an exception the form stays
                // open so the user can retry.
                Close();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
            finally
            {
                // Runs after both success and failure, so the wait cursor does not stay.
                Cursor = Cursors.Default;
            }
        }
    }
}
