/*
 * Builds the "Summary Reports" sheet: a KPI table at the top and, below it, a chart for each
 * endpoint and detection pivot table that can be found. CreateSummary first zeroes the Globals
 * figures. For each Charts entry, CopyPivot then copies the source pivot table onto this sheet,
 * and ExcelHelper.CreateChart draws its chart and fills its figure. The set of charted pivot names
 * decides which Kpi calls add a row. Kpi rounds and grades each figure into kpis, which
 * CreateSummary writes from row 5 with coloured status cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ElriLin
{
    /// <summary>
    /// The executive summary: from the pivot tables of the "Endpoint Reports" and "Detection Reports" sheets, a chart each
    /// on the "Summary Reports" sheet and the key figures (KPIs) above them, coloured against their thresholds.
    /// </summary>
    public partial class FormExecutiveSummary : Form
    {
        // the reports sheets' pivot tables (of FormImportEndpoints and FormImportDetections) charted: sheet, name, row field, chart title;
        // the endpoint charts give the KPI figures (ExcelHelper.CreateChart fills them)
        private static readonly string[,] Charts =
        {
            { "Endpoint Reports", "PivotTableEndpoints0", "endpoint_status", "Endpoint Checkin Status" },
            { "Endpoint Reports", "PivotTableEndpoints1", "protection_status", "Endpoint Protection" },
            { "Endpoint Reports", "PivotTableEndpoints5", "status.scan_needed.status", "Scan Needed" },
            { "Endpoint Reports", "PivotTableEndpoints6", "status.remediation_required.status", "Remediation Required" },
            { "Endpoint Reports", "PivotTableEndpoints7", "status.reboot_required.status", "Reboot Required" },
            { "Endpoint Reports", "PivotTableEndpoints8", "status.isolation.status", "Isolated Endpoints" },
            { "Endpoint Reports", "PivotTableEndpoints9", "status.suspicious_activity.status", "Suspicious Activity" },
            { "Detection Reports", "PivotTableDetectionName", "Detection Name", "Top Detections" }
        };
        /// <summary>
        /// The Warning colour; the Alert and Good cells use Globals.Red and Globals.Green.
        /// </summary>
        private static readonly Color Yellow = Color.FromArgb(255, 192, 0);

        private readonly ExcelHelper helper = new ExcelHelper();
        private readonly AddinModule AddIn = ObroVik.MSO.OBDELIXAddinModule.CurrentInstance as AddinModule;
        /// <summary>
        /// Each entry holds the name, the value with its unit, the status text and the status
        /// Color, in table order. The list is cleared at the start of each CreateSummary.
        /// </summary>
        private readonly List<object[]> kpis = new List<object[]>();

        public FormExecutiveSummary()
        {
            InitializeComponent();
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            try
            {
                // Send Stats
                HttpResponseMessage response = Globals.Analytics.TrackEvent("Summary", "Report", "Executive").Result;

                // A blank or whitespace-only title falls back to "Executive Summary".
                CreateSummary(textBoxTitle.Text.Trim() == "" ? "Executive Summary" : textBoxTitle.Text.Trim());
                // Set only once the summary is built; on an exception the form stays open with the
                // error shown.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new MessageWindow().MessageBox(ex.Message, "Error creating the executive summary", Globals.MessageType.Error);
            }
        }

        private void CreateSummary(string title)
        {
            Stopwatch watch = Stopwatch.StartNew();
            kpis.Clear();
            helper.CreateWorksheet("Summary Reports");
            helper.ClearAndLoad();

            // the charts below the KPI table, each beside a copy of its pivot table
            Globals.ActiveAgents = Globals.ProtectedAgents = Globals.EndpointScanNeeded = Globals.EndpointRemediationRequired = 0;
            Globals.EndpointRebootRequired = Globals.EndpointIsolated = Globals.EndpointSuspiciousActivity = 0;
            // The figures are zeroed above so that they come only from the charts drawn in this
            // run. charted records which pivot tables were actually copied and charted, and the
            // KPI of any other pivot table is left out rather than shown as 0%.
            HashSet<string> charted = new HashSet<string>();
            // Each pivot copy goes to row chartTop / 15 + 2 of column J. The first lands at 240 /
            // 15 + 2 = 18, and each later one lands below the previous chart, because chartTop
            // moves to Globals.ChartBottom.
            int chartTop = 240;
            for (int i = 0; i < Charts.GetLength(0); i++)
            {
                bool endpoints = Charts[i, 0] == "Endpoint Reports";
                // Detection charts are skipped when the last detections import found none;
                // endpoint charts are always attempted.
                if (!endpoints && Globals.NoDetections) continue;
                // A missing source sheet or pivot table skips the chart and leaves chartTop where
                // it was.
                if (!CopyPivot(Charts[i, 0], Charts[i, 1], Charts[i, 2], endpoints ? "Endpoints" : "Detections", chartTop / 15 + 2)) continue;
                helper.CreateChart(Charts[i, 1], chartTop, Charts[i, 3], endpoints);
                chartTop = Globals.ChartBottom;
                charted.Add(Charts[i, 1]);
            }

            // name, value, unit, red and yellow thresholds (the report service's defaults), higher is worse
            if (Globals.FoundLicenseInfo && Globals.LicensedSeats > 0)
            {
                // Seats used as a percentage: 96 used of 100 seats gives 96, above the red 95, so
                // Alert; 92 gives Warning. This needs licence info and a nonzero seat count, which
                // also keeps the division defined.
                Kpi(true, "Licences used", 100.0 * Globals.LicenseUsed / Globals.LicensedSeats, "%", 95, 90, true);
                Kpi(true, "Licence expires in", Globals.LicenseExpirationDays, " days", 15, 30, false);
            }
            // For this figure lower is worse: 45 is below red 50 (Alert), 70 is below yellow 80
            // (Warning), and 80 or more is Good.
            Kpi(charted.Contains("PivotTableEndpoints0"), "Active endpoints", Globals.ActiveAgents, "%", 50, 80, false);
            Kpi(charted.Contains("PivotTableEndpoints1"), "Protected endpoints", Globals.ProtectedAgents, "%", 50, 80, false);
            Kpi(charted.Contains("PivotTableEndpoints5"), "Scan needed", Globals.EndpointScanNeeded, "%", 50, 20, true);
            Kpi(charted.Contains("PivotTableEndpoints6"), "Remediation required", Globals.EndpointRemediationRequired, "%", 50, 20, true);
            Kpi(charted.Contains("PivotTableEndpoints7"), "Reboot required", Globals.EndpointRebootRequired, "%", 50, 20, true);
            Kpi(charted.Contains("PivotTableEndpoints8"), "Isolated endpoints", Globals.EndpointIsolated, "%", 50, 20, true);
            Kpi(charted.Contains("PivotTableEndpoints9"), "Suspicious activity", Globals.EndpointSuspiciousActivity, "%", 50, 20, true);

            // The header is on row 4 and the KPI rows follow from row 5 in kpis order; column C
            // holds the status text on its status colour.
            AddIn.ExcelApp.Cells[4, 1] = "Indicator";
            AddIn.ExcelApp.Cells[4, 2] = "Value";
            AddIn.ExcelApp.Cells[4, 3] = "Status";
            for (int r = 0; r < kpis.Count; r++)
            {
                AddIn.ExcelApp.Cells[r + 5, 1] = kpis[r][0];
                AddIn.ExcelApp.Cells[r + 5, 2] = kpis[r][1];
                AddIn.ExcelApp.Cells[r + 5, 2].HorizontalAlignment = Excel.Constants.xlRight;
                AddIn.ExcelApp.Cells[r + 5, 3] = kpis[r][2];
                AddIn.ExcelApp.Cells[r + 5, 3].Interior.Color = ColorTranslator.ToOle((Color)kpis[r][3]);
                AddIn.ExcelApp.Cells[r + 5, 3].Font.Color = Color.White;
            }
            watch.Stop();
            // The title block spans 3 columns with the KPI count as its row count; watch covers
            // the whole build.
            helper.WriteHeaders(title, 3, kpis.Count, watch, false);
            AddIn.ExcelApp.get_Range("A4", Type.Missing).get_Resize(kpis.Count + 1, 3).Columns.AutoFit();
        }

        // a KPI row when its figure is known: its value and its status against the thresholds
        private void Kpi(bool known, string name, double value, string unit, double red, double yellow, bool higherIsWorse)
        {
            if (!known) return;
            // Values under 1 keep one decimal and the others are rounded to whole numbers, halves
            // away from zero: 0.46 becomes 0.5 and 87.5 becomes 88.
            value = Math.Round(value, value < 1 ? 1 : 0, MidpointRounding.AwayFromZero);
            // Red is tested before yellow, so a value past both is Alert. A value exactly on a
            // threshold does not cross it: 95 licences used is Warning, not Alert.
            bool isRed = higherIsWorse ? value > red : value < red;
            bool isYellow = higherIsWorse ? value > yellow : value < yellow;
            kpis.Add(new object[] { name, value + unit, isRed ? "Alert" : isYellow ? "Warning" : "Good", isRed ? Globals.Red : isYellow ? Yellow : Globals.Green });
        }

        // CreateChart charts the active sheet's pivot tables: a pivot table of the same cache and row field, counted, in column J
        private bool CopyPivot(string sheetName, string name, string field, string caption, int row)
        {
            if (!helper.WorksheetExists(sheetName)) return false;
            Excel.PivotTable source = null;
            foreach (Excel.PivotTable pivot in AddIn.ExcelApp.Worksheets[sheetName].PivotTables())
                if (pivot.Name == name) source = pivot;
            if (source == null) return false;
            // The copy reuses the source's pivot cache and its name, and is placed in column J of
            // the given row on the active sheet, where CreateChart looks for it.
            Excel.PivotTable copy = source.PivotCache().CreatePivotTable(AddIn.ExcelApp.Cells[row, 10], name);
            Excel.PivotField rowField = (Excel.PivotField)copy.PivotFields(field);
            rowField.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
            // Counts the rows for each row-field value under the caption, "Endpoints" or
            // "Detections".
            copy.AddDataField(rowField, caption, Excel.XlConsolidationFunction.xlCount);
            // Only the detection copy is sorted by count, largest first.
            if (caption == "Detections") rowField.AutoSort((int)Excel.XlSortOrder.xlDescending, caption);
            return true;
        }
    }
}
