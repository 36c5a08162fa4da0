using System;
using System.Data;
using System.Linq;
using NReco.PivotData;
using Xunit;

namespace NReco.PivotData.Tests {
	public class PivotDataTests {

		[Fact]
		public void CubeFromDataTableReaderCountsByKeysWithTotals() {
			var dt = new DataTable();
			dt.Columns.Add("group");
			dt.Columns.Add("operating_system");
			dt.Rows.Add("Sales", "WINDOWS");
			dt.Rows.Add("Sales", "MAC");
			dt.Rows.Add("Dev", "WINDOWS");
			var pvtData = new PivotData(new[] { "group", "operating_system" }, new CountAggregatorFactory(), new DataTableReader(dt));
			Assert.Equal(2u, pvtData["Sales", Key.Empty].Value);
			Assert.Equal(2u, pvtData[Key.Empty, "WINDOWS"].Value);
			Assert.Equal(3u, pvtData[Key.Empty, Key.Empty].Value);
		}
	}
}
