/*
 * Renders the fixture through each writer and checks what it produces: CSV quoting and totals, a
 * DataTable whose totals row sorts with the data, HTML with heatmap attributes, an Excel sheet
 * re-read after saving, a star-schema DataSet, and a cube configuration plus index written under a
 * temporary directory.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NReco.PivotData;
using NReco.PivotData.File;
using NReco.PivotData.Output;
using OfficeOpenXml;
using Xunit;

namespace NReco.PivotData.Tests {
	public class WriterTests {

		static PivotTable Table() {
			return new PivotTable(new[] { "group" }, new[] { "os" }, PivotDataTests.CountByGroupAndOs());
		}

		[Fact]
		public void CsvWriterWritesTotalsAndQuotes() {
			var pvtData = new PivotData(new[] { "group" }, new CountAggregatorFactory(), new[] { new { group = "Sales, EU" }, new { group = "Dev" } });
			var csv = new StringWriter();
			new PivotTableCsvWriter(csv).Write(new PivotTable(new[] { "group" }, null, pvtData));
			// Carriage returns are stripped so the check holds for either line ending; the group
			// containing a comma is quoted and sorts after Dev.
			Assert.Equal("group,Totals\nDev,1\n\"Sales, EU\",1\nTotals,2\n", csv.ToString().Replace("\r", ""));
		}

		[Fact]
		public void DataTableWriterGivesSortableTotals() {
			var dt = new PivotTableDataTableWriter("os").Write(new PivotTable(new[] { "os" }, null, PivotDataTests.CountByGroupAndOs()));
			Assert.Equal(new[] { "os [Eval]", "Totals" }, dt.Columns.Cast<DataColumn>().Select(c => c.Caption));
			var sorted = dt.Select("", "Totals desc");
			Assert.Equal("Totals", sorted[0][0]);
			// The Totals row holds the grand total 5 in the Totals column, so a descending sort
			// puts it first, then WINDOWS with 3.
			Assert.Equal("WINDOWS", sorted[1][0]);
			Assert.Equal(3u, sorted[1][1]);
			var empty = new PivotTable(new[] { "group", "os" }, null, new PivotData(new[] { "group", "os" }, new CountAggregatorFactory()));
			// Even an empty cube yields one row here.
			Assert.Single(new PivotTableDataTableWriter("os") { SubtotalRows = true }.Write(empty).Rows);
		}

		[Fact]
		public void HtmlWriterWritesHeadersValuesAndTotals() {
			var html = new StringWriter();
			new PivotTableHtmlWriter(html).Write(new HeatmapPivotTable(Table(), HeatmapPivotTable.HeatmapMode.Table));
			var text = html.ToString();
			Assert.StartsWith("<table class=\"pvtTable\"><thead><tr><th>group</th><th>LINUX</th><th>MAC</th><th>WINDOWS</th><th>Totals</th></tr></thead>", text);
			// Sales has no LINUX rows, giving an empty cell; only its WINDOWS cell, the largest,
			// carries the heatmap style.
			Assert.Contains("<tr><th>Sales</th><td></td><td>1</td><td data-license=\"evaluation\" style=\"background-color:#ff0000;\">2</td><td>3</td></tr>", text);
			Assert.EndsWith("<tfoot><tr><th>Totals</th><td>1</td><td>1</td><td>3</td><td>5</td></tr></tfoot></table>", text);
		}

		[Fact]
		public void ExcelWriterWritesWorksheet() {
			var stream = new MemoryStream();
			using (var package = new ExcelPackage()) {
				new PivotTableExcelWriter(package.Workbook.Worksheets.Add("Pivot")).Write(new HeatmapPivotTable(Table(), HeatmapPivotTable.HeatmapMode.Table));
				package.SaveAs(stream);
			}
			// The package is reopened from a copy of the saved bytes, so the checks read what was
			// persisted.
			using (var package = new ExcelPackage(new MemoryStream(stream.ToArray()))) {
				var sheet = package.Workbook.Worksheets["Pivot"];
				// Row 1 holds headers and column 1 the group labels, so column 4 is WINDOWS after
				// LINUX and MAC, row 3 is Sales after Dev, and row 4 holds totals.
				Assert.Equal("WINDOWS", sheet.Cells[1, 4].Value);
				Assert.Equal("Sales", sheet.Cells[3, 1].Value);
				Assert.Equal(2.0, Convert.ToDouble(sheet.Cells[3, 4].Value));
				Assert.Equal("FF0000", sheet.Cells[3, 4].Style.Fill.BackgroundColor.Rgb);
				Assert.Equal("Totals", sheet.Cells[4, 1].Value);
				Assert.Equal(5.0, Convert.ToDouble(sheet.Cells[4, 5].Value));
			}
		}

		[Fact]
		public void StarSchemaAndCubeFiles() {
			var pvtData = PivotDataTests.CountByGroupAndOs();
			var ds = new DataSet();
			var schema = new DataSetStarSchemaWriter(ds).Write(pvtData);
			// Four fact rows for the four stored group-os pairs, and five dimension values across
			// both dimension tables.
			Assert.Equal(4, schema.FactsTable.Rows.Count);
			Assert.Equal(new[] { "Dev", "LINUX", "Sales", "MAC", "WINDOWS" }.OrderBy(s => s), schema.DimensionTables.SelectMany(t => t.Rows.Cast<DataRow>().Select(r => (string)r["Value"])).OrderBy(s => s));
			Assert.Throws<ArgumentException>(() => new DataSetStarSchemaWriter(new DataSet()).Write(new PivotData(new[] { "os" }, new CountAggregatorFactory())));

			// A fresh temporary directory per run; the writer creates the relative cubes path
			// under it, with the JSON configuration and an index file side by side.
			var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var cfg = new PivotDataFactory().GetConfiguration(pvtData);
			new CubeFileWriter("cubes/endpoints.cfg", new LocalFileSystem(dir)).Write(pvtData, cfg);
			var saved = JsonConvert.DeserializeObject<PivotDataConfiguration>(System.IO.File.ReadAllText(Path.Combine(dir, "cubes/endpoints.cfg")));
			Assert.Equal(pvtData.Dimensions, saved.Dimensions);
			Assert.True(new FileInfo(Path.Combine(dir, "cubes/endpoints.idx")).Length > 0);
			Directory.Delete(dir, true);
		}
	}
}
