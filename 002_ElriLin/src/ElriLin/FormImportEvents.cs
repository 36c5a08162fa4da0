/*
 * Imports the account's events for a chosen period into the "Event Data" sheet. The Import click
 * turns the picked period into a UTC window and fetches the events through
 * FormImportEndpoints.GetList. It maps each event to six cells and writes them with
 * FormImportAnyObjects.WriteSheet. Any error is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the account's events of a period (the last day, week, month or quarter) into the "Event Data" sheet.
    /// </summary>
    public partial class FormImportEvents : Form
    {
        /// <summary>
        /// Indexed by the combo box's SelectedIndex, so the order must match its four items; index
        /// 2 gives 30 days.
        /// </summary>
        private static readonly int[] PeriodDays = { 1, 7, 30, 90 };

        public FormImportEvents()
        {
            InitializeComponent();
            // Preselecting the first item keeps SelectedIndex from being -1 when PeriodDays is
            // indexed.
            comboBoxPeriod.SelectedIndex = 0;
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                DateTime end = DateTime.UtcNow;
                DateTime start = end.AddDays(-PeriodDays[comboBoxPeriod.SelectedIndex]);
                // Both bounds are UTC, so the literal Z suffix is correct.
                JArray events = FormImportEndpoints.GetList("/api/v1/events",
                    "&start_date=" + start.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + "&end_date=" + end.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture), "events");
                // The watch is stopped here so it times only the fetch, not the sheet writing.
                watch.Stop();

                ExcelHelper helper = new ExcelHelper();
                List<string> headers = new List<string> { "Date", "Type", "Severity", "Endpoint", "User", "Message" };
                List<object[]> rows = events.Select(ev => new object[]
                {
                    helper.ParseDateTime((string)ev["created_at"]), (string)ev["type"], (string)ev["severity"],
                    (string)ev["machine_name"], (string)ev["user_name"], (string)ev["message"]
                }).ToList();
                // Column 0 holds the parsed dates and gets the date number format.
                FormImportAnyObjects.WriteSheet("Event Data", headers, rows, new[] { 0 }, watch);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new MessageWindow().MessageBox(ex.Message, "Error importing events", Globals.MessageType.Error);
            }
        }
    }
}
