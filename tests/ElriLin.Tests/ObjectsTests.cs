/*
 * Drive the add-in's dialogs for events, tasks, groups, policies, group policy, exclusions and
 * scan schedules, and its executive summary, through the ribbon, then check the sheets they write
 * and the server data they change. Press and Pick act for the user inside the dialog callback of
 * fixture.Run, clicking buttons in the order given and picking combo items by their text, while
 * Run returns the messages shown. Table turns a data sheet into rows keyed by header and Cloud
 * reads one whole list from the server, so each test compares what was written with what the
 * server holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace ElriLin.Tests
{
    /// <summary>
    /// Events, tasks, groups, other objects, group policies, exclusions, scan schedule groups and the executive summary.
    /// </summary>
    [Collection("Addin")]
    public class ObjectsTests
    {
        private readonly AddinFixture fixture;

        public ObjectsTests(AddinFixture fixture)
        {
            this.fixture = fixture;
            fixture.Login((string)AddinFixture.User["email"], (string)AddinFixture.User["password"]);
        }

        [Fact]
        public void EventsAndTasksImportThoseOfThePeriod()
        {
            // regional settings with another time separator
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The imports run under an en-US culture with "." as its time separator; the thread's
            // own culture is restored in finally so later tests keep it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US") { DateTimeFormat = { TimeSeparator = "." } };
            try
            {
                // Each dialog imports its period and is then closed with Cancel; neither may show
                // a message.
                Assert.Empty(fixture.Run("obdelixRibbonButtonEvents", form => Pick(form, "comboBoxPeriod", "Last 7 Days", "buttonImport", "buttonCancel")));
                Assert.Empty(fixture.Run("obdelixRibbonButtonTask", form => Pick(form, "comboBoxPeriod", "Last 90 Days", "buttonImport", "buttonCancel")));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            List<Dictionary<string, string>> events = Table("Event Data");
            // Events since 7 days ago, asked for by a UTC start_date, are compared with the
            // Message column as sorted lists.
            JArray cloudEvents = Cloud("events", "&start_date=" + DateTime.UtcNow.AddDays(-7).ToString("yyyy-MM-ddTHH:mm:ssZ"));
            Assert.Equal(cloudEvents.Select(e => (string)e["message"]).OrderBy(m => m), events.Select(e => e["Message"]).OrderBy(m => m));
            // The period must leave some events out, otherwise the check above would pass without
            // any filter.
            Assert.True(cloudEvents.Count < Cloud("events", "").Count);

            // Every job the server lists, with no date query, must appear in Task Data by its
            // status, so every job the data holds is expected inside the last 90 days.
            Assert.Equal(Cloud("jobs", "").Select(j => (string)j["status"]).OrderBy(s => s), Table("Task Data").Select(t => t["Status"]).OrderBy(s => s));
        }

        [Fact]
        public void GroupsImportWithoutADialogTheFullNamesMachinesAndPolicies()
        {
            // The split button imports without opening a dialog, and must show no message.
            Assert.Empty(fixture.Run("obdelixRibbonSplitButtonGroups"));
            List<Dictionary<string, string>> groups = Table("Group Data");
            JArray cloud = Cloud("groups", "");
            Assert.Equal(cloud.Count, groups.Count);
            // Full names join the ancestors and the group with " >> ", the parent first.
            Dictionary<string, string> it = groups.Single(g => g["Group"] == "Europe >> IT");
            JToken cloudIt = cloud.Single(g => (string)g["id"] == "g-eu-it");
            Assert.Equal((string)cloudIt["machines_count"], it["Machines"]);
            Assert.Equal((string)cloudIt["policy_name"], it["Policy"]);
            // Machines with Subgroups of Europe adds its own count to those of its two subgroups,
            // e.g. 2, 3 and 4 give "9".
            Assert.Equal(cloud.Where(g => new[] { "g-europe", "g-eu-it", "g-eu-sales" }.Contains((string)g["id"])).Sum(g => (int)g["machines_count"]).ToString(),
                groups.Single(g => g["Group"] == "Europe")["Machines with Subgroups"]);
        }

        [Fact]
        public void GroupsOfAParentNotFetchedOrOfAParentLoopAreNamedWithoutHanging()
        {
            // Set directly, since no ribbon click comes before these groups are posted.
            Globals.CloudServer = fixture.ServerUrl;
            // One group under a parent that does not exist and two that are each other's parent;
            // JObject.Parse accepts the single quotes and ToString sends standard JSON.
            foreach (string group in new[] { "{id:'g-orphan',name:'Orphan',parent_id:'g-gone',policy_name:'Default'}",
                "{id:'g-loop-a',name:'Loop A',parent_id:'g-loop-b',policy_name:'Default'}", "{id:'g-loop-b',name:'Loop B',parent_id:'g-loop-a',policy_name:'Default'}" })
                new RestClientInterface(Globals.CloudServer + "/api/v1/groups", HttpVerb.POST, JObject.Parse(group).ToString()).MakeRequest(Globals.Token);
            try
            {
                // Each fill runs on a task given 30 seconds, so a loop in the parent chain fails
                // the test instead of hanging it.
                foreach (Func<List<Group>> fill in new Func<List<Group>>[] { () => new ExcelHelper().FillGroups(), () => new ExcelHelper().FillGroupsOlder() })
                {
                    Assert.True(System.Threading.Tasks.Task.Run(fill).Wait(30000));
                    Assert.Contains(Globals.GroupsAll, g => g.Value == "g-orphan" && g.Text == "Orphan");
                    // Loop A's parent is Loop B, whose parent is Loop A again; the expected name
                    // holds each group once, "Loop B >> Loop A".
                    Assert.Contains(Globals.GroupsAll, g => g.Value == "g-loop-a" && g.Text == "Loop B >> Loop A");
                }
            }
            finally
            {
                // The three groups are deleted even when a check fails, so later group imports see
                // only the data's own groups.
                foreach (string id in new[] { "g-orphan", "g-loop-a", "g-loop-b" })
                    new RestClientInterface(Globals.CloudServer + "/api/v1/groups/" + id, HttpVerb.DELETE).MakeRequest(Globals.Token);
            }
        }

        [Fact]
        public void ImportObjectsRefusesNothingPickedCancelImportsNothingAndImportsThePickedKind()
        {
            // Removed first so that its absence after Cancel shows nothing was imported.
            Worksheet old = fixture.Sheet("Policy Data");
            if (old != null) old.Delete();
            // Import with no kind picked is refused; Cancel then closes the dialog.
            List<string> messages = fixture.Run("obdelixRibbonButtonObjects", form => Press(form, "buttonImport", "buttonCancel"));
            Assert.Contains("select the kind", Assert.Single(messages));
            Assert.Null(fixture.Sheet("Policy Data"));

            Assert.Empty(fixture.Run("obdelixRibbonButtonObjects", form => Pick(form, "comboBoxObjects", "Policies", "buttonImport")));
            List<Dictionary<string, string>> policies = Table("Policy Data");
            Assert.Equal(Cloud("policies", "").Select(p => (string)p["name"]).OrderBy(n => n), policies.Select(p => p["name"]).OrderBy(n => n));
            // The first row's keys are the sheet's headers, which must include description.
            Assert.Contains("description", policies[0].Keys);
        }

        [Fact]
        public void ChangeGroupPolicyRefusesNothingPickedAndSetsThePolicyOnTheTickedGroup()
        {
            List<string> messages = fixture.Run("obdelixRibbonButtonChangeGroupPolicy", form =>
            {
                // Change with no group and no policy picked is refused first.
                Press(form, "buttonChange");
                CheckedListBox groups = AddinFixture.Control<CheckedListBox>(form, "checkedListBoxGroups");
                // FindIndex gives -1 if no group has that full name, and SetItemChecked then
                // throws.
                groups.SetItemChecked(groups.Items.Cast<Group>().ToList().FindIndex(g => g.Text == "Europe >> Sales"), true);
                Pick(form, "comboBoxPolicies", "Servers", "buttonChange");
            });
            Assert.Contains("select at least one group and a policy", messages[0]);
            Assert.Contains("Servers is now set on 1 group(s)", messages[1]);

            // a later import shows it
            Assert.Empty(fixture.Run("ObdelixRibbonButtonImportGroup"));
            // Read from a later group import, which shows the policy the server now holds.
            Assert.Equal("Servers", Table("Group Data").Single(g => g["Group"] == "Europe >> Sales")["Policy"]);
        }

        [Fact]
        public void BulkLoadExclusionsRefusesAnEmptyListAddsTheGoodLinesAndReportsTheBadOnes()
        {
            // A new folder name on each run, so the path exclusion is new to the server;
            // Substring(9) drops the 9 characters of C:\Tools\ and leaves the 32-digit hex id.
            string folder = @"C:\Tools\" + Guid.NewGuid().ToString("N");
            List<string> messages = fixture.Run("obdelixRibbonButtonBulkLoadExclusions", form =>
            {
                // Add with an empty box gives the first message.
                Press(form, "buttonAdd");
                AddinFixture.Control<TextBox>(form, "textBoxExclusions").Text =
                    "path," + folder + "\r\nfolder,C:\\Temp\r\nmd5\r\n\r\nextension\t" + folder.Substring(9) + "\r\npath,C:\\Program Files\\Veeam\\";
                Press(form, "buttonAdd", "buttonCancel");
            });
            Assert.Contains("Please load or paste", messages[0]);
            // The result starts with the count added, then names each refused line by its number
            // and text.
            Assert.StartsWith("2 exclusion(s) added.", messages[1]);
            Assert.Contains("Line 2: folder,C:\\Temp", messages[1]);
            Assert.Contains("Line 3: md5", messages[1]);
            Assert.Contains("Line 6: path,C:\\Program Files\\Veeam\\ (", messages[1]);
            Assert.DoesNotContain("Line 1", messages[1]);
            JArray exclusions = Cloud("exclusions", "");
            // Both added values must be in the server's exclusions under their types.
            Assert.Contains(exclusions, x => (string)x["type"] == "path" && (string)x["value"] == folder);
            Assert.Contains(exclusions, x => (string)x["type"] == "extension" && (string)x["value"] == folder.Substring(9));
        }

        [Fact]
        public void EditGroupsScheduleShowsTheScheduleGroupsRefusesNoneAndSavesTheTickedOnes()
        {
            List<string> ticked = null;
            List<string> messages = fixture.Run("ObdelixRibbonButtonEditGroupsSchedule", form =>
            {
                CheckedListBox groups = AddinFixture.Control<CheckedListBox>(form, "checkedListBoxGroups");
                // Picking a schedule without pressing a button ticks the groups it already runs
                // on, read here before the next pick.
                Pick(form, "comboBoxSchedules", "Weekly Threat Scan");
                ticked = groups.CheckedItems.Cast<Group>().Select(g => g.Value).OrderBy(v => v).ToList();
                // Picking Monthly Full Scan must leave no group ticked, so Save is refused with
                // the first message.
                Pick(form, "comboBoxSchedules", "Monthly Full Scan", "buttonSave");
                // g-lab is ticked by its value and saved, so the monthly schedule runs on it
                // alone.
                groups.SetItemChecked(groups.Items.Cast<Group>().ToList().FindIndex(g => g.Value == "g-lab"), true);
                Press(form, "buttonSave");
            });
            // The groups ticked for the weekly schedule must be those the server lists for
            // s-weekly.
            Assert.Equal(new ExcelHelper().GetGroupsForSchedule("s-weekly").OrderBy(v => v), ticked);
            Assert.Contains("select a schedule and at least one group", messages[0]);
            Assert.Contains("Monthly Full Scan now runs on 1 group(s)", messages[1]);
            Assert.Equal(new[] { "g-lab" }, new ExcelHelper().GetGroupsForSchedule("s-monthly"));
        }

        [Fact]
        public void ExecutiveSummaryChartsTheReportsAndColoursEachKpiByItsThresholds()
        {
            // The endpoint and detection imports, both with reports, come first; the summary is
            // then checked against Detection Reports.
            Assert.Empty(fixture.Run("obdelixRibbonButtonEndpoints", form =>
            {
                AddinFixture.Control<RadioButton>(form, "radioButtonReports").Checked = true;
                Press(form, "buttonImport");
            }));
            Assert.Empty(fixture.Run("obdelixRibbonButtonThreats", form =>
            {
                AddinFixture.Control<ComboBox>(form, "comboBoxPeriod").SelectedIndex = 4;
                AddinFixture.Control<CheckBox>(form, "checkBoxReports").Checked = true;
                Press(form, "buttonImport");
            }));

            Assert.Empty(fixture.Run("obdelixRibbonButtonReport", form =>
            {
                AddinFixture.Control<TextBox>(form, "textBoxTitle").Text = "Contoso Security";
                Press(form, "buttonCreate");
            }));
            Worksheet summary = fixture.Sheet("Summary Reports");
            // The title is written to A1; Trim allows padding around it.
            Assert.Equal("Contoso Security", Text(summary, 1, 1).Trim());
            Assert.Equal(8, (int)summary.ChartObjects().Count);
            // Top Detections in the order of "Detection Reports": the most frequent detection first
            dynamic top = summary.PivotTables().Item("PivotTableDetectionName").TableRange1;
            Assert.Equal(Text(fixture.Sheet("Detection Reports"), 6, 13), Text(summary, top.Row + 1, top.Column + 1));
            // Labels in A5 to A13 map to their row; empty cells are skipped and a repeated label
            // would make ToDictionary throw.
            Dictionary<string, int> rows = Enumerable.Range(5, 9).Where(r => Text(summary, r, 1) != "").ToDictionary(r => Text(summary, r, 1));
            Assert.Equal(Globals.ActiveAgents + "%", Text(summary, rows["Active endpoints"], 2));
            foreach (string kpi in new[] { "Active endpoints", "Protected endpoints", "Scan needed", "Reboot required" })
            {
                double value = double.Parse(Text(summary, rows[kpi], 2).TrimEnd('%'));
                // Scan needed and Reboot required get worse as they rise, the other two as they
                // fall.
                bool higherIsWorse = kpi == "Scan needed" || kpi == "Reboot required";
                // Rising KPIs: above 50 Alert, above 20 Warning, else Good; falling ones: below 50
                // Alert, below 80 Warning, else Good; e.g. Scan needed at 30 is Warning and Active
                // endpoints at exactly 50 is Warning.
                string status = (higherIsWorse ? value > 50 : value < 50) ? "Alert" : (higherIsWorse ? value > 20 : value < 80) ? "Warning" : "Good";
                Color colour = status == "Alert" ? Globals.Red : status == "Warning" ? Color.FromArgb(255, 192, 0) : Globals.Green;
                Assert.Equal(status, Text(summary, rows[kpi], 3));
                // Excel stores a cell colour as an OLE colour number, so the expected colour goes
                // through ColorTranslator.ToOle before comparing.
                Assert.Equal(ColorTranslator.ToOle(colour), Convert.ToInt32(summary.Cells[rows[kpi], 3].Interior.Color));
            }
        }

        private static void Press(Form form, params string[] buttons)
        {
            // Buttons are clicked in the order given.
            foreach (string button in buttons)
                AddinFixture.Control<Button>(form, button).PerformClick();
        }

        private static void Pick(Form form, string comboBox, string item, params string[] buttons)
        {
            ComboBox combo = AddinFixture.Control<ComboBox>(form, comboBox);
            // Items are matched by ToString; an item not found gives -1, which leaves no item
            // selected.
            combo.SelectedIndex = combo.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == item);
            Press(form, buttons);
        }

        private static JArray Cloud(string list, string query)
        {
            // query is appended as it stands and so must begin with &, e.g. "&start_date=...";
            // page_size=100000 asks for the whole list in one page.
            string url = Globals.CloudServer + "/api/v1/" + list + "?page_size=100000&start_index=0" + query;
            return (JArray)JObject.Parse(new RestClientInterface(url, HttpVerb.GET).MakeRequest(Globals.Token))[list];
        }

        private static string Text(Worksheet sheet, int row, int column)
        {
            // The cast to object makes an empty cell read as an empty string, which ends the
            // header scan in Table.
            return Convert.ToString((object)sheet.Cells[row, column].Value);
        }

        // a data sheet's rows by header: headers on row 5 from column B, the count of rows in C4
        private List<Dictionary<string, string>> Table(string sheetName)
        {
            Worksheet sheet = fixture.Sheet(sheetName);
            List<string> headers = new List<string>();
            for (int c = 2; Text(sheet, 5, c) != ""; c++)
                headers.Add(Text(sheet, 5, c));
            // The row count is the first word of C4, e.g. "3 rows" gives rows 6 to 8.
            int rows = int.Parse(Text(sheet, 4, 3).Split(' ')[0]);
            // Each row maps header to cell text, the header at index i being column i + 2; a
            // repeated header would make ToDictionary throw.
            return Enumerable.Range(6, rows).Select(r => headers.Select((h, i) => new { h, v = Text(sheet, r, i + 2) }).ToDictionary(x => x.h, x => x.v)).ToList();
        }
    }
}
