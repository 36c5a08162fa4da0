/*
 * Fetches all suspicious activity incidents from the EPR server and optionally keeps only open
 * ones. It writes seven columns per incident to the Suspicious Activity Data sheet, timing only
 * the API call. Errors from the fetch, the casts or the write are shown in a message box and leave
 * the form open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the suspicious activity that EPR found on the endpoints into "Suspicious Activity Data".
    /// </summary>
    public partial class FormImportSuspicious : Form
    {
        /// <summary>
        /// Seven titles matching the row array; index 6, Detected, holds the parsed date.
        /// </summary>
        private static readonly string[] Headers = { "Endpoint", "Group", "Process", "Path", "Score", "Status", "Detected" };

        private readonly MessageWindow Message = new MessageWindow();

        public FormImportSuspicious()
        {
            InitializeComponent();
        }

        // all suspicious activity incidents of the account, from the EPR server
        internal static List<JToken> GetSuspicious()
        {
            // Unlike the quarantine fetch, passes the EPR server and a separate batch size,
            // ApiBatchSuspicious, which is 500 by default.
            return FormImportEndpoints.GetList("/api/v1/suspicious_activity", "", "suspicious_activity", Globals.EprServer, Globals.ApiBatchSuspicious).ToList();
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Stopwatch api = Stopwatch.StartNew();
                List<JToken> incidents = GetSuspicious();
                api.Stop();

                ExcelHelper helper = new ExcelHelper();
                List<object[]> rows = incidents
                    .Where(s => !checkBoxOpenOnly.Checked || (string)s["status"] == "open")
                    .Select(s => new object[]
                    {
                        (string)s["machine_name"], (string)s["group_name"], (string)s["process_name"], (string)s["path"],
                        (int)s["score"], (string)s["status"], helper.ParseDateTime((string)s["detected_at"])
                    })
                    .ToList();
                // new[] { 6 } marks the Detected column, the zero-based position of the
                // ParseDateTime value.
                FormImportAnyObjects.WriteSheet("Suspicious Activity Data", Headers, rows, new[] { 6 }, api);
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
    }
}
