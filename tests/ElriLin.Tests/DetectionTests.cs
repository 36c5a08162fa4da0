/*
 * Drive the add-in's detection, quarantine and suspicious-activity dialogs by clicking ribbon
 * controls, then check the worksheets they fill against lists read directly from the same server
 * over REST. Run opens a dialog through the fixture, hands it to a test's action and answers each
 * message box that appears, returning the message texts in the order shown so tests can assert on
 * them. Cloud, Quarantined and Sent read the server's lists and the request history before and
 * after a click, which shows what a dialog changed or whether it sent anything at all. Every
 * helper that reads the server relies on the token and server URLs that the constructor puts in
 * Globals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElriLin.Tests
{
    /// <summary>
    /// Detections, quarantine and suspicious activity, run from the ribbon against the cloud stand-in.
    /// </summary>
    [Collection("Addin")]
    public class DetectionTests
    {
        readonly AddinFixture fixture;

        public DetectionTests(AddinFixture fixture)
        {
            this.fixture = fixture;
            // Logs in as the first user listed in the data file under stubs, so the credentials
            // are those of the data the server serves.
            JToken user = JObject.Parse(File.ReadAllText(Path.Combine(AddinFixture.RepoRoot, "stubs", "DraberiaCloud", "data.json")))["users"][0];
            fixture.Login((string)user["email"], (string)user["password"]);
            // suspicious activity comes from the EPR server: here the same stand-in
            new Crypto().SetSettings("ExcelAddin", "ConfigEprServer", fixture.ServerUrl);
            // the login that a ribbon click takes, so that its token check and the store's reads have it
            Globals.CloudServer = Globals.EprServer = fixture.ServerUrl;
            // The "Token" setting is decrypted only after Login, so Cloud's requests carry the
            // token of this login rather than whatever the setting held before.
            Globals.Token = new Crypto().Decrypt(new Crypto().GetSettings("ExcelAddin", "Token"));
        }

        // clicks a ribbon control: the form it opens goes to use (closed if use fails), each message is read and answered (Yes unless no says so)
        List<string> Run(string control, Action<Form> use, Func<string, bool> no = null)
        {
            List<string> messages = new List<string>();
            // Holds the first exception thrown by use, wrapped with the form's type name; the ??
            // keeps a later failure from replacing it, and it is rethrown only once the click has
            // returned.
            Exception failed = null;
            AddinFixture.WithUser(form =>
            {
                // A form with a RichTextBox is taken as a message: its text is recorded and it is
                // answered with CancelButton when no returns true, else with AcceptButton, so only
                // other forms reach use.
                RichTextBox text = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                if (text != null)
                {
                    messages.Add(text.Text);
                    ((Button)(no != null && no(text.Text) ? form.CancelButton : form.AcceptButton)).PerformClick();
                    // Returning here keeps a message form from ever being handed to use.
                    return;
                }
                // after this tick, so that the timer hands on the messages that use brings up
                form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        use(form);
                    }
                    catch (Exception ex)
                    {
                        // The wrapped text starts with the form's type name, so a failing test
                        // shows which dialog threw; closing the form lets the ribbon click return.
                        failed = failed ?? new Exception(form.GetType().Name + ": " + ex.Message, ex);
                        form.Close();
                    }
                }));
            }, () => fixture.Click(control));
            // Thrown after WithUser has returned, outside the form callbacks.
            if (failed != null) throw failed;
            return messages;
        }

        static void Click(Form form, string button)
        {
            AddinFixture.Control<Button>(form, button).PerformClick();
        }

        // a list of the store, after a click has logged in
        static JArray Cloud(string url, string list)
        {
            // page_size=100000 with start_index=0 asks for the whole list in one page;
            // Globals.Token must already hold a token, which the constructor sets.
            return (JArray)JObject.Parse(new RestClientInterface(url + "?page_size=100000&start_index=0", HttpVerb.GET).MakeRequest(Globals.Token))[list];
        }

        // the items still in quarantine
        static List<JToken> Quarantined()
        {
            // Entries with any other status are left out, so an item counts only while it is still
            // quarantined.
            return Cloud(Globals.CloudServer + "/api/v1/quarantine", "quarantine").Where(q => (string)q["status"] == "quarantined").ToList();
        }

        /// <summary>
        /// Reads a cell's value as text; data sheets keep their "N rows" count in C4, their headers
        /// on row 5 and their data from row 6.
        /// </summary>
        static string Text(Worksheet sheet, int row, int column)
        {
            return Convert.ToString(sheet.Cells[row, column].Value);
        }

        static int Sent(string route)
        {
            // Counts the calls in the shared request history whose text contains route; tests take
            // the count before and after a click to show that nothing was sent.
            return RestClientInterface.History.Count(call => call.Contains(route));
        }

        [Fact]
        public void WebDetectionTimesKeepTheirHourAndMinute()
        {
            ExcelHelper helper = new ExcelHelper();
            // The two times differ only in their minutes, so equal results would mean the minutes
            // had been dropped.
            Assert.NotEqual(helper.ParseDateTimeWebDetection("2026-03-02T09:10:00Z"), helper.ParseDateTimeWebDetection("2026-03-02T09:40:00Z"));
        }

        [Fact]
        public void DetectionsOfAllTimeFillTheDataSheetAndTheReports()
        {
            List<string> messages = Run("obdelixRibbonButtonThreats", form =>
            {
                AddinFixture.Control<ComboBox>(form, "comboBoxPeriod").SelectedIndex = 4;
                Click(form, "buttonImport");
            });

            Assert.Empty(messages);
            Worksheet data = fixture.Sheet("Detection Data");
            // C4 reads like "12 rows": its first word is the number of data rows, which start at
            // row 6, so "12 rows" covers rows 6 to 17.
            int rows = int.Parse(Text(data, 4, 3).Split(' ')[0]);
            Assert.Equal("Detection Name", Text(data, 5, 4));
            JArray threats = Cloud(Globals.CloudServer + "/api/v1/threats", "threats");
            // Compared as sorted sets of distinct names, so neither row order nor how often a name
            // repeats matters here.
            Assert.Equal(threats.Select(t => (string)t["threat_name"]).Distinct().OrderBy(n => n),
                Enumerable.Range(6, rows).Select(r => Text(data, r, 4)).Distinct().OrderBy(n => n));
            Assert.False(Globals.NoDetections);
            Worksheet reports = fixture.Sheet("Detection Reports");
            Assert.Equal(3, (int)reports.PivotTables().Count);
            // After the chart count the top of Top Detections is checked: M6 must hold the size of
            // the largest group of equal names in column D, e.g. names A, A, B give groups of 2
            // and 1, so M6 must read "2".
            Assert.Equal(3, (int)reports.ChartObjects().Count);
            // Top Detections: the most frequent detection first
            Assert.Equal(Enumerable.Range(6, rows).GroupBy(r => Text(data, r, 4)).Max(g => g.Count()).ToString(), Text(reports, 6, 13));
        }

        [Fact]
        public void AnEndBeforeTheStartIsRefusedAndAnEmptyPeriodSaysNoDetections()
        {
            // Taken before the dialog opens; the same count afterwards shows that refusing the
            // dates sent no threats request.
            int sent = Sent("/api/v1/threats");
            List<string> messages = Run("obdelixRibbonButtonThreats", form =>
            {
                // An end two days before the start must be refused on Import; Cancel is pressed
                // after the refusal to close the dialog.
                AddinFixture.Control<DateTimePicker>(form, "dateTimePickerStart").Value = DateTime.Now;
                AddinFixture.Control<DateTimePicker>(form, "dateTimePickerEnd").Value = DateTime.Now.AddDays(-2);
                Click(form, "buttonImport");
                Click(form, "buttonCancel");
            });
            Assert.Contains("end date is before the start date", Assert.Single(messages));
            Assert.Equal(sent, Sent("/api/v1/threats"));

            messages = Run("obdelixRibbonButtonThreats", form =>
            {
                // A one-day span long in the past, which the test expects to hold nothing: the
                // import must show only "No detections", set NoDetections and write a data sheet
                // reading "0 rows".
                AddinFixture.Control<DateTimePicker>(form, "dateTimePickerStart").Value = new DateTime(2000, 1, 1);
                AddinFixture.Control<DateTimePicker>(form, "dateTimePickerEnd").Value = new DateTime(2000, 1, 2);
                Click(form, "buttonImport");
            });
            Assert.Contains("No detections", Assert.Single(messages));
            Assert.True(Globals.NoDetections);
            Assert.Equal("0 rows", Text(fixture.Sheet("Detection Data"), 4, 3));
        }

        [Fact]
        public void QuarantineImportListsTheQuarantinedItems()
        {
            // The split button's dialog must import with no message; the sheet is then checked
            // against the store read afterwards.
            Assert.Empty(Run("obdelixRibbonSplitButtonQuarantine", form => Click(form, "buttonImport")));

            List<JToken> items = Quarantined();
            Worksheet sheet = fixture.Sheet("Quarantine Data");
            // The sheet must hold every still-quarantined item, and its first data row, D6, the
            // store's first item, so the rows keep the store's order.
            Assert.Equal(items.Count + " rows", Text(sheet, 4, 3));
            Assert.Equal((string)items[0]["threat_name"], Text(sheet, 6, 4));
        }

        [Fact]
        public void DeleteQuarantineDeletesThePickedItemFromTheStore()
        {
            string id = null;
            bool delete = false;
            List<string> messages = Run("obdelixRibbonButtonDeleteQuarantine", form =>
            {
                // Read before anything is changed: the dialog must open with Delete chosen, which
                // is why no radio button is set here.
                delete = AddinFixture.Control<RadioButton>(form, "radioButtonDelete").Checked;
                ListViewItem item = AddinFixture.Control<ListView>(form, "listViewQuarantine").Items[0];
                item.Checked = true;
                // The item's Tag holds the store id, used afterwards to check that the item is
                // gone.
                id = (string)item.Tag;
                Click(form, "buttonApply");
            });

            Assert.True(delete);
            // Run answers the confirmation Yes by default, so the delete goes through and its
            // result message follows.
            Assert.Equal(new[] { "Do you want to delete 1 quarantined item(s)?", "1 quarantined item(s) deleted." }, messages);
            Assert.DoesNotContain(Quarantined(), q => (string)q["id"] == id);
        }

        [Fact]
        public void RestoreQuarantineRefusesNothingPickedSendsNothingOnNoAndRestoresOnYes()
        {
            // sent is the restore count before the dialog, sentOnNo the count right after the
            // confirmation answered No; the two must match.
            int listed = 0, sent = Sent("/api/v1/quarantine/restore"), sentOnNo = -1;
            bool answeredNo = false;
            List<string> messages = Run("obdelixRibbonButtonRestoreQuarantine", form =>
            {
                ListView list = AddinFixture.Control<ListView>(form, "listViewQuarantine");
                listed = list.Items.Count;
                // Apply with nothing checked gives the refusal; the second Apply's confirmation is
                // answered No.
                Click(form, "buttonApply");
                list.Items[0].Checked = true;
                Click(form, "buttonApply");
                sentOnNo = Sent("/api/v1/quarantine/restore");
                // This third Apply is answered Yes: the predicate below answers No only to the
                // first "Do you" message, since the assignment inside it sets answeredNo on that
                // first call and !answeredNo is false from then on.
                Click(form, "buttonApply");
            }, text => text.StartsWith("Do you") && !answeredNo && (answeredNo = true));

            // Four messages: the refusal, the confirmation answered No, the one answered Yes and
            // the result.
            Assert.Equal(4, messages.Count);
            Assert.Equal("Please check the quarantined items to restore.", messages[0]);
            Assert.Equal(sent, sentOnNo);
            Assert.Equal("1 quarantined item(s) restored.", messages[3]);
            // a later import shows one item fewer
            Run("obdelixRibbonButtonImportQuarantine", form => Click(form, "buttonImport"));
            // listed is the dialog's item count before the restore, so the later import must show
            // one fewer, e.g. 5 listed gives "4 rows".
            Assert.Equal(listed - 1 + " rows", Text(fixture.Sheet("Quarantine Data"), 4, 3));
        }

        [Fact]
        public void SuspiciousActivityImportsOpenIncidentsOrAll()
        {
            // The plain import button must import only open incidents; the split button's dialog
            // with Open only unticked imports all of them.
            Run("obdelixRibbonButtonImportSuspiciousActivity", form => Click(form, "buttonImport"));
            // Read once, after the first import; both expected row counts are derived from this
            // same list.
            JArray incidents = Cloud(Globals.EprServer + "/api/v1/suspicious_activity", "suspicious_activity");
            Worksheet sheet = fixture.Sheet("Suspicious Activity Data");
            Assert.Equal(incidents.Count(s => (string)s["status"] == "open") + " rows", Text(sheet, 4, 3));

            Run("obdelixRibbonSplitButtonSuspiciousActivity", form =>
            {
                AddinFixture.Control<CheckBox>(form, "checkBoxOpenOnly").Checked = false;
                Click(form, "buttonImport");
            });
            Assert.Equal(incidents.Count + " rows", Text(fixture.Sheet("Suspicious Activity Data"), 4, 3));
            // D6 holding the first incident's process name shows that the rows keep the store's
            // order.
            Assert.Equal((string)incidents[0]["process_name"], Text(fixture.Sheet("Suspicious Activity Data"), 6, 4));
        }

        [Fact]
        public void RemediateOrCloseIncidentsRefusesNothingPickedAndRemediatesOrClosesThePickedIncident()
        {
            string remediated = null, closed = null;
            List<string> messages = Run("obdelixRibbonButtonCloseIncidents", form =>
            {
                // Close with nothing checked gives the first message; the three expected messages
                // leave no room for a confirmation.
                Click(form, "buttonClose");
                AddinFixture.Control<RadioButton>(form, "radioButtonRemediate").Checked = true;
                ListViewItem item = AddinFixture.Control<ListView>(form, "listViewIncidents").Items[0];
                item.Checked = true;
                remediated = (string)item.Tag;
                Click(form, "buttonClose");
            });
            // a remediated incident is no longer open: the next pick is another one
            messages.AddRange(Run("obdelixRibbonButtonCloseIncidents", form =>
            {
                // This second dialog keeps its default choice, which closes the incident, as the
                // expected "closed" message shows.
                ListViewItem item = AddinFixture.Control<ListView>(form, "listViewIncidents").Items[0];
                item.Checked = true;
                closed = (string)item.Tag;
                Click(form, "buttonClose");
            }));

            Assert.Equal(new[] { "Please check the incidents to close.", "1 incident(s) remediated.", "1 incident(s) closed." }, messages);
            JArray incidents = Cloud(Globals.EprServer + "/api/v1/suspicious_activity", "suspicious_activity");
            // Single also fails if the store holds no incident, or more than one, with that id.
            Assert.Equal("remediated", (string)incidents.Single(s => (string)s["id"] == remediated)["status"]);
            Assert.Equal("closed", (string)incidents.Single(s => (string)s["id"] == closed)["status"]);
        }
    }
}
