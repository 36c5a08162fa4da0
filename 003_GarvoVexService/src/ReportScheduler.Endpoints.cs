/*
 * Fetches endpoint records from the management server for every configured group, page by page,
 * and merges them into one JSON array. It then builds a column schema from the first record,
 * flattening nested objects into dotted names and adding derived columns. Each record fills a
 * DataTable row and a string grid, and its id and details go into the shared `Machines` and
 * `MachineIds` fields. `BuildReportTable` then turns the table into summary fields. The order
 * matters: the schema needs the paging to finish first, and the derived columns rely on the values
 * read just before them in the same row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Common.Logging;
using ElriLin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarvoVex.Service
{
    internal partial class ReportScheduler
    {
        public void GetEndpoints()
        {
            try
            {
                // Both collections are replaced on every call, so they hold only this run's
                // endpoints, and they stay empty if the method returns early.
                Machines = new Dictionary<string, List<string>>();
                MachineIds = new List<string>();

                // Retrieves the endpoints from a group (group_id) as specified in config
                // This method uses pagination
                // The results are stored in a DataTable then saved in an array
                // Endpoint names are added to a global dictionary

                string query_group = "&group_id=";
                // Page size comes from `BatchRecords`; with `BatchRecords` = 100 each request asks
                // for at most 100 endpoints.
                string query_page = "page_size=" + BatchRecords.ToString();
                string query_rest = "&start_index=";

                bool more_endpoints = true;
                int batch_size = 0;
                int count_endpoints_group = 0;

                string endpoint = "";
                int total_count = 0;
                int column_count = 0;

                string key = "";
                string child = "";
                string grandchild = "";

                string group_name = "";
                string last_seen_text = "";
                string created_at = "";
                string endpoint_id = "";
                string group_id = "";
                // 999 is the fallback hour count when the last check-in time cannot be parsed.
                double hours_from_last_checkin = 999;
                DateTime last_seen_at;

                // Collects the records of every page of every group into one array.
                var machine_records = JArray.Parse("[]");
                // Keeps null JSON members and skips unknown members when the response is
                // deserialized.
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                RestClientInterface iRestClient = new RestClientInterface();

                // Counts failed requests across all groups and pages of this call; a success does
                // not reset it, so the tenth failure overall ends the method.
                int retries = 0;

                // Loops per every Group 
                for (int j = 0; j < GroupIds.Count; j++)
                {
                    // Paging restarts for each group id in `GroupIds`.
                    query_group = "&group_id=" + GroupIds[j];

                    more_endpoints = true;
                    // `batch_size` is the `start_index` sent to the server, so each group starts
                    // at offset 0.
                    batch_size = 0;
                    column_count = 0;
                    query_page = "&page_size=" + BatchRecords.ToString();
                    while (more_endpoints)
                    {
                        // With `BatchRecords` = 100 the third request for group G ends in
                        // "&page_size=100&start_index=200&group_id=G", appended to the server and
                        // query base.
                        endpoint = ManagementServer + EndpointQuery + query_page
                            + query_rest + batch_size.ToString() + query_group;

                        iRestClient.EndPoint = endpoint; ;
                        iRestClient.Method = HttpVerb.GET;

                        try
                        {  /// Retrieves the endpoints and converts to JSON
                            // The request is sent with the current `Token`; any failure, including
                            // an authorization error, lands in the catch below.
                            var response = iRestClient.MakeRequest(Token).ToString();

                            dynamic response_data = JsonConvert.DeserializeObject(response, settings);


                            // `column_count` here is the number of machines on this page, not a
                            // column count; `total_count` is the server's total and is only
                            // logged.
                            column_count = (int)response_data["machines"].Count;
                            total_count = (int)response_data["total_count"];
                            // `JArray.Merge` with default settings concatenates, so this page's
                            // machines are appended to the earlier ones.
                            machine_records.Merge(JArray.Parse(response_data["machines"].ToString()));


                            // Global vars
                            batch_size = batch_size + BatchRecords;
                            // This running count is not reset between groups, so it ends as the
                            // number of records in `machine_records`.
                            count_endpoints_group = count_endpoints_group + column_count;
                            Log.Trace("Retrieving endpoints, " + count_endpoints_group.ToString() + " of " + total_count.ToString());

                            // A short page ends paging for this group. With 250 endpoints and
                            // `BatchRecords` = 100 the pages hold 100, 100 and 50, and paging
                            // stops after the third; with exactly 200 a fourth request returns 0
                            // and stops it.
                            if (column_count < BatchRecords) more_endpoints = false;

                            // When fewer than `BatchRecords` records have been fetched so far, the
                            // page size for any later request becomes that count, written without
                            // the leading ampersand.
                            if (count_endpoints_group < BatchRecords)
                            {
                                // This applies only when the seed value is greater than the total count of endpoints
                                query_page = "page_size=" + count_endpoints_group.ToString();
                            }
                        }

                        catch (Exception ex)
                        {
                            // `batch_size` is not advanced on failure, so the same page is
                            // requested again after the pause.
                            retries = retries + 1;
                            Log.Trace("Error in GetEndpoints(), " + ex.Message);

                            // In some cases we get a 401 error, a new sleep timer is needed to allow the re-authentication to pass
                            Log.Trace("Waiting for 10 secs, round " + retries.ToString());
                            Thread.Sleep(10000);   // Sleeps for 10 secs

                            // On the tenth failure the method returns before any table is built,
                            // leaving `Machines` and `MachineIds` empty.
                            if (retries == 10)
                            {
                                Log.Trace("OK giving up");
                                return;
                            }

                        }
                    }

                    // Set after each group from the running count, so after the loop it holds the
                    // total over all groups.
                    TotalEndpoints = count_endpoints_group;
                }

                // Checks if no endpoints were found
                if (machine_records.Count == 0)
                {
                    // Leaves all summary fields unchanged from earlier runs.
                    return; // No endpoints found
                }

                // The schema comes from the first record alone, in its key order; keys that appear
                // only in later records get no column.
                var keys = machine_records[0].ToObject<Dictionary<string, object>>();


                // Holds column name and type name pairs; their order is the column order of both
                // the grid and the DataTable.
                List<KeyValuePair<string, string>> pair = new List<KeyValuePair<string, string>>();

                // Define the column headers of the table
                int j_count = 0;
                // Nested objects become dotted names up to three levels. For example `status` →
                // `scan_needed` → `status` gives the column "status.scan_needed.status". An object
                // at the third level is not flattened further.
                for (int i = 0; i < keys.Count; i++)
                {
                    KeyValuePair<string, object> x = keys.ElementAt(i);
                    var type = "String";

                    type = eHelper.GetDataType(x);

                    if (type == "Object") // Reads subkeys 
                    {
                        Dictionary<string, object> subkeys = ((JObject)x.Value).ToObject<Dictionary<string, object>>();
                        foreach (var xx in subkeys)
                        {
                            type = eHelper.GetDataType(xx);

                            if (type == "Object") // Reads subsubkeys
                            {
                                Dictionary<string, object> subsubkeys = ((JObject)xx.Value).ToObject<Dictionary<string, object>>();
                                foreach (var xxx in subsubkeys)
                                {
                                    // These are exceptions where we need to discard some columns and keep others
                                    if (x.Key == "status" && xx.Key == "scan_needed" && xxx.Key == "job_state")
                                    {
                                        // `job_state` is typed Integer whatever the first record
                                        // holds; its sibling keys under `status.scan_needed` keep
                                        // their detected types.
                                        pair.Insert(j_count, new KeyValuePair<string, string>(x.Key + "." + xx.Key + "." + xxx.Key, "Integer"));
                                        j_count = j_count + 1;
                                    }
                                    else
                                    {
                                        type = eHelper.GetDataType(xxx);

                                        pair.Insert(j_count, new KeyValuePair<string, string>(x.Key + "." + xx.Key + "." + xxx.Key, type));
                                        j_count = j_count + 1;
                                    }
                                }
                            }
                            else
                            {
                                pair.Insert(j_count, new KeyValuePair<string, string>(x.Key + "." + xx.Key, type));
                                j_count = j_count + 1;
                            }
                        }
                    }
                    else if (x.Key == "port") // This converts to a string, need a rule for this exception
                    {
                        // `port` is typed Integer regardless of the detected type.
                        pair.Insert(j_count, new KeyValuePair<string, string>(x.Key, "Integer"));
                        j_count = j_count + 1;
                    }
                    else if (x.Key == "group_name")
                    {
                        // Adding a reference to a parent group
                        // For example: Company X >> Branch 1 >> Department 1
                        // We want to save "Branch 1" in an extra cell
                        pair.Insert(j_count, new KeyValuePair<string, string>(x.Key, "String"));
                        j_count = j_count + 1;

                        // `group_name_level_1` is placed right after `group_name`, because its
                        // value is derived from the group name read in that earlier column.
                        pair.Insert(j_count, new KeyValuePair<string, string>("group_name_level_1", "String"));
                        j_count = j_count + 1;

                    }
                    else if (x.Key == "last_seen_at")
                    {
                        // Adding fields to determine the health of the endpoint
                        // according to the last time it checked in with ManagementToken
                        pair.Insert(j_count, new KeyValuePair<string, string>(x.Key, "DateTime"));
                        j_count = j_count + 1;

                        // The two derived health columns follow `last_seen_at`, in this order,
                        // because each is computed from the value before it in the same row.
                        pair.Insert(j_count, new KeyValuePair<string, string>("last_seen_hours", "Integer"));
                        j_count = j_count + 1;

                        pair.Insert(j_count, new KeyValuePair<string, string>("endpoint_status", "String"));
                        j_count = j_count + 1;
                    }
                    else 
                    {
                        
                        // Discards IDs if specified in config
                        if (Globals.ConfigIds == false && x.Key.ToLower().EndsWith("id"))
                        {
                            // Nothing happens 
                        }
                        else
                        {

                            pair.Insert(j_count, new KeyValuePair<string, string>(x.Key, type));
                            j_count = j_count + 1;
                        }
                    }

                }

                // `column_count` is reused and now means the number of schema columns.
                column_count = pair.Count;

                // Row 0 holds the column names and rows 1..n the endpoint values, hence the extra
                // row.
                string[,] endpoints = new string[count_endpoints_group + 1, column_count];
                DataTable dt = new DataTable();
                dynamic tmp = "";
                string name = "";
                string os_platform = "";
                int x_index = 0;

                // A fixed en-US `TextInfo` keeps the title casing of status values the same
                // whatever the server's culture.
                TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;

                // Prepares the DataTable adding columns
                Groups = FillGroups();
                // `countx` is column 0, so schema column i is written to `dr[i + 1]`.
                dt.Columns.Add("countx", typeof(int));

                for (int j = 0; j < pair.Count; j++)
                {
                    endpoints[0, j] = pair[j].Key;
                    // Only `last_seen_hours` is an int column; every other column, including the
                    // ones typed Integer in the schema, is a string column.
                    if (pair[j].Key == "last_seen_hours")
                    {
                        dt.Columns.Add(pair[j].Key, typeof(int));
                    }
                    else
                    { 
                        dt.Columns.Add(pair[j].Key);
                    }
                }

                // `count_endpoints_group` equals the number of merged records, so j covers every
                // record.
                for (int j = 0; j < count_endpoints_group; j++)
                {
                    // Save the values in the endpoints table
                    // This loop goes per column and per row

                    // Reset vars
                    endpoint_id = "";
                    name = "";
                    os_platform = "";
                    group_name = "";
                    last_seen_text = "";
                    created_at = "";
                    group_id = "";
                    hours_from_last_checkin = 999;

                    // `id` and `group_id` are read straight from the record, so they are available
                    // even when `ConfigIds` leaves them out of the columns.
                    endpoint_id = machine_records[j]["id"].ToString(); // Global dictionary            
                    group_id = machine_records[j]["group_id"].ToString(); // Global dictionary


                    try
                    {
                        // Any exception from adding the id is swallowed.
                        MachineIds.Add(endpoint_id);
                    }
                    catch
                    { }


                    DataRow dr = dt.NewRow();

                    for (int i = 0; i < pair.Count; i++ )   // pair is the list of keys
                    {
                        // changes endpoints based on key, value 

                        // Reads the key
                        string[] subkeys = pair[i].Key.Split('.');
                        // For "status.scan_needed.job_state": key = "status", child =
                        // "scan_needed", grandchild = "job_state"; missing parts become empty
                        // strings.
                        int count_subkeys = subkeys.Length;
                        key = subkeys[0];
                        child = count_subkeys > 1 ? subkeys[1] : "";
                        grandchild = count_subkeys > 2 ? subkeys[2] : "";

                        // Top-level names are read by direct index and dotted names with
                        // `SelectToken`; an absent value becomes the text "null". Derived columns
                        // such as `endpoint_status` are absent from the record, so they start as
                        // "null" and are set by the switch below.
                        if (subkeys.Length == 1) tmp = machine_records[j][key] == null ? "null" : machine_records[j][key].ToString();
                        else if (subkeys.Length <= 4) tmp = machine_records[j].SelectToken(pair[i].Key) == null ? "null" : machine_records[j].SelectToken(pair[i].Key).ToString();

                        // Transforms some values to human readable format
                        switch (key)
                        {
                            case "category":
                                // Codes not listed here are kept as they are.
                                switch ((string)tmp)
                                {
                                    case "ae":
                                        tmp = "Exploit";
                                        break;
                                    case "arw":
                                        tmp = "Ransomware";
                                        break;
                                    case "mwac":
                                        tmp = "Website";
                                        break;
                                }
                                break;
                            case "status":
                                // Applies to every `status.*` column; for example "pending"
                                // becomes "Pending", and a missing value becomes "Null", which the
                                // lower-cased check below still matches.
                                tmp = textInfo.ToTitleCase(tmp);

                                // Adding semantics for the status "scan_needed"
                                if (child == "scan_needed" && grandchild == "last_scanned_at" && tmp.ToLower() != "null")
                                {
                                    // Formats the last scan time only when a value exists.
                                    tmp = eHelper.ParseDateTime(tmp);
                                }

                                break;
                            case "name":
                                name = tmp.ToString();
                                break;
                            case "os_platform":
                                os_platform = tmp.ToString();
                                break;
                            case "os_release_name":
                                tmp = (tmp.ToString() == "" ? "Unknown" : tmp.ToString());
                                break;
                            case "group_name":

                                // Retrieves the name of the group instead of the id
                                for (x_index = 0; x_index < Groups.Count; x_index++)
                                {
                                    // Replaces the id with the display text of the first group
                                    // whose `Value` equals the record's `group_id`; with no match
                                    // the column keeps the value read from the record.
                                    if (Groups[x_index].Value == group_id)
                                    {
                                        tmp = Groups[x_index].Text;
                                        break;
                                    }
                                }

                                // Saved for the `group_name_level_1` column and for `Machines`.
                                group_name = tmp.ToString();

                                break;
                            case "group_name_level_1":

                                if (group_name.Contains(">>"))
                                {
                                    // Keeps the text before the first " >> ", so "A >> B >> C"
                                    // gives "A"; a name without ">>" is used whole.
                                    tmp = group_name.Substring(0, group_name.IndexOf(" >> "));
                                }
                                else
                                {
                                    tmp = group_name;
                                }

                                break;
                            case "last_seen_at":
                                // The last time the endpoint has checked in with Management Service
                                // this is used to determine the status of the endpoint 
                                last_seen_text = tmp.ToString();
                                // The formatted time goes into the column, or an empty string if
                                // it does not parse. `last_seen_text` keeps the raw text for the
                                // hours and details.
                                tmp = DateTime.TryParse(last_seen_text, out last_seen_at) ? eHelper.ParseDateTime(tmp) : "";

                                break;
                            case "last_seen_hours":
                                // Calculates the time between the last time the endpoint checked in and the current UTC time
                                hours_from_last_checkin = DateTime.TryParse(last_seen_text, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal, out last_seen_at) ? Math.Floor((DateTime.UtcNow - last_seen_at).TotalHours) : 999;
                                tmp = hours_from_last_checkin.ToString();
                                break;
                            case "endpoint_status":
                                // With `ConfigActiveHours` = 24 and `ConfigExpiredHours` = 720: 10
                                // hours gives the active text, 30 gives the offline text, and 999
                                // gives the expired text. The check relies on the hours column
                                // having been computed earlier in this row.
                                if (hours_from_last_checkin <= ConfigActiveHours)
                                {
                                    tmp = ConfigActiveText;
                                }
                                else if (hours_from_last_checkin > ConfigExpiredHours)
                                {
                                    tmp = ConfigExpiredText;
                                }
                                else
                                {
                                    tmp = ConfigOfflineText;
                                }
                                break;
                            case "created_at":
                                // The formatted value is kept for `Machines`.
                                tmp = eHelper.ParseDateTime(tmp);
                                created_at = tmp.ToString();
                                break;
                            case "updated_at":
                                // Converts to pretty date
                                tmp = eHelper.ParseDateTime(tmp);
                                break;

                        }

                        // Grid row j + 1, because row 0 holds the column names.
                        endpoints[j + 1, i] = (string)tmp;

                        // Offset by one for the `countx` column at index 0.
                        dr[i + 1] = tmp;
                    }

                    // Every row gets 1 in `countx`.
                    dr[0] = "1";
                    dt.Rows.Add(dr);

                    // Save Endpoint ID, Name, OS, Group, Last Seen and Created
                    List<string> details = new List<string>(new[] { name, os_platform, group_name, last_seen_text, created_at });
                    try 
                    {
                        // `Dictionary.Add` throws on a duplicate id; the exception is swallowed,
                        // so the first record with that id keeps its details.
                        Machines.Add(endpoint_id, details);
                    }
                    catch
                    { }
                }

              

                // Runs the summarize method
                if (machine_records.Count > 0)
                {
                    // The first two summaries read four entries from the result and the next two
                    // read three.
                    List<string> res = new List<string>();

                    // Endpoint Status
                    res = BuildReportTable(dt, "endpoint_status", "Endpoint Checkin Status", "Status Count", null);
                    HealthStatus = res[0];
                    HealthStatusLabel = res[1];
                    HealthStatusValue = res[2];
                    HealthStatusLabelValue = res[3];

                    //Endpoints Online
                    res = BuildReportTable(dt, "online", "Online", "Endpoint Count", null);
                    EndpointOnline = res[0];
                    EndpointOnlineLabel = res[1];
                    EndpointOnlineValue = res[2];
                    EndpointOnlineLabelValue = res[3];

                    //Endpoints by OS 
                    res = BuildReportTable(dt, "os_release_name", "Operating System", "Endpoint Count", null);
                    EndpointOS = res[0];
                    EndpointOSLabel = res[1];
                    EndpointOSValue = res[2];

                    //Endpoints by Policy 
                    res = BuildReportTable(dt, "policy_name", "Policy Name", "Endpoint Count", null);
                    EndpointPolicies = res[0];
                    EndpointPoliciesLabel = res[1];
                    EndpointPoliciesValue = res[2];

                    // Status

                    EndpointScanNeeded = 0;
                    EndpointRemediationRequired = 0;
                    EndpointRebootRequired = 0;
                    EndpointSuspiciousActivity = 0;
                    EndpointIsolated = 0;

                    EndpointScanNeededCount = 0;
                    EndpointRemediationRequiredCount = 0;
                    EndpointRebootRequiredCount = 0;
                    EndpointSuspiciousActivityCount = 0;
                    EndpointIsolatedCount = 0;

                    // Endpoints Needing a scan
                    res = BuildReportTable(dt, "status.scan_needed.status", "Scan Needed", "Count", null); 

                    // Endpoints with Remediation Required
                    res = BuildReportTable(dt, "status.remediation_required.status", "Remediation Required", "Count", null);

                    // Reboot required
                    res = BuildReportTable(dt, "status.reboot_required.status", "Reboot Required", "Count", null);

                    // Suspicious activity found
                    res = BuildReportTable(dt, "status.suspicious_activity.status", "Suspicious Activity", "Count", null);

                    // Isolated machines
                    res = BuildReportTable(dt, "status.isolation.status", "Isolation", "Count", null);

                     
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the page requests, such as a failed cast while building the
                // schema, end the method here with whatever state had been filled so far.
                Log.Error("Error in GetEndpoints(), " + e.Message);
            }
         
        }


    }
}
