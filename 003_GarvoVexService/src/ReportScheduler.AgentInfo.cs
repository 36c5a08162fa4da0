using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using ElriLin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarvoVex.Service
{
    internal partial class ReportScheduler
    {
        /// <summary>
        /// Collects Draberia Endpoint information by retrieving all available installation details such as:
        ///     * Engine Version
        ///     * Protection Update Version
        ///     * Component Update (CU) Version
        ///     * Endpoint Detection and Response (EDR) Version
        ///     * Incident Response (IR) Version
        ///     * IP Address and MAC Address
        ///     * Last Seen And Created At
        ///     * Machine Id
        /// There are other details that can be retrieved from the https://{ServerName}/api/v1/machines/{MachineId}/agent_info endpoint.
        ///     * "component_package_version": "1422",
        ///     * "content_mgmt_version": "1712093065785059",
        /// </summary>
        public void GetAgentInfo()
        {
            // Any failure outside the per-machine try ends the method here, leaving the report
            // fields unassigned by this run.
            try
            {
                // Creates a JSON string variable to store agent_info records retrieved from Draberia Nebula instance.
                StringBuilder TotalAgentInfo = new StringBuilder("[");

                // Local variables.
                dynamic AgentInfoObject = "";
                int RecordsRetrieved = 0;
                int TotalRecords = 0;
                int PercentComplete = 0;

                // This value adjusts how often updates to "% complete" are sent to the log file. It can be adjusted from 1 to MachineCount.
                int LoopMod = 20;

                // Converts the keys of the Machines dictionary to a new array for better access.
                var MachinesKeys = Machines.Keys.ToArray();
                // Each Machines value is read by position: [0] computer name, [1] operating
                // system, [2] group, [3] last seen, [4] created at.
                var MachinesCount = Machines.Count;

                // API endpoint information.
                dynamic ReturnObject = "";

                // Allows to set NULL values for missing properties in JSON restapi.
                var jsonSettings = new JsonSerializerSettings();
                jsonSettings.NullValueHandling = NullValueHandling.Include; // Won't ignore null values.
                jsonSettings.MissingMemberHandling = MissingMemberHandling.Ignore; // Ignore missing properties in JSON restapi.

                // Creates a new rest client object to communicate with the Draberia Nebula instance.
                var RESTClient = new RestClientInterface();

                // Creates a JSON array object to store agent_info records retrievd from Draberia Nebula instance.
                JArray ModifiedTotalAgentInfo = new JArray();

                // Keys and Values of one dictionary enumerate in the same order, so
                // ElementAt(MachineIndex) on both refers to the same machine.
                for (int MachineIndex = 0; MachineIndex < MachinesCount; MachineIndex++)
                {
                    // Any failure in this block, such as a response without agent_info or a plugin
                    // without product_name, logs the machine and adds no row for it.
                    try
                    {
                        // Configures REST endpoint and HTTP method.
                        RESTClient.EndPoint = ManagementServer +
                            "/api/v1/machines/" + Machines.Keys.ElementAt(MachineIndex) + "/agent_info";

                        // This endpoint is POST, rather than GET.
                        RESTClient.Method = HttpVerb.POST;

                        // Used when the request fails: an agent_info with no plugins, so the
                        // machine still gets a row holding the default values.
                        var ServerMessage = @"{""agent_info"": {""plugins"": []}}";
                        var NoAgentInformation = false;

                        // Calls to the API endpoint for each machine is wrapped in a try catch block because it's possible during integration
                        // testing that a machine identified in the machines call later is gone when agent_info is requested, causing a 404
                        // error code and an exception.
                        try
                        {
                            ServerMessage = RESTClient.MakeRequest(Token).ToString();
                        } catch(Exception ex)
                        {
                            // Matched case-insensitively in the exception text. Only this case
                            // stamps IP and MAC "Not Available"; other failures are logged and
                            // leave them empty.
                            if (ex.Message.ToLower().Contains("no agent information"))
                            {
                                NoAgentInformation = true;
                                
                            } else
                            {
                                var Message = "Computer Name: " + Machines.Values.ElementAt(MachineIndex)[0].ToString() + "\r\n" + ex.Message;
                                Log.Error(Message);
                            }
                        }

                        // Deserializes the response output from the API endpoint into an object.
                        ReturnObject = JsonConvert.DeserializeObject(ServerMessage, jsonSettings);

                        // Creates a native JSON object to store values from the object derived from the API response.
                        JObject ModifiedAgentInfo = new JObject(
                                new JProperty("machine_id", Machines.Keys.ElementAt(MachineIndex)),
                                new JProperty("computer_name", Machines.Values.ElementAt(MachineIndex)[0]),
                                new JProperty("operating_system", Machines.Values.ElementAt(MachineIndex)[1]),
                                new JProperty("group_name", Machines.Values.ElementAt(MachineIndex)[2])
                        );

                        // Parses the agent_info object of the API response into an iterable collection object.
                        JObject TemporaryModifiedAgentInfo = JObject.Parse(ReturnObject.agent_info.ToString());

                        // Creates a native JSON array object to store this values retrieved from the API response output.
                        JArray WorkingModifiedAgentInfo = new JArray();
                        
                        // Determines if AgentInfo return value is null before casting the collection.
                        if (TemporaryModifiedAgentInfo["plugins"] != null)
                        {
                            // Casts/Creates a JSON array object instance from the deserialized collection.
                            WorkingModifiedAgentInfo = JArray.Parse(TemporaryModifiedAgentInfo["plugins"].ToString());
                        }

                        // Creates the static feild values.
                        JProperty LastSeen = new JProperty("last_seen", Machines.Values.ElementAt(MachineIndex)[3]);
                        JProperty CreatedAt = new JProperty("created_at", Machines.Values.ElementAt(MachineIndex)[4]);

                        // Creates the modifiable string values with their default values.
                        JProperty ProtectionStatus = new JProperty("Protection Status", @"Unprotected");
                        // Defaults kept when no Endpoint Protection or Incident Response plugin is
                        // found.
                        JProperty UpdateStatus = new JProperty("Update Status", @"Never Updated");
                        // A missing or empty engine_version gives "0.0".
                        JProperty EngineVersion = new JProperty("Engine Version",
                            TemporaryModifiedAgentInfo["engine_version"] != null && TemporaryModifiedAgentInfo["engine_version"].ToString() != ""
                                ? TemporaryModifiedAgentInfo["engine_version"].ToString() : @"0.0");

                        // Creates the modifiable string values to be determined with their default values.
                        JProperty EndpointProtection = new JProperty("Endpoint Protection", @"Not Installed");
                        // Each product starts as "Not Installed" with empty versions, and a
                        // matching plugin overwrites all five values.
                        JProperty EPVersion = new JProperty("EP Version", @"");
                        JProperty EPSDK = new JProperty("EP SDK", @"");
                        JProperty EPUpdatePackage = new JProperty("EP Update Package", @"");
                        JProperty EPComponentPackage = new JProperty("EP Component Package", @"");

                        JProperty EnterpriseAssetManager = new JProperty("Asset Manager", @"Not Installed");
                        JProperty AMVersion = new JProperty("AM Version", @"");
                        JProperty AMSDK = new JProperty("AM SDK", @"");
                        JProperty AMUpdatePackage = new JProperty("AM Update Package", @"");
                        JProperty AMComponentPackage = new JProperty("AM Component Package", @"");

                        JProperty EnterpriseEDR = new JProperty("Endpoint Detection and Response", @"Not Installed");
                        JProperty EDRVersion = new JProperty("EDR Version", @"");
                        JProperty EDRSDK = new JProperty("EDR SDK", @"");
                        JProperty EDRUpdatePackage = new JProperty("EDR Update Package", @"");
                        JProperty EDRComponentPackage = new JProperty("EDR Component Package", @"");

                        JProperty EnterpriseIncidentResponse = new JProperty("Incident Response", @"Not Installed");
                        JProperty IRVersion = new JProperty("IR Version", @"");
                        JProperty IRSDK = new JProperty("IR SDK", @"");
                        JProperty IRUpdatePackage = new JProperty("IR Update Package", @"");
                        JProperty IRComponentPackage = new JProperty("IR Component Package", @"");

                        // Iterates through the available plugins and determines what has been installed and not installed.
                        for (int x = WorkingModifiedAgentInfo.Count; x-- > 0;)
                        {
                            if (WorkingModifiedAgentInfo[x]["product_name"].ToString().ToLower() == "incident response")
                            {
                                ProtectionStatus = new JProperty("Protection Status", EndpointProtection.Value.ToString() == "Installed" ? @"Protected" : @"Scan Only");

                                EnterpriseIncidentResponse = new JProperty("Incident Response", @"Installed");
                                IRVersion = new JProperty("IR Version", WorkingModifiedAgentInfo[x]["plugin_version"] == null ? "" : WorkingModifiedAgentInfo[x]["plugin_version"].ToString());
                                IRSDK = new JProperty("IR SDK", WorkingModifiedAgentInfo[x]["sdk_version"] == null ? "" : WorkingModifiedAgentInfo[x]["sdk_version"].ToString());
                                IRUpdatePackage = new JProperty("IR Update Package", WorkingModifiedAgentInfo[x]["update_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["update_package_version"].ToString());
                                IRComponentPackage = new JProperty("IR Component Package", WorkingModifiedAgentInfo[x]["component_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["component_package_version"].ToString());

                                // Only Incident Response and Endpoint Protection plugins can set
                                // "Updated", and only when update_package_version is present.
                                if (WorkingModifiedAgentInfo[x]["update_package_version"] != null)
                                {
                                    UpdateStatus = new JProperty("Update Status", @"Updated");
                                }
                            }
                            else if (WorkingModifiedAgentInfo[x]["product_name"].ToString().ToLower() == "endpoint protection")
                            {
                                ProtectionStatus = new JProperty("Protection Status", @"Protected");
                                
                                EndpointProtection = new JProperty("Endpoint Protection", @"Installed");
                                EPVersion = new JProperty("EP Version", WorkingModifiedAgentInfo[x]["plugin_version"] == null ? "" : WorkingModifiedAgentInfo[x]["plugin_version"].ToString());
                                EPSDK = new JProperty("EP SDK", WorkingModifiedAgentInfo[x]["sdk_version"] == null ? "" : WorkingModifiedAgentInfo[x]["sdk_version"].ToString());
                                EPUpdatePackage = new JProperty("EP Update Package", WorkingModifiedAgentInfo[x]["update_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["update_package_version"].ToString());
                                EPComponentPackage = new JProperty("EP Component Package", WorkingModifiedAgentInfo[x]["component_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["component_package_version"].ToString());

                                if (WorkingModifiedAgentInfo[x]["update_package_version"] != null)
                                {
                                    UpdateStatus = new JProperty("Update Status", @"Updated");
                                }
                            }
                            else if (WorkingModifiedAgentInfo[x]["product_name"].ToString().ToLower() == "asset manager")
                            {
                                // Asset Manager and EDR plugins affect neither status.
                                EnterpriseAssetManager = new JProperty("Asset Manager", @"Installed");
                                AMVersion = new JProperty("AM Version", WorkingModifiedAgentInfo[x]["plugin_version"] == null ? "" : WorkingModifiedAgentInfo[x]["plugin_version"].ToString());
                                AMSDK = new JProperty("AM SDK", WorkingModifiedAgentInfo[x]["sdk_version"] == null ? "" : WorkingModifiedAgentInfo[x]["sdk_version"].ToString());
                                AMUpdatePackage = new JProperty("AM Update Package", WorkingModifiedAgentInfo[x]["update_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["update_package_version"].ToString());
                                AMComponentPackage = new JProperty("AM Component Package", WorkingModifiedAgentInfo[x]["component_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["component_package_version"].ToString());
                            }
                            else if (WorkingModifiedAgentInfo[x]["product_name"].ToString().ToLower() == "endpoint detection and response")
                            {
                                EnterpriseEDR = new JProperty("Endpoint Detection and Response", @"Installed");
                                EDRVersion = new JProperty("EDR Version", WorkingModifiedAgentInfo[x]["plugin_version"] == null ? "" : WorkingModifiedAgentInfo[x]["plugin_version"].ToString());
                                EDRSDK = new JProperty("EDR SDK", WorkingModifiedAgentInfo[x]["sdk_version"] == null ? "" : WorkingModifiedAgentInfo[x]["sdk_version"].ToString());
                                EDRUpdatePackage = new JProperty("EDR Update Package", WorkingModifiedAgentInfo[x]["update_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["update_package_version"].ToString());
                                EDRComponentPackage = new JProperty("EDR Component Package", WorkingModifiedAgentInfo[x]["component_package_version"] == null ? "" : WorkingModifiedAgentInfo[x]["component_package_version"].ToString());
                            }
                        }

                        // Sets IP Address and MAC Address to "Not Available" when no agent information was found.
                        if (NoAgentInformation)
                        {
                            // Stamp IP Address and Mac Address set to "Not Available".
                            ModifiedAgentInfo.Add(new JProperty("IP Address", "Not Available"));
                            ModifiedAgentInfo.Add(new JProperty("MAC Address", "Not Available"));

                        } else
                        {
                            // A response without a nics key gives an empty IP and MAC.
                            if (TemporaryModifiedAgentInfo["nics"] == null)
                            {
                                ModifiedAgentInfo.Add(new JProperty("IP Address", ""));
                                ModifiedAgentInfo.Add(new JProperty("MAC Address", ""));
                            } else
                            {
                                // Only the first NIC and its first address count: nics [{ips: [a,
                                // b], mac_address: m}, ...] gives a and m. An empty nics or ips
                                // gives "".
                                ModifiedAgentInfo.Add(new JProperty("IP Address", ((JArray)TemporaryModifiedAgentInfo["nics"]).Count == 0 ? "" : ((JArray)TemporaryModifiedAgentInfo["nics"][0]["ips"]).Count == 0 ? "" : TemporaryModifiedAgentInfo["nics"][0]["ips"][0].ToString()));
                                ModifiedAgentInfo.Add(new JProperty("MAC Address", ((JArray)TemporaryModifiedAgentInfo["nics"]).Count == 0 ? "" : TemporaryModifiedAgentInfo["nics"][0]["mac_address"].ToString()));
                            }
                        }

                        // Assigns the selected JSON objects into the native JSON object.
                        ModifiedAgentInfo.Add(LastSeen);
                        // These Adds follow machine_id, computer_name, operating_system,
                        // group_name, IP and MAC. That key order becomes the column order, since
                        // columns are read from the first record's keys.
                        ModifiedAgentInfo.Add(CreatedAt);
                        ModifiedAgentInfo.Add(ProtectionStatus);
                        ModifiedAgentInfo.Add(UpdateStatus);
                        ModifiedAgentInfo.Add(EngineVersion);
                        ModifiedAgentInfo.Add(EndpointProtection);
                        ModifiedAgentInfo.Add(EPVersion);
                        ModifiedAgentInfo.Add(EPSDK);
                        ModifiedAgentInfo.Add(EPUpdatePackage);
                        ModifiedAgentInfo.Add(EPComponentPackage);
                        ModifiedAgentInfo.Add(EnterpriseAssetManager);
                        ModifiedAgentInfo.Add(AMVersion);
                        ModifiedAgentInfo.Add(AMSDK);
                        ModifiedAgentInfo.Add(AMUpdatePackage);
                        ModifiedAgentInfo.Add(AMComponentPackage);
                        ModifiedAgentInfo.Add(EnterpriseEDR);
                        ModifiedAgentInfo.Add(EDRVersion);
                        ModifiedAgentInfo.Add(EDRSDK);
                        ModifiedAgentInfo.Add(EDRUpdatePackage);
                        ModifiedAgentInfo.Add(EDRComponentPackage);
                        ModifiedAgentInfo.Add(EnterpriseIncidentResponse);
                        ModifiedAgentInfo.Add(IRVersion);
                        ModifiedAgentInfo.Add(IRSDK);
                        ModifiedAgentInfo.Add(IRUpdatePackage);
                        ModifiedAgentInfo.Add(IRComponentPackage);

                        // Pushes the native JSON record onto the native JSON array.
                        ModifiedTotalAgentInfo.Add(ModifiedAgentInfo);

                        // Sets the ServerMessage Object to the value from the plugins array.
                        ServerMessage = WorkingModifiedAgentInfo.ToString();

                        // Deserializes the plugins array to an object again.
                        AgentInfoObject = JsonConvert.DeserializeObject(ServerMessage, jsonSettings);

                        // Sets the number of records retrieved.
                        RecordsRetrieved = (int)AgentInfoObject.Count;

                        // Appends the plugin records to the total string, removing the first and last characters (brackets).
                        TotalAgentInfo.Append(WorkingModifiedAgentInfo.ToString()
                            .TrimStart('[')
                            .TrimEnd(']','\r','\n')).Append(",");

                        // Sets the total number of records to the records collected so far.
                        TotalRecords = ModifiedTotalAgentInfo.Count;

                        // Updates when agent info has been collected for x mod LoopMod machines.
                        if (MachineIndex % LoopMod == 0)
                        {
                            // Logged at indexes 0, 20, 40, ... and only when that machine
                            // succeeded. Index 40 of 150 gives round(4000 / 150) = 27%. The index
                            // counts the machines before this one, so the first line shows 0%.
                            PercentComplete = (int)Math.Round((double)(100 * MachineIndex) / MachinesCount);
                            Log.Trace("Collecting agent info from " + MachineIndex.ToString("N0") + " " + "of " + MachinesCount.ToString("N0") + " machines (" + PercentComplete.ToString() + "%)...");
                        }
                    }
                    catch (Exception Ex)
                    {
                        // The machine gets no row, so TotalRecords can be lower than
                        // MachinesCount.
                        Log.Error("Computer Name: " + Machines.Values.ElementAt(MachineIndex)[0].ToString() + "\r\n" + Ex.Message);
                    }
                }

                // Reads the agent_info value of the last response as a JSON value.
                JValue AgentInfoValue = new JValue((ReturnObject as JObject)?["agent_info"]?.ToString());

                // Removes the trailing comma from the Total Agent Info string, and closes the string with a "]".
                TotalAgentInfo.Length--; TotalAgentInfo.Append("]");

                // Reinitializes the AgentInfoObject from the JArray.
                AgentInfoObject = ModifiedTotalAgentInfo;

                // Uses the completely collected JSON array of agent_info records as an iterable collection of token objects.
                JArray Jagents = ModifiedTotalAgentInfo;

                // Breaks and delivers a null array if there are no agents.
                if (Jagents.Count == 0) { return; }

                // Copies the first machine's keys/properties (agent_info instance) from Draberia Nebula to a dictionary.
                Dictionary<string, object> D = Jagents[0].ToObject<Dictionary<string, object>>();

                // Placeholder for most properties names for proper indexing in WorkingTable.
                List<KeyValuePair<string, string>> PropertyArray =
                    new List<KeyValuePair<string, string>> { };

                // Placeholder index for dictionary and PropertyArray.
                int Index = 0;

                // This copies the keys and children keys associated to the incoming agent_info records
                // and assigns it to the PropertyArray.
                for (int i = 0; i < D.Count; i++)
                {
                    // Searches the properties of agent_info. This includes a "hierarchy" where agent_info is a parent object.
                    KeyValuePair<string, object> E = D.ElementAt(i);
                    string AgentInfoValueType = null;
                    // Column names and types come from the first record only; every record built
                    // above has the same keys, so they fit all rows. Nested objects flatten to
                    // dotted names up to three levels, e.g. "a.b.c".
                    AgentInfoValueType = eHelper.GetDataType(E);

                    // Gets all upper level keys.
                    if (AgentInfoValueType == "Object")
                    {
                        // Gets all next level keys.
                        foreach (KeyValuePair<string, object> F in ((JObject)E.Value).ToObject<Dictionary<string, object>>())
                        {
                            AgentInfoValueType = eHelper.GetDataType(F);
                            if (AgentInfoValueType == "Object")
                            {
                                // Gets all bottom level keys.
                                foreach (KeyValuePair<string, object> G in ((JObject)F.Value).ToObject<Dictionary<string, object>>())
                                {
                                    AgentInfoValueType = eHelper.GetDataType(G);

                                    // Adds the dual parent/child properties.
                                    PropertyArray.Insert(Index,
                                        new KeyValuePair<string, string>(E.Key + "." +
                                                                            F.Key + "." +
                                                                            G.Key, AgentInfoValueType));

                                    // Adds the record index.
                                    Index++;

                                }
                            }
                            else
                            {
                                // Adds the single parent child property.
                                PropertyArray.Insert(Index,
                                    new KeyValuePair<string, string>(E.Key + "." +
                                                                     F.Key, AgentInfoValueType));
                                // Adds the record index.
                                Index++;
                            }
                        }

                    }
                    else if (E.Key == "last_seen" || E.Key == "created_at")
                    {
                        // Adds the "last_seen" and "created_at" values as DateTime types.
                        PropertyArray.Insert(Index, new KeyValuePair<string, string>(E.Key, "DateTime"));

                        // Adds the record index.
                        Index++;
                    }
                    else // Adds the only child property.
                    {
                        // Without Globals.ConfigIds, top-level keys ending in "id" in any case,
                        // such as machine_id, get no column. Nested keys and the two dates are not
                        // filtered.
                        if (!Globals.ConfigIds && (E.Key.ToLower().EndsWith("id")))
                            continue;

                        // Index counts every insert, so inserting there appends in key order.
                        PropertyArray.Insert(Index, new KeyValuePair<string, string>(E.Key, AgentInfoValueType));

                        // Adds the record index.
                        Index++;
                    }
                }

                // Counts how many indicies are in the PropertyArray for indexing in WorkingTable.
                int PropertyCount = PropertyArray.Count;

                // An array to store the complete set of records and proper labels for creating later tables & dataframes.
                String[,] WorkingTable =
                new String[TotalRecords + 1, PropertyCount];

                // Creates the data table.
                DataTable DT = new DataTable();

                // Initializes the temporary value to reformat properties.
                dynamic PValue = "";
                string Prop, Parent, Child, Child2, Child3;
                int n = 0;

                // Text info for Title Case conversion.
                TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;

                // Gets the group names for each machine id.
                Groups = FillGroups();

                // Creates a column to store incremental "1" values.
                DT.Columns.Add("countx", typeof(int));

                // This creates a column for each property; "last_seen_hours" is created as an integer column.
                for (int i = 0; i < PropertyArray.Count; i++)
                {

                    // Creates the complete column set for the raw data table excluding the 'count' column.
                    WorkingTable[0, i] = PropertyArray[i].Key;

                    // This creates an integer column.
                    if (PropertyArray[i].Key == "last_seen_hours")
                    {
                        // last_seen_hours is the only typed column; the rest default to string.
                        DT.Columns.Add(PropertyArray[i].Key, typeof(int));
                    }
                    else
                    {
                        DT.Columns.Add(PropertyArray[i].Key);
                    }
                }

                // This loops through, builds, and adds all rows needed for the table and adds the nessecary values.
                for (int i = 0; i < TotalRecords; i++)
                {
                    // Column 0 is countx, so property j goes to column j + 1. WorkingTable row 0
                    // holds the headers, so record i goes to row i + 1.
                    DataRow DR = DT.NewRow();

                    // Adds rows for each column
                    for (int j = 0; j < PropertyArray.Count; j++)
                    {
                        // Splits the PropertyArray into up to 4 levels for parent/child/exceptions.
                        var split = PropertyArray[j].Key.Split('.');
                        // Up to four levels are read, though the names built above have at most
                        // three.
                        n = split.Length;
                        Parent = split[0];
                        Child = n > 1 ? split[1] : "";
                        Child2 = n > 2 ? split[2] : "";
                        Child3 = n > 3 ? split[3] : "";

                        // Gets the values from the retrieved JSON object set and adds the nessecary values.
                        if (split.Length == 1) // Gets single parents.
                        {
                            // An absent key gives the text "null"; a key holding JSON null gives
                            // an empty string.
                            PValue = AgentInfoObject[i][Parent] != null ? AgentInfoObject[i][Parent].ToString() : "null";
                        }
                        else if (split.Length == 2) // Gets single parents with children.
                        {
                            PValue = AgentInfoObject[i][Parent][Child] != null ? AgentInfoObject[i][Parent][Child].ToString()
                                                                         : "null";
                        }
                        else if (split.Length == 3) // Gets single parents with grandchildren.
                        {
                            PValue = AgentInfoObject[i][Parent][Child][Child2] != null ? AgentInfoObject[i][Parent][Child][Child2].ToString()
                                                                                      : "null";
                        }
                        else if (split.Length == 4) // Gets single parents with great-grandchildren.
                        {
                            PValue = AgentInfoObject[i][Parent][Child][Child2][Child3] != null ? AgentInfoObject[i][Parent][Child][Child2][Child3].ToString()
                                                                                      : "null";
                        }

                        // Uses the top-level property name.
                        Prop = Parent;

                        // Determines fields with Mac OSX or Windows protection mechanisms.
                        switch (Prop)
                        {
                            case "operating_system":
                                // Exact, case-insensitive match. These flags are only ever set to
                                // true in this method, and they decide which version tables are
                                // built below.
                                if (PValue.ToString().ToLower() == "macos")
                                    MacEndpoints = true;
                                else
                                if (PValue.ToString().ToLower() == "windows")
                                    WindowsEndpoints = true;
                                break;
                        }

                        // Creates the complete column set for the raw data table excluding the 'count' column.
                        WorkingTable[i + 1, j] = (String)PValue;

                        // Outputs the valid dictionary columns and values.
                        DR[j + 1] = PValue;
                    }

                    // Sets the count column.
                    DR[0] = "1";

                    // Adds the row to the data table.
                    DT.Rows.Add(DR);
                }

                // This creates the agent protection dataframe.
                if (AgentInfoObject.Count > 0)
                {
                    // Creates an array to store the Engine Version Table Records In.
                    List<string> TempArray = new List<string>();

                    // This creates the "pivot table" for the Protection Status.
                    TempArray = BuildReportTable(DT, "Protection Status", "Protection Status", "Status Count", null);
                    // Results are read by position; only the protection status table uses a fourth
                    // item.
                    ProtectionStatus = TempArray[0];
                    ProtectionStatusLabel = TempArray[1];
                    ProtectionStatusValue = TempArray[2];
                    ProtectionStatusLabelValue = TempArray[3];

                    // This creates the "pivot table" for the Agent Info Engine Version Table filtered for Windows Endpoints.
                    if (WindowsEndpoints)
                    {
                        // This creates the "pivot table" for the Agent Info Engine Version Table filtered for Windows Endpoints.
                        TempArray = BuildReportTable(DT, "Engine Version", "Engine Versions (for Windows)", "Version Count", "WINDOWS");
                        // Built only when some row's operating system is windows; otherwise these
                        // fields are not assigned here.
                        EndpointVersionWindows = TempArray[0];
                        EndpointVersionWindowsLabel = TempArray[1];
                        EndpointVersionWindowsValue = TempArray[2];

                        // This creates the "pivot table" for the Agent Info Protection Update Version Table filtered for Windows Endpoints.
                        TempArray = BuildReportTable(DT, "EP Update Package", "Protection Update Versions (for Windows)", "Version Count", "WINDOWS");
                        UpdatePackageVersionWindows = TempArray[0];
                        UpdatePackageVersionWindowsLabel = TempArray[1];
                        UpdatePackageVersionWindowsValue = TempArray[2];

                        // Now builds the agent component version table filtered by Windows endpooints.
                        TempArray = BuildReportTable(DT, "EP Component Package", "Component Update CU Versions (for Windows)", "Version Count", "WINDOWS");
                        ComponentPackageVersionWindows = TempArray[0];
                        ComponentPackageVersionWindowsLabel = TempArray[1];
                        ComponentPackageVersionWindowsValue = TempArray[2];
                    }

                    // This creates the "pivot table" for the Agent Info Engine Version Table filtered for Mac OSX Endpoints.
                    if (MacEndpoints)
                    {
                        // This creates the "pivot table" for the Agent Info Engine Version Table filtered for Mac OSX Endpoints.
                        TempArray = BuildReportTable(DT, "Engine Version", "Engine Versions (for macOS)", "Version Count", "MACOS");
                        // Built only when some row's operating system is macos; otherwise these
                        // fields are not assigned here.
                        EndpointVersionMac = TempArray[0];
                        EndpointVersionMacLabel = TempArray[1];
                        EndpointVersionMacValue = TempArray[2];

                        // This creates the "pivot table" for the Agent Info Protection Update Version Table filtered for Mac OSX Endpoints.
                        TempArray = BuildReportTable(DT, "EP Update Package", "Protection Update Versions (for macOS)", "Version Count", "MACOS");
                        UpdatePackageVersionMac = TempArray[0];
                        UpdatePackageVersionMacLabel = TempArray[1];
                        UpdatePackageVersionMacValue = TempArray[2];

                        // Now builds the agent component version table filtered by Mac OSX endpooints.
                        TempArray = BuildReportTable(DT, "EP Component Package", "Component Update CU Versions (for macOS)", "Version Count", "MACOS");
                        ComponentPackageVersionMac = TempArray[0];
                        ComponentPackageVersionMacLabel = TempArray[1];
                        ComponentPackageVersionMacValue = TempArray[2];
                    }
                }
            } catch (Exception Ex)
            {
                // Only the message is logged, not the stack.
                Log.Error($"Error in GetAgentInfo(), " + Ex.Message);
            }
        }
    }
}
