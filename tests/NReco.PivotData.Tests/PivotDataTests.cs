/*
 * Exercises cube building and querying over a five-row fixture: counting from a data reader, every
 * registered aggregator built from configuration, batch versus one-shot loading, pivot tables and
 * slice queries, value- and key-based table sorting, and natural key order. Key.Empty in an
 * indexer selects the total across that dimension, and indexers need one key per dimension.
 * CountByGroupAndOs is also the shared cube of the other test classes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using NReco.PivotData;
using NReco.PivotData.Input;
using NReco.PivotData.Output;
using Xunit;

namespace NReco.PivotData.Tests {
	public class PivotDataTests {

		/// <summary>
		/// Per key the fixture holds Sales 3 rows, Dev 2, WINDOWS 3, MAC 1 and LINUX 1; Sales
		/// scores are 4, 6, 2 and Dev scores 10, 4, summing to 26.
		/// </summary>
		internal static readonly object[] Rows = {
			new { group = "Sales", os = "WINDOWS", score = 4 },
			new { group = "Sales", os = "WINDOWS", score = 6 },
			new { group = "Sales", os = "MAC", score = 2 },
			new { group = "Dev", os = "LINUX", score = 10 },
			new { group = "Dev", os = "WINDOWS", score = 4 }
		};

		internal static PivotData CountByGroupAndOs() {
			return new PivotData(new[] { "group", "os" }, new CountAggregatorFactory(), Rows);
		}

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
			// A combination with no rows still returns an aggregator with count 0 instead of
			// throwing; only a wrong number of keys throws.
			Assert.Equal(0u, pvtData["Dev", "MAC"].Count);
			Assert.Throws<ArgumentException>(() => pvtData["Dev"]);
		}

		[Fact]
		public void FactoryBuildsEachRegisteredAggregatorFromSource() {
			// Value positions in the composite result follow this order, so index 6 is ListUnique,
			// 8 is Variance and 10 is Mode.
			var names = new[] { "Count", "Sum", "Min", "Max", "Average", "CountUnique", "ListUnique", "List", "Variance", "Quantile", "Mode" };
			var cfg = new PivotDataConfiguration {
				Dimensions = new[] { "group" },
				Aggregators = names.Select(n => new AggregatorFactoryConfiguration(n, n == "Count" ? null : new object[] { "score" })).ToArray()
			};
			var source = new ObjectSource();
			var pvtData = new SourceReader(source, cfg).Read();
			var values = (object[])pvtData["Sales"].Value;
			Assert.Equal(new object[] { 3u, 12M, 2, 6, 4M, 3u }, values.Take(6));
			Assert.Equal(new object[] { 4, 6, 2 }, (object[])values[6]);
			Assert.Equal(new object[] { 4, 6, 2 }, (object[])values[7]);
			// Population variance of 4, 6, 2 around mean 4 is (0 + 4 + 4) / 3 = 8/3, and with only
			// a field given the expected value is its square root.
			Assert.Equal(Math.Sqrt(8.0 / 3), (double)values[8], 6);
			Assert.Equal(4M, values[9]);
			Assert.Equal(2, values[10]);
			// Over all five scores, sorted 2, 4, 4, 6, 10, the quantile value is the middle one,
			// 4.
			Assert.Equal(4M, ((object[])pvtData[Key.Empty].Value)[9]);

			var roundTrip = new PivotDataFactory().GetConfiguration(pvtData);
			// Count is skipped because its params are null, and the rest are compared on their
			// first parameter only, since the configuration read back may carry more.
			Assert.Equal(cfg.Aggregators.Skip(1), roundTrip.Aggregators.Skip(1).Select(a => new AggregatorFactoryConfiguration(a.Name, a.Params.Take(1).ToArray())));
			cfg.Aggregators = new[] { new AggregatorFactoryConfiguration("Median", null) };
			Assert.Equal("Unknown aggregator: Median", Assert.Throws<ArgumentException>(() => new PivotDataFactory().Create(cfg)).Message);
			cfg.Aggregators = new[] { new AggregatorFactoryConfiguration("Sum", null) };
			Assert.Equal("SumAggregatorFactory requires a field name.", Assert.Throws<ArgumentException>(() => new PivotDataFactory().Create(cfg)).Message);
		}

		class ObjectSource : IPivotDataSource {
			public void ReadData(Action<IEnumerable, Func<object, string, object>> handler) {
				handler(Rows, (row, field) => row.GetType().GetProperty(field).GetValue(row, null));
			}
		}

		[Fact]
		public void EagerAndLazyTotalsAgree() {
			var eager = new PivotData(new[] { "group", "os" }, new SumAggregatorFactory("score"), false);
			// Two ProcessData calls on one cube accumulate, first two rows then the other three,
			// so the result must equal the one-shot load.
			eager.ProcessData(Rows.Take(2), (r, f) => r.GetType().GetProperty(f).GetValue(r, null));
			eager.ProcessData(Rows.Skip(2), (r, f) => r.GetType().GetProperty(f).GetValue(r, null));
			var lazy = new PivotData(new[] { "group", "os" }, new SumAggregatorFactory("score"), Rows);
			Assert.Equal(lazy[Key.Empty, "WINDOWS"].Value, eager[Key.Empty, "WINDOWS"].Value);
			Assert.Equal(26M, eager[Key.Empty, Key.Empty].Value);
		}

		[Fact]
		public void PivotTableAndSliceQuery() {
			var pvtData = CountByGroupAndOs();
			var table = new PivotTable(new[] { "group" }, new[] { "os" }, pvtData);
			// Axis keys come out in ascending order, so row 1 is Sales and column 2 is WINDOWS,
			// whose Sales count is 2.
			Assert.Equal(new[] { "Dev", "Sales" }, table.RowKeys.Select(k => k.DimKeys[0]));
			Assert.Equal(new[] { "LINUX", "MAC", "WINDOWS" }, table.ColumnKeys.Select(k => k.DimKeys[0]));
			Assert.Equal(2u, table.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);
			// A null key on an axis selects its total: a null row gives the WINDOWS column total
			// 3, both null give the grand total 5.
			Assert.Equal(3u, table.GetValue(null, table.ColumnKeys[2]).Value);
			Assert.Equal(5u, table.GetValue(null, null).Value);

			var windows = new SliceQuery(pvtData).Where("os", "WINDOWS").Execute();
			Assert.Equal(3u, windows[Key.Empty, Key.Empty].Value);
			var byOs = new SliceQuery(pvtData).Dimension("os").Execute();
			Assert.Equal(new[] { "os" }, byOs.Dimensions);
			Assert.Equal(3u, byOs["WINDOWS"].Value);
			Assert.Throws<ArgumentException>(() => new SliceQuery(pvtData).Dimension("region"));

			var composite = new PivotData(new[] { "group" }, new CompositeAggregatorFactory(new CountAggregatorFactory(), new SumAggregatorFactory("score")), Rows);
			// Measure(1) keeps the composite's second aggregator, the Sum, so Dev gives 10 + 4 =
			// 14.
			var sums = new SliceQuery(composite).Measure(1).Execute();
			Assert.IsType<SumAggregatorFactory>(sums.AggregatorFactory);
			Assert.Equal(14M, sums["Dev"].Value);
		}

		[Fact]
		public void TableFactorySortsByValuesAndKeys() {
			var pvtData = new PivotData(new[] { "group", "os" }, new SumAggregatorFactory("score"), Rows);
			var cfg = new PivotTableConfiguration {
				Rows = new[] { "os" },
				Columns = new string[0],
				SortByValue = new PivotTableConfiguration.AxisValuesOrder(PivotTableConfiguration.TableAxis.Rows, null, ListSortDirection.Descending)
			};
			var table = new PivotTableFactory().Create(pvtData, cfg);
			// Score sums by os are WINDOWS 14, LINUX 10, MAC 2, hence the descending order; the
			// table's cube keeps only the os dimension.
			Assert.Equal(new[] { "WINDOWS", "LINUX", "MAC" }, table.RowKeys.Select(k => k.DimKeys[0]));
			Assert.Equal(new[] { "os" }, table.PivotData.Dimensions);

			cfg.Rows = new[] { "group", "os" };
			cfg.PreserveGroupOrder = true;
			cfg.SortGroupsBySubtotals = true;
			cfg.SortByValue.Direction = ListSortDirection.Ascending;
			table = new PivotTableFactory().Create(pvtData, cfg);
			// Group subtotals are Sales 12 and Dev 14, so ascending puts Sales first; inside each
			// group rows follow their own sums: MAC 2 before WINDOWS 10, WINDOWS 4 before LINUX
			// 10.
			Assert.Equal(new[] { "Sales/MAC", "Sales/WINDOWS", "Dev/WINDOWS", "Dev/LINUX" }, table.RowKeys.Select(k => k.DimKeys[0] + "/" + k.DimKeys[1]));
			var tied = new PivotData(new[] { "group", "os" }, new SumAggregatorFactory("score"), new[] {
				new { group = "A", os = "x", score = 1 }, new { group = "A", os = "y", score = 3 }, new { group = "B", os = "x", score = 2 }, new { group = "B", os = "y", score = 2 } });
			table = new PivotTableFactory().Create(tied, cfg);
			// Both groups total 4 and B's two rows tie at 2, and the expected order keeps such
			// ties in key order.
			Assert.Equal(new[] { "A/x", "A/y", "B/x", "B/y" }, table.RowKeys.Select(k => k.DimKeys[0] + "/" + k.DimKeys[1]));

			cfg.SortByValue = null;
			cfg.OrderKeys = new[] { new PivotTableConfiguration.AxisKeysOrder(PivotTableConfiguration.TableAxis.Rows, 0, ListSortDirection.Descending) };
			table = new PivotTableFactory().Create(pvtData, cfg);
			Assert.Equal(new[] { "Sales", "Sales", "Dev", "Dev" }, table.RowKeys.Select(k => k.DimKeys[0]));
		}

		[Fact]
		public void NaturalSortComparesNumbersInText() {
			var keys = new object[] { "item10", "Item2", null, "item1" };
			Array.Sort(keys, NaturalSortKeyComparer.Instance);
			// Null sorts first, letter case is ignored and digit runs compare as numbers, so 2
			// precedes 10; mixed numeric types compare by value too.
			Assert.Equal(new object[] { null, "item1", "Item2", "item10" }, keys);
			Assert.True(NaturalSortKeyComparer.Instance.Compare(2, 10.5M) < 0);
		}
	}
}
