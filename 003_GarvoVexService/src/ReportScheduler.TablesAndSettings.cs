/*
 * Turns pivoted endpoint and threat data into the HTML tables and chart strings of a report, and
 * loads the report settings from the schedule JSON. BuildReportTable and BuildThreatDataTable each
 * sum a count column per value of one field. Each returns a list of strings: HTML, then quoted
 * labels, then comma-joined values. Along the way they also write shared scheduler properties such
 * as the latest versions, status colors and percentages. InitializeVariables clears those
 * properties and fills the settings they read, such as ConfigActiveText, so BuildReportTable
 * depends on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NReco.PivotData;
using NReco.PivotData.Output;

using log4net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Security.Principal;
using System.Linq;
using System.Net;
using ElriLin;
using PivotTableDemo;

namespace GarvoVex.Service
{
    internal partial class ReportScheduler
    {
        #region buildreporttable
        /// <summary>
        /// Pivots dt on pivot_column and keeps the ten largest values. It returns four strings: the
        /// HTML table, the quoted labels, the comma-joined counts and the "label": count pairs.
        /// Depending on pivot_column it also sets dashboard properties as a side effect. Any
        /// exception is logged, and the method then returns null, so callers must check for null.
        /// </summary>
        private List<String> BuildReportTable(DataTable dt, string pivot_column, string head1, string head2, string query)
        {
            try
            {
                PivotData pivotData;
                // With a query, operating_system becomes a second dimension so the slice below can
                // filter on it; without one, the pivot has only pivot_column.
                if (query != null)
                {
                    pivotData = new PivotData(new[] { pivot_column, "operating_system" }, new SumAggregatorFactory("countx"), new DataTableReader(dt));
                }
                else
                {
                    pivotData = new PivotData(new[] { pivot_column }, new SumAggregatorFactory("countx"), new DataTableReader(dt));
                }

                // Keeps only the rows whose operating_system equals query, for example "WINDOWS"
                // or "MACOS", which the version branch below also compares against.
                if (query != null)
                {
                    SliceQuery slice_query = new SliceQuery(pivotData).Where("operating_system", query);
                    pivotData = slice_query.Execute();
                }

                // Uses only pivot_column as rows and no column dimension, so each output row holds
                // a label and its summed count.
                var pivot_table = new PivotTable(rows: new[] { pivot_column }, columns: null, pivotData: pivotData);

                var table_writer = new PivotTableDataTableWriter("zaldalio");
                var result_dt = table_writer.Write(pivot_table);

                var list_return = new List<String>();
                // Sorts on the writer's "Totals" column, largest first. Row order therefore
                // decides which value counts as the top one for MostAtRiskGroup,
                // MostAtRiskEndpoint and the Health and Protected colors.
                var rows = result_dt.Select("", "Totals desc");
                var total_count = 0;
                // Takes eleven rows: up to ten data rows plus the row labeled "Totals". As the sum
                // of every row, that totals row sorts at or above each of them.
                var dt_result = rows.CopyToDataTable<DataRow>().
                    Rows.Cast<DataRow>().
                    Take(11).
                    CopyToDataTable<DataRow>();

                //for logging
                Log.Trace(" ");
                Log.Trace(string.Format("----- Data Table {0} -----", pivot_column));

                // Starts as a detached placeholder and is replaced by the row whose first cell
                // reads "Totals" once the loop finds it.
                DataRow totalsRow = dt_result.NewRow();
                foreach (DataRow values in dt_result.Rows)
                {
                    // Reads the grand total from the Totals row, and every percentage below
                    // divides by it. The row itself is removed from the table after the loop.
                    if (values.ItemArray.GetValue(0).ToString() == "Totals")
                    {
                        totalsRow = values;
                        total_count = Convert.ToInt32(values.ItemArray.GetValue(1));
                    }
                    else
                    {
                        // Empty labels are shown as "(blank)", so the table and chart never carry
                        // an empty label.
                        if (values.ItemArray.GetValue(0).ToString() == "" || values.ItemArray.GetValue(0).ToString() == null)
                            values[0] = "(blank)";

                        //for logging
                        Log.Trace(string.Format("{0,-35}    {1,4}", values.ItemArray.GetValue(0).ToString(), values.ItemArray.GetValue(1).ToString()));
                    }
                }

                //for logging
                Log.Trace(" ");

                // After removal dt_result holds only data rows, so row_count is the number of
                // distinct values shown, at most ten.
                dt_result.Rows.Remove(totalsRow);
                var row_count = dt_result.Rows.Count;

                //docHTML
                string docHTML = "";
                // The label strings open with a quote because each loop pass appends text followed
                // by a quote, comma and quote (`","`), producing a quoted, comma-separated list.
                string labelData = "\"";
                string docLabel = "\"";
                string dataData = "";

                docHTML = "<table id=\"newspaper-a\" class=\"sortable\">";
                docHTML += "<thead><tr>";
                docHTML += "<th scope=\"col\">" + head1 + "</th>";
                docHTML += "<th style=\"text-align:right;\" scope=\"col\" nowrap>" + head2 + "</th>";
                docHTML += "</tr></thead>";
                docHTML += "<tbody>";

                string column1 = "";
                string column2 = "";
                string label_value = "";

                // Caps the rendered rows at ten; for example, 14 values before the Take gives 10,
                // and 3 values gives 3.
                int limitCount = (row_count > 10) ? 10 : row_count;

                var list_versions_engine = new List<string>();
                string storeString = "";
                string labelColor = "\"";
                string labeledColor = "";

                // For the three version fields, finds the highest version first, so the row loop
                // below can color each row green if it matches and red otherwise.
                if (pivot_column == "Engine Version" || pivot_column == "EP Update Package" || pivot_column == "EP Component Package")
                {
                    // Walks result_dt, the full sorted pivot output, so the maximum is taken over
                    // every version and not only the ten shown. The Totals row fails
                    // Version.TryParse and is skipped.
                    for (int i = 0; i < result_dt.Rows.Count; i++)
                    {
                        labeledColor = result_dt.Rows[i][0].ToString();

                        //work-around if engine version is blank
                        if (labeledColor == "" || labeledColor == null || labeledColor == "(blank)")
                        {
                            // A blank version is parsed as "0.0", so it can never beat a real
                            // version in the maximum.
                            labeledColor = "0.0";
                            result_dt.Rows[i][0] = "(blank)";
                        }

                        // Only strings that parse as a Version are collected, so the Select below
                        // can build Version objects from them without failing.
                        Version tryVersion = null;
                        if (Version.TryParse(labeledColor, out tryVersion))
                            list_versions_engine.Add(labeledColor);
                    }
                    //Get the maximum at rest
                    var max = list_versions_engine.Select(s => new Version(s)).Max();                    
                    // Version comparison is numeric per part, so "1.10.0" ranks above "1.9.5" even
                    // though it sorts lower as text.
                    storeString = max.ToString();
                    // The platform is taken from the header text here, while the later match
                    // against the top rows uses query. These fields therefore hold the bare
                    // version until a shown row overwrites them with a labeled one.
                    if (pivot_column == "Engine Version")
                    {
                        if (head1.ToLower().Contains("windows"))
                            LatestWindowsEngine = storeString;
                        else if (head1.ToLower().Contains("macos"))
                            LatestMacOsEngine = storeString;
                    }
                    else if (pivot_column == "EP Update Package")
                    {
                        if (head1.ToLower().Contains("windows"))
                            LatestWindowsUpdatePackageVersion = storeString;
                        else if (head1.ToLower().Contains("macos"))
                            LatestMacOsUpdatePackageVersion = storeString;
                    }
                    else if (pivot_column == "EP Component Package")
                    {
                        if (head1.ToLower().Contains("windows"))
                            LatestWindowsComponentPackageVersion = storeString;
                        else if (head1.ToLower().Contains("macos"))
                            LatestMacOsComponentPackageVersion = storeString;
                    }
                    
                }
                // Holds the share of total_count for the current row. Because the division is done
                // in double, a total of zero yields Infinity or NaN instead of throwing.
                double percentage = 0;
                for (int x = 0; x < limitCount; x++)
                {
                    //the x values must start at 0 and end at 1 based on column = "0" vs "1" when creating csvdata
                    column1 = dt_result.Rows[x][0].ToString();
                    // Column 0 is the label and column 1 the summed count, as laid out by the
                    // table writer.
                    column2 = dt_result.Rows[x][1].ToString();

                    //Change the display string since OS Release width is a lot longer than 
                    //the rest of the fields
                    if (pivot_column == "os_release_name" && column1.StartsWith("Microsoft Windows"))
                    {
                        // Shortens Windows release names so they fit the table and chart, for
                        // example "Microsoft Windows 10 Pro" becomes "Win 10 Pro".
                        column1 = column1.Replace("Microsoft Windows", "Win");
                    }

                    else if (pivot_column == "group_name")
                    {
                        // With rows sorted by count descending, row 0 is the group with the most
                        // entries.
                        if (x == 0)
                        {
                            MostAtRiskGroup = column1;
                        }
                    }

                    else if (pivot_column == "machine_name")
                    {
                        if (x == 0)
                        {
                            MostAtRiskEndpoint = column1;
                        }
                    }

                    else if (pivot_column == "endpoint_status")
                    {
                        //color for agent active
                        if (x == 0 && column1 == ConfigActiveText) Health1 = ColorFlatGreen;
                        // Health1, Health2 and Health3 take the color of the first, second and
                        // third rows. A status text that matches none of the configured texts
                        // leaves that color unchanged.
                        if (x == 0 && column1 == ConfigOfflineText) Health1 = ColorFlatBlue;
                        if (x == 0 && column1 == ConfigExpiredText) Health1 = ColorFlatRed;

                        if (x == 1 && column1 == ConfigActiveText) Health2 = ColorFlatGreen;
                        if (x == 1 && column1 == ConfigOfflineText) Health2 = ColorFlatBlue;
                        if (x == 1 && column1 == ConfigExpiredText) Health2 = ColorFlatRed;

                        if (x == 2 && column1 == ConfigActiveText) Health3 = ColorFlatGreen;
                        if (x == 2 && column1 == ConfigOfflineText) Health3 = ColorFlatBlue;
                        if (x == 2 && column1 == ConfigExpiredText) Health3 = ColorFlatRed;

                        // ActiveAgentsCount and ActiveAgents are set only when a row's label
                        // equals ConfigActiveText exactly. If no row matches, they keep their
                        // previous values.
                        int count = Convert.ToInt32(column2);
                        if (column1 == ConfigActiveText)
                            ActiveAgentsCount = count;
                        percentage = (double)(100 * count) / total_count;
                        // Shares above 99 or below 1 keep one decimal so they don't read as 100%
                        // or 0%. For example, 3 of 400 is 0.75, shown as 0.8%, and 397 of 400 is
                        // 99.25, shown as 99.3%. Other shares round to whole numbers with the
                        // default to-even rule, so 12.5 becomes 12.
                        if (percentage > 99 || percentage < 1)
                        {
                            if (column1 == ConfigActiveText)
                                ActiveAgents = Math.Round(percentage, 1);
                            column1 = column1 + " (" + Math.Round(percentage, 1).ToString() + "%)";
                        }
                        else
                        {
                            if (column1 == ConfigActiveText)
                                ActiveAgents = Math.Round(percentage);
                            column1 = column1 + " (" + Math.Round(percentage).ToString() + "%)";
                        }
                    }

                    else if (pivot_column == "online")
                    {
                        //color for agent active
                        if (x == 0 && column1 == "True") Online1 = ColorFlatGreen;
                        if (x == 0 && column1 == "False") Online1 = ColorFlatRed;

                        if (x == 1 && column1 == "True") Online2 = ColorFlatGreen;
                        if (x == 1 && column1 == "False") Online2 = ColorFlatRed;

                        int count = Convert.ToInt32(column2);
                        percentage = (double)(100 * count) / total_count;
                        if (percentage > 99 || percentage < 1)
                        {
                            column1 = column1 + " (" + Math.Round(percentage, 1).ToString() + "%)";
                        }
                        else
                        {
                            column1 = column1 + " (" + Math.Round(percentage).ToString() + "%)";
                        }
                    }

                    //health status
                    else if (pivot_column == "status.scan_needed.status" || pivot_column == "status.remediation_required.status"
                        || pivot_column == "status.reboot_required.status" || pivot_column == "status.suspicious_activity.status"
                        || pivot_column == "status.isolation.status")
                    {
                        int count = Convert.ToInt32(column2);
                        // Only the "True" row sets the count and percentage for each health flag;
                        // the "False" row just gets its display label.
                        percentage = (double)(100 * count) / total_count;
                        if (column1 == "True")
                        {
                            if (pivot_column == "status.scan_needed.status")
                            {
                                EndpointScanNeededCount = count;
                                // These values round away from zero, so 12.5 becomes 13 here,
                                // while the display label below rounds 12.5 to 12.
                                if (percentage < 1)
                                    EndpointScanNeeded = Math.Round(percentage, 1, MidpointRounding.AwayFromZero);
                                else
                                    EndpointScanNeeded = Math.Round(percentage, MidpointRounding.AwayFromZero);
                            }
                            else if (pivot_column == "status.remediation_required.status")
                            {
                                EndpointRemediationRequiredCount = count;
                                if (percentage < 1)
                                    EndpointRemediationRequired = Math.Round(percentage, 1, MidpointRounding.AwayFromZero);
                                else
                                    EndpointRemediationRequired = Math.Round(percentage, MidpointRounding.AwayFromZero);
                            }
                            else if (pivot_column == "status.reboot_required.status")
                            {
                                EndpointRebootRequiredCount = count;
                                if (percentage < 1)
                                    EndpointRebootRequired = Math.Round(percentage, 1, MidpointRounding.AwayFromZero);
                                else
                                    EndpointRebootRequired = Math.Round(percentage, MidpointRounding.AwayFromZero);
                            }
                            else if (pivot_column == "status.suspicious_activity.status")
                            {
                                EndpointSuspiciousActivityCount = count;
                                if (percentage < 1)
                                    EndpointSuspiciousActivity = Math.Round(percentage, 1, MidpointRounding.AwayFromZero);
                                else
                                    EndpointSuspiciousActivity = Math.Round(percentage, MidpointRounding.AwayFromZero);
                            }
                            else if (pivot_column == "status.isolation.status")
                            {
                                EndpointIsolatedCount = count;
                                if (percentage < 1)
                                    EndpointIsolated = Math.Round(percentage, 1, MidpointRounding.AwayFromZero);
                                else
                                    EndpointIsolated = Math.Round(percentage, MidpointRounding.AwayFromZero);
                            }
                        }
                        // The display label uses the same one-decimal rule as the other status
                        // fields.
                        if (percentage > 99 || percentage < 1)
                        {
                            column1 = column1 + " (" + Math.Round(percentage, 1).ToString() + "%)";
                        }
                        else
                        {
                            column1 = column1 + " (" + Math.Round(percentage).ToString() + "%)";
                        }
                    }

                    //Engine Version
                    else if (pivot_column == "Engine Version" || pivot_column == "EP Update Package" || pivot_column == "EP Component Package")
                    {
                        // The labeled text is kept apart from column1 so the comparison with
                        // storeString below still sees the bare version.
                        var tempColumn1 = column1;
                        int count = Convert.ToInt32(column2);
                        percentage = (double)(100 * count) / total_count;
                        if (percentage > 99 || percentage < 1)
                            tempColumn1 = column1 + " (" + Math.Round(percentage, 1).ToString() + "%)";
                        else
                            tempColumn1 = column1 + " (" + Math.Round(percentage).ToString() + "%)";

                        // A row matching the maximum version is colored green, and its percentage
                        // label replaces the bare version in the matching Latest property. The
                        // label is also shown in the table only for this row.
                        if (column1 == storeString)
                        {
                            labelColor += ColorFlatGreen + "\",\"";
                            // The platform is chosen by query here. If query is anything other
                            // than "WINDOWS" or "MACOS", no Latest property changes.
                            if (pivot_column == "Engine Version" && query == "WINDOWS")
                                LatestWindowsEngine = tempColumn1;
                            else if (pivot_column == "EP Update Package" && query == "WINDOWS")
                                LatestWindowsUpdatePackageVersion = tempColumn1;
                            else if (pivot_column == "EP Component Package" && query == "WINDOWS")
                                LatestWindowsComponentPackageVersion = tempColumn1;
                            else if (pivot_column == "Engine Version" && query == "MACOS")
                                LatestMacOsEngine = tempColumn1;
                            else if (pivot_column == "EP Update Package" && query == "MACOS")
                                LatestMacOsUpdatePackageVersion = tempColumn1;
                            else if (pivot_column == "EP Component Package" && query == "MACOS")
                                LatestMacOsComponentPackageVersion = tempColumn1;

                            column1 = tempColumn1;
                        }
                        else
                        {
                            // Each row appends a quoted color, so labelColor lines up position by
                            // position with labelData.
                            labelColor += ColorFlatRed + "\",\"";
                        }
                    }                    

                    // Protection Status
                    else if (pivot_column == "Protection Status")
                    {
                        // As with Health1 to Health3, the three Protected colors follow the first
                        // three sorted rows.
                        if (x == 0 && column1 == "Protected") Protected1 = ColorFlatGreen;
                        if (x == 0 && column1 == "Scan Only") Protected1 = ColorFlatBlue;
                        if (x == 0 && column1 == "Unprotected") Protected1 = ColorFlatRed;

                        if (x == 1 && column1 == "Protected") Protected2 = ColorFlatGreen;
                        if (x == 1 && column1 == "Scan Only") Protected2 = ColorFlatBlue;
                        if (x == 1 && column1 == "Unprotected") Protected2 = ColorFlatRed;

                        if (x == 2 && column1 == "Protected") Protected3 = ColorFlatGreen;
                        if (x == 2 && column1 == "Scan Only") Protected3 = ColorFlatBlue;
                        if (x == 2 && column1 == "Unprotected") Protected3 = ColorFlatRed;

                        int count = Convert.ToInt32(column2);
                        percentage = (double)(100 * count) / total_count;
                        if (column1 == "Protected")
                        {
                            // ProtectedAgents is always rounded to a whole number, even when the
                            // displayed label keeps one decimal.
                            ProtectedAgentsCount = count;
                            ProtectedAgents = Math.Round(percentage);
                        }
                        if (percentage > 99 || percentage < 1)
                            column1 = column1 + " (" + Math.Round(percentage, 1).ToString() + "%)";
                        else
                            column1 = column1 + " (" + Math.Round(percentage).ToString() + "%)";
                    }

                    // Only the label is HTML-encoded. The count is parsed as an integer and shown
                    // with group separators, so 12345 appears as "12,345" in cultures that use a
                    // comma.
                    docHTML += "<tr><td>" + WebUtility.HtmlEncode(column1) + "</td><td  style=\"text-align:right;\">" + String.Format("{0:n0}", Convert.ToInt32(column2)) + "</td></tr>";

                    // Chart labels are shortened more when more than five rows are shown. With
                    // eight rows, "Win 10 Pro (45%)" becomes "Win 10 Pro.."; with three rows,
                    // labels are cut only past 20 characters.
                    if (limitCount > 5 && column1.Length > 10)
                        label_value = column1.Substring(0, 10) + "..";
                    else if (column1.Length > 20)
                        label_value = column1.Substring(0, 20) + "..";
                    else
                        label_value = column1;
                    // The three outputs grow in step, one entry per shown row, so label, value and
                    // pair lists stay aligned by index.
                    labelData += label_value + "\",\"";
                    dataData += column2 + ",";
                    docLabel += label_value + "\": " + column2 + ",\"";
                }

                // Strips the trailing quote and comma, so two rows give text like `"green","red`,
                // with no closing quote after the last color.
                labelColor = labelColor.TrimEnd(new char[] { '"' }).TrimEnd(new char[] { ',' });

                // Stores the per-row colors for the chart by platform. As above, the platform is
                // picked from the header text.
                if (pivot_column == "Engine Version" || pivot_column == "EP Update Package" || pivot_column == "EP Component Package")
                {
                    if (pivot_column == "Engine Version")
                    {
                        //Update dashboard variables
                        if (head1.ToLower().Contains("windows"))
                            EndpointVersionWindowsColorLabel = labelColor;
                        else if (head1.ToLower().Contains("macos"))
                            EndpointVersionMacColorLabel = labelColor;
                    }
                    else if (pivot_column == "EP Update Package")
                    {
                        //Update dashboard variables
                        if (head1.ToLower().Contains("windows"))
                            UpdatePackageVersionWindowsColorLabel = labelColor;
                        else if (head1.ToLower().Contains("macos"))
                            UpdatePackageVersionMacColorLabel = labelColor;
                    }
                    else if (pivot_column == "EP Component Package")
                    {
                        //Update dashboard variables
                        if (head1.ToLower().Contains("windows"))
                            ComponentPackageVersionWindowsColorLabel = labelColor;
                        else if (head1.ToLower().Contains("macos"))
                            ComponentPackageVersionMacColorLabel = labelColor;
                    }
                }
                
                // The footer shows the grand total from the Totals row, which covers every value
                // in the pivot and not only the ten shown.
                var gt_title = "Grand Total";
                var gt_value = String.Format("{0:n0}", total_count);

                docHTML += "</tbody><tfoot><tr><td>" + gt_title + "</td><td  style=\"text-align:right;\">" + gt_value + "</td></tr></tfoot></table>";

                // After trimming, "5,3," becomes "5,3". The label list `"Active","Offline","`
                // becomes `"Active","Offline`, and the pair list becomes `"Active": 5,"Offline":
                // 3`.
                dataData = dataData.TrimEnd(new char[] { ',' });
                labelData = labelData.TrimEnd(new char[] { '"' });
                labelData = labelData.TrimEnd(new char[] { ',' });
                docLabel = docLabel.TrimEnd(new char[] { '"' });
                docLabel = docLabel.TrimEnd(new char[] { ',' });
                // Callers read the results by position: 0 is the HTML, 1 the labels, 2 the values
                // and 3 the label-count pairs.
                list_return.Add(docHTML);
                list_return.Add(labelData);
                list_return.Add(dataData);
                list_return.Add(docLabel);
                return list_return;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and null is returned instead of a partial list.
                Log.Error("Error in method BuildReportTable()");
                Log.Error(ex.Message);
                return null;
            }
        }
        #endregion

        #region buildthreattable
        /// <summary>
        /// Builds a one-row threat summary with one column per threat status and a Grand Total
        /// column. It stores the result in the ThreatData properties as well as returning it. On
        /// any exception it logs and returns null.
        /// </summary>
        private List<String> BuildThreatDataTable(DataTable dt, string pivot_column)
        {
            try
            {
                var list_return = new List<String>();

                // Each row is projected to its count and its pivot_column value. Both fields are
                // read with Field<T>, so countx must hold Int32 and pivot_column must hold
                // strings.
                var pivot = from row in dt.AsEnumerable()
                            select new
                            {
                                id = row.Field<Int32>("countx"),
                                target = row.Field<string>(pivot_column),
                                countx = row.Field<Int32>("countx"),
                            };

                DataTable dataTable = pivot.ToPivotTable(                     //invokes the dynamic portion of the method, as long as it returns type IEnumerable<T2>
                        item => item.id,                                     //selects a defining member and uses it as the group key
                        item => item.target,                                 //allocates each item to the correct column
                        items => items.Any() ? items.Sum(x => x.countx) : 0);  //specifies how each new key value row should be injected

                // Orders the pivoted rows on the column named "1", descending, before the first
                // ten are taken.
                var rows = dataTable.Select("", "1 desc");
                var total_count = 0;

                // Keeps at most ten rows, and total_count sums only these, so the Grand Total
                // covers just the rows shown.
                var dt_result = rows.CopyToDataTable<DataRow>().
                    Rows.Cast<DataRow>().
                    Take(10).
                    CopyToDataTable<DataRow>();

                //for logging
                Log.Trace(" ");
                Log.Trace(string.Format("----- Data Table {0} -----", pivot_column));

                foreach (DataRow values in dt_result.Rows)
                {
                    // Column 1 of each row is added to the grand total. For example, rows of 3 and
                    // 5 give 8.
                    total_count += Convert.ToInt32(values.ItemArray.GetValue(1));

                    //for logging
                    Log.Trace(string.Format("{0,-35}    {1,4}", values.ItemArray.GetValue(0).ToString(), values.ItemArray.GetValue(1).ToString()));
                }

                //for logging
                Log.Trace(" ");

                var row_count = dt_result.Rows.Count;

                //docHTML
                string docHTML = "";
                string labelData = "\"";
                string dataData = "";

                docHTML = "<table id=\"newspaper-a\" class=\"sortable\">";
                string label_col = "";
                string label_col_headers = "<thead><tr>";
                string label_col_totals = "";
                string label_row_total = "<tbody><tr>";

                // Each row becomes a header cell and a value cell, so the rows of dt_result are
                // laid out side by side as columns of one HTML row.
                for (int x = 0; x < row_count; x++)
                {
                    //the x values must start at 0 and end at 1 based on column = "0" vs "1" when creating csvdata
                    label_col = dt_result.Rows[x][0].ToString();
                    label_col_headers += "<th style=\"text-align:right;\" scope=\"col\">" + WebUtility.HtmlEncode(label_col) + "</th>";
                    label_col_totals = dt_result.Rows[x][1].ToString();
                    // The "found" status is matched regardless of case. Its count goes to
                    // ActiveThreats and is wrapped in a span with a highlight class.
                    if (label_col.ToLower() == "found")
                    {
                        ActiveThreats = label_col_totals;
                        // An empty count is stored as "0" so ActiveThreats always holds a number.
                        if (ActiveThreats == "")
                            ActiveThreats = "0";

                        label_row_total += "<td style=\"text-align:right;\"><span class=\"ZaldalioRed\">" + String.Format("{0:n0}", Convert.ToInt32(label_col_totals)) + "</span></td>";
                    }
                    else
                    {
                        label_row_total += "<td style=\"text-align:right;\">" + String.Format("{0:n0}", Convert.ToInt32(label_col_totals)) + "</td>";
                    }
                    labelData += label_col + "\",\"";
                    dataData += label_col_totals + ",";
                }
                // The Grand Total header comes after the status headers, matching the total cell
                // appended after the loop.
                label_col_headers += "<th style=\"text-align:right;\" scope=\"col\">Grand Total</th>";
                label_col_headers += "</tr></thead>";

                label_row_total += "<td style=\"text-align:right;\">" + String.Format("{0:n0}", total_count) + "</td>";
                label_row_total += "</tr></tbody>";

                // Unlike in BuildReportTable, the label list here ends with a closing quote. For
                // example, the result is `"found","cleaned","Grand Total"`, with values "3,5,8".
                labelData += "Grand Total\"";
                dataData += total_count.ToString();

                docHTML = docHTML + label_col_headers + label_row_total + "</table>";
                // The same strings are kept on the scheduler, for use apart from the returned
                // list.
                ThreatData = docHTML;
                ThreatDataLabel = labelData;
                ThreatDataValue = dataData;               

                list_return.Add(docHTML);
                list_return.Add(labelData);
                list_return.Add(dataData);

                return list_return;
            }
            catch (Exception ex)
            {
                // Returns null after logging, and the ThreatData properties keep whatever they
                // held before.
                Log.Error("Error in method BuildThreatDataTable()");
                Log.Error(ex.Message);
                return null;
            }
        }
        #endregion

        #region Initialize Variables
        /// <summary>
        /// Resets every report output property, then copies the schedule settings from ScheduleJson
        /// into properties. Returns true on success. If any step throws, it logs the error and
        /// returns false, and the properties assigned before the failure keep their new values.
        /// </summary>
        public bool InitializeVariables()
        {
            try
            {
                // Clearing to "" means a section that no build fills this run shows nothing,
                // rather than data left over from an earlier run.
                HealthStatus = "";
                HealthStatusLabel = "";
                HealthStatusValue = "";
                HealthStatusLabelValue = "";

                ThreatCategories = "";
                ThreatCategoriesLabel = "";
                ThreatCategoriesValue = "";

                InfectedFiles = "";
                InfectedFilesLabel = "";
                InfectedFilesValue = "";

                MostAtRiskGroups = "";
                MostAtRiskGroupsLabel = "";
                MostAtRiskGroupsValue = "";

                MostAtRiskEndpoints = "";
                MostAtRiskEndpointsLabel = "";
                MostAtRiskEndpointsValue = "";

                EndpointOnline = "";
                EndpointOnlineLabel = "";
                EndpointOnlineValue = "";
                EndpointOnlineLabelValue = "";

                EndpointOS = "";
                EndpointOSLabel = "";
                EndpointOSValue = "";

                EndpointPolicies = "";
                EndpointPoliciesLabel = "";
                EndpointPoliciesValue = "";

                ThreatData = "";
                ThreatDataLabel = "";
                ThreatDataValue = "";

                ProtectionStatus = "";
                ProtectionStatusLabel = "";
                ProtectionStatusValue = "";
                ProtectionStatusLabelValue = "";

                // The Latest version properties start as "None found", so the report shows that
                // text when no version table sets them.
                LatestWindowsEngine = "None found";
                LatestWindowsUpdatePackageVersion = "None found";
                LatestWindowsComponentPackageVersion = "None found";
                LatestMacOsEngine = "None found";
                LatestMacOsUpdatePackageVersion = "None found";
                LatestMacOsComponentPackageVersion = "None found";

                EndpointVersionWindows = "";
                EndpointVersionWindowsLabel = "";
                EndpointVersionWindowsColorLabel = "";
                EndpointVersionWindowsValue = "";

                EndpointVersionMac = "";
                EndpointVersionMacLabel = "";
                EndpointVersionMacColorLabel = "";
                EndpointVersionMacValue = "";

                UpdatePackageVersionWindows = "";
                UpdatePackageVersionWindowsLabel = "";
                UpdatePackageVersionWindowsColorLabel = "";
                UpdatePackageVersionWindowsValue = "";

                ComponentPackageVersionWindows = "";
                ComponentPackageVersionWindowsLabel = "";
                ComponentPackageVersionWindowsColorLabel = "";
                ComponentPackageVersionWindowsValue = "";

                UpdatePackageVersionMac = "";
                UpdatePackageVersionMacLabel = "";
                UpdatePackageVersionMacColorLabel = "";
                UpdatePackageVersionMacValue = "";

                ComponentPackageVersionMac = "";
                ComponentPackageVersionMacLabel = "";
                ComponentPackageVersionMacColorLabel = "";
                ComponentPackageVersionMacValue = "";

                TopApplications = "";
                TopApplicationsLabel = "";
                TopApplicationsValue = "";

                TopApplicationsMac = "";
                TopApplicationsMacLabel = "";
                TopApplicationsMacValue = "";

                // These flags start false here. The agent flags are read back from the schedule
                // below, but MacEndpoints and WindowsEndpoints are not.
                EnableAgentInfo = false;
                EnableSoftwareInstalled = false;
                MacEndpoints = false;
                WindowsEndpoints = false;

                // A ScheduleJson that isn't valid JSON throws here, and the method returns false.
                var schedule = JObject.Parse(ScheduleJson);

                // These keys are required. A missing key makes the bool cast or ToString() throw,
                // which fails the whole method.
                SendHTML = (bool)schedule["preferences"]["html"];
                SendPDF = (bool)schedule["preferences"]["pdf"];
                // Globals.UTC is shared beyond this instance, so loading one schedule changes the
                // setting for all code that reads it.
                Globals.UTC = (bool)schedule["preferences"]["utc"];
                TitleImage = schedule["preferences"]["logo"].ToString();
                GroupNoChildren = (bool)schedule["preferences"]["group_children"];
                GroupZero = (bool)schedule["preferences"]["group_zero"];
                ShowUser = (bool)schedule["preferences"]["show_user"];

                EmailFrom = schedule["email"]["email_mail_from"].ToString();
                EmailTo = schedule["email"]["email_mail_to"].ToString();
                EmailCC = schedule["email"]["email_cc"].ToString();
                EmailBCC = schedule["email"]["email_bcc"].ToString();
                EmailSMTPHost = schedule["email"]["email_smtp_host"].ToString();
                EmailSMTPPort = schedule["email"]["email_smtp_port"].ToString();
                EmailUsername = schedule["email"]["email_username"].ToString();
                // The stored email password is passed through crypto.Decrypt before use; the
                // credentials password below is handled the same way.
                EmailPassword = crypto.Decrypt(schedule["email"]["email_password"].ToString());
                EmailSSL = (bool)schedule["email"]["email_enable_ssl"];

                UserName = schedule["credentials"]["email"].ToString();
                Password = crypto.Decrypt(schedule["credentials"]["password"].ToString());
                OneViewAccount = (bool)schedule["credentials"]["oneview"];
                OneViewSiteId = schedule["credentials"]["oneview_siteid"].ToString();

                var tempAccountName = schedule["title"]["account"].ToString();
                // Removes every Unicode punctuation character, then replaces spaces and the
                // symbols |, < and > with underscores. For example, "Site A: North <1>" becomes
                // "Site_A_North__1_". The replacements for :, ", and * have no effect, since the
                // regex has already removed those characters.
                Regex r = new Regex("\\p{P}");
                var str = r.Replace(tempAccountName, "");
                str = str.Replace(' ', '_');
                str = str.Replace('|', '_');
                str = str.Replace(':', '_');
                str = str.Replace('"', '_');
                str = str.Replace('>', '_');
                str = str.Replace('<', '_');
                str = str.Replace('*', '_');
                AccountName = str;

                GroupName = schedule["title"]["group"].ToString();
                LicensedProduct = schedule["title"]["licensed_product"].ToString();
                // The replacement changes MsgLicenseExpire itself. Once the placeholder is gone,
                // later calls find nothing to replace, and the text keeps the first product name.
                MsgLicenseExpire = MsgLicenseExpire.Replace("$licensedProduct$", LicensedProduct);

                DetectionQuery = schedule["detection"]["query"].ToString();
                // Dates must be exactly in "yyyy-MM-dd" form, such as "2021-03-05", parsed with
                // the invariant culture. Any other form throws and fails the method.
                StartDate = DateTime.ParseExact(schedule["detection"]["start_date"].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                EndDate = DateTime.ParseExact(schedule["detection"]["end_date"].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                QuickSet = schedule["detection"]["quick_set"].ToString();
                NoLimit = (bool)schedule["detection"]["no_limit"];
                NoCombine = (bool)schedule["detection"]["no_combine"];

                EndpointQuery = schedule["endpoint"]["query"].ToString();
                // agent_info and software_installed are optional; a missing key leaves the flag
                // false instead of failing.
                EnableAgentInfo = (schedule["endpoint"]["agent_info"] != null) && (bool)schedule["endpoint"]["agent_info"];
                EnableSoftwareInstalled = (schedule["endpoint"]["software_installed"] != null) && (bool)schedule["endpoint"]["software_installed"];
                // The endpoint groups must be a JSON array that converts to strings. Its items
                // become GroupIds in the same order.
                string[] result = schedule["endpoint"]["groups"].ToObject<string[]>();
                GroupIds = new List<string>(result);

                //custom active configuration
                ConfigActiveText = schedule["active_config"]["active_text"].ToString();
                // BuildReportTable compares endpoint status labels against these texts exactly. A
                // mismatch in case or spacing leaves the Health colors and the active counts
                // unset.
                ConfigOfflineText = schedule["active_config"]["offline_text"].ToString();
                ConfigExpiredText = schedule["active_config"]["expired_text"].ToString();
                ConfigActiveHours = Convert.ToInt32(schedule["active_config"]["active_hours"].ToString());
                ConfigExpiredHours = Convert.ToInt32(schedule["active_config"]["expired_hours"].ToString());

                //custom kpis values
                KPIAAYellow = Convert.ToInt32(schedule["kpis"]["KPIAAYellow"].ToString());
                // Each KPI threshold is stored as text in the JSON and converted to an integer.
                // Text that isn't a valid integer throws and fails the method.
                KPIAARed = Convert.ToInt32(schedule["kpis"]["KPIAARed"].ToString());
                KPIPAYellow = Convert.ToInt32(schedule["kpis"]["KPIPAYellow"].ToString());
                KPIPARed = Convert.ToInt32(schedule["kpis"]["KPIPARed"].ToString());
                KPISNYellow = Convert.ToInt32(schedule["kpis"]["KPISNYellow"].ToString());
                KPISNRed = Convert.ToInt32(schedule["kpis"]["KPISNRed"].ToString());
                KPIRRYellow = Convert.ToInt32(schedule["kpis"]["KPIRRYellow"].ToString());
                KPIRRRed = Convert.ToInt32(schedule["kpis"]["KPIRRRed"].ToString());
                KPIBRYellow = Convert.ToInt32(schedule["kpis"]["KPIBRYellow"].ToString());
                KPIBRRed = Convert.ToInt32(schedule["kpis"]["KPIBRRed"].ToString());
                KPISAYellow = Convert.ToInt32(schedule["kpis"]["KPISAYellow"].ToString());
                KPISARed = Convert.ToInt32(schedule["kpis"]["KPISARed"].ToString());
                KPIIQYellow = Convert.ToInt32(schedule["kpis"]["KPIIQYellow"].ToString());
                KPIIQRed = Convert.ToInt32(schedule["kpis"]["KPIIQRed"].ToString());
                KPILUYellow = Convert.ToInt32(schedule["kpis"]["KPILUYellow"].ToString());
                KPILURed = Convert.ToInt32(schedule["kpis"]["KPILURed"].ToString());
                KPILEYellow = Convert.ToInt32(schedule["kpis"]["KPILEYellow"].ToString());
                KPILERed = Convert.ToInt32(schedule["kpis"]["KPILERed"].ToString());

                // Reaching this point means every required setting was read and converted.
                return true;
            }
            catch (Exception ex)
            {
                // Logs only the exception message, so the key that was missing or malformed may
                // not appear in the log.
                Log.Error("Error in retrieving JSON settings from registry: " + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
