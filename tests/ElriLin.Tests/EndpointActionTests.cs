/*
 * Drive the add-in's endpoint dialogs for deleting inactive, duplicate and named endpoints, taking
 * an action on endpoints and moving them between groups, then check the machines, groups and jobs
 * the server reports afterwards. Open clicks a ribbon control and returns the single form it left
 * open, which the test drives directly and closes itself; Answer runs one action and answers each
 * message box it raises, returning the texts in order. Move drives the move dialog from its ribbon
 * click to its message. UniqueNamed and Ids read the machine list afresh through
 * FormDeleteEndpoints.GetMachines, so each check sees the server's state after the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElriLin.Tests
{
    [Collection("Addin")]
    public class EndpointActionTests
    {
        private readonly AddinFixture fixture;

        public EndpointActionTests(AddinFixture fixture)
        {
            this.fixture = fixture;
            fixture.Login((string)AddinFixture.User["email"], (string)AddinFixture.User["password"]);
            // the login that a ribbon click would take, so that the store can be read before the first click
            Globals.CloudServer = fixture.ServerUrl;
        }

        [Fact]
        public void DeleteInactiveEndpointsListsThoseNotSeenFor30DaysAndDeletesTheChecked()
        {
            // Inactive means last seen more than 30 days before now, compared in UTC; ordered
            // oldest first, which the dialog's list must match entry for entry.
            List<JObject> inactive = FormDeleteEndpoints.GetMachines().Where(m => DateTime.Parse((string)m["last_seen_at"]).ToUniversalTime() < DateTime.UtcNow.AddDays(-30))
                .OrderBy(m => DateTime.Parse((string)m["last_seen_at"]).ToUniversalTime()).ToList();
            // Without such an endpoint the list check and the first checked item would have
            // nothing to work on.
            Assert.NotEmpty(inactive);
            FormDeleteEndpoints form = Open<FormDeleteEndpoints>("obdelixRibbonButtonDeleteEndpoints2");
            CheckedListBox list = AddinFixture.Control<CheckedListBox>(form, "checkedListBoxEndpoints");
            // Each list entry starts with the endpoint's name followed by a space, so only the
            // first word is compared: an entry "NAME more text" gives "NAME".
            Assert.Equal(inactive.Select(m => (string)m["name"]), list.Items.Cast<string>().Select(item => item.Split(' ')[0]));
            list.SetItemChecked(0, true);
            // Answer says Yes to the confirmation, so the first, oldest endpoint is deleted and
            // both messages are recorded.
            List<string> messages = Answer(AddinFixture.Control<Button>(form, "buttonDelete").PerformClick);
            // The dialog is not modal, so the test closes it; left open, a later Open for the same
            // type would find two forms and Single would fail.
            form.Close();

            Assert.Equal(new[] { "Delete 1 endpoints from the Draberia Cloud?", "1 endpoints deleted." }, messages);
            Assert.DoesNotContain((string)inactive[0]["id"], Ids());
        }

        [Fact]
        public void DeleteDuplicateEndpointsKeepsTheOneSeenLastOfEachName()
        {
            List<JObject> before = FormDeleteEndpoints.GetMachines();
            // Names are grouped without regard to case and in each group the id with the latest
            // LastSeen is kept, e.g. PC1 seen on day 1 and pc1 seen on day 5 keep pc1, while a
            // name held by one endpoint keeps that endpoint.
            List<string> kept = before.GroupBy(m => ((string)m["name"]).ToLower())
                .Select(g => (string)g.OrderByDescending(FormDeleteEndpoints.LastSeen).First()["id"]).OrderBy(id => id).ToList();
            // Without a shared name there would be nothing to delete and the message checks below
            // could not hold.
            Assert.True(before.Count > kept.Count, "the cloud's data holds endpoints that share a name");
            FormDuplicateEndpoints form = Open<FormDuplicateEndpoints>("obdelixRibbonButtonDelDupEndpoints");
            Button delete = AddinFixture.Control<Button>(form, "buttonDelete");
            // The first click records the confirmation and the result, hence messages[1]; the
            // second click adds the "no duplicates" message as messages[2].
            List<string> messages = Answer(delete.PerformClick);
            // once deleted, none are left to delete
            messages.AddRange(Answer(delete.PerformClick));
            form.Close();

            // e.g. 7 endpoints under 5 names give "2 duplicate endpoints deleted.".
            Assert.Equal((before.Count - kept.Count) + " duplicate endpoints deleted.", messages[1]);
            Assert.Equal("There are no duplicate endpoints to delete.", messages[2]);
            Assert.Equal(kept, Ids().OrderBy(id => id));
        }

        [Fact]
        public void DeleteByNamesDeletesTheNamesFoundAndListsTheOthers()
        {
            // A name no other endpoint has, so deleting by that name removes exactly one endpoint.
            JObject machine = UniqueNamed().Last();
            FormBulkDeleteEndpointsByName form = Open<FormBulkDeleteEndpointsByName>("obdelixRibbonButtonDeleteByNames");
            // The trailing line break leaves an empty last line, which the expected message does
            // not list as not found.
            AddinFixture.Control<TextBox>(form, "textBoxNames").Text = machine["name"] + "\r\nNO-SUCH-PC\r\n";
            List<string> messages = Answer(() => AddinFixture.Control<Button>(form, "buttonDelete").PerformClick());
            form.Close();

            // Names found and not found go into one message, the ones not found after a line
            // break.
            Assert.Equal("1 endpoints deleted.\r\nNot found: NO-SUCH-PC", messages.Last());
            Assert.DoesNotContain((string)machine["id"], Ids());
        }

        [Fact]
        public void StatusActionsStartTheActionOnEachCheckedEndpoint()
        {
            // The first two names in case-insensitive order, which must be the first two entries
            // of the dialog's list for the two checks below to target them.
            List<string> names = FormDeleteEndpoints.GetMachines().Select(m => (string)m["name"]).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).Take(2).ToList();
            FormTakeActionEndpoints form = Open<FormTakeActionEndpoints>("obdelixRibbonButtonStatusActions");
            AddinFixture.Control<ComboBox>(form, "comboBoxAction").SelectedItem = "Isolate";
            CheckedListBox list = AddinFixture.Control<CheckedListBox>(form, "checkedListBoxEndpoints");
            list.SetItemChecked(0, true);
            list.SetItemChecked(1, true);
            List<string> messages = Answer(() => AddinFixture.Control<Button>(form, "buttonStart").PerformClick());
            form.Close();

            Assert.Equal("Isolate started on 2 endpoints.", messages.Last());
            // The jobs list read in one page; each checked name must have an "isolate" job,
            // whatever other jobs there are.
            JArray jobs = (JArray)JObject.Parse(new RestClientInterface(Globals.CloudServer + "/api/v1/jobs?page_size=100000&start_index=0", HttpVerb.GET).MakeRequest(Globals.Token))["jobs"];
            Assert.All(names, n => Assert.Contains(jobs, j => (string)j["command"] == "isolate" && (string)j["machine_name"] == n));
        }

        [Fact]
        public void MoveEndpointsMovesTheFoundAndReportsNamesAndGroupsNotFound()
        {
            // The unique name seen longest ago, so the move touches exactly one endpoint.
            JObject machine = UniqueNamed().First();
            // FillGroups fills Globals.GroupsAll, from which a group other than the endpoint's
            // current one is taken, so a successful move changes its group_id.
            new ExcelHelper().FillGroups();
            Group target = Globals.GroupsAll.First(g => g.Value != (string)machine["group_id"]);
            // Three lines with a tab, a comma and a semicolon between name and group: the first is
            // moved, the second is reported only under names although its group does not exist
            // either, and the third only under groups.
            List<string> messages = Move(machine["name"] + "\t" + target.Text + "\r\nNO-SUCH-PC,Anything\r\n" + machine["name"] + ";No Such Group");

            Assert.Equal("1 endpoints moved.\r\nComputer names not found: NO-SUCH-PC\r\nGroups not found: No Such Group", Assert.Single(messages));
            Assert.Equal(target.Value, (string)FormDeleteEndpoints.GetMachines().First(m => (string)m["id"] == (string)machine["id"])["group_id"]);
        }

        [Fact]
        public void EndpointActionsRefuseAnEmptyListOrNothingPickedAndANoSendsNothing()
        {
            // Every request from here on must be a GET: no refusal and no confirmation answered No
            // may write to the store.
            int sent = RestClientInterface.History.Count;
            FormDeleteEndpoints delete = Open<FormDeleteEndpoints>("obdelixRibbonButtonDeleteEndpoints");
            // With 0 days the list must still hold at least one endpoint, which checking item 0
            // below needs.
            AddinFixture.Control<NumericUpDown>(delete, "numericUpDownDays").Value = 0;
            List<string> messages = Answer(AddinFixture.Control<Button>(delete, "buttonDelete").PerformClick);
            AddinFixture.Control<CheckedListBox>(delete, "checkedListBoxEndpoints").SetItemChecked(0, true);
            // Answered No: only the confirmation is recorded and no delete may be sent.
            messages.AddRange(Answer(AddinFixture.Control<Button>(delete, "buttonDelete").PerformClick, false));
            delete.Close();
            FormBulkDeleteEndpointsByName byName = Open<FormBulkDeleteEndpointsByName>("obdelixRibbonButtonDeleteByNames");
            // Lines holding only spaces count as empty, so this list is refused.
            AddinFixture.Control<TextBox>(byName, "textBoxNames").Text = " \r\n ";
            messages.AddRange(Answer(AddinFixture.Control<Button>(byName, "buttonDelete").PerformClick));
            byName.Close();
            FormTakeActionEndpoints action = Open<FormTakeActionEndpoints>("obdelixRibbonButtonStatusActions");
            messages.AddRange(Answer(AddinFixture.Control<Button>(action, "buttonStart").PerformClick));
            action.Close();
            // An empty list in the move dialog is refused like the others.
            messages.AddRange(Move(""));

            Assert.Equal(new[]
            {
                "Please check the endpoints to delete.", "Delete 1 endpoints from the Draberia Cloud?",
                "Please paste the computer names of the endpoints to delete, one a line.", "Please check the endpoints to take the action on.",
                "Please paste or load a list of computer names and their target groups, one endpoint a line: name, group."
            }, messages);
            Assert.All(RestClientInterface.History.Skip(sent), call => Assert.StartsWith("GET ", call));
        }

        // clicks a ribbon control that shows its form (not as a dialog) with no message; the form
        private T Open<T>(string control) where T : Form
        {
            Assert.Empty(Answer(() => fixture.Click(control)));
            // Single fails if no form, or more than one, of that type is open, so each test closes
            // what it opens.
            return System.Windows.Forms.Application.OpenForms.OfType<T>().Single();
        }

        // runs an action; each message that it shows is read and answered Yes (or No) or OK
        private static List<string> Answer(Action action, bool yes = true)
        {
            List<string> messages = new List<string>();
            AddinFixture.WithUser(form =>
            {
                RichTextBox text = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                // Forms without a RichTextBox are not messages and are left to the caller.
                if (text == null) return;
                messages.Add(text.Text);
                // Presses the first button reading Yes or No as asked, or OK for a plain notice; a
                // message with none of these makes First throw.
                form.Controls.OfType<Button>().First(b => b.Text == (yes ? "Yes" : "No") || b.Text == "OK").PerformClick();
            }, action);
            return messages;
        }

        // moves endpoints by a pasted list as the user does; the messages shown
        private List<string> Move(string list)
        {
            List<string> messages = new List<string>();
            AddinFixture.WithUser(form =>
            {
                RichTextBox text = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                if (text != null)
                {
                    // A message is recorded and closed without pressing any of its buttons.
                    messages.Add(text.Text);
                    form.Close();
                    return;
                }
                // Any other form is the move dialog, which takes the list as pasted text.
                AddinFixture.Control<TextBox>(form, "textBoxList").Text = list;
                // the message that Move shows needs the timer, which does not tick again inside this call
                form.BeginInvoke(new Action(() =>
                {
                    AddinFixture.Control<Button>(form, "buttonMove").PerformClick();
                    form.Close();
                }));
            }, () => fixture.Click("obdelixRibbonButtonMoveEndpoints"));
            return messages;
        }

        // the endpoints whose name no other endpoint has, the one seen longest ago first
        private static List<JObject> UniqueNamed()
        {
            // Grouped without regard to case, so PC1 and pc1 count as one shared name and neither
            // is kept.
            return FormDeleteEndpoints.GetMachines().GroupBy(m => ((string)m["name"]).ToLower()).Where(g => g.Count() == 1)
                .Select(g => g.Single()).OrderBy(FormDeleteEndpoints.LastSeen).ToList();
        }

        private static List<string> Ids()
        {
            // A fresh read on every call, so it shows the store after the last action.
            return FormDeleteEndpoints.GetMachines().Select(m => (string)m["id"]).ToList();
        }
    }
}
