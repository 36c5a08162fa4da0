/*
 * Checks the table wrappers that recompute cells of the fixture's group-by-os count table: top-N
 * with an other group, percentages, differences, running values, heatmap colouring, pagination
 * markers, collapsed groups and keyword filtering. In that table Dev has LINUX 1, MAC 0, WINDOWS 1
 * and Sales has LINUX 0, MAC 1, WINDOWS 2; decorated cells expose HTML attributes through
 * PivotTableHtmlWriter.IHtmlCellAttributes.
 */
using System.Collections.Generic;
using System.Linq;
using NReco.PivotData;
using NReco.PivotData.Output;
using Xunit;

namespace NReco.PivotData.Tests {
	public class TransformTests {

		static PivotTable Table() {
			return new PivotTable(new[] { "group" }, new[] { "os" }, PivotDataTests.CountByGroupAndOs());
		}

		static IEnumerable<KeyValuePair<string, string>> HtmlAttributes(object cell) {
			return ((PivotTableHtmlWriter.IHtmlCellAttributes)cell).GetHtmlCodeAttributes();
		}

		[Fact]
		public void TopGroupsTheRestAsOther() {
			var top = new TopPivotTable(Table(), 1, 1);
			Assert.Equal(2, top.ColumnKeys.Length);
			Assert.Same(top.ColumnOtherKey, top.ColumnKeys[1].DimKeys[0]);
			// Only Dev's LINUX cell fits the expected 1 here, so the kept column is LINUX; the
			// second row's other cell sums Sales' MAC 1 and WINDOWS 2 to 3.
			Assert.Equal(1u, top.GetValue(top.RowKeys[0], top.ColumnKeys[0]).Value);
			var other = top.GetValue(top.RowKeys[1], top.ColumnKeys[1]);
			Assert.Equal(3u, other.Value);
			Assert.Contains(new KeyValuePair<string, string>("class", "pvtOtherValue"), HtmlAttributes(other));
			Assert.Contains(new KeyValuePair<string, string>("data-license", "evaluation"), HtmlAttributes(other));
			top.IncludeOtherGroups = false;
			Assert.Single(top.ColumnKeys);
		}

		[Fact]
		public void PercentageDifferenceAndRunningValue() {
			var table = Table();
			var percent = new PercentagePivotTable(table, PercentagePivotTable.PercentageMode.GrandTotal);
			// Sales WINDOWS 2 of the grand total 5 is 40 percent; of its column total 3 it is
			// 66.67, rounded to 67 with RoundDigits 0.
			Assert.Equal(40M, percent.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);
			var colPercent = new PercentagePivotTable(table, PercentagePivotTable.PercentageMode.ColumnTotal) { RoundDigits = 0 };
			Assert.Equal(67M, colPercent.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);

			var diff = new DifferencePivotTable(table, DifferencePivotTable.DifferenceMode.PreviousColumn);
			// Against the previous column: Sales WINDOWS 2 minus MAC 1 is 1, or 100 percent of 1;
			// the first column has no predecessor and Dev's MAC base is 0, so both give null.
			Assert.Equal(1M, diff.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);
			Assert.Null(diff.GetValue(table.RowKeys[1], table.ColumnKeys[0]).Value);
			diff.Percentage = true;
			Assert.Equal(100M, diff.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);
			Assert.Null(diff.GetValue(table.RowKeys[0], table.ColumnKeys[2]).Value);

			var running = new RunningValuePivotTable(table, RunningValuePivotTable.Direction.Row);
			// Running along Sales' row: 0, then 0 + 1, then 1 + 2 = 3, as decimals.
			Assert.Equal(new object[] { 0M, 1M, 3M }, table.ColumnKeys.Select(c => running.GetValue(table.RowKeys[1], c).Value));
			running.UseAggregateFunction(new MaxAggregatorFactory(null));
			// With Max as the running function the result is the largest of 0, 1, 2 and keeps the
			// count type.
			Assert.Equal(2u, running.GetValue(table.RowKeys[1], table.ColumnKeys[2]).Value);
		}

