/*
 * Checks license enforcement: with no key installed, the percentage and heatmap wrappers refuse a
 * table over the row limit, and malformed or revoked keys are rejected while leaving no license
 * set.
 */
using System;
using System.Linq;
using NReco.PivotData;
using Xunit;

namespace NReco.PivotData.Tests {
	public class LicenseTests {

		[Fact]
		public void WithoutLicenseTheStatedLimitsApply() {
			Assert.Null(License.GetLicense());
			// 1001 distinct ids give 1001 table rows, one past the 1000-row limit quoted in the
			// expected message.
			var rows = Enumerable.Range(0, 1001).Select(i => new { id = i }).ToArray();
			var table = new PivotTable(new[] { "id" }, null, new PivotData(new[] { "id" }, new CountAggregatorFactory(), rows));
			var ex = Assert.Throws<Exception>(() => new PercentagePivotTable(table, PercentagePivotTable.PercentageMode.GrandTotal));
			Assert.Equal("Pivot table with more than 1000 rows requires a license key.", ex.Message);
			Assert.Throws<Exception>(() => new HeatmapPivotTable(table, HeatmapPivotTable.HeatmapMode.Table));
		}

		[Fact]
		public void WrongKeysAreRefused() {
			Assert.Equal("Invalid license key.", Assert.Throws<Exception>(() => License.SetLicenseKey("Acme 100", "")).Message);
			Assert.Equal("The license key is revoked.", Assert.Throws<Exception>(() => License.SetLicenseKey("Acme 206506039520", "a2V5")).Message);
			Assert.Null(License.GetLicense());
		}
	}
}
