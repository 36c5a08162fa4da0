/*
 * Imports the jobs created between now and a chosen number of days back into the "Task Data"
 * sheet. The import button turns the period combo's index into a UTC window and requests the jobs
 * list through FormImportEndpoints.GetList. It maps each job to six columns and passes them, with
 * the API time, to FormImportAnyObjects.WriteSheet. Any failure is shown in a message window, and
 * the dialog stays open.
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
    /// Imports the tasks (jobs sent to endpoints) created in a period, with their status, into the "Task Data" sheet.
    /// </summary>
    public partial class FormImportTasks : Form
    {
        /// <summary>
        /// SelectedIndex indexes this array, so its entries must keep the period combo's item
        /// order.
        /// </summary>
        private static readonly int[] PeriodDays = { 1, 7, 30, 90 };

        public FormImportTasks()
        {
            InitializeComponent();
            // This starting selection means an untouched import uses one day.
            comboBoxPeriod.SelectedIndex = 0;
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {
                // The watch times only the API request, not the sheet writing.
                Stopwatch watch = Stopwatch.StartNew();
                DateTime end = DateTime.UtcNow;
                // For example, index 2 starts the window 30 days before the current UTC time.
                DateTime start = end.AddDays(-PeriodDays[comboBoxPeriod.SelectedIndex]);
                JArray jobs = FormImportEndpoints.GetList("/api/v1/jobs",
                    "&start_date=" + start.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + "&end_date=" + end.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture), "jobs");
                watch.Stop();

                ExcelHelper helper = new ExcelHelper();
                List<string> headers = new List<string> { "Created", "Task", "Endpoint", "Status", "Issued By", "Last Update" };
                List<object[]> rows = jobs.Select(job => new object[]
                {
                    helper.ParseDateTime((string)job["created_at"]), (string)job["command"], (string)job["machine_name"],
                    (string)job["status"], (string)job["issued_by"], helper.ParseDateTime((string)job["updated_at"])
                }).ToList();
                // Columns 0 and 5, Created and Last Update, are the two parsed date-time values.
                FormImportAnyObjects.WriteSheet("Task Data", headers, rows, new[] { 0, 5 }, watch);
                // This result is set only after the sheet is written, so a failed import leaves
                // the dialog open.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new MessageWindow().MessageBox(ex.Message, "Error importing tasks", Globals.MessageType.Error);
            }
        }
    }
}
