using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the software installed on each endpoint of the "Endpoint Data" sheet (Globals.Machines), from its asset
    /// information, into the "Software Installed Data" sheet; software that ExcludeSoftware names (system tools, updaters) is left out.
    /// </summary>
    public partial class FormImportSoftwareInstalled : Form
    {
        private readonly ExcelHelper eHelper = new ExcelHelper();

        public FormImportSoftwareInstalled()
        {
            InitializeComponent();
        }

        public void GetData()
        {
            Show();
            try
            {
                Stopwatch apiTime = new Stopwatch();
                eHelper.InitiazeExcludedSoftware();
                eHelper.CreateWorksheet("Software Installed Data");
                eHelper.ClearAndLoad();
                List<JObject> rows = FormImportEndpoints.CollectRows(labelProgress, apiTime, FormImportAssetInfo.GetAssetInfo, SoftwareRows);
                FormImportEndpoints.WriteSheet("Software Installed", rows, apiTime);
            }
            finally
            {
                Close();
            }
        }

        private IEnumerable<JObject> SoftwareRows(JObject machineRow, JToken asset)
        {
            if (asset["software_installed"] == null) yield break;
            foreach (JObject software in asset["software_installed"])
            {
                if (eHelper.ExcludeSoftware(software["product"].ToString())) continue;
                JObject row = (JObject)machineRow.DeepClone();
                FormImportEndpoints.Flatten(software, "", row);
                yield return row;
            }
        }
    }
}
