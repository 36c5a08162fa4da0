/*
 * Shows a progress form and prepares the Scan Results Data worksheet. CollectRows then fetches
 * each machine's scan results and expands them through ScanRows, and WriteSheet writes the rows
 * with the measured API time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the scan results of each endpoint of the "Endpoint Data" sheet (Globals.Machines) into the
    /// "Scan Results Data" sheet, a row for each scan.
    /// </summary>
    public partial class FormImportScanResults : Form
    {
        private readonly ExcelHelper eHelper = new ExcelHelper();

        public FormImportScanResults()
        {
            InitializeComponent();
        }

        public void GetData()
        {
            Show();
            try
            {
                Stopwatch apiTime = new Stopwatch();
                eHelper.CreateWorksheet("Scan Results Data");
                eHelper.ClearAndLoad();
                List<JObject> rows = FormImportEndpoints.CollectRows(labelProgress, apiTime,
                    id => FormImportEndpoints.GetList("/api/v1/machines/" + id + "/scan_results", "", "scan_results"),
                    ScanRows);
                FormImportEndpoints.WriteSheet("Scan Results", rows, apiTime);
            }
            finally
            {
                // There is no catch, so the form closes but any exception still reaches the caller
                // of GetData.
                Close();
            }
        }

        private static IEnumerable<JObject> ScanRows(JObject machineRow, JToken scans)
        {
            foreach (JObject scan in scans)
            {
                // Each scan gets its own deep copy of the machine row, so flattening one scan
                // never overwrites another's columns; a machine with three scans yields three
                // rows.
                JObject row = (JObject)machineRow.DeepClone();
                FormImportEndpoints.Flatten(scan, "", row);
                yield return row;
            }
        }
    }
}
