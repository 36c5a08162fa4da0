/*
 * Imports the endpoints of the checked groups into "Endpoint Data", records them in
 * Globals.Machines, and optionally builds pivot-table charts on "Endpoint Reports".
 * ImportEndpoints pages through each group's machines with GetList and flattens each machine into
 * a row with derived status and protection columns. It hands the rows to WriteSheet, whose
 * returned column list tells CreateReports which summaries it can build. The internal static
 * helpers form the shared pipeline of the per-endpoint imports. CollectRows relies on
 * Globals.Machines from an earlier endpoint import, and WriteSheet writes to whichever sheet is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ElriLin
{
    /// <summary>
    /// Imports the endpoints of the groups the user picks into the "Endpoint Data" sheet and fills Globals.Machines
    /// (machine id -> computer name, operating system, group name) for the endpoint imports that follow;
    /// with reports, it also summarizes them in pivot tables and charts on the "Endpoint Reports" sheet.
    /// Its static members write the rows of every endpoint import.
    /// </summary>
    public partial class FormImportEndpoints : Form
    {
        // column of the data, chart title, pie chart (else a column chart)
        private static readonly object[,] Summaries =
        {
            { "endpoint_status", "Endpoint Checkin Status", true },
            { "protection_status", "Endpoint Protection", true },
            { "online", "Endpoints Online", true },
            { "os_release_name", "Endpoints by Operating System", false },
            { "policy_name", "Endpoints by Policy", false },
            { "status.scan_needed.status", "Scan Needed", true },
            { "status.remediation_required.status", "Remediation Required", true },
            { "status.reboot_required.status", "Reboot Required", true },
            { "status.isolation.status", "Isolated Endpoints", true },
            { "status.suspicious_activity.status", "Suspicious Activity", true }
        };

        /// <summary>
        /// Marks a column as dates when its first non-null value is a string that starts with a
        /// four-digit year, month, day, T, hours and minutes.
        /// </summary>
        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}");

        private readonly ExcelHelper eHelper = new ExcelHelper();
        private readonly AddinModule AddIn = ObroVik.MSO.OBDELIXAddinModule.CurrentInstance as AddinModule;

        public FormImportEndpoints()
        {
            InitializeComponent();
            // Every group starts checked.
            foreach (Group group in eHelper.FillGroups())
                checkedListBoxGroups.Items.Add(group, true);
        }

        private void ButtonImport_Click(object sender, EventArgs e)
        {
            if (checkedListBoxGroups.CheckedItems.Count == 0)
            {
                new MessageWindow().MessageBox("Please select at least one group of endpoints.", "No group selected", Globals.MessageType.Information);
                return;
            }
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Endpoints", "Import", radioButtonReports.Checked ? "Reports" : "Data").Result;

                Cursor = Cursors.WaitCursor;
                List<string> columns = ImportEndpoints();
                // Reports are built only when at least one endpoint was imported.
                if (radioButtonReports.Checked && Globals.Machines.Count > 0)
                    CreateReports(columns, Globals.Machines.Count);
                // The cursor is reset only in the catch; on success, setting the dialog result
                // closes the form.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                new MessageWindow().MessageBox(ex.Message, "Error importing endpoints", Globals.MessageType.Error);
            }
        }

        private List<string> ImportEndpoints()
        {
            Stopwatch apiTime = new Stopwatch();
            eHelper.CreateWorksheet("Endpoint Data");
            eHelper.ClearAndLoad();

            // a group stands for itself and its child groups (ChildrenIds), unless the settings say otherwise
            IEnumerable<Group> picked = checkedListBoxGroups.CheckedItems.Cast<Group>();
            // Distinct stops a group that is both checked and a child of a checked group from
            // being fetched twice.
            IEnumerable<string> groupIds = picked.SelectMany(g => (g.ChildrenIds ?? g.Value).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)).Distinct();

            Dictionary<string, List<string>> machines = new Dictionary<string, List<string>>();
            List<JObject> rows = new List<JObject>();
            foreach (string groupId in groupIds)
            {
                // A group missing from Globals.GroupsAll falls back to the machine's own
                // group_name below.
                Group group = Globals.GroupsAll.FirstOrDefault(g => g.Value == groupId);
                apiTime.Start();
                JArray list = GetList("/api/v1/machines", "&group_id=" + groupId, "machines");
                apiTime.Stop();
                foreach (JObject machine in list)
                {
                    string id = machine["id"].ToString();
                    // A machine already taken from an earlier group is skipped, so each id gives
                    // exactly one row.
                    if (machines.ContainsKey(id)) continue;
                    string groupName = group != null ? group.Text : machine["group_name"].ToString();

                    JObject row = new JObject();
                    Flatten(machine, "", row);
                    row["group_name"] = groupName;
                    // The top group is the text before the first " >> ": "Sales >> East" gives
                    // "Sales". The column is placed right after group_name.
                    row.Property("group_name").AddAfterSelf(new JProperty("group_name_level_1", groupName.Split(new[] { " >> " }, StringSplitOptions.None)[0]));

                    // check-in status by the hours since the endpoint was last seen
                    double hours = Math.Floor((DateTime.UtcNow - DateTime.Parse(machine["last_seen_at"].ToString()).ToUniversalTime()).TotalHours);
                    // Hours are floored, so 24.9 counts as 24. With ConfigActiveHours 24 and
                    // ConfigExpiredHours 168, 24 hours is active, 30 hours is offline, exactly 168
                    // is still offline, and 200 is expired.
                    string status = hours <= Globals.ConfigActiveHours ? Globals.ConfigActiveText : hours > Globals.ConfigExpiredHours ? Globals.ConfigExpiredText : Globals.ConfigOfflineText;
                    // Both columns go right after last_seen_at, so Flatten must already have
                    // copied that property into the row.
                    row.Property("last_seen_at").AddAfterSelf(new[] { new JProperty("last_seen_hours", (int)hours), new JProperty("endpoint_status", status) });
                    row["protection_status"] = Protection(machine["plugins"]);

                    // The order name, operating system, group name is what CollectRows reads as
                    // Value[0], [1] and [2].
                    machines.Add(id, new List<string> { machine["name"].ToString(), machine["os_platform"].ToString(), groupName });
                    rows.Add(row);
                }
                labelStatus.Text = rows.Count + " endpoints imported";
                labelStatus.Refresh();
            }
            // Assigned only after every group is read, so an exception leaves the previous
            // Globals.Machines in place.
            Globals.Machines = machines;
            return WriteSheet("Endpoint Data", rows, apiTime, new Dictionary<string, string>
            {
                { "group_name_level_1", "The top group of the endpoint's group" },
                { "last_seen_hours", "Hours since the endpoint last checked in" },
                { "endpoint_status", Globals.ConfigActiveText + " within " + Globals.ConfigActiveHours + " hours of its last check-in, " + Globals.ConfigExpiredText + " after " + Globals.ConfigExpiredHours + " hours, else " + Globals.ConfigOfflineText },
                { "protection_status", "Protected with Endpoint Protection, Scan Only with Incident Response, else Unprotected" }
            });
        }

        // Summarizes the "Endpoint Data" sheet in a pivot table and a chart for each summary whose column it has.
        private void CreateReports(List<string> columns, int rowCount)
        {
            Excel.Worksheet dataSheet = (Excel.Worksheet)AddIn.ExcelApp.Worksheets["Endpoint Data"];
            // The source is taken from the data sheet by name; it covers the header row plus
            // rowCount rows, columns.Count wide.
            Excel.Range source = dataSheet.get_Range("B5", Type.Missing).get_Resize(rowCount + 1, columns.Count);

            eHelper.CreateWorksheet("Endpoint Reports");
            eHelper.ClearAndLoad();
            Excel.PivotCache cache = AddIn.ExcelApp.ActiveWorkbook.PivotCaches().Create(Excel.XlPivotTableSourceType.xlDatabase, source, Excel.XlPivotTableVersionList.xlPivotTableVersion15);

            // the figures that the charts give to the executive summary
            Globals.ActiveAgents = Globals.ProtectedAgents = Globals.EndpointScanNeeded = Globals.EndpointRemediationRequired = 0;
            Globals.EndpointRebootRequired = Globals.EndpointIsolated = Globals.EndpointSuspiciousActivity = 0;

            // The first pivot table goes to row 45 / 15 + 2 = 5 of column J; later ones follow
            // chartTop down from Globals.ChartBottom.
            int chartTop = 45;
            for (int i = 0; i < Summaries.GetLength(0); i++)
            {
                string column = (string)Summaries[i, 0];
                // A summary whose column the imported data lacks is skipped, and its figure stays
                // 0.
                if (!columns.Contains(column)) continue;
                // The name keeps the Summaries index, so indexes 0, 1 and 5 to 9 give the names
                // FormExecutiveSummary.Charts looks for. Reordering Summaries breaks that match.
                string pivotName = "PivotTableEndpoints" + i;

                // the pivot table beside its chart
                Excel.PivotTable pivot = cache.CreatePivotTable((Excel.Range)AddIn.ExcelApp.Cells[chartTop / 15 + 2, 10], pivotName);
                Excel.PivotField field = (Excel.PivotField)pivot.PivotFields(column);
                field.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                // Counts the endpoints for each value of the column.
                pivot.AddDataField(field, "Endpoints", Excel.XlConsolidationFunction.xlCount);

                eHelper.CreateChart(pivotName, chartTop, (string)Summaries[i, 1], (bool)Summaries[i, 2]);
                chartTop = Globals.ChartBottom;
            }
            AddIn.ExcelApp.Cells[1, 1] = "Endpoint Reports";
        }

        // Protected with Endpoint Protection, Scan Only with Incident Response alone, else Unprotected
        internal static string Protection(JToken plugins)
        {
            // Product names are compared in lower case; with no plugins, the result is
            // Unprotected.
            List<string> products = plugins == null ? new List<string>() : plugins.Select(p => p["product_name"].ToString().ToLower()).ToList();
            // Endpoint Protection wins over Incident Response when both are present.
            return products.Contains("endpoint protection") ? "Protected" : products.Contains("incident response") ? "Scan Only" : "Unprotected";
        }

        internal static JObject Parse(string json)
        {
            // Dates stay string tokens, so WriteSheet's IsoDate test, which only accepts strings,
            // can find them and ParseDateTime can read them.
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>
        /// Gets a list from the cloud (path, then query starting with &amp;), page by page of Globals.ApiBatch until a page comes back short.
        /// </summary>
        internal static JArray GetList(string path, string query, string listName, string server = null, int batch = 0)
        {
            JArray all = new JArray();
            // A batch of 0 or less means Globals.ApiBatch is used.
            batch = batch > 0 ? batch : Globals.ApiBatch;
            for (int start = 0; ; start += batch)
            {
                // query is appended after the page parameters, which is why it must start with &.
                string url = (server ?? Globals.CloudServer) + path + "?page_size=" + batch + "&start_index=" + start + query;
                JArray page = (JArray)Parse(new RestClientInterface(url, HttpVerb.GET).MakeRequest(Globals.Token))[listName];
                // Merge appends the page's items to all.
                all.Merge(page);
                // With a batch of 100, 250 items take pages at 0, 100 and 200, and the last holds
                // 50. 200 items take a third request, which returns an empty page and ends the
                // loop.
                if (page.Count < batch) return all;
            }
        }

        /// <summary>
        /// Copies a record's values into a row: nested objects as "parent.child" columns; lists and, unless
        /// the settings ask for them (ConfigIds), ids are left out.
        /// </summary>
        internal static void Flatten(JObject record, string prefix, JObject row)
        {
            foreach (JProperty property in record.Properties())
            {
                // Arrays are skipped, and so are names ending in "id" in any case unless ConfigIds
                // is set; both rules apply at every nesting level.
                if (property.Value.Type == JTokenType.Array || (!Globals.ConfigIds && property.Name.ToLower().EndsWith("id"))) continue;
                // Nested objects give dotted names: status, then scan_needed, then status becomes
                // "status.scan_needed.status", the column the summaries chart. A later property
                // with the same name overwrites an earlier one.
                if (property.Value.Type == JTokenType.Object)
                    Flatten((JObject)property.Value, prefix + property.Name + ".", row);
                else
                    row[prefix + property.Name] = property.Value;
            }
        }

        /// <summary>
        /// For each machine of Globals.Machines, fetches its record from the cloud and makes rows of it, each starting with
        /// the machine's columns. A machine that the cloud no longer has (404) is skipped.
        /// </summary>
        internal static List<JObject> CollectRows(Label progress, Stopwatch apiTime, Func<string, JToken> fetch, Func<JObject, JToken, IEnumerable<JObject>> rowsOf)
        {
            List<JObject> rows = new List<JObject>();
            int count = 0;
            foreach (KeyValuePair<string, List<string>> machine in Globals.Machines)
            {
                // Shows text such as "Endpoint 3 of 40: " plus the computer name; Refresh repaints
                // the label while the loop holds the UI thread.
                progress.Text = "Endpoint " + ++count + " of " + Globals.Machines.Count + ": " + machine.Value[0];
                progress.Refresh();
                JToken record;
                // apiTime sums only the fetch times; the finally block stops it for skipped and
                // failed machines too.
                apiTime.Start();
                try
                {
                    // Only an error whose UserMessage data starts with "404" is skipped.
                    // Convert.ToString turns a missing entry into an empty string, and any other
                    // error ends the whole collection.
                    record = fetch(machine.Key);
                }
                catch (Exception ex) when (Convert.ToString(ex.Data["UserMessage"]).StartsWith("404"))
                {
                    continue;
                }
                finally
                {
                    apiTime.Stop();
                }
                JObject machineRow = new JObject();
                // machine_id appears only with ConfigIds set, like the ids that Flatten keeps.
                if (Globals.ConfigIds) machineRow["machine_id"] = machine.Key;
                machineRow["computer_name"] = machine.Value[0];
                machineRow["operating_system"] = machine.Value[1];
                machineRow["group_name"] = machine.Value[2];
                // rowsOf receives a fresh row for each machine, so these columns lead every row it
                // returns; it may return any number of rows.
                rows.AddRange(rowsOf(machineRow, record));
            }
            return rows;
        }

        /// <summary>
        /// Writes the rows on the active sheet: a header row, a row for each record, formats by the type of each column's values
        /// (and a tooltip on the derived ones), WriteHeaders' title block and the margins. Returns the columns.
        /// </summary>
        internal static List<string> WriteSheet(string title, List<JObject> rows, Stopwatch apiTime, Dictionary<string, string> derived = null)
        {
            ExcelHelper eHelper = new ExcelHelper();
            AddinModule AddIn = ObroVik.MSO.OBDELIXAddinModule.CurrentInstance as AddinModule;
            // The columns are the union over all rows, in order of first appearance, so the first
            // row's order leads.
            List<string> columns = rows.SelectMany(r => r.Properties().Select(p => p.Name)).Distinct().ToList();
            // Clears the lists that the AddFormatter calls below fill by 1-based column and that
            // the format loops read, so the previous import's formats do not carry over.
            Globals.dateTimeCol.Clear();
            Globals.integerCol.Clear();
            Globals.durationCol.Clear();
            Globals.referenceCol.Clear();
            Globals.percentageCol.Clear();
            Globals.derivedCol.Clear();

            object[,] cells = new object[rows.Count + 1, columns.Count];
            for (int c = 0; c < columns.Count; c++)
            {
                string column = columns[c];
                cells[0, c] = column;
                // The first non-null value of a column decides its type; later values are not
                // checked.
                JToken sample = rows.Select(r => r[column]).FirstOrDefault(v => v != null && v.Type != JTokenType.Null);
                bool isDate = sample != null && sample.Type == JTokenType.String && IsoDate.IsMatch((string)sample);
                if (isDate)
                    eHelper.AddFormatter(c + 1, "DateTime", "");
                else if (sample != null && sample.Type == JTokenType.Integer)
                    eHelper.AddFormatter(c + 1, "Integer", "");
                // A derived column gets its tooltip whatever its type.
                if (derived != null && derived.ContainsKey(column))
                    eHelper.AddFormatter(c + 1, "Derived", derived[column]);

                for (int r = 0; r < rows.Count; r++)
                {
                    JToken value = rows[r][column];
                    // Missing and null values leave the cell empty.
                    if (value == null || value.Type == JTokenType.Null) continue;
                    // Date cells hold ParseDateTime's value, and all other cells hold the token's
                    // text.
                    cells[r + 1, c] = isDate ? eHelper.ParseDateTime((string)value) : value.ToString();
                }
            }

            // With no rows nothing is written to the grid, but the title block and margins are
            // still written.
            if (rows.Count > 0)
            {
                Excel.Range table = AddIn.ExcelApp.get_Range("A4", Type.Missing).get_Resize(rows.Count + 1, columns.Count);
                table.Value2 = cells;
                // Date columns get a year/month/day hours:minutes AM/PM format and integer columns
                // "0", on the data rows from row 5.
                foreach (int col in Globals.dateTimeCol)
                    AddIn.ExcelApp.get_Range("A5", Type.Missing).get_Offset(0, col - 1).get_Resize(rows.Count, 1).NumberFormat = "yyyy/mm/dd hh:mm AM/PM;@";
                foreach (int col in Globals.integerCol)
                    AddIn.ExcelApp.get_Range("A5", Type.Missing).get_Offset(0, col - 1).get_Resize(rows.Count, 1).NumberFormat = "0";
                table.Columns.AutoFit();
            }
            eHelper.FormatDerivedColumns();
            eHelper.WriteHeaders(title, columns.Count, rows.Count, apiTime, false);
            eHelper.CreateTopAndLeftMargins();
            // ImportEndpoints returns these to CreateReports, which chooses summaries by them and
            // sizes its source range.
            return columns;
        }
    }
}
