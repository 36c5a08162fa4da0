using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Deletes endpoints by computer name: the user pastes a list of names; the endpoints with those names
    /// are deleted once the user confirms, and the names that no endpoint has are listed.
    /// </summary>
    public partial class FormBulkDeleteEndpointsByName : Form
    {
        MessageWindow Message = new MessageWindow();

        public FormBulkDeleteEndpointsByName()
        {
            InitializeComponent();
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            // Computer names hold no spaces, so the names may be separated by lines, spaces, tabs, commas or semicolons
            string[] names = textBoxNames.Text.Split(new[] { '\r', '\n', ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            if (names.Length == 0)
            {
                Message.MessageBox("Please paste the computer names of the endpoints to delete, one a line.", "No names", Globals.MessageType.Information);
                return;
            }
            try
            {
                ILookup<string, JObject> byName = FormDeleteEndpoints.GetMachines().ToLookup(m => (string)m["name"], StringComparer.OrdinalIgnoreCase);
                List<string> ids = names.SelectMany(n => byName[n]).Select(m => (string)m["id"]).ToList();
                string[] notFound = names.Where(n => !byName.Contains(n)).ToArray();
                string notFoundText = notFound.Length == 0 ? "" : "\r\nNot found: " + string.Join(", ", notFound);
                if (ids.Count == 0)
                {
                    Message.MessageBox("None of the names was found." + notFoundText, "Delete Endpoints by Names", Globals.MessageType.Warning);
                    return;
                }
                Message.MessageBox("Delete " + ids.Count + " endpoints from the Draberia Cloud?" + notFoundText, "Please confirm", Globals.MessageType.YesNo);
                if (!Message.YesNoDialog) return;
                FormDeleteEndpoints.DeleteMachines(ids);
                Message.MessageBox(ids.Count + " endpoints deleted." + notFoundText, "Delete Endpoints by Names", Globals.MessageType.Information);
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
        }
    }
}
