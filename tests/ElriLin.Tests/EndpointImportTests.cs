/*
 * Run the endpoint import dialogs from the ribbon and check each data sheet they write against the
 * server's data read over REST. Most tests first import the endpoints of all groups with
 * ImportEndpoints, and their expected counts are built from Globals.Machines, the map from machine
 * id to fields that this import fills. Sheets are read through Headers and Column, which rely on
 * the layout shared by the data sheets: the row count in C4 as "N rows", headers on row 5 from
 * column B and data from row 6. Assets and Get read the server directly at Globals.CloudServer
 * with Globals.Token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElriLin.Tests
{
    [Collection("Addin")]
    public class EndpointImportTests
    {
        private readonly AddinFixture fixture;

        public EndpointImportTests(AddinFixture fixture)
        {
            this.fixture = fixture;
            fixture.Login((string)AddinFixture.User["email"], (string)AddinFixture.User["password"]);
        }

        [Fact]
        public void EndpointComputersImportsTheMachinesOfAllGroupsWithReports()
        {
            // With reports chosen, the data sheet and the reports sheet are both written, with no
            // message.
            Assert.Empty(ImportEndpoints(true));

            // every machine of every group, once
            List<string> ids = Globals.GroupsAll.SelectMany(g => Get("/api/v1/machines?page_size=100000&start_index=0&group_id=" + g.Value)["machines"])
                .Select(m => (string)m["id"]).Distinct().OrderBy(id => id).ToList();
            Worksheet data = fixture.Sheet("Endpoint Data");
            // ids asks the server for each group's machines by group_id and drops repeats, e.g.
            // groups holding a, b and b, c give a, b, c; the sheet's row count and the keys of
            // Globals.Machines must both match it.
            Assert.Equal(ids.Count + " rows", Text(data, 4, 3));
            Assert.Equal(ids, Globals.Machines.Keys.OrderBy(id => id).ToList());
            // Each value in Globals.Machines lists one machine's fields with its name first;
            // compared with the "name" column as sorted lists, so repeated names count.
            Assert.Equal(Globals.Machines.Values.Select(m => m[0]).OrderBy(n => n), Column(data, "name").OrderBy(n => n));
            Assert.Contains("endpoint_status", Headers(data));

            // a pivot table and its chart for each summary, on the sheet the executive summary looks for
            Worksheet reports = fixture.Sheet("Endpoint Reports");
            Assert.Equal(10, (int)reports.PivotTables().Count);
            Assert.Equal(10, reports.Shapes.Count);
        }

        [Fact]
        public void EndpointComputersRefusesNoGroupAndCancelImportsNothing()
        {
            // Removing the sheet first makes its absence afterwards show that nothing was
            // imported.
            Delete("Endpoint Data");
            List<string> messages = fixture.Run("obdelixRibbonButtonEndpoints", form =>
            {
                CheckedListBox groups = AddinFixture.Control<CheckedListBox>(form, "checkedListBoxGroups");
                // Every group is unticked, so Import is refused; a group is then ticked and Cancel
                // pressed, which must import nothing.
                for (int i = 0; i < groups.Items.Count; i++)
                    groups.SetItemChecked(i, false);
                AddinFixture.Control<Button>(form, "buttonImport").PerformClick();
                groups.SetItemChecked(0, true);
                AddinFixture.Control<Button>(form, "buttonCancel").PerformClick();
            });
            Assert.Contains("select at least one group", Assert.Single(messages));
            Assert.Null(fixture.Sheet("Endpoint Data"));
        }

        [Fact]
        public void AgentInformationImportsTheEndpointsAndSkipsAMachineTheCloudNoLongerHas()
        {
            Assert.Empty(ImportEndpoints(false));
            // A machine the server does not have, under an id it does not know; the import must
            // leave it out without showing a message.
            Globals.Machines["no-longer-in-the-cloud"] = new List<string> { "GONE-PC", "Windows", "Gone" };

            Assert.Empty(fixture.Run("obdelixRibbonButtonAgentInfo"));
            Worksheet sheet = fixture.Sheet("Agent Info Data");
            List<string> names = Column(sheet, "computer_name");
            Assert.NotEmpty(names);
            Assert.DoesNotContain("GONE-PC", names);
            // Every name on the sheet must be one of the names in Globals.Machines, whose value
            // lists start with the name.
            Assert.All(names, n => Assert.Contains(n, Globals.Machines.Values.Select(m => m[0])));
            // protection_status may hold only these three values.
            Assert.All(Column(sheet, "protection_status"), p => Assert.Contains(p, new[] { "Protected", "Scan Only", "Unprotected" }));
        }

        [Fact]
        public void AssetInformationImportsARowForEachEndpointWithAssets()
        {
            Assert.Empty(ImportEndpoints(false));
            Assert.Empty(fixture.Run("obdelixRibbonButtonAssetInfo"));
            Worksheet sheet = fixture.Sheet("Asset Info Data");
            // One row for each machine whose asset request does not answer with a 404, as Assets
            // counts them.
            Assert.Equal(Assets().Count + " rows", Text(sheet, 4, 3));
            // software_installed must not be a column of this sheet.
            Assert.DoesNotContain("software_installed", Headers(sheet));
        }

        [Fact]
        public void SoftwareInstalledLeavesOutTheExcludedSoftware()
        {
            Assert.Empty(ImportEndpoints(false));
            Assert.Empty(fixture.Run("obdelixRibbonButtonApplications"));
            ExcelHelper helper = new ExcelHelper();
            // Called before ExcludeSoftware, on the same helper that then checks each product.
            helper.InitiazeExcludedSoftware();
            // Counts each asset's software entries whose product is not excluded, e.g. 3 products
            // with 1 excluded add 2 rows.
            int expected = Assets().Sum(a => a["software_installed"].Count(s => !helper.ExcludeSoftware((string)s["product"])));
            Worksheet sheet = fixture.Sheet("Software Installed Data");
            Assert.Equal(expected + " rows", Text(sheet, 4, 3));
            // No product left on the sheet may be one that ExcludeSoftware matches.
            Assert.DoesNotContain(Column(sheet, "product"), helper.ExcludeSoftware);
        }

        [Fact]
        public void UpdatesInstalledImportsARowForEachUpdate()
        {
            Assert.Empty(ImportEndpoints(false));
            Assert.Empty(fixture.Run("obdelixRibbonButtonUpdates"));
            // One row per entry of each asset's updates_installed, summed over the machines that
            // have assets.
            Assert.Equal(Assets().Sum(a => a["updates_installed"].Count()) + " rows", Text(fixture.Sheet("Updates Installed Data"), 4, 3));
        }

        [Fact]
        public void ScanResultsImportsARowForEachScan()
        {
            Assert.Empty(ImportEndpoints(false));
            Assert.Empty(fixture.Run("obdelixRibbonButtonScanResults"));
            // Scan results are requested machine by machine, so the expected count is the sum over
            // the ids in Globals.Machines.
            int expected = Globals.Machines.Keys.Sum(id => Get("/api/v1/machines/" + id + "/scan_results?page_size=100000&start_index=0")["scan_results"].Count());
            Assert.Equal(expected + " rows", Text(fixture.Sheet("Scan Results Data"), 4, 3));
        }

        [Fact]
        public void EndpointImportsNeedTheEndpointDataSheet()
        {
            // Both sheets are removed, so the agent import finds no endpoint data and must refuse
            // with a single message and create no sheet.
            Delete("Endpoint Data");
            Delete("Agent Info Data");
            Assert.Contains("Please run \"Endpoint Computers", Assert.Single(fixture.Run("obdelixRibbonButtonAgentInfo")));
            Assert.Null(fixture.Sheet("Agent Info Data"));
        }

        // imports the endpoints of all groups as the user does; the messages shown
        private List<string> ImportEndpoints(bool reports)
        {
            return fixture.Run("obdelixRibbonButtonEndpoints", form =>
            {
                AddinFixture.Control<RadioButton>(form, reports ? "radioButtonReports" : "radioButtonData").Checked = true;
                AddinFixture.Control<Button>(form, "buttonImport").PerformClick();
            });
        }

        // the asset information of the machines that the cloud has
        private List<JToken> Assets()
        {
            List<JToken> assets = new List<JToken>();
            foreach (string id in Globals.Machines.Keys)
            {
                try
                {
                    // A machine without asset information answers with a 404, whose exception
                    // carries a UserMessage starting with "404"; it is skipped, while any other
                    // failure ends the test.
                    assets.Add(Get("/api/v1/machines/" + id + "/asset_info")["asset_info"]);
                }
                catch (Exception ex) when (Convert.ToString(ex.Data["UserMessage"]).StartsWith("404"))
                {
                }
            }
            return assets;
        }

        private static JObject Get(string path)
        {
            // Every read goes to Globals.CloudServer with Globals.Token and is parsed as one JSON
            // object.
            return JObject.Parse(new RestClientInterface(Globals.CloudServer + path, HttpVerb.GET).MakeRequest(Globals.Token));
        }

        private void Delete(string sheetName)
        {
            Worksheet sheet = fixture.Sheet(sheetName);
            // A missing sheet is left alone: tests call this only to start without the sheet.
            if (sheet != null) sheet.Delete();
        }

        private static string Text(Worksheet sheet, int row, int column)
        {
            // The cast to object makes Convert.ToString(object) apply, so an empty cell reads as
            // an empty string, which Headers stops on.
            return Convert.ToString((object)sheet.Cells[row, column].Value);
        }

        // the data's header row is row 5 from column B (after the margins), its rows follow
        private static List<string> Headers(Worksheet sheet)
        {
            List<string> headers = new List<string>();
            // Stops at the first empty header cell, so a gap in the headers ends the list there.
            for (int c = 2; Text(sheet, 5, c) != ""; c++)
                headers.Add(Text(sheet, 5, c));
            return headers;
        }

        private static List<string> Column(Worksheet sheet, string header)
        {
            // Header index 0 is column B, hence the + 2; a header not found gives -1, so column A
            // is read.
            int column = Headers(sheet).IndexOf(header) + 2;
            int rows = int.Parse(Text(sheet, 4, 3).Split(' ')[0]);
            // C4's first word is the row count: "3 rows" reads rows 6, 7 and 8.
            return Enumerable.Range(6, rows).Select(r => Text(sheet, r, column)).ToList();
        }
    }
}
