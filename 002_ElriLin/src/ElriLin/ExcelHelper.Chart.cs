/*
 * Builds a clustered-column or pie chart on the active worksheet from the range that
 * IdentifyPivotRangesByName returns for a pivot table name, then titles, labels and colours it.
 * For pie charts, each slice is coloured from its data label text and the chart title, and
 * percentages parsed from some labels are written into shared Globals fields for other code to
 * read. Every call also sets Globals.ChartBottom from the new chart's area. Any failure is tagged
 * in the exception's Data and rethrown, and the COM references held locally are released in the
 * finally block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using ExcelDataReader;
using ObroVik.MSO;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System.Windows.Forms.DataVisualization.Charting;
using System.Web.Security;
using ElriLin;
using HtmlAgilityPack;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Task = System.Threading.Tasks.Task;

namespace ElriLin
{
    public partial class ExcelHelper
    {
        /// <summary>
        /// pivotTableName selects the source range and can turn on upward axis labels, chartTop is
        /// the chart's top position on the sheet, cTitle becomes the title and also picks the
        /// colour rules and metrics, and pieChart chooses between pie and clustered column.
        /// </summary>
        public void CreateChart(string pivotTableName, int chartTop, string cTitle, bool pieChart)
        {
            // These references are declared outside the try so the finally block can release
            // whichever ones were assigned before a failure.
            Excel.Worksheet oWorkSheet = null;
            Excel.Range oRange = null;
            Excel.Shapes shapes = null;
            Excel.Chart oResultChart = null;
            Excel.ChartTitle chartTitle = null;

            try
            {
                oWorkSheet = (Excel.Worksheet)AddIn.ExcelApp.ActiveSheet;
                oRange = IdentifyPivotRangesByName(pivotTableName);

                shapes = oWorkSheet.Shapes;
                if (pieChart == true)
                {
                    // AddChart2 is used only when the version string is exactly "15.0" or "16.0";
                    // any other value, including an unset one, falls back to AddChart with the
                    // same type, position and size.
                    if (Globals.ExcelVersion == "15.0" || Globals.ExcelVersion == "16.0")
                    {
                        shapes.AddChart2(259, XlChartType.xlPie, 10, chartTop, 450, 210, true)
                            .Select(System.Type.Missing);
                    }
                    else
                    {
                        shapes.AddChart(XlChartType.xlPie, 10, chartTop, 450, 210)
                            .Select(System.Type.Missing);
                    }
                }
                else
                {

                    if (Globals.ExcelVersion == "15.0" || Globals.ExcelVersion == "16.0")
                    {
                        shapes.AddChart2(259, XlChartType.xlColumnClustered, 10, chartTop, 450, 210, true)
                            .Select(System.Type.Missing);
                    }
                    else
                    {
                        //Add chart.
                        shapes.AddChart(XlChartType.xlColumnClustered, 10, chartTop, 450, 210)
                            .Select(System.Type.Missing);
                    }
                }


                // The chart is fetched through ActiveChart, so this depends on the Select call on
                // the newly added shape just above.
                oResultChart = (Excel.Chart)AddIn.ExcelApp.ActiveChart;
                oResultChart.HasTitle = true;
                oResultChart.ChartTitle.Text = cTitle;
                // Turns off forced capitals so the title keeps the casing of cTitle.
                oResultChart.ChartTitle.Format.TextFrame2.TextRange.Font.Caps = Microsoft.Office.Core.MsoTextCaps.msoNoCaps;
                
                oResultChart.ChartArea.Interior.Color = Color.FromArgb(242, 244, 244);


                // Labels are applied before the source data is set, and applied again once the
                // series exists.
                oResultChart.ApplyDataLabels(Excel.XlDataLabelsType.xlDataLabelsShowValue, true, true, true, false, false, true, true, true, true);

                // Set the source data for the chart.
                oResultChart.SetSourceData(oRange, System.Type.Missing);

                // Set the chart legend visibility.
                oResultChart.HasLegend = false;

                oResultChart.ApplyDataLabels(Excel.XlDataLabelsType.xlDataLabelsShowValue);
                if (pieChart == true)
                {
                    // Pie labels show category name and percentage instead of the raw value, so
                    // the parsing below can find the percentage after the label's first newline.
                    oResultChart.SeriesCollection(1).DataLabels.ShowValue = false;
                    oResultChart.SeriesCollection(1).DataLabels.ShowPercentage = true;
                    oResultChart.SeriesCollection(1).DataLabels.ShowCategoryName = true;
                    oResultChart.SeriesCollection(1).DataLabels.NumberFormat = "0.0%";
                    oResultChart.SeriesCollection(1).DataLabels.Position = Excel.XlDataLabelPosition.xlLabelPositionInsideEnd;


                    // color carries over between loop passes, so a slice whose label matches none
                    // of the branches keeps the colour of the slice before it, or green for the
                    // first slice.
                    Color color = Globals.Green;

                    Excel.Point point = null;

                    for (int pointIndex = 1;
                        pointIndex <= oResultChart.SeriesCollection(1).DataLabels.Count;
                        pointIndex++)
                    {

                        // The green test runs first, so a label that would also fit the red rules
                        // is coloured green. For "True" and "False" labels the title decides the
                        // meaning: on an "Online" title "True" is green, while on Scan,
                        // Remediation, Reboot, Isolated or Suspicious titles "False" is green.
                        var greenPoint = oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("Protected") ||
                                oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith(Globals.ConfigActiveText) ||
                                (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("True") && cTitle.Contains("Online")) ||
                                (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("False") &&
                                    (cTitle.Contains("Scan") || cTitle.Contains("Remediation") || cTitle.Contains("Reboot") || cTitle.Contains("Isolated") || cTitle.Contains("Suspicious")));

                        if (greenPoint)
                        {
                            var textSplit = "";
                            color = Globals.Green;
                            if (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith(Globals.ConfigActiveText))
                            {
                                point = oResultChart.SeriesCollection(1).Points(pointIndex);
                                // Takes the text after the first newline and strips the percent
                                // sign, so "Protected\n87.5%" becomes "87.5", which is then
                                // rounded away from zero to 88. If there is no newline, IndexOf
                                // gives -1 and the whole label is parsed, which throws on
                                // non-numeric text and ends in the catch block.
                                textSplit = point.DataLabel.Text.Substring(point.DataLabel.Text.IndexOf("\n") + 1);
                                textSplit = textSplit.TrimEnd(new [] { '%' });
                                Globals.ActiveAgents = Math.Round(Convert.ToDouble(textSplit), MidpointRounding.AwayFromZero);
                            }
                            else if (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("Protected"))
                            {
                                point = oResultChart.SeriesCollection(1).Points(pointIndex);
                                textSplit = point.DataLabel.Text.Substring(point.DataLabel.Text.IndexOf("\n") + 1);
                                textSplit = textSplit.TrimEnd(new [] { '%' });
                                Globals.ProtectedAgents = Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                                    
                            }
                        }
                        else if (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("Scan") ||
                            oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith(Globals.ConfigOfflineText))
                        {
                            // Labels starting with "Scan" or with the configured offline text are
                            // coloured blue and no metric is stored for them.
                            color = Globals.Blue;
                        }
                        else if (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("Unprotected") ||
                            oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith(Globals.ConfigExpiredText) ||
                            (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("False") && cTitle.Contains("Online")) ||
                            (oResultChart.SeriesCollection(1).DataLabels(pointIndex).Text.StartsWith("True") &&
                                (cTitle.Contains("Scan") || cTitle.Contains("Remediation") || cTitle.Contains("Reboot") || cTitle.Contains("Isolated") || cTitle.Contains("Suspicious"))))
                        {
                            var textSplit = "";
                            // Red slices are the unhealthy share, and their percentage is stored
                            // in the Globals field that matches the first keyword found in the
                            // title, checked in the order Scan, Remediation, Reboot, Isolated,
                            // Suspicious.
                            color = Globals.Red;
                            point = oResultChart.SeriesCollection(1).Points(pointIndex);
                            textSplit = point.DataLabel.Text.Substring(point.DataLabel.Text.IndexOf("\n") + 1);
                            textSplit = textSplit.TrimEnd(new[] { '%' });
                            if (cTitle.Contains("Scan"))
                            {
                                // Values below 1 keep one decimal so small shares do not show as
                                // 0, for example 0.25 becomes 0.3 while 12.5 becomes 13; the same
                                // rule repeats for each metric below.
                                if (Convert.ToDouble(textSplit) < 1) Globals.EndpointScanNeeded = Math.Round(Convert.ToDouble(textSplit),1,MidpointRounding.AwayFromZero); else Globals.EndpointScanNeeded = Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                            }
                            else if (cTitle.Contains("Remediation"))
                            {
                                if (Convert.ToDouble(textSplit) < 1) Globals.EndpointRemediationRequired = Math.Round(Convert.ToDouble(textSplit),1,MidpointRounding.AwayFromZero); else  Globals.EndpointRemediationRequired =  Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                            }
                            else if (cTitle.Contains("Reboot"))
                            {
                                if (Convert.ToDouble(textSplit) < 1) Globals.EndpointRebootRequired = Math.Round(Convert.ToDouble(textSplit),1,MidpointRounding.AwayFromZero); else Globals.EndpointRebootRequired = Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                            }
                            else if (cTitle.Contains("Isolated"))
                            {
                                if (Convert.ToDouble(textSplit) < 1) Globals.EndpointIsolated = Math.Round(Convert.ToDouble(textSplit),1,MidpointRounding.AwayFromZero); else Globals.EndpointIsolated = Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                            }
                            else if (cTitle.Contains("Suspicious"))
                            {
                                if (Convert.ToDouble(textSplit) < 1) Globals.EndpointSuspiciousActivity = Math.Round(Convert.ToDouble(textSplit),1,MidpointRounding.AwayFromZero); else Globals.EndpointSuspiciousActivity = Math.Round(Convert.ToDouble(textSplit),MidpointRounding.AwayFromZero);
                            }
                        }
                        

                        // ToOle converts the System.Drawing colour into the OLE integer that the
                        // RGB property expects.
                        oResultChart.SeriesCollection(1).Points(pointIndex)
                            .Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(color);
                    }

                    // Only the last Point fetched in the loop is still referenced here; it stays
                    // null if no label took a branch that reads a point.
                    if (point != null)
                        if (Marshal.IsComObject(point)) Marshal.ReleaseComObject(point);

                    // White label text sits on top of the coloured slices, since the labels are
                    // placed inside the slice ends.
                    oResultChart.SeriesCollection(1).DataLabels.Font.Color = Color.White;

                }
                else
                {
                    if (Globals.ExcelVersion == "15.0" || Globals.ExcelVersion == "16.0")
                    {
                        // On the two matching version strings, column charts get a blue fill with
                        // blue labels; otherwise only the value display is switched on.
                        oResultChart.SeriesCollection(1).DataLabels.ShowValue = true;
                        oResultChart.SeriesCollection(1).Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(Globals.Blue);
                        oResultChart.SeriesCollection(1).DataLabels.Font.Color = Globals.Blue;
                    }
                    else
                    {
                        oResultChart.SeriesCollection(1).DataLabels.ShowValue = true;
                    }

                }
                // The category axis labels are turned upward only for these two pivot tables.
                if (pivotTableName == "PivotTableApplicationName" || pivotTableName == "PivotTableApplicationNameMac")
                {
                    oResultChart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).TickLabels.Orientation = XlOrientation.xlUpward;
                }
                // Removes any border line style from the source pivot range after the chart has
                // been built from it.
                oRange.Borders.LineStyle = Excel.XlLineStyle.xlLineStyleNone;




                // Records a position 15 points below the bottom of the chart area in the shared
                // Globals.ChartBottom field.
                Globals.ChartBottom = (int)oResultChart.ChartArea.Top + (int)oResultChart.ChartArea.Height + 15;


                // Moves the selection from the new chart back to cell A2.
                AddIn.ExcelApp.get_Range("A2", "A2").Select();
            }
            catch (Exception ex)
            {
                // Adds the method name and original message under the "ExcelHelper" key, then
                // rethrows with the original stack trace kept.
                ex.Data.Add("ExcelHelper", " Error occurred in the CreateChart() method" + "\r\n" + ex.Message);
                throw;
            }
            finally
            {
                // Each reference is released only if it was assigned and is a COM object, in the
                // reverse order of acquisition, from chart objects back to the worksheet.
                if (chartTitle != null)
                    if (Marshal.IsComObject(chartTitle)) Marshal.ReleaseComObject(chartTitle);
                if (oResultChart != null)
                    if (Marshal.IsComObject(oResultChart)) Marshal.ReleaseComObject(oResultChart);
                if (shapes != null)
                    if (Marshal.IsComObject(shapes)) Marshal.ReleaseComObject(shapes);
                if (oRange != null)
                    if (Marshal.IsComObject(oRange)) Marshal.ReleaseComObject(oRange);
                if (oWorkSheet != null)
                    if (Marshal.IsComObject(oWorkSheet)) Marshal.ReleaseComObject(oWorkSheet);
            }
        }
    }
}
