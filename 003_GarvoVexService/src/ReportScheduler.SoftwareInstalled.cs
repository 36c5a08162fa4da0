/*
 * Walks every entry in Machines, asks the management server over REST for that machine's asset
 * information, and keeps each installed product that the exclusion helper lets through, tagged
 * with the machine's name and operating system. The kept entries are joined by hand into one JSON
 * array, and the array's first entry decides the column list, with nested objects flattened to
 * dotted names. Each entry then becomes a row in a DataTable that has a leading count column. That
 * table goes to BuildReportTable once for each operating system found, which fills the
 * top-application fields. A failure for one machine skips only that machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Text;
using ElriLin;
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NReco.PivotData;
using DraberiaExcelAddin;

namespace GarvoVex.Service
{
    partial class ReportScheduler
    {
        /// <summary>
        /// Collects the software installed on each agent
        /// </summary>
        public void GetSoftwareInstalled()
        {
            // Errors outside the per-machine loop end the method here; only the exception message
            // is logged, and the report fields keep their earlier values.
            try
            {
                // JSON array built by hand
                StringBuilder sb = new StringBuilder("[");
                dynamic softwareList = "";
                // totalSoft is the sum of each machine's kept entries; it sizes the grid and
                // bounds the row loop, so it must match the merged array's length.
                int r = 0, c = 0, totalSoft = 0, pct = 0;
                // Progress is logged only when i is a multiple of 20, that is at i = 0, 20, 40 and
                // so on.
                int step = 20;

                // The exclusion list is prepared before the loop because ExcludeSoftware is
                // consulted for every product.
                globalEHelper.InitiazeExcludedSoftware();
                // Get all agents to use to request the full agent information
                string[] machineIDs = Machines.Keys.ToArray();
                int max = Machines.Count;
                dynamic machineInfo = "";

                // Settings for converting data later into JSON object
                var jsonSettings = new JsonSerializerSettings();
                jsonSettings.NullValueHandling = NullValueHandling.Include;
                jsonSettings.MissingMemberHandling = MissingMemberHandling.Ignore;

                // Prepare to make REST calls to the management server
                RestClientInterface rest = new RestClientInterface();
                JArray installedSoftware = new JArray();
                string curCompName = "";

                // Index i pairs Key i of Machines (the ID in the URL) with Value i, where element
                // 0 is the computer name and element 1 is the operating system.
                for (int i = 0; i < max; i++)
                {
                    // The empty catch means any request, parse or missing-field error drops this
                    // machine silently, including its progress log line.
                    try
                    {
                        // Get the computer name for this machine to add to the JSON report
                        curCompName = Machines.Values.ElementAt(i)?[0].ToString();

                        // Execute API call to retrieve agent software installed
                        rest.EndPoint = ManagementServer + "/api/v1/machines/" + Machines.Keys.ElementAt(i) + "/asset_info";
                        rest.Method = HttpVerb.GET;
                        string json = rest.MakeRequest(Token).ToString();

                        machineInfo = JsonConvert.DeserializeObject(json, jsonSettings);
                        // Responses shorter than four characters, such as "[]" or "{}", or the
                        // literal text shown, count as no data.
                        if (json.Length < 4 || json == "no asset information") continue;

                        // asset_info is turned into text and parsed again so it can be indexed as
                        // a JObject.
                        JObject asset = JObject.Parse(machineInfo.asset_info.ToString());
                        if (asset["software_installed"] == null || (asset["software_installed"].ToString() == "")) continue;

                        JArray software = JArray.Parse(asset["software_installed"].ToString());
                        string softwareName = "";
                        // Iterating backward lets Remove() drop entry j without shifting the
                        // entries still to be visited; removing index 5 of 8 leaves indices 0 to 4
                        // unchanged.
                        for (int j = software.Count; j-- > 0;)
                        {
                            // An entry without "product" throws, and through the empty catch the
                            // whole machine is skipped.
                            softwareName = software[j]["product"].ToString();
                            if (globalEHelper.ExcludeSoftware(softwareName))
                            {
                                // Skip software we are filtering out of reports
                                software[j].Remove();
                                continue;
                            }
                            else
                            {
                                // Otherwise add the machine information to the blob
                                JProperty nm = new JProperty("computer_name", Machines.Values.ElementAt(i) == null ? "N/A" : curCompName);
                                JProperty os = new JProperty("operating_system", Machines.Values.ElementAt(i) == null ? "N/A" : Machines.Values.ElementAt(i)[1]);
                                ((JObject)software[j]).AddFirst(os);
                                ((JObject)software[j]).AddFirst(nm);
                            }
                        }

                        json = software.ToString();
                        // Reparsed as dynamic so Count and indexing can be used.
                        softwareList = JsonConvert.DeserializeObject(json, jsonSettings);

                        // Tally total softwares installed across all machines
                        r = softwareList.Count;
                        totalSoft = totalSoft + r;

                        // A machine whose products were all excluded adds nothing to the builder.
                        if (softwareList.Count > 0) // only include non-empty arrays
                        {
                            // The brackets and trailing line break of the indented array text are
                            // stripped, leaving comma-separated objects, and a trailing comma is
                            // added; "[\r\n {a},\r\n {b}\r\n]" becomes "\r\n {a},\r\n {b},".
                            sb.Append(software.ToString().TrimStart(new Char[] { '[' }).TrimEnd(new Char[] { ']', '\r', '\n' }) + ",");
                        }
                        // Have an update every so many records
                        if ((i % step) == 0)
                        {
                            // For example, i = 40 and max = 200 give 4000 / 200 = 20%; the first
                            // line always reports 0%.
                            pct = (int)Math.Round((double)(100 * i) / max);
                            Log.Trace("Collecting software installed from " + i.ToString("N0") + " of " + max.ToString("N0") + " machines (" + pct.ToString() + "%)...");
                        }
                    }
                    catch { }
                }

                var softwares = new JValue((machineInfo as JObject)?["asset_info"]?.ToString());
                // The last machine's trailing comma is removed; if no machine contributed, the
                // text stays "[" and becomes "[]".
                if (sb.ToString().EndsWith(",")) sb.Length--;

                softwareList = JsonConvert.DeserializeObject(sb.Append("]").ToString(), jsonSettings);
                // The builder already ends with "]" from the previous line, so the same text is
                // parsed again as a JArray to test for emptiness and to read the first entry.
                JArray allSoftware = JArray.Parse(sb.ToString());

                // Exit if no data retrieved
                if (allSoftware.Count == 0) return;

                // Creates a Data Table for use with Pivot Data Tables
                Dictionary<string, object> result = allSoftware[0].ToObject<Dictionary<string, object>>();
                // Columns come only from the first entry's keys, so a key found only in later
                // entries gets no column.
                List<KeyValuePair<string, string>> Cols = new List<KeyValuePair<string, string>>();
                // colcnter always equals Cols.Count, so each Insert appends at the end.
                int colcnter = 0;

                string currentType = "String";
                for (var i = 0; i < result.Count; i++)
                {
                    KeyValuePair<string, object> item = result.ElementAt(i);

                    currentType = "String";
                    currentType = eHelper.GetDataType(item);
                    if (currentType == "Object")
                    {
                        // A nested object becomes dotted keys such as "a.b", and one more level
                        // gives "a.b.c"; the third level is not descended further.
                        foreach (var row2 in ((JObject)item.Value).ToObject<Dictionary<string, object>>())
                        {
                            currentType = eHelper.GetDataType(row2);
                            if (currentType == "Object")
                            {
                                foreach (var row3 in ((JObject)row2.Value).ToObject<Dictionary<string, object>>())
                                {
                                    currentType = eHelper.GetDataType(row3);
                                    Cols.Insert(colcnter, new KeyValuePair<string, string>(item.Key + "." + row2.Key + "." + row3.Key, currentType));
                                    colcnter++;
                                }
                            }
                            else
                            {
                                Cols.Insert(colcnter, new KeyValuePair<string, string>(item.Key + "." + row2.Key, currentType));
                                colcnter++;
                            }
                        }
                    }
                    else if (item.Key == "computer_name")
                    {
                        Cols.Insert(colcnter, new KeyValuePair<string, string>("computer_name", "Reference"));
                        colcnter++;
                    }
                    else if (item.Key == "operating_system")
                    {
                        Cols.Insert(colcnter, new KeyValuePair<string, string>("operating_system", "Reference"));
                        colcnter++;
                    }
                    else if (item.Key == "version")
                    {
                        Cols.Insert(colcnter, new KeyValuePair<string, string>(item.Key, currentType));
                        colcnter++;
                        // product_version is a computed column with no JSON source; the row loop
                        // builds it from product and version, which must come earlier in the
                        // column order.
                        Cols.Insert(colcnter, new KeyValuePair<string, string>("product_version", "Reference"));
                        colcnter++;
                    }
                    else
                    {
                        // When Globals.ConfigIds is false, top-level keys ending in "id" in any
                        // case, such as "product_id", get no column; nested keys are not checked.
                        if (!Globals.ConfigIds && item.Key.ToLower().EndsWith("id")) continue;
                        Cols.Insert(colcnter, new KeyValuePair<string, string>(item.Key, currentType));
                        colcnter++;
                    }
                }
                c = Cols.Count;

                // Two dimensional array for pivot table
                string[,] myArray = new string[totalSoft + 1, c];

                // Pivot data table to retrieve stats
                DataTable source_table = new DataTable();
                dynamic value = "";
                string productName = "", productVersion = "";

                string[] temp;
                string label = "", p1 = "", p2 = "", p3 = "";
                int numParts = 0;

                TextInfo myTI = new System.Globalization.CultureInfo("en-US", false).TextInfo;

                // Fill in the groups dictionary
                Groups = FillGroups();

                // countx takes index 0, so data column i is stored at i + 1.
                source_table.Columns.Add("countx", typeof(int));
                for (int i = 0; i < Cols.Count; i++)
                {
                    myArray[0, i] = Cols[i].Key;
                    source_table.Columns.Add(Cols[i].Key);
                }

                //------------------------------------------------------------
                // Add grid data rows
                for (int j = 0; j < totalSoft; j++)
                {
                    productName = "";
                    productVersion = "";
                    DataRow dr = source_table.NewRow();

                    for (int i = 0; i < Cols.Count; i++)
                    {
                        // The dotted name is split into a path into the entry; for example "a.b"
                        // reads entry["a"]["b"].
                        temp = Cols[i].Key.Split('.');
                        numParts = temp.Length;
                        label = temp[0];
                        p1 = numParts > 1 ? temp[1] : "";
                        p2 = numParts > 2 ? temp[2] : "";
                        p3 = numParts > 3 ? temp[3] : "";

                        switch (temp.Length)
                        {
                            case 1:
                                value = softwareList[j][label] == null ? "null" : softwareList[j][label].ToString();
                                break;
                            case 2:
                                value = softwareList[j][label][p1] == null ? "null" : softwareList[j][label][p1].ToString();
                                break;
                            case 3:
                                value = softwareList[j][label][p1][p2] == null ? "null" : softwareList[j][label][p1][p2].ToString();
                                break;
                            case 4:
                                value = softwareList[j][label][p1][p2][p3] == null ? "null" : softwareList[j][label][p1][p2][p3].ToString();
                                break;
                        } // end switch
                        switch (label)
                        {
                            // product and version are captured as columns are read left to right,
                            // so they are ready when product_version is reached.
                            case "product":
                                productName = value;
                                break;
                            case "version":
                                productVersion = value;
                                break;
                            case "product_version":
                                // For example, product "Editor" and version "2.1" give "Editor -
                                // 2.1".
                                value = productName + " - " + productVersion;
                                break;
                            case "operating_system":
                                // Record which operating systems were found in the tally
                                if (value.ToString().ToLower() == "macos")
                                    MacEndpoints = true;
                                else if (value.ToString().ToLower() == "windows")
                                    WindowsEndpoints = true;

                                break;
                            case "installed_date":
                                // Empty, null or "null" dates become an empty string; anything
                                // else goes through ParseDateTime.
                                value = (value == "" || value == null || value.ToLower() == "null") ? "" : eHelper.ParseDateTime(value);
                                break;
                        }

                        myArray[j + 1, i] = value;
                        // Offset by one because column 0 is countx.
                        dr[(i + 1)] = value;
                    } // end for

                    // Each row counts as one; the string "1" is converted by the integer column.
                    dr[0] = "1";
                    source_table.Rows.Add(dr);
                }

                // Build reports once we load the source table
                if (softwareList.Count > 0)
                {
                    List<string> bt = new List<string>();
                    if (WindowsEndpoints)
                    {
                        // BuildReportTable's result is read at positions 0 to 2 as the table, its
                        // label and its value, so it must return at least three entries.
                        bt = BuildReportTable(source_table, "Product", "Product (Windows)", "Product Count", "WINDOWS");
                        TopApplications = bt[0];
                        TopApplicationsLabel = bt[1];
                        TopApplicationsValue = bt[2];
                    }
                    if (MacEndpoints)
                    {
                        bt = BuildReportTable(source_table, "Product", "Product (macOS)", "Product Count", "MACOS");
                        TopApplicationsMac = bt[0];
                        TopApplicationsMacLabel = bt[1];
                        TopApplicationsMacValue = bt[2];
                    }
                } // end if check for software installed
            }
            catch (Exception e)
            {
                Log.Error("Error in GetAgentInfo(), " + e.Message);
            }
        }
    }
}
