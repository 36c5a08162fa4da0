/*
 * Drives the add-in's setup features the way a user would, by clicking ribbon controls in the
 * shared fixture, and checks the resulting captions, registry settings, server calls and messages.
 * Run clicks a control and handles every window that click opens. Message-like forms are noted in
 * the messages list and answered, and other forms go to the test's own delegate. Login state lives
 * in the current user's registry, so tests start with LogOut or LogIn. They undo Globals and
 * workbook changes in finally blocks, because the fixture and the static Globals outlive each
 * test. Schedules are checked by reading back the JSON stored under a registry subkey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using ObroVik.MSO;
using Xunit;

namespace ElriLin.Tests
{
    /// <summary>
    /// The setup jobs: start, login, configuration, API window, About box, Reset Worksheets, the login check, report schedules.
    /// </summary>
    [Collection("Addin")]
    public class SetupTests
    {
        /// <summary>
        /// The account the successful logins enter; tests then expect it back in the ribbon
        /// caption, in the stored password and in a schedule's credentials.
        /// </summary>
        const string Email = "admin@contoso.example", Password = "Passw0rd!";
        readonly AddinFixture fixture;
        /// <summary>
        /// Reads and writes the add-in's registry settings through the add-in's own encryption, so
        /// tests can check what it stored and decrypt passwords and tokens.
        /// </summary>
        readonly Crypto crypto = new Crypto();
        /// <summary>
        /// Each message box met by Run, noted as "title: text". xUnit builds a new instance for
        /// every test, so each test starts with an empty list, and LogIn clears what the login
        /// itself produced.
        /// </summary>
        readonly List<string> messages = new List<string>();

        public SetupTests(AddinFixture fixture)
        {
            this.fixture = fixture;
        }

        OBDELIXRibbonControl Label(string field)
        {
            // Reads a private instance field of the add-in by reflection. A misspelt name makes
            // GetField return null, and the test then fails with a NullReferenceException.
            return (OBDELIXRibbonControl)typeof(AddinModule).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Addin);
        }

        string Caption(string field)
        {
            return Label(field).Caption;
        }

        // runs a click while the user works each window it opens: a message is noted and answered (Yes when yes),
        // a form goes to the user's part, after the timer's tick so that the dialogs it opens are handed over too
        void Run(string control, Action<Form> user, bool yes = false)
        {
            // Holds the first exception raised on the form's side, so the test can rethrow it once
            // the click has returned; later exceptions are dropped.
            Exception failed = null;
            // WithUser gets the handler for each form that opens and the click to perform.
            // BeginInvoke queues the handler on the form's message loop, so it runs once the form
            // is handling messages rather than inside the call that shows it.
            AddinFixture.WithUser(form => form.BeginInvoke((Action)(() =>
            {
                try
                {
                    RichTextBox text = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                    // A form without a RichTextBox, or the About box (which has one), is passed to
                    // the user delegate; any other form is treated as a message box. When user is
                    // null, as in the Reset Worksheets test, calling it throws, and the catch
                    // turns that into a failure. Such a test therefore accepts message boxes only.
                    if (text == null || form is AboutBox)
                    {
                        user(form);
                        return;
                    }
                    // For example, a confirmation titled "Please confirm" is noted as "Please
                    // confirm: Do you want…", which the tests compare with StartsWith.
                    messages.Add(form.Text + ": " + text.Text);
                    // The button reading Yes (when yes is set) or No is clicked. A form with
                    // neither, such as an OK-only message, gets its first button instead. First
                    // throws on a form with no buttons, and the catch records that.
                    Button[] buttons = form.Controls.OfType<Button>().ToArray();
                    (buttons.FirstOrDefault(b => b.Text == (yes ? "Yes" : "No")) ?? buttons.First()).PerformClick();
                }
                catch (Exception e)
                {
                    failed = failed ?? e;
                    // Closing the form ends the dialog the click opened, so fixture.Click can
                    // return and the exception can be rethrown.
                    form.Close();
                }
            })), () => fixture.Click(control));
            // The original error becomes the inner exception, so the test output shows where the
            // user's part went wrong.
            if (failed != null)
                throw new Exception("The user's part failed", failed);
        }

        static void Set(Form form, string textBox, string text)
        {
            // AddinFixture.Control finds the named control on the form. Setting Text raises the
            // box's change events, as typing would.
            AddinFixture.Control<TextBox>(form, textBox).Text = text;
        }

        static void Press(Form form, string button)
        {
            AddinFixture.Control<Button>(form, button).PerformClick();
        }

        // logs in through the ribbon as a user does, so that the add-in holds the login's token too
        void LogIn()
        {
            Run("obdelixRibbonButtonLogin", login =>
            {
                // The email option is chosen explicitly, so the email and password boxes are used
                // whatever option the dialog opens with.
                AddinFixture.Control<RadioButton>(login, "radioButtonEmail").Checked = true;
                Set(login, "textBoxEmail", Email);
                Set(login, "textBoxPassword", Password);
                Press(login, "buttonLogin");
            });
            // Messages from the login are dropped, so a test's assertions count only what its own
            // steps produced.
            messages.Clear();
        }

        void LogOut()
        {
            // The false arguments make a missing key or value no error, so LogOut also works when
            // nothing is stored. Removing the OneView subtree also drops a chosen site.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\Draberia\\ExcelAddin\\OneView", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Draberia\\ExcelAddin"))
                foreach (string name in new[] { "Username", "Password", "Token", "TokenOnly", "UseToken", "OneViewAccount" })
                    key.DeleteValue(name, false);
        }

        [Fact]
        public void StartSetsTheAboutCaptionAndHidesTheApiWindow()
        {
            // The About button's caption is built from the version at start; the version must have
            // three dot-separated numbers, such as 1.2.3.
            Assert.Equal("About Excel Addin " + Globals.ExcelAddinVersion, Caption("obdelixRibbonButtonAbout"));
            Assert.Matches(@"^\d+\.\d+\.\d+$", Globals.ExcelAddinVersion);
            // At start, no FormAPI window may be visible, although one may exist hidden.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is FormAPI && f.Visible);
        }

        [Fact]
        public void WrongPasswordSaysSoAndStoresNothing()
        {
            // Starting logged out means the null Username check shows that the failed attempt
            // stored nothing, rather than finding a previous test's login.
            LogOut();
            Run("obdelixRibbonButtonLogin", login =>
            {
                Set(login, "textBoxEmail", Email);
                Set(login, "textBoxPassword", "wrong");
                Press(login, "buttonLogin");
                // After a failed login the dialog stays open, so Cancel is needed to close it and
                // let the click return.
                Press(login, "buttonCancel");
            });
            // Assert.Single requires exactly one message, the failure notice, and nothing further
            // such as a second prompt.
            Assert.StartsWith("Login failed: ", Assert.Single(messages));
            Assert.Null(crypto.GetSettings("ExcelAddin", "Username"));
            Assert.Equal("Not logged in", Caption("obdelixRibbonLabel3"));
        }

        [Fact]
        public void PasswordLoginShowsTheAccountAndATokenLoginWorksToo()
        {
            LogOut();
            // Cleared so that the password check below sees only the requests made by this login
            // and by the call after it.
            RestClientInterface.History.Clear();
            Run("obdelixRibbonButtonLogin", login =>
            {
                Set(login, "textBoxEmail", Email);
                Set(login, "textBoxPassword", Password);
                Press(login, "buttonLogin");
            });
            Assert.Equal("Email: " + Email, Caption("obdelixRibbonLabel3"));
            Assert.Equal("Account: " + Globals.LicenseName, Caption("obdelixRibbonLabel1"));
            Assert.StartsWith("Name: ", Caption("obdelixRibbonLabel2"));
            Assert.Equal(Globals.EPREnabled, Label("obdelixRibbonSplitButtonSuspiciousActivity").Enabled);
            Assert.Equal(Password, crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Password")));
            // the password goes in the request's body, not in its address (that the API window and logs show)
            Assert.True((bool)typeof(AddinModule).GetMethod("GetServerInfoBeforeOneView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fixture.Addin, null));
            // The password is looked for in its URL-escaped form, as it would appear in a query
            // string.
            Assert.DoesNotContain(RestClientInterface.History, call => call.Contains(Uri.EscapeDataString(Password)));

            // Reuses the token the password login just stored, so the token login below uses a
            // token the server issued.
            string token = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Token"));
            LogOut();
            // The caption is blanked so that the check at the end proves the token login set it
            // again, rather than finding the earlier value.
            Label("obdelixRibbonLabel3").Caption = "";
            Run("obdelixRibbonButtonLogin", login =>
            {
                AddinFixture.Control<RadioButton>(login, "radioButtonToken").Checked = true;
                Set(login, "textBoxToken", token);
                Press(login, "buttonLogin");
            });
            // Registry settings are strings, so the flag is compared as "True".
            Assert.Equal("True", crypto.GetSettings("ExcelAddin", "UseToken"));
            Assert.Equal("Email: " + Email, Caption("obdelixRibbonLabel3"));
        }

        [Fact]
        public void SameUserLoggingInAgainWithMaskingOnIsNoUserSwitch()
        {
            // Creates a sheet and turns masking on, the state in which a change of user would
            // prompt. The finally block undoes both, because the workbook and Globals are shared
            // with later tests.
            fixture.Excel.ActiveWorkbook.Worksheets.Add().Name = "Mask Data";
            Globals.Mask = true;
            try
            {
                LogIn();
                // The second login keeps whatever option the dialog shows and only re-enters the
                // password for the account that is already logged in.
                Run("obdelixRibbonButtonLogin", login =>
                {
                    Set(login, "textBoxPassword", Password);
                    Press(login, "buttonLogin");
                });
                // no offer to delete the sheets of the previous credentials
                Assert.Empty(messages);
            }
            finally
            {
                Globals.Mask = false;
                fixture.Sheet("Mask Data").Delete();
            }
        }

        [Fact]
        public void OneViewLoginPicksASiteAndLogsInToIt()
        {
            LogOut();
            // Points the portal server setting at the fixture's server; the finally block removes
            // it again.
            crypto.SetSettings("ExcelAddin", "ConfigOneViewServer", fixture.ServerUrl);
            Label("obdelixRibbonLabel3").Caption = "";
            try
            {
                Run("obdelixRibbonButtonLogin", login =>
                {
                    AddinFixture.Control<RadioButton>(login, "radioButtonOneView").Checked = true;
                    Set(login, "textBoxEmail", "tech@oneview.example");
                    Set(login, "textBoxPassword", "wrong");
                    Press(login, "buttonLogin");
                    // a failed portal login is tried again with the right password
                    Set(login, "textBoxPassword", "OneView#2");
                    // With the right password the portal login succeeds, and the dialog asks for a
                    // site (the second message). The next press logs into the selected site.
                    Press(login, "buttonLogin");
                    Press(login, "buttonLogin");
                    // still open when the site's login failed
                    if (login.DialogResult != DialogResult.OK) login.Close();
                });
                // messages[0] comes from the wrong-password attempt and messages[1] from the
                // portal login, in the order the presses made them.
                Assert.StartsWith("Login failed: ", messages[0]);
                Assert.Equal("OneView: Please choose the site and log in again.", messages[1]);
                // The chosen site is stored under the OneView subkey, which LogOut deletes as a
                // whole.
                Assert.Equal("ov-site-contoso", crypto.GetSettings("ExcelAddin\\OneView", "SiteId"));
                Assert.Equal("Email: admin@contoso.example", Caption("obdelixRibbonLabel3"));
            }
            finally
            {
                LogOut();
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Draberia\\ExcelAddin"))
                    key.DeleteValue("ConfigOneViewServer", false);
            }
        }

        [Fact]
        public void SavedConfigurationIsReadByTheNextActionAndANonNumberIsRefused()
        {
            LogIn();
            try
            {
                Run("obdelixRibbonButtonConfig", config =>
                {
                    // The first save is refused with a message, and the dialog stays open for the
                    // second value.
                    Set(config, "textBoxApiBatch", "many");
                    Press(config, "buttonSave");
                    Set(config, "textBoxApiBatch", "2");
                    Press(config, "buttonSave");
                });
                Assert.Contains("\"many\" is not a number", Assert.Single(messages));
                // Only the numeric value reaches the registry, as a string.
                Assert.Equal("2", crypto.GetSettings("ExcelAddin", "ApiBatch"));

                RestClientInterface.History.Clear();
                // Opening the schedules window is enough to make the add-in read the saved batch
                // size and request groups with it; the window is closed at once.
                Run("obdelixRibbonButtonSchedules", schedules => Press(schedules, "buttonClose"));
                Assert.Equal(2, Globals.ApiBatch);
                // page_size carries the saved value 2, and start_index=0 shows it was the first
                // page requested.
                Assert.Contains(RestClientInterface.History, url => url.Contains("/api/v1/groups?page_size=2&start_index=0"));
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Draberia\\ExcelAddin"))
                    key.DeleteValue("ApiBatch", false);
                // Restores the static batch size so later tests in the collection request groups
                // as before.
                Globals.ApiBatch = 2000;
            }
        }

        [Fact]
        public void ApiWindowListsTheCallsAndAboutBoxShowsTheVersion()
        {
            LogIn();
            string calls = null, about = null;
            Run("obdelixRibbonButtonAPI", api => { calls = AddinFixture.Control<TextBox>(api, "textBoxAPI").Text; api.Close(); });
            Run("obdelixRibbonButtonAbout", box => { about = AddinFixture.Control<Label>(box, "labelVersion").Text + " " + ((AboutBox)box).MoreRichTextBox.Text; box.Close(); });
            Assert.Contains("GET " + fixture.ServerUrl + "/api/v1/account", calls);
            Assert.StartsWith("Excel Addin " + Globals.ExcelAddinVersion + " Developed in C#", about);
        }

        [Fact]
        public void ResetWorksheetsAsksAndDeletesOnlyDataAndReportSheets()
        {
            // Adds one sheet ending in Data, one ending in Reports and one ending in Notes, so the
            // assertions show which kinds the reset removes.
            foreach (string name in new[] { "Setup Data", "Setup Reports", "Setup Notes" })
                fixture.Excel.ActiveWorkbook.Worksheets.Add().Name = name;
            // With yes left false, the confirmation is answered No, so every sheet must survive.
            Run("obdelixRibbonButtonResetWorksheets", null);
            Assert.NotNull(fixture.Sheet("Setup Data"));
            Run("obdelixRibbonButtonResetWorksheets", null, yes: true);
            Assert.All(messages, m => Assert.StartsWith("Please confirm: Do you want to delete all the worksheets", m));
            // One confirmation per click; both begin with the same question.
            Assert.Equal(2, messages.Count);
            Assert.Null(fixture.Sheet("Setup Data"));
            Assert.Null(fixture.Sheet("Setup Reports"));
            Assert.NotNull(fixture.Sheet("Setup Notes"));
        }

        [Fact]
        public void AnActionWhenNotLoggedInAsksToLogInFirst()
        {
            LogOut();
            var opened = new List<Form>();
            // The one form given to the user must be the login dialog opened after the message.
            // Cancel closes it, so the caption stays "Not logged in".
            Run("obdelixRibbonButtonSchedules", form => { opened.Add(form); Press(form, "buttonCancel"); });
            Assert.Equal("Not logged in: Please log into the Draberia Cloud.", Assert.Single(messages));
            Assert.IsType<FormLogin>(Assert.Single(opened));
            Assert.Equal("Not logged in", Caption("obdelixRibbonLabel3"));
        }

        // fills a new schedule in the editor and saves it
        static void AddSchedule(Form form, string name, string to, DateTime end)
        {
            // New starts a blank entry before the fields are filled in. Checking item 0 requires
            // the server to return at least one group.
            Press(form, "buttonNew");
            Set(form, "textBoxName", name);
            Set(form, "textBoxTo", to);
            AddinFixture.Control<DateTimePicker>(form, "dateTimePickerEnd").Value = end;
            AddinFixture.Control<ComboBox>(form, "comboBoxRepeat").SelectedItem = "Weekly";
            AddinFixture.Control<CheckedListBox>(form, "checkedListBoxGroups").SetItemChecked(0, true);
            Press(form, "buttonSave");
        }

        JObject StoredSchedule(string name)
        {
            // A missing value gives null, which the refusal tests assert for schedules that must
            // not be stored.
            string json = crypto.GetSettings("ExcelAddin\\Schedules", name);
            return json == null ? null : JObject.Parse(json);
        }

        [Fact]
        public void ScheduleIsSavedAsTheJsonTheServiceReads()
        {
            LogIn();
            string groupId = null;
            bool listed = false;
            Run("obdelixRibbonButtonSchedules", form =>
            {
                // The first group's Value is read so it can be compared with the groups listed in
                // the stored endpoint.
                groupId = ((Group)AddinFixture.Control<CheckedListBox>(form, "checkedListBoxGroups").Items[0]).Value;
                AddSchedule(form, "Weekly summary", "boss@example.com", DateTime.Today.AddMonths(3));
                // Read inside the handler, because the list belongs to the form that Close ends.
                listed = AddinFixture.Control<ListView>(form, "listViewSchedules").Items.Cast<ListViewItem>().Any(i => i.Text == "Weekly summary");
                Press(form, "buttonClose");
            });
            Assert.True(listed);
            JObject json = StoredSchedule("Weekly summary");
            Assert.True((bool)json["enabled"]);
            Assert.False((bool)json["schedule"]["run_immediately"]);
            Assert.Equal("Weekly", (string)json["schedule"]["repeat"]);
            // day_of_week is indexed by DayOfWeek, with Sunday as 0. On a Tuesday, index 2 must be
            // true.
            Assert.True((bool)json["schedule"]["day_of_week"][(int)DateTime.Today.DayOfWeek]);
            // The run time is 08:00. Before 08:00 the next run is today, and afterwards it is the
            // same weekday next week. For example, at 07:30 on Monday it is this Monday 08:00, and
            // at 09:00 it is next Monday 08:00.
            Assert.Equal(DateTime.Today.AddDays(DateTime.Now.Hour < 8 ? 0 : 7).AddHours(8).ToString("yyyy-MM-dd HH:mm:ss"), (string)json["schedule"]["next_run"]);
            Assert.Equal("boss@example.com", (string)json["email"]["email_mail_to"]);
            Assert.Equal(Email, (string)json["credentials"]["email"]);
            // The password is stored encrypted and must decrypt to the login's password.
            Assert.Equal(Password, crypto.Decrypt((string)json["credentials"]["password"]));
            Assert.Equal(new[] { groupId }, json["endpoint"]["groups"].ToObject<string[]>());
            Assert.Equal(80, (int)json["kpis"]["KPIAAYellow"]);
            // A valid schedule saves without any message box.
            Assert.Empty(messages);
        }

        [Fact]
        public void ScheduleEndingBeforeItStartsOrWithoutRecipientIsRefused()
        {
            LogIn();
            Run("obdelixRibbonButtonSchedules", form =>
            {
                AddSchedule(form, "Backwards", "boss@example.com", DateTime.Today.AddDays(-1));
                // A recipient of only a space counts as no recipient.
                AddSchedule(form, "Nobody", " ", DateTime.Today.AddDays(7));
                Press(form, "buttonClose");
            });
            // The exact order shows that each refusal came from its own save.
            Assert.Equal(new[] { "Schedule not saved: The end date is before the start date.", "Schedule not saved: Please enter at least one recipient." }, messages);
            Assert.Null(StoredSchedule("Backwards"));
            Assert.Null(StoredSchedule("Nobody"));
        }

        [Fact]
        public void ScheduleOfAnothersNameIsRefusedAndAnEditedOneRunsNextOnItsWeekday()
        {
            LogIn();
            Run("obdelixRibbonButtonSchedules", form =>
            {
                AddSchedule(form, "Weekly team", "boss@example.com", DateTime.Today.AddYears(1));
                // Same name, different recipient: this save must be refused, leaving the first
                // schedule as it was.
                AddSchedule(form, "Weekly team", "other@example.com", DateTime.Today.AddYears(1));
                // Selecting the existing row and saving again edits that schedule rather than
                // adding a new one.
                AddinFixture.Control<ListView>(form, "listViewSchedules").Items.Cast<ListViewItem>().Single(i => i.Text == "Weekly team").Selected = true;
                // A start three days back shifts the run day. If today is Wednesday, the start is
                // Sunday, and the next Sunday at 08:00 is today plus 4 days.
                AddinFixture.Control<DateTimePicker>(form, "dateTimePickerStart").Value = DateTime.Today.AddDays(-3);
                Press(form, "buttonSave");
                Press(form, "buttonClose");
            });
            JObject json = StoredSchedule("Weekly team");
            // Deleted before the assertions, so a failing assertion does not leave the schedule
            // behind for later tests.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Draberia\\ExcelAddin\\Schedules"))
                key.DeleteValue("Weekly team", false);
            Assert.Equal("Schedule not saved: A schedule named \"Weekly team\" exists already: please give this one another name.", Assert.Single(messages));
            Assert.Equal("boss@example.com", (string)json["email"]["email_mail_to"]);
            Assert.Equal(DateTime.Today.AddDays(4).AddHours(8).ToString("yyyy-MM-dd HH:mm:ss"), (string)json["schedule"]["next_run"]);
        }

        [Fact]
        public void ScheduleIsDisabledRunNowAndDeleted()
        {
            LogIn();
            string enabledColumn = null;
            JObject afterRunNow = null;
            Run("obdelixRibbonButtonSchedules", form =>
            {
                AddSchedule(form, "Monthly summary", "boss@example.com", DateTime.Today.AddYears(1));
                ListView list = AddinFixture.Control<ListView>(form, "listViewSchedules");
                // Finds the row afresh on each call, so it still works if a press replaces the
                // list's items.
                Func<ListViewItem> item = () => list.Items.Cast<ListViewItem>().Single(i => i.Text == "Monthly summary");
                item().Selected = true;
                // A newly added schedule is enabled, so Enable switches it off, and the second
                // column then shows "No".
                Press(form, "buttonEnable");
                enabledColumn = item().SubItems[1].Text;
                item().Selected = true;
                Press(form, "buttonRunNow");
                afterRunNow = StoredSchedule("Monthly summary");
                Press(form, "buttonDelete");
                Press(form, "buttonClose");
            }, yes: true);
            Assert.Equal("No", enabledColumn);
            Assert.False((bool)afterRunNow["enabled"]);
            Assert.True((bool)afterRunNow["schedule"]["run_immediately"]);
            // Exactly two messages: Run now's notice and the delete confirmation. Enable shows
            // none.
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Run now: ", messages[0]);
            Assert.Equal("Please confirm: Delete the schedule \"Monthly summary\"?", messages[1]);
            Assert.Null(StoredSchedule("Monthly summary"));
        }
    }
}
