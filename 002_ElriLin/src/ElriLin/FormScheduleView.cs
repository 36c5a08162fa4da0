/*
 * Keeps the report schedules as JSON strings, one registry value per schedule, and edits them
 * through one form. ListSchedules reads every value into the list view and keeps the parsed
 * JObject in each item's Tag. The Selected property hands that object to the editor, delete,
 * enable and run-now handlers. Saving checks the editor, starts from Defaults or from a copy of
 * the selected schedule, merges FromEditor's fields over it and writes it under its name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Lists, adds, edits, deletes, enables and disables the report schedules, and runs one now.
    /// Each schedule is a value under HKCU\Software\Draberia\ExcelAddin\Schedules, named by the schedule's name,
    /// holding the JSON that the report service (ReportScheduler) reads and updates after each run.
    /// A schedule repeats from its start date: daily, on its weekday, or on its day of the month.
    /// </summary>
    public partial class FormScheduleView : Form
    {
        /// <summary>
        /// The path is relative to HKEY_CURRENT_USER. Every access uses CreateSubKey, which opens
        /// the key or creates it when missing, so a first listing finds no values rather than
        /// failing.
        /// </summary>
        private const string SchedulesKey = "Software\\Draberia\\ExcelAddin\\Schedules";
        private readonly Crypto crypto = new Crypto();
        private readonly MessageWindow message = new MessageWindow();

        public FormScheduleView()
        {
            InitializeComponent();
            // Both lists get a value before any schedule is chosen. For comboBoxPeriod, index 0 is
            // the period without a limit, which FromEditor turns into 0 days.
            comboBoxRepeat.SelectedIndex = 0;
            comboBoxPeriod.SelectedIndex = 0;
            dateTimePickerTime.Value = DateTime.Today.AddHours(8);
            dateTimePickerEnd.Value = DateTime.Today.AddYears(1);
        }

        private void FormScheduleView_Load(object sender, EventArgs e)
        {
            try
            {
                // A failure here is reported and the schedules are still listed. With no group to
                // check, though, ButtonSave_Click refuses every save.
                checkedListBoxGroups.Items.AddRange(new ExcelHelper().FillGroups().ToArray());
            }
            catch (Exception ex)
            {
                message.MessageBox(ex.Message, "Error loading the groups", Globals.MessageType.Error);
            }
            ListSchedules();
        }

        private void ListSchedules()
        {
            listViewSchedules.Items.Clear();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SchedulesKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    // The parsed object stays in the item's Tag, and the handlers below read and
                    // change that object rather than the registry.
                    JObject json = JObject.Parse((string)key.GetValue(name));
                    listViewSchedules.Items.Add(new ListViewItem(new[] { name, (bool)json["enabled"] ? "Yes" : "No", json["schedule"]["next_run"].ToString() }) { Tag = json });
                }
            }
        }

        private JObject Selected
        {
            // Only the first selected item counts. The result is null when nothing is selected,
            // which ButtonSave_Click takes as a new schedule and the other handlers as nothing to
            // do.
            get { return listViewSchedules.SelectedItems.Count == 0 ? null : (JObject)listViewSchedules.SelectedItems[0].Tag; }
        }

        private void Store(JObject json)
        {
            // The value's name is the schedule's name, so storing a schedule under a name already
            // used replaces that value.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SchedulesKey))
                key.SetValue(json["name"].ToString(), json.ToString());
        }

        private void Delete(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SchedulesKey))
                key.DeleteValue(name, false);
        }

        // shows the selected schedule in the editor
        private void ListViewSchedules_SelectedIndexChanged(object sender, EventArgs e)
        {
            JObject json = Selected;
            if (json == null)
                return;
            textBoxName.Text = json["name"].ToString();
            dateTimePickerStart.Value = DateTime.ParseExact(json["schedule"]["start_date"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            dateTimePickerEnd.Value = DateTime.ParseExact(json["schedule"]["end_date"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The stored time holds only the hour, such as "08 AM", which parses to 8:00 today.
            dateTimePickerTime.Value = DateTime.ParseExact(json["schedule"]["start_process_time"].ToString(), "hh tt", CultureInfo.InvariantCulture);
            comboBoxRepeat.SelectedItem = json["schedule"]["repeat"].ToString();
            textBoxFrom.Text = json["email"]["email_mail_from"].ToString();
            textBoxTo.Text = json["email"]["email_mail_to"].ToString();
            textBoxSmtpHost.Text = json["email"]["email_smtp_host"].ToString();
            numericUpDownSmtpPort.Value = (int)json["email"]["email_smtp_port"];
            // A schedule without a period limit shows as "All Time"; otherwise its stored quick
            // set text selects the item.
            comboBoxPeriod.SelectedItem = (bool)json["detection"]["no_limit"] ? "All Time" : json["detection"]["quick_set"].ToString();
            string[] groups = json["endpoint"]["groups"].ToObject<string[]>();
            // A group is checked when its id (Value) is in the schedule's groups array; ids
            // missing from the list are passed over.
            for (int i = 0; i < checkedListBoxGroups.Items.Count; i++)
                checkedListBoxGroups.SetItemChecked(i, groups.Contains(((Group)checkedListBoxGroups.Items[i]).Value));
            checkBoxAgentInfo.Checked = (bool)json["endpoint"]["agent_info"];
            checkBoxSoftware.Checked = (bool)json["endpoint"]["software_installed"];
            checkBoxHtml.Checked = (bool)json["preferences"]["html"];
            checkBoxPdf.Checked = (bool)json["preferences"]["pdf"];
        }

        private void ButtonNew_Click(object sender, EventArgs e)
        {
            // Clearing the selection makes Selected null, so the next save creates a new schedule
            // from Defaults. Only the name, recipients, dates and groups are reset; the other
            // fields keep what they show.
            listViewSchedules.SelectedItems.Clear();
            textBoxName.Text = textBoxTo.Text = "";
            dateTimePickerStart.Value = DateTime.Today;
            dateTimePickerEnd.Value = DateTime.Today.AddYears(1);
            // The checked indices are copied first, since unchecking changes CheckedIndices while
            // it is being enumerated.
            foreach (int i in checkedListBoxGroups.CheckedIndices.Cast<int>().ToArray())
                checkedListBoxGroups.SetItemChecked(i, false);
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // The checks run in order, and the first that fails gives the message. The name check
            // looks in the registry for a schedule with that name, unless it is the selected
            // schedule's own name compared ignoring case, so an edited schedule may keep its name.
            // The last check needs a saved login, because Credentials gives an empty email without
            // one.
            string refused = null;
            if (textBoxName.Text.Trim() == "")
                refused = "Please give the schedule a name.";
            else if (dateTimePickerEnd.Value.Date < dateTimePickerStart.Value.Date)
                refused = "The end date is before the start date.";
            else if (textBoxTo.Text.Trim() == "")
                refused = "Please enter at least one recipient.";
            else if (checkedListBoxGroups.CheckedItems.Count == 0)
                refused = "Please select at least one group.";
            else if ((Selected == null || !string.Equals(Selected["name"].ToString(), textBoxName.Text.Trim(), StringComparison.OrdinalIgnoreCase)) && crypto.GetSettings("ExcelAddin\\Schedules", textBoxName.Text.Trim()) != null)
                refused = "A schedule named \"" + textBoxName.Text.Trim() + "\" exists already: please give this one another name.";
            else if (Credentials()["email"].ToString() == "")
                refused = "The report service logs in with an email and password: please log in with them first.";
            if (refused != null)
            {
                message.MessageBox(refused, "Schedule not saved", Globals.MessageType.Warning);
                return;
            }

            // an edited schedule keeps what the service wrote (last run, ...); a renamed one leaves its old name
            JObject json = Selected == null ? Defaults() : (JObject)Selected.DeepClone();
            // The old value goes before the new one is stored, since after a rename it would
            // otherwise remain beside it.
            if (Selected != null)
                Delete(Selected["name"].ToString());
            // Objects merge property by property, so properties the editor does not produce, such
            // as kpis, stay. With Replace, arrays such as groups or day_of_week take the editor's
            // whole array rather than merging by index.
            json.Merge(FromEditor(), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            Store(json);
            // Rebuilding the list drops the selection, so saving again without choosing creates a
            // new schedule.
            ListSchedules();
        }

        private JObject FromEditor()
        {
            DateTime start = dateTimePickerStart.Value.Date, today = DateTime.Today;
            int hour = dateTimePickerTime.Value.Hour;
            // Any item but the first gives the number that is its second word, such as 30 from
            // "Last 30 Days".
            int days = comboBoxPeriod.SelectedIndex == 0 ? 0 : int.Parse(comboBoxPeriod.Text.Split(' ')[1]);
            Group[] groups = checkedListBoxGroups.CheckedItems.Cast<Group>().ToArray();
            // day_of_week holds seven flags from Sunday (DayOfWeek 0), true only at the start's
            // weekday. day_of_month is capped at 28, so a start on the 31st repeats on the 28th.
            // The detection dates run from today back by the period; with 0 days both are today
            // and no_limit is true.
            return JObject.FromObject(new
            {
                name = textBoxName.Text.Trim(),
                schedule = new
                {
                    start_date = start.ToString("yyyy-MM-dd"),
                    end_date = dateTimePickerEnd.Value.ToString("yyyy-MM-dd"),
                    next_run = NextRun(start, hour).ToString("yyyy-MM-dd HH:mm:ss"),
                    start_process_time = dateTimePickerTime.Value.ToString("hh tt", CultureInfo.InvariantCulture),
                    repeat = comboBoxRepeat.Text,
                    every = 1,
                    day_of_week = Enumerable.Range(0, 7).Select(d => d == (int)start.DayOfWeek).ToArray(),
                    day_of_month = Math.Min(start.Day, 28)
                },
                preferences = new { html = checkBoxHtml.Checked, pdf = checkBoxPdf.Checked, utc = Globals.UTC, group_children = Globals.GroupNoChildren, group_zero = Globals.GroupZero, show_user = !Globals.Mask },
                email = new
                {
                    email_mail_from = textBoxFrom.Text,
                    email_mail_to = textBoxTo.Text,
                    email_smtp_host = textBoxSmtpHost.Text,
                    email_smtp_port = (int)numericUpDownSmtpPort.Value
                },
                credentials = Credentials(),
                title = new { account = Globals.LicenseName, group = string.Join(", ", groups.Select(g => g.Text)), licensed_product = Globals.LicensedProduct },
                detection = new
                {
                    quick_set = days == 0 ? "- Quick Set -" : comboBoxPeriod.Text,
                    no_limit = days == 0,
                    start_date = today.AddDays(-days).ToString("yyyy-MM-dd"),
                    end_date = today.ToString("yyyy-MM-dd"),
                    no_combine = Globals.NoCombine
                },
                endpoint = new { groups = groups.Select(g => g.Value).ToArray(), agent_info = checkBoxAgentInfo.Checked, software_installed = checkBoxSoftware.Checked }
            });
        }

        // the first run not in the past: the start date, then each day, the same weekday or the day of the month from it
        private DateTime NextRun(DateTime start, int hour)
        {
            // The first candidate is the start date at the run hour. While the candidate is in the
            // past, step i is computed again from the start, and any repeat but Weekly or Monthly
            // steps daily. For Monthly, a start of 31 January at hour 8 gives 28 February 08:00,
            // then 28 March 08:00, until one is not before now.
            DateTime next = start.AddHours(hour);
            for (int i = 1; next < DateTime.Now; i++)
                next = (comboBoxRepeat.Text == "Weekly" ? start.AddDays(7 * i) : comboBoxRepeat.Text == "Monthly"
                    ? start.AddDays(1 - start.Day).AddMonths(i).AddDays(Math.Min(start.Day, 28) - 1) : start.AddDays(i)).AddHours(hour);
            return next;
        }

        // the service logs in as the add-in does: with the login FormLogin saved, its password as saved there (Crypto.Encrypt)
        private JObject Credentials()
        {
            // A missing OneViewAccount setting gives false, so the add-in's own login is read;
            // otherwise the OneView login and its site id are read.
            bool oneView = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "OneViewAccount"));
            string key = oneView ? "ExcelAddin\\OneView" : "ExcelAddin";
            // A missing username becomes an empty email, which makes ButtonSave_Click refuse the
            // schedule. A missing password becomes empty.
            return JObject.FromObject(new
            {
                email = crypto.GetSettings(key, "Username") ?? "",
                password = crypto.GetSettings(key, "Password") ?? "",
                oneview = oneView,
                oneview_siteid = oneView ? crypto.GetSettings(key, "SiteId") : ""
            });
        }

        // what the editor does not show: the service's queries, the mail login, the add-in's status labels and the KPI thresholds (the service's defaults)
        private JObject Defaults()
        {
            JObject json = JObject.Parse(@"{ 'enabled': true, 'schedule': { 'run_immediately': false }, 'preferences': { 'logo': '' },
                'email': { 'email_cc': '', 'email_bcc': '', 'email_username': '', 'email_enable_ssl': false },
                'detection': { 'query': '/api/v1/threats?', 'save_to_disk': false }, 'endpoint': { 'query': '/api/v1/machines?' },
                'kpis': { 'KPIAAYellow': 80, 'KPIAARed': 50, 'KPIPAYellow': 80, 'KPIPARed': 50, 'KPISNYellow': 20, 'KPISNRed': 50,
                    'KPIRRYellow': 20, 'KPIRRRed': 50, 'KPIBRYellow': 20, 'KPIBRRed': 50, 'KPISAYellow': 20, 'KPISARed': 50,
                    'KPIIQYellow': 20, 'KPIIQRed': 50, 'KPILUYellow': 90, 'KPILURed': 95, 'KPILEYellow': 30, 'KPILERed': 15 } }");
            json["email"]["email_password"] = crypto.Encrypt("");
            // The add-in's current status labels and hours are copied only into new schedules.
            // Saving an edited one merges just FromEditor's fields, so they are not refreshed.
            json["active_config"] = JObject.FromObject(new
            {
                active_text = Globals.ConfigActiveText, offline_text = Globals.ConfigOfflineText, expired_text = Globals.ConfigExpiredText,
                active_hours = Globals.ConfigActiveHours, expired_hours = Globals.ConfigExpiredHours
            });
            return json;
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            if (Selected == null)
                return;
            message.MessageBox("Delete the schedule \"" + Selected["name"] + "\"?", "Please confirm", Globals.MessageType.YesNo);
            if (!message.YesNoDialog)
                return;
            Delete(Selected["name"].ToString());
            ListSchedules();
        }

        private void ButtonEnable_Click(object sender, EventArgs e)
        {
            if (Selected == null)
                return;
            // The listed object is toggled in place and written back whole, and relisting then
            // shows the new state.
            Selected["enabled"] = !(bool)Selected["enabled"];
            Store(Selected);
            ListSchedules();
        }

        // the service runs it at its next check of the schedules
        private void ButtonRunNow_Click(object sender, EventArgs e)
        {
            if (Selected == null)
                return;
            // The flag is set in the listed object and stored. The list is not reread, as no
            // listed column changes.
            Selected["schedule"]["run_immediately"] = true;
            Store(Selected);
            message.MessageBox("The report service runs \"" + Selected["name"] + "\" at its next check of the schedules.", "Run now", Globals.MessageType.Information);
        }
    }
}
