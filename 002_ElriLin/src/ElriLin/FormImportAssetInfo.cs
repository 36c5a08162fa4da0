using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// Imports the asset information of each endpoint of the "Endpoint Data" sheet (Globals.Machines) into the
    /// "Asset Info Data" sheet, a row for each endpoint (its lists, as software and updates installed, have their own imports).
    /// </summary>
    public partial class FormImportAssetInfo : Form
    {
        private readonly ExcelHelper eHelper = new ExcelHelper();

        public FormImportAssetInfo()
        {
            InitializeComponent();
        }

        public void GetData()
        {
            Show();
            try
            {
                Stopwatch apiTime = new Stopwatch();
                eHelper.CreateWorksheet("Asset Info Data");
                eHelper.ClearAndLoad();
                List<JObject> rows = FormImportEndpoints.CollectRows(labelProgress, apiTime, GetAssetInfo, AssetRow);
                FormImportEndpoints.WriteSheet("Asset Information", rows, apiTime);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// The asset information of a machine, as the cloud gives it.
        /// </summary>
        internal static JToken GetAssetInfo(string machineId)
        {
            string json = new RestClientInterface(Globals.CloudServer + "/api/v1/machines/" + machineId + "/asset_info", HttpVerb.GET).MakeRequest(Globals.Token);
            return FormImportEndpoints.Parse(json)["asset_info"];
        }

        private static IEnumerable<JObject> AssetRow(JObject row, JToken asset)
        {
            FormImportEndpoints.Flatten((JObject)asset, "", row);
            yield return row;
        }
    }
}
