using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports a kind of object of the account (groups, policies, schedules, exclusions, users) into its own sheet.
    /// Also writes the sheets of the events and tasks imports.
    /// </summary>
    public partial class FormImportAnyObjects : Form
    {
        // the kinds the user can pick: their cloud route (and array field) is the kind in lower case
        private static readonly Dictionary<string, string> SheetNames = new Dictionary<string, string>
        {
            { "Groups", "Group Data" },
            { "Policies", "Policy Data" },
            { "Schedules", "Schedule Data" },
            { "Exclusions", "Exclusion Data" },
            { "Users", "User Data" }
        };

        public FormImportAnyObjects()
        {
            InitializeComponent();
            comboBoxObjects.Items.AddRange(SheetNames.Keys.ToArray());
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            if (comboBoxObjects.SelectedIndex < 0)
            {
                new MessageWindow().MessageBox("Please select the kind of objects to import.", "Nothing selected", Globals.MessageType.Information);
                return;
            }
            string kind = comboBoxObjects.SelectedItem.ToString();
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Objects", "Import", kind).Result;

                GetData(kind);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new MessageWindow().MessageBox(ex.Message, "Error importing " + kind, Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Imports all the objects of a kind into its sheet; groups get their full names, machine counts and policies.
        /// </summary>
        public void GetData(string kind)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<string> headers;
            List<object[]> rows;
            if (kind == "Groups")
            {
                new ExcelHelper().FillGroups();
                headers = new List<string> { "Group", "Group Id", "Parent Id", "Machines", "Machines with Subgroups", "Policy" };
                rows = Globals.GroupsAll.Select(g => new object[] { g.Text, g.Value, g.ParentId, g.Count, g.CountChildren, g.Policy }).ToList();
            }
            else
            {
                string route = kind.ToLower();
                List<JObject> objects = FormImportEndpoints.GetList("/api/v1/" + route, "", route).Children<JObject>().ToList();
                headers = objects.SelectMany(o => o.Properties()).Select(p => p.Name).Distinct().DefaultIfEmpty("name").ToList();
                rows = objects.Select(o => headers.Select(h => CellValue(o[h])).ToArray()).ToList();
            }
            watch.Stop();
            WriteSheet(SheetNames[kind], headers, rows, new int[0], watch);
        }

        // a JSON value as a cell holds it: objects and arrays as their JSON text
        private static object CellValue(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            JValue value = token as JValue;
            return value != null ? value.Value : token.ToString(Formatting.None);
        }

        /// <summary>
        /// Writes a table into a new sheet: headers on row 4, rows below, the title and meta data above, then the margins.
        /// dateCols are the 0-based columns holding dates (as ExcelHelper.ParseDateTime gives them).
        /// </summary>
        public static void WriteSheet(string sheetName, IList<string> headers, List<object[]> rows, int[] dateCols, Stopwatch watch)
        {
            AddinModule AddIn = ObroVik.MSO.OBDELIXAddinModule.CurrentInstance as AddinModule;
            ExcelHelper helper = new ExcelHelper();
            helper.CreateWorksheet(sheetName);
            helper.ClearAndLoad();

            object[,] cells = new object[rows.Count + 1, headers.Count];
            for (int c = 0; c < headers.Count; c++)
            {
                cells[0, c] = headers[c];
                for (int r = 0; r < rows.Count; r++)
                    cells[r + 1, c] = rows[r][c];
            }
            Microsoft.Office.Interop.Excel.Range table = AddIn.ExcelApp.get_Range("A4", Type.Missing).get_Resize(rows.Count + 1, headers.Count);
            table.Value2 = cells;
            if (rows.Count > 0)
            {
                foreach (int c in dateCols)
                    AddIn.ExcelApp.get_Range("A5", Type.Missing).get_Offset(0, c).get_Resize(rows.Count, 1).NumberFormat = "yyyy/mm/dd hh:mm AM/PM;@";
            }

            helper.WriteHeaders(sheetName, headers.Count, rows.Count, watch, false);
            table.Columns.AutoFit();
            helper.CreateTopAndLeftMargins();
        }
    }
}
