using System;
using NReco.PivotData;
using NReco.PivotData.Output;

namespace PivotDataExample {
	/// <summary>
	/// Builds a cube of endpoints by group and operating system, shows each group's share of its row
	/// and writes the table as CSV.
	/// </summary>
	class Program {
		static void Main(string[] args) {
			var endpoints = new[] {
				new { group = "Sales", operating_system = "WINDOWS" },
				new { group = "Sales", operating_system = "WINDOWS" },
				new { group = "Sales", operating_system = "MAC" },
				new { group = "Dev", operating_system = "LINUX" },
				new { group = "Dev", operating_system = "WINDOWS" }
			};
			var pivotData = new PivotData(new[] { "group", "operating_system" }, new CountAggregatorFactory(), endpoints);
			var pivotTable = new PivotTable(new[] { "group" }, new[] { "operating_system" }, pivotData);
			var percentages = new PercentagePivotTable(pivotTable, PercentagePivotTable.PercentageMode.RowTotal) { RoundDigits = 1 };
			new PivotTableCsvWriter(Console.Out).Write(percentages);
		}
	}
}