		[Fact]
		public void HeatmapColoursTheLargestValues() {
			var heatmap = new HeatmapPivotTable(Table(), HeatmapPivotTable.HeatmapMode.Table);
			var largest = heatmap.GetValue(heatmap.RowKeys[1], heatmap.ColumnKeys[2]);
			// 2 is the table's largest cell and gets full red; the count-1 cell and the grand
			// total come back without HTML attributes.
			Assert.Equal(2u, largest.Value);
			Assert.Contains(new KeyValuePair<string, string>("style", "background-color:#ff0000;"), HtmlAttributes(largest));
			Assert.False(heatmap.GetValue(heatmap.RowKeys[1], heatmap.ColumnKeys[1]) is PivotTableHtmlWriter.IHtmlCellAttributes);
			Assert.False(heatmap.GetValue(null, null) is PivotTableHtmlWriter.IHtmlCellAttributes);
		}

		[Fact]
		public void PaginateAddsNavigationKeys() {
			var page = new PaginatePivotTable(Table(), new PaginatePivotTable.Page(0, 1), new PaginatePivotTable.Page(1, 1));
			// Row page offset 0 size 1 keeps Dev plus a next marker; column page offset 1 size 1
			// keeps MAC between previous and next markers, the next one pointing at offset 1 + 1 =
			// 2.
			Assert.Equal(2, page.RowKeys.Length);
			Assert.Equal(3, page.ColumnKeys.Length);
			Assert.Equal("MAC", page.ColumnKeys[1].DimKeys[0]);
			Assert.Contains(new KeyValuePair<string, string>("class", "pvtPrevPage"), HtmlAttributes(page.ColumnKeys[0].DimKeys[0]));
			Assert.Contains(new KeyValuePair<string, string>("data-offset", "2"), HtmlAttributes(page.ColumnKeys[2].DimKeys[0]));
			Assert.Equal("...", page.GetValue(page.RowKeys[1], page.ColumnKeys[1]).Value);
			// Marker cells hold "...", while the row total still spans every column: Dev 1 + 0 + 1
			// = 2.
			Assert.Equal(2u, page.GetValue(page.RowKeys[0], null).Value);
			var rest = new PaginatePivotTable(Table(), new PaginatePivotTable.Page { Offset = 1 }, new PaginatePivotTable.Page());
			// Offset 1 with default size gives a previous marker then Sales; marker keys are not
			// strings and map to "...".
			Assert.Equal(new object[] { "...", "Sales" }, rest.RowKeys.Select(k => k.DimKeys[0] as string ?? "..."));
		}

		[Fact]
		public void CollapseShowsGroupsUntilExpanded() {
			var table = new PivotTable(new[] { "group", "os" }, null, PivotDataTests.CountByGroupAndOs());
			var collapsed = new CollapsePivotTable(table, new CollapsePivotTableConfiguration());
			Assert.Equal(2, collapsed.RowKeys.Length);
			Assert.Equal(3u, collapsed.GetValue(collapsed.RowKeys[1], null).Value);
			var expanded = new CollapsePivotTable(table, new CollapsePivotTableConfiguration { ExpandedRows = new[] { new[] { 1 } } });
			// By default only group rows remain, Sales summing to 3; expanding row index 1
			// replaces Sales by its MAC and WINDOWS rows, which carry a non-empty os key.
			Assert.Equal(new[] { "Dev", "MAC", "WINDOWS" }, expanded.RowKeys.Select(k => Key.IsEmpty(k.DimKeys[1]) ? k.DimKeys[0] : k.DimKeys[1]));
		}

		[Fact]
		public void KeywordFilterMatchesKeysAndValues() {
			var pvtData = PivotDataTests.CountByGroupAndOs();
			Assert.Equal(3u, new CubeKeywordFilter("sales").Filter(pvtData)[Key.Empty, Key.Empty].Value);
			Assert.Equal(2u, new CubeKeywordFilter("-sales").Filter(pvtData)[Key.Empty, Key.Empty].Value);
			// Matching ignores case; a leading minus excludes, leaving Dev's 2, and a comma joins
			// alternatives, WINDOWS 3 + MAC 1 = 4.
			Assert.Equal(4u, new CubeKeywordFilter("windows, mac").Filter(pvtData)[Key.Empty, Key.Empty].Value);
			var counted = new CubeKeywordFilter("count>1").Filter(pvtData);
			Assert.Equal(1, counted.Count);
			Assert.Equal(2u, counted["Sales", "WINDOWS"].Value);
			var parsed = new CubeKeywordFilter("os:win* +group<>dev").Parse().Single();
			Assert.Equal("os", parsed.Hint);
			Assert.True(parsed.EndLike);
			// The os: prefix becomes the hint, the trailing star sets EndLike, and the plus-joined
			// <> term becomes an excluding and-keyword.
			Assert.True(parsed.AndKeywords.Single().Exclude);
		}
	}
}
