/*
 * Collects threat detections for one account, either from a cached JSON file in the user's
 * documents folder or by paging through the management server's threats endpoint, and turns them
 * into report rows and summary tables. GetDetections sorts the records so that repeat detections
 * sit next to each other. It builds column headers from the first record, drops records past the
 * end date or outside the selected machines, and folds consecutive repeats into one row with a
 * count. Each kept row goes both into a string grid whose first row holds the headers and into a
 * DataTable with a leading integer count column. The DataTable then feeds BuildThreatDataTable and
 * BuildReportTable, whose first three returned strings are stored in the class's summary fields.
 * The method reads class state such as StartDate, EndDate, NoLimit, NoCombine, Machines, Groups
 * and Token, and calls ProcessQuickSet before it reads the period settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarvoVex.Service
{
    using ElriLin;
    using System.Data;
    using System.Threading;
    internal partial class ReportScheduler
    {
        /// <summary>
        /// Returns nothing; every result is written to class fields. Any exception is caught by the
        /// outer handler, logged, and ends the method, so some or all summary fields can keep the
        /// values they had before the call.
        /// </summary>
        public void GetDetections()
        {
            try
            {
                Log.Trace("Method GetDetections().");
                // Upper bound on how many records are fetched from the server; it also shrinks the
                // size of the last page requested.
                int GetsUntilXRecords = 3000000;
                string QueryPeriod = "";
                int TotalDetections = 0;
                ProcessQuickSet();
                // With NoLimit the request carries no since parameter and the report labels say no
                // period applies. Otherwise the start date goes into the query and the end date is
                // applied later, record by record.
                if (NoLimit)
                {
                    QueryPeriod = "";
                    ReportPeriod = "All Time";
                    StartDateString = "None";
                    EndDateString = "None";
                }
                else
                {
                    QueryPeriod = "&since=" + eHelper.ToUniversal(StartDate);
                    // ReportPeriod takes the QuickSet label only when a real choice was made and
                    // not the placeholder text; otherwise it keeps its current value.
                    if (QuickSet != "- Quick Set -") ReportPeriod = QuickSet;
                }
                string BatchString = "page_size=" + BatchRecords.ToString();
                string StartIndex = "&start_index=";
                bool gogo = true;
                // Offset sent as start_index; it advances by BatchRecords after each successful
                // page.
                int x = 0;
                int IteratorCount = 0;
                string URL = "";
                int TotalRecords = 0;
                int DetectionsColumnCount = 0;
                dynamic EndPointData = "";
                // Starts as an empty array so that each page can be merged into it.
                JArray Data = JArray.Parse("[]");
                // Keeps null-valued properties and ignores unknown members when a response is
                // deserialized.
                JsonSerializerSettings JSONSettings = new JsonSerializerSettings
                {
                    NullValueHandling =
                         NullValueHandling.Include,
                    MissingMemberHandling =
                         MissingMemberHandling.Ignore
                };
                RestClientInterface rest = new RestClientInterface();
                // Counts failed requests across the whole download; it is not reset after a
                // success.
                int errorcount = 0;
                Directory.CreateDirectory(Path.Combine(UserDocumentFolder, "Malwarebytes Reports")); // If folder doesn't exist, create it
                // One cache file per AccountName, so different accounts do not share cached data.
                string DetectionsData = Path.Combine(UserDocumentFolder, "Malwarebytes Reports", AccountName + @"_Detections.json");
                // The cached file is used as it stands. The since filter only reaches server
                // queries, while the later end-date and machine filters still apply to cached
                // records.
                if (File.Exists(DetectionsData)) // If Detections.json exists in the reports folder, re-use that data rather than calling the server endpoints
                {
                    using (StreamReader sr = File.OpenText(DetectionsData))
                    {
                        JsonSerializer readdata = new JsonSerializer();
                        // The cast requires the file to hold a JSON array; any other content
                        // throws and ends the method through the outer handler.
                        Data = (JArray)readdata.Deserialize(sr, typeof(JArray));
                        TotalRecords = Data.Count;
                    }
                    Log.Trace("Found and using the cached Detection data from " + DetectionsData);
                }
                else
                {
                    while (gogo)
                    {
                        // Example: with BatchRecords 1000, the second request asks for
                        // page_size=1000&start_index=1000, followed by the since parameter when a
                        // period is set.
                        URL = ManagementServer + "/api/v1/threats?" + BatchString + StartIndex + x.ToString() + QueryPeriod;
                        rest.EndPoint = URL;
                        rest.Method = HttpVerb.GET;
                        // The server has been known to timeout, if this happens, try again 10 times
                        try
                        {
                            // The response text is parsed dynamically, so a missing "threats" or
                            // "total_count" throws here and is handled as a failed attempt.
                            EndPointData = JsonConvert.DeserializeObject(rest.MakeRequest(Token).ToString(), JSONSettings);
                            IteratorCount = (int)EndPointData["threats"].Count;
                            TotalDetections = (int)EndPointData["total_count"];
                            // JArray.Merge uses its default array handling, which concatenates, so
                            // each page's threats are appended after the earlier ones.
                            Data.Merge(JArray.Parse(EndPointData["threats"].ToString()));
                            x = x + BatchRecords;
                            TotalRecords = TotalRecords + IteratorCount;
                            // total_count is used only in this progress message; the loop stops
                            // when a page comes back short or the cap is reached.
                            Log.Trace("Retrieving detections, " + TotalRecords.ToString() + " of " + TotalDetections.ToString());
                            //if enough records have been retrieved, stop.
                            if (IteratorCount < BatchRecords || TotalRecords >= GetsUntilXRecords) gogo = false;
                            // Shrinks the next page so the total lands exactly on the cap.
                            // Example: BatchRecords 1000 and 2,999,500 records fetched give
                            // page_size=500 for the next request.
                            if ((GetsUntilXRecords - TotalRecords) < BatchRecords)
                            {
                                BatchString = "page_size=" + (GetsUntilXRecords - TotalRecords).ToString();
                            }
                        }

                        catch (Exception ex)
                        {
                            // A failed attempt leaves x unchanged, so the same page is requested
                            // again after a ten second wait. On the tenth failure the method
                            // returns without writing a cache file or building any report data.
                            errorcount += 1;
                            Log.Trace("Error in while(gogo), " + ex.Message);
                            Log.Trace("Waiting for 10 secs, round " + errorcount.ToString());
                            System.Threading.Thread.Sleep(10000);
                            if (errorcount == 10)
                            {
                                Log.Trace("OK giving up");
                                return;
                            }
                        }
                    }
                    // The cache is written only when SaveDetectionsToDisk is set. Once written,
                    // the next run reads from it instead of the server until the file is removed.
                    if(SaveDetectionsToDisk) using (StreamWriter sw = File.CreateText(DetectionsData))
                    {
                        JsonSerializer writedata = new JsonSerializer();
                        writedata.Serialize(sw, Data);
                    }
                }
                // Aggregation compares each record only with the previous kept row, so this
                // ordering is what brings repeats together. Records are grouped by scan, then
                // threat, machine and url, with the parsed scan time as the last key.
                JArray SortedData = new JArray(                                                    // Sorting on multiple fields
                    from obj in Data                                                                    // Notice the order of the hierarchy of sorting
                    orderby obj["scan_id"], obj["threat_name"], obj["machine_name"], obj["url"],
                             eHelper.ParseDateTimeWebDetection((obj["scanned_at"].ToString()))
                    select obj);
                // With no records the method stops here and leaves the report fields untouched.
                if (SortedData.Count == 0)
                { return; }
                //build the headers from the first record so we don't have to go through the data multiple types
                var firstRecord = SortedData[0].ToObject<Dictionary<string, object>>();
                // get the headers and the data types
                List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
                // i is always equal to headers.Count, so every Insert acts as an append and the
                // headers keep the order in which they are found.
                int i = 0;
                // Aggregated field
                if (!NoCombine)
                {
                    // When combining is on, this column sits at index 0; the aggregation code
                    // writes its counts into column 0 of the grid.
                    headers.Insert(i, new KeyValuePair<string, string>("detections aggregated", "Integer")); // so we can aggregate the data
                    i++;
                }
                // Headers come only from the first sorted record. A field missing from that record
                // gets no column, and a later record that lacks a header's field yields the text
                // "null".
                for (int s = 0; s < firstRecord.Count; s++)
                {
                    var item = firstRecord.ElementAt(s);
                    string datatype = "String";
                    datatype = eHelper.GetDataType(item); // We need to determine the datatype of each column, we may want to list this to see all of the headers as well
                    // Object values are flattened into dotted headers up to three keys deep. For
                    // example {"a":{"b":1,"c":{"d":2}}} gives "a.b" and "a.c.d". A value at the
                    // third level is taken whole, even if it is itself an object.
                    if (datatype == "Object")
                    {
                        foreach (KeyValuePair<string, object> item2 in ((JObject)item.Value).ToObject<Dictionary<string, object>>())
                        {
                            datatype = eHelper.GetDataType(item2);
                            if (datatype == "Object")
                            {
                                foreach (KeyValuePair<string, object> item3 in ((JObject)item2.Value).ToObject<Dictionary<string, object>>())
                                {
                                    datatype = eHelper.GetDataType(item3);
                                    headers.Insert(i, new KeyValuePair<string, string>(item.Key + "." + item2.Key + "." + item3.Key, datatype));
                                    i++;
                                }
                            }
                            else
                            {
                                headers.Insert(i, new KeyValuePair<string, string>(item.Key + "." + item2.Key, datatype));
                                i++;
                            }
                        }
                    }
                    else if (item.Key == "port")
                    {
                        // The port column is always typed Integer, whatever type the first record
                        // shows.
                        headers.Insert(i, new KeyValuePair<string, string>(item.Key, "Integer"));
                        i++;
                    }
                    else if (item.Key == "path")
                    {
                        // A synthetic file_name column follows path; its value is derived from the
                        // record's path and type when rows are built.
                        headers.Insert(i, new KeyValuePair<string, string>(item.Key, "String"));
                        i++;
                        headers.Insert(i, new KeyValuePair<string, string>("file_name", "String"));
                        i++;
                    }
                    else if (item.Key == "group_id")
                    {
                        // group_id appears only when Globals.ConfigIds is set, but both group name
                        // columns are always added and are filled from Groups later.
                        if (Globals.ConfigIds)
                        {
                            headers.Insert(i, new KeyValuePair<string, string>(item.Key, datatype));
                            i++;
                        }

                        headers.Insert(i, new KeyValuePair<string, string>("group_name", "String"));
                        i++;
                        headers.Insert(i, new KeyValuePair<string, string>("group_name_level_1", "String"));
                        i++;
                    }
                    else
                    {
                        // Without ConfigIds, any other top-level key ending in "id", in any letter
                        // case, is dropped. For example machine_id and scan_id get no column,
                        // while object-valued fields are never dropped this way.
                        if (!Globals.ConfigIds && (item.Key.ToLower().EndsWith("id"))) continue;
                        headers.Insert(i, new KeyValuePair<string, string>(item.Key, datatype));
                        i++;
                    }
                }
                DetectionsColumnCount = headers.Count;
                // Row 0 holds the header names. Each kept record fills one row below it, so
                // TotalRecords + 1 rows is enough even when nothing is aggregated.
                string[,] detData = new string[TotalRecords + 1, DetectionsColumnCount];
                DataTable dt = new DataTable();
                dynamic val = "";
                int reportCount = 0;
                int NestedItemCount = 0;
                TextInfo myTI = new System.Globalization.CultureInfo("en-US", false).TextInfo;
                // Because countx is column 0, the value for header f goes into DataTable column f
                // + 1.
                dt.Columns.Add("countx", typeof(int)); // We need a column to hold a count in, this is added to each record before they're added into the Excel spreadsheet
                for (int s = 0; s < headers.Count; s++) // Define the columns for the header row
                {
                    detData[0, s] = headers[s].Key;
                    // last_seen_hours is stored as an int column so the DataTable holds it as a
                    // number instead of text.
                    if (headers[s].Key == "last_seen_hours")
                    {
                        dt.Columns.Add(headers[s].Key, typeof(int));
                    }
                    else
                    {
                        dt.Columns.Add(headers[s].Key);
                    }
                }
                string RecordGroupID = "";
                string RecordGroupName = "";
                DateTime RecordDate;

                // The end bound is the last second of EndDate's day in local time, converted to
                // UTC so that it matches how reported_at is compared.
                DateTime endDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, 23, 59, 59);
                DateTime endDateInUTC = TimeZoneInfo.ConvertTimeToUtc(endDate);
                // From here IteratorCount counts kept rows, not fetched records.
                IteratorCount = 0;

                //stuff for the aggregated record
                string dtType = "";
                // These values, together with the prev* values below, drive the two rules that
                // combine repeat detections.
                string dtPath = "";
                string scanID = "";
                string threatName = "";
                string scannedAt = "";
                string recordPath = "";
                string url = "";
                string machineName = "";
                string prevScanIDAggregate = "";
                string prevThreatNameAggregate = "";
                string prevScannedAtAggregate = "";
                string prevPathAggregate = "";
                string prevURLAggregate = "";
                string prevMachineNameAggregate = "";

                // Column positions for type, path, file_name, port, id and detection_id. They stay
                // -1 until a new row has been built from headers that contain those columns, and
                // the aggregation branches write into them.
                int iType = -1;
                int iPath = -1;
                int iFileName = -1;
                int iPort = -1;

                int iId = -1;
                int iDetectionId = -1;

                // Run lengths for the two aggregation rules; each starts at 1 for the row that
                // opens a run.
                int aggregateCount = 1;
                int aggregateCount2 = 1;

                for (int i2 = 0; i2 < TotalRecords; i2++)
                {
                    // Every record must carry these keys. A missing one makes ToString fail, and
                    // the outer handler then ends the method.
                    RecordGroupID = SortedData[i2]["group_id"].ToString();
                    // reported_at is parsed with the current culture's rules and compared against
                    // the UTC end bound.
                    RecordDate = System.DateTime.Parse(SortedData[i2]["reported_at"].ToString());
                    dtType = SortedData[i2]["type"].ToString();
                    dtPath = SortedData[i2]["path"].ToString();
                    scanID = SortedData[i2]["scan_id"].ToString();
                    threatName = SortedData[i2]["threat_name"].ToString();
                    scannedAt = eHelper.ParseDateTimeWebDetection(SortedData[i2]["scanned_at"].ToString());
                    recordPath = SortedData[i2]["path"].ToString();
                    url = SortedData[i2]["url"].ToString();
                    machineName = SortedData[i2]["machine_name"].ToString();

                    // Exclude out of scope records, minor performance overhead
                    if (!NoLimit)
                    {
                        // Records reported after the end of the last day are skipped and take no
                        // row.
                        if (RecordDate > endDateInUTC) { continue; }
                    }
                    if (Machines.Count > 0)
                    {
                        // A non-empty Machines dictionary acts as a filter keyed by machine_id;
                        // when it is empty, every machine is kept.
                        if (!Machines.ContainsKey(SortedData[i2]["machine_id"].ToString())) { continue; }
                    }
                    // Combine records that are repeat detections
                    if (scanID == prevScanIDAggregate && threatName == prevThreatNameAggregate && scanID != "00000000-0000-0000-0000-000000000000" && !NoCombine)
                    {
                        // Same scan_id and threat_name as the last kept row, with a scan_id other
                        // than the all-zero GUID. Example: three such records in a row become one
                        // row with countx 3 and "Aggregated (3)" in its type, path, file_name and,
                        // with ConfigIds, id columns.
                        aggregateCount = aggregateCount + 1;
                        detData[IteratorCount, iType] = "Aggregated (" + aggregateCount.ToString() + ")";
                        detData[IteratorCount, iPath] = "Aggregated (" + aggregateCount.ToString() + ")";
                        detData[IteratorCount, iFileName] = "Aggregated (" + aggregateCount.ToString() + ")";
                        if (Globals.ConfigIds)
                        {
                            detData[IteratorCount, iId] = "Aggregated (" + aggregateCount.ToString() + ")";
                            detData[IteratorCount, iDetectionId] = "Aggregated (" + aggregateCount.ToString() + ")";
                        }
                        // After IteratorCount++ the last kept row sits at grid index IteratorCount
                        // and DataTable index IteratorCount - 1, so both updates target that row.
                        detData[IteratorCount, 0] = aggregateCount.ToString();
                        dt.Rows[IteratorCount - 1]["countx"] = aggregateCount;
                    }
                    else
                    {
                        aggregateCount = 1;
                        // Second rule, used only for records with the all-zero GUID scan_id: the
                        // parsed scan time, threat_name and url must all match the last kept row,
                        // and the count goes into the path and port columns instead.
                        if (scannedAt == prevScannedAtAggregate && threatName == prevThreatNameAggregate && url == prevURLAggregate && scanID == "00000000-0000-0000-0000-000000000000" && !NoCombine)
                        {
                            aggregateCount2 += 1;
                            detData[IteratorCount, iPath] = "Aggregated (" + aggregateCount2.ToString() + ")";
                            detData[IteratorCount, iPort] = "Aggregated (" + aggregateCount2.ToString() + ")";
                            if (Globals.ConfigIds)
                            {
                                detData[IteratorCount, iId] = "Aggregated (" + aggregateCount2.ToString() + ")";
                                detData[IteratorCount, iDetectionId] = "Aggregated (" + aggregateCount2.ToString() + ")";
                            }
                            detData[IteratorCount, 0] = aggregateCount2.ToString();
                            dt.Rows[IteratorCount - 1]["countx"] = aggregateCount2;
                        }
                        else
                        {
                            aggregateCount2 = 1;
                            // No rule matched, so this record opens a new row and both run
                            // counters restart at 1.
                            DataRow row = dt.NewRow();
                            for (int f = 0; f < headers.Count; f++)
                            {
                                // The header is split back into its keys so that nested values can
                                // be looked up level by level.
                                var headerTypes = headers[f].Key.Split('.'); // This is for nested headers for example;  machine_policy.version
                                NestedItemCount = headerTypes.Length;
                                string headerRoot = headerTypes[0];
                                string headingSub1 = NestedItemCount > 1 ? headerTypes[1] : "";
                                string headingSub2 = NestedItemCount > 2 ? headerTypes[2] : "";
                                string headingSub3 = NestedItemCount > 3 ? headerTypes[3] : "";
                                if (headerTypes.Length == 1)
                                {
                                    // A JToken lookup of an absent key returns null, which is
                                    // stored as the text "null". This always happens for the
                                    // synthetic file_name and group name headers, whose values are
                                    // filled by the switch below.
                                    val = SortedData[i2][headerRoot] == null ? "null" : SortedData[i2][headerRoot].ToString();
                                }
                                else if (headerTypes.Length == 2)
                                {
                                    val = SortedData[i2][headerRoot][headingSub1] == null ? "null" : SortedData[i2][headerRoot][headingSub1].ToString();
                                }
                                else if (headerTypes.Length == 3)
                                {
                                    val = SortedData[i2][headerRoot][headingSub1][headingSub2] == null ? "null" : SortedData[i2][headerRoot][headingSub1][headingSub2].ToString();
                                }
                                else if (headerTypes.Length == 4)
                                {
                                    val = SortedData[i2][headerRoot][headingSub1][headingSub2][headingSub3] == null ? "null" : SortedData[i2][headerRoot][headingSub1][headingSub2][headingSub3].ToString();
                                }
                                switch (headerRoot)
                                {
                                    case "detections aggregated":// This the aggregation column plus we need to initialize it
                                        val = "1";
                                        break;
                                    case "category":
                                        // Three category codes are replaced with readable words;
                                        // any other value passes through unchanged.
                                        switch ((string)val)
                                        {
                                            case "ae":
                                                val = "Exploit";
                                                break;
                                            case "arw":
                                                val = "Ransomware";
                                                break;
                                            case "mwac":
                                                val = "Website";
                                                break;
                                        }
                                        break;
                                    case "type":  // Detection type could be "File" and "Process", where file has the filename and Path as the full path of the file. 
                                                  // Wherease if the detection is a Draberia Anti-Ransomware or Anti-Exploit  type, the Path is the name of the calling process.
                                                  // The type == "Process" is likely an Exploit Mitigation Module / AntiRansomware detection and the path is the caller process - lets supply the filename.
                                        if (val != "")
                                        {
                                            // The type value is parsed as JSON array text and only
                                            // its first element is kept, in title case. For
                                            // example ["file","process"] becomes "File".
                                            val = myTI.ToTitleCase(JArray.Parse(val)[0].ToString());
                                        }
                                        else val = "";
                                        // Recording each column index on every new row keeps the
                                        // aggregation branches pointed at the right cells for the
                                        // rows that follow.
                                        iType = f;
                                        break;
                                    case "path":
                                        iPath = f;
                                        break;
                                    case "port":
                                        iPort = f;
                                        break;
                                    case "id":
                                        iId = f;
                                        break;
                                    case "detection_id":
                                        iDetectionId = f;
                                        break;
                                    case "status":
                                        // Title case, for example "quarantined" becomes
                                        // "Quarantined".
                                        val = myTI.ToTitleCase(val);
                                        break;
                                    case "file_name":
                                        try
                                        {
                                            iFileName = f;
                                            // Only when the type text contains "file" is the name
                                            // taken from the path, for example C:\Temp\a.exe gives
                                            // a.exe. An empty path or a non-file type gives a
                                            // single space.
                                            if (dtType.ToLower().Contains("file"))
                                                val = dtPath == "" ? " " : Path.GetFileName(dtPath);
                                            else
                                                val = " ";
                                        }
                                        catch
                                        {
                                            // If Path.GetFileName throws on the path text, the
                                            // cell falls back to a single space.
                                            val = " ";
                                        }

                                        break;
                                    case "reported_at":
                                        val = eHelper.ParseDateTime(val);
                                        break;
                                    case "scanned_at":
                                        val = eHelper.ParseDateTime(val);
                                        // Keeps the position of the scanned_at column.
                                        reportCount = f;
                                        break;
                                    case "scanned_at_local":
                                        // Stored as an OLE Automation date number, a day count
                                        // with the time of day as its fraction, in text form.
                                        val = DateTime.Parse(val).ToOADate().ToString();
                                        break;
                                    case "group_name":
                                        // The group name is the Text of the first entry in Groups
                                        // whose Value equals the record's group_id. If none
                                        // matches, val stays "null", and that text is also carried
                                        // into the next column.
                                        for (int g = 0; g < Groups.Count; g++) { if (Groups[g].Value == RecordGroupID) { val = Groups[g].Text; break; } }
                                        RecordGroupName = val.ToString();
                                        break;
                                    case "group_name_level_1":
                                        // Relies on group_name coming just before this column in
                                        // the header order. Example: "Sales >> East" gives
                                        // "Sales"; a name without the separator is used whole.
                                        if (RecordGroupName.Contains(">>"))
                                        {
                                            val = RecordGroupName.Substring(0, RecordGroupName.IndexOf(" >> "));
                                        }
                                        else
                                        {
                                            val = RecordGroupName;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                // Grid data rows are offset by one to leave row 0 for the headers.
                                detData[IteratorCount + 1, f] = val;
                                row[f + 1] = val;
                            }
                            // Every new row starts with a count of 1; the aggregation branches
                            // raise it when repeats follow.
                            row[0] = "1";
                            dt.Rows.Add(row);
                            // The previous values change only when a new row is created, so
                            // repeats are always compared with the row that opened the run.
                            prevScanIDAggregate = SortedData[i2]["scan_id"].ToString();
                            prevThreatNameAggregate = SortedData[i2]["threat_name"].ToString();
                            prevScannedAtAggregate = eHelper.ParseDateTimeWebDetection(SortedData[i2]["scanned_at"].ToString());
                            prevPathAggregate = SortedData[i2]["path"].ToString();
                            prevURLAggregate = SortedData[i2]["url"].ToString();
                            prevMachineNameAggregate = SortedData[i2]["machine_name"].ToString();
                            IteratorCount++;
                        }
                    }
                }
                TotalRecords = IteratorCount; // Resetting to the real number of records added for the the detections, some aggregation may have happened
                // TotalThreats reports the rows kept after filtering and aggregation, not the
                // number of records fetched.
                TotalThreats = IteratorCount;

                // With no kept rows, the summary tables are not built and their fields keep their
                // earlier values.
                if (TotalRecords > 0)
                {
                    List<string> dataReturn = new List<string> { };
                    // Each builder returns a list whose first three strings are copied into a
                    // field triple; the later calls group the same DataTable by category, threat
                    // name, group name and machine name.
                    dataReturn = BuildThreatDataTable(dt, "status");
                    ThreatCategories = dataReturn[0];
                    ThreatCategoriesLabel = dataReturn[1];
                    ThreatCategoriesValue = dataReturn[2];
                    dataReturn = BuildReportTable(dt, "category", "Category", "Detection Count", null);
                    ThreatCategories = dataReturn[0];
                    ThreatCategoriesLabel = dataReturn[1];
                    ThreatCategoriesValue = dataReturn[2];
                    dataReturn = BuildReportTable(dt, "threat_name", "Threat Name", "Detection Count", null);
                    InfectedFiles = dataReturn[0];
                    InfectedFilesLabel = dataReturn[1];
                    InfectedFilesValue = dataReturn[2];
                    dataReturn = BuildReportTable(dt, "group_name", "Group Name", "Detection Count", null);
                    MostAtRiskGroups = dataReturn[0];
                    MostAtRiskGroupsLabel = dataReturn[1];
                    MostAtRiskGroupsValue = dataReturn[2];
                    dataReturn = BuildReportTable(dt, "machine_name", "Machine Name", "Detection Count", null);
                    MostAtRiskEndpoints = dataReturn[0];
                    MostAtRiskEndpointsLabel = dataReturn[1];
                    MostAtRiskEndpointsValue = dataReturn[2];
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the method ends without rethrowing, so callers
                // cannot tell a failure from a successful run.
                Log.Trace("Error in GetDetections(), " + ex.Message );
            }
        }
    }
}
