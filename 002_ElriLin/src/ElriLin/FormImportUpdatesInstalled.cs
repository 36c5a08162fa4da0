using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the updates installed on each endpoint of the "Endpoint Data" sheet (Globals.Machines), from its asset
    /// information, into the "Updates Installed Data" sheet, a row for each update.
    /// </summary>
    public partial class FormImportUpdatesInstalled : Form
    {
        private readonly ExcelHelper eHelper = new ExcelHelper();

        public FormImportUpdatesInstalled()
        {
            InitializeComponent();
        }

        public void GetData()
        {
            Show();
            try
            {
                Stopwatch apiTime = new Stopwatch();
                eHelper.CreateWorksheet("Updates Installed Data");
                eHelper.ClearAndLoad();
                List<JObject> rows = FormImportEndpoints.CollectRows(labelProgress, apiTime, FormImportAssetInfo.GetAssetInfo, UpdateRows);
                FormImportEndpoints.WriteSheet("Updates Installed", rows, apiTime);
            }
            finally
            {
                Close();
            }
        }

        private static IEnumerable<JObject> UpdateRows(JObject machineRow, JToken asset)
        {
            if (asset["updates_installed"] == null) yield break;
            foreach (JObject update in asset["updates_installed"])
            {
                JObject row = (JObject)machineRow.DeepClone();
                FormImportEndpoints.Flatten(update, "", row);
                yield return row;
            }
        }
    }
}
