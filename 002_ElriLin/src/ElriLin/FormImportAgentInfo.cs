/*
 * Fetches each endpoint's agent record and writes one row per endpoint to the "Agent Info Data"
 * sheet. GetData shows the form so its progress label is visible. It then lets
 * FormImportEndpoints.CollectRows call the agent_info route for every machine in Globals.Machines
 * and pass each record to AgentRow, and writes the rows with a tooltip on protection_status. The
 * form closes even when this throws, and the exception reaches the caller.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the agent information of each endpoint of the "Endpoint Data" sheet (Globals.Machines) into the
    /// "Agent Info Data" sheet: the agent's values, its first network card, its protection and its plugins' versions.
    /// </summary>
    public partial class FormImportAgentInfo : Form
    {
        private readonly ExcelHelper eHelper = new ExcelHelper();

        public FormImportAgentInfo()
        {
            InitializeComponent();
        }

        public void GetData()
        {
            Show();
            try
            {
                Stopwatch apiTime = new Stopwatch();
                eHelper.CreateWorksheet("Agent Info Data");
                eHelper.ClearAndLoad();
                // The fetch takes a machine id and returns the record's "agent_info" part, which
                // AgentRow turns into the row.
                List<JObject> rows = FormImportEndpoints.CollectRows(labelProgress, apiTime,
                    id => FormImportEndpoints.Parse(new RestClientInterface(Globals.CloudServer + "/api/v1/machines/" + id + "/agent_info", HttpVerb.POST).MakeRequest(Globals.Token))["agent_info"],
                    AgentRow);
                FormImportEndpoints.WriteSheet("Agent Information", rows, apiTime, new Dictionary<string, string>
                {
                    { "protection_status", "Protected with Endpoint Protection, Scan Only with Incident Response, else Unprotected" }
                });
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// row already holds the machine's columns from CollectRows; the agent's flattened values
        /// are added after them.
        /// </summary>
        private static IEnumerable<JObject> AgentRow(JObject row, JToken agent)
        {
            FormImportEndpoints.Flatten((JObject)agent, "", row);
            // Only the first network card and its first address are used; with no card, both
            // columns are empty strings.
            JToken nic = agent["nics"] != null && agent["nics"].HasValues ? agent["nics"][0] : null;
            row["ip_address"] = nic != null && nic["ips"].HasValues ? nic["ips"][0].ToString() : "";
            row["mac_address"] = nic != null ? nic["mac_address"].ToString() : "";
            row["protection_status"] = FormImportEndpoints.Protection(agent["plugins"]);

            // a column for each plugin, with its version
            if (agent["plugins"] != null)
                foreach (JToken plugin in agent["plugins"])
                    row[plugin["product_name"].ToString()] = plugin["plugin_version"];
            yield return row;
        }
    }
}
