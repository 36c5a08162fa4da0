/*
 * Imports the cloud's detections for a chosen period and set of groups into "Detection Data",
 * optionally followed by pivot-table reports with charts. buttonImport_Click checks the dates and
 * groups, fetches all threats of the period through FormImportEndpoints.GetList, and filters them
 * by CheckedGroupIds. It merges the detections of one scan and threat into one row and writes the
 * rows with FormImportAnyObjects.WriteSheet. It then sets Globals.NoDetections, which the
 * executive summary reads, and calls WriteReports when asked. The static group helpers are shared
 * with the quarantine form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ObroVik.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace ElriLin
{
    /// <summary>
    /// Imports the detections of a period and of the chosen groups into "Detection Data" and, for reports,
    /// summarizes them on "Detection Reports" with a chart each. Also holds the group list code that the
    /// quarantine form shares.
    /// </summary>
    public partial class FormImportDetections : Form
    {
        /// <summary>
        /// The column order is fixed: buttonImport_Click builds rows in this order, Detected (index
        /// 6) is the date column, and the row fields in Reports name these headers.
        /// </summary>
        private static readonly string[] Headers = { "Endpoint", "Group", "Detection Name", "Category", "Path", "Status", "Detected", "Items" };

        // the summaries of the reports sheet: pivot table, its row field, chart title
        private static readonly string[,] Reports =
        {
            { "PivotTableDetectionName", "Detection Name", "Top Detections" },
            { "PivotTableDetectionCategory", "Category", "Detections by Category" },
            { "PivotTableDetectionEndpoint", "Endpoint", "Endpoints with the most Detections" }
        };

        private readonly MessageWindow Message = new MessageWindow();

        public FormImportDetections()
        {
            InitializeComponent();
            FillGroups(checkedListBoxGroups);
            // Index 2 is the 30-day entry of the days table in
            // comboBoxPeriod_SelectedIndexChanged.
            comboBoxPeriod.SelectedIndex = 2;
        }

        // a quick set fills in the dates, all time needs none
        private void comboBoxPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // One entry per combo item, in order; the last one, 0, means all time.
            int[] days = { 1, 7, 30, 90, 0 };
            int period = days[comboBoxPeriod.SelectedIndex];
            // Disabled pickers are how buttonImport_Click recognises all time.
            dateTimePickerStart.Enabled = dateTimePickerEnd.Enabled = period > 0;
            if (period == 0) return;
            // Globals.UTC decides whether the pickers hold UTC or local time; ToUtc reads the same
            // flag.
            DateTime now = Globals.UTC ? DateTime.UtcNow : DateTime.Now;
            dateTimePickerEnd.Value = now;
            dateTimePickerStart.Value = now.AddDays(-period);
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            bool allTime = !dateTimePickerStart.Enabled;
            // Checked only when a period is set, since the pickers are ignored for all time.
            if (!allTime && dateTimePickerEnd.Value < dateTimePickerStart.Value)
            {
                Message.MessageBox("The end date is before the start date.", "Detections", Globals.MessageType.Warning);
                return;
            }
            // GroupsChecked shows its own message when no group is checked.
            if (!GroupsChecked(checkedListBoxGroups, Message)) return;

            try
            {
                Cursor = Cursors.WaitCursor;
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Detections", "Import", checkBoxReports.Checked ? "Reports" : "Data").Result;

                // the period goes to the cloud in UTC
                string period = allTime ? "" : "&start_date=" + ToUtc(dateTimePickerStart.Value) + "&end_date=" + ToUtc(dateTimePickerEnd.Value);
                Stopwatch api = Stopwatch.StartNew();
                // All threats of the period are fetched; the filter by group happens locally
                // below.
                List<JToken> threats = FormImportEndpoints.GetList("/api/v1/threats", period, "threats").ToList();
                api.Stop();

                // detections of one scan are combined into one row with their count of items, unless NoCombine;
                // real-time detections (no scan, a zero id) stay one row each
                HashSet<string> groups = CheckedGroupIds(checkedListBoxGroups);
                Dictionary<string, string> groupNames = Globals.GroupsAll.ToDictionary(g => g.Value, g => g.Text);
                ExcelHelper helper = new ExcelHelper();
                // groups is null when every group is checked, so no filter applies then. The
                // grouping key is the detection's own id when NoCombine is set, or when scan_id is
                // missing or made only of zeros and dashes. Otherwise the key is scan_id plus
                // threat_name, so three detections of one threat in one scan give one row with
                // Items 3.
                List<object[]> rows = threats
                    .Where(t => groups == null || groups.Contains((string)t["group_id"]))
                    .GroupBy(t => Globals.NoCombine || ((string)t["scan_id"] ?? "").Trim('0', '-') == "" ? (string)t["id"] : (string)t["scan_id"] + "|" + (string)t["threat_name"])
                    .Select(g =>
                    {
                        // The first detection of the group supplies every column except the count.
                        JToken t = g.First();
                        string group;
                        // An unknown or missing group_id leaves the Group cell empty.
                        groupNames.TryGetValue((string)t["group_id"] ?? "", out group);
                        return new object[]
                        {
                            (string)t["machine_name"], group, (string)t["threat_name"], (string)t["category"], (string)t["path"], (string)t["status"],
                            helper.ParseDateTime((string)t["detected_at"]), g.Count()
                        };
                    })
                    .ToList();

                FormImportAnyObjects.WriteSheet("Detection Data", Headers, rows, new[] { 6 }, api);
                // The executive summary reads this to skip its detection chart.
                Globals.NoDetections = rows.Count == 0;
                if (Globals.NoDetections)
                    Message.MessageBox("No detections were found in the selected period and groups.", "Detections", Globals.MessageType.Information);
                else if (checkBoxReports.Checked)
                    WriteReports(rows.Count, api);
                // The form closes only on success; after an error it stays open.
                Close();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error", Globals.MessageType.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        // each summary is a pivot table of "Detection Data" (column L on), with its chart on the left
        private void WriteReports(int rowCount, Stopwatch api)
        {
            AddinModule addIn = OBDELIXAddinModule.CurrentInstance as AddinModule;
            ExcelHelper helper = new ExcelHelper();
            // Application ranges refer to the active sheet, which at this point is the data sheet
            // WriteSheet just wrote. That is why the source range is taken before the reports
            // sheet is created. It covers the header row and rowCount data rows.
            Excel.Range source = addIn.ExcelApp.get_Range("B5", Type.Missing).get_Resize(rowCount + 1, Headers.Length);

            helper.CreateWorksheet("Detection Reports");
            helper.ClearAndLoad();
            helper.WriteHeaders("Detection Reports", Headers.Length, rowCount, api, false);

            Excel.PivotCache cache = addIn.ExcelApp.ActiveWorkbook.PivotCaches().Create(Excel.XlPivotTableSourceType.xlDatabase, source, Excel.XlPivotTableVersionList.xlPivotTableVersion14);
            int chartTop = 80;
            for (int i = 0; i < Reports.GetLength(0); i++)
            {
                // The pivot tables sit side by side from L5, three columns apart: L, O and R.
                Excel.PivotTable table = cache.CreatePivotTable(addIn.ExcelApp.get_Range("L5", Type.Missing).get_Offset(0, 3 * i), Reports[i, 0], Type.Missing, Excel.XlPivotTableVersionList.xlPivotTableVersion14);
                Excel.PivotField field = (Excel.PivotField)table.PivotFields(Reports[i, 1]);
                field.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                // Counts each row-field value, then sorts by that count, largest first.
                table.AddDataField(table.PivotFields(Reports[i, 1]), "Detections", Excel.XlConsolidationFunction.xlCount);
                field.AutoSort((int)Excel.XlSortOrder.xlDescending, "Detections");
                // Only the category chart (i == 1) passes true, the flag FormImportEndpoints'
                // summaries use for pie charts; each chart starts where the previous one ended.
                helper.CreateChart(Reports[i, 0], chartTop, Reports[i, 2], i == 1);
                chartTop = Globals.ChartBottom;
            }
        }

        private static string ToUtc(DateTime value)
        {
            // Values already in UTC are only formatted, and local ones are converted first; the
            // invariant format ends with Z.
            return (Globals.UTC ? value : value.ToUniversalTime()).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        // the account's groups, all checked
        internal static void FillGroups(CheckedListBox list)
        {
            foreach (Group group in new ExcelHelper().FillGroups())
                list.Items.Add(group, true);
        }

        internal static bool GroupsChecked(CheckedListBox list, MessageWindow message)
        {
            // An empty list passes, since there is nothing to pick.
            if (list.Items.Count == 0 || list.CheckedItems.Count > 0) return true;
            message.MessageBox("Please select at least one group.", "Groups", Globals.MessageType.Information);
            return false;
        }

        // ids of the checked groups and of their children, or null when all groups are checked
        internal static HashSet<string> CheckedGroupIds(CheckedListBox list)
        {
            // Null means no filter, which also keeps detections whose group is not in the list.
            if (list.CheckedItems.Count == list.Items.Count) return null;
            HashSet<string> ids = new HashSet<string>();
            foreach (Group group in list.CheckedItems)
                ids.UnionWith((group.ChildrenIds ?? group.Value).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            return ids;
        }
    }
}
