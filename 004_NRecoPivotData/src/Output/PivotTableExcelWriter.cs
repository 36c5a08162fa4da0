/*
 * Lays a pivot table out on a worksheet. Row dimension names and column keys fill the header rows,
 * and then each row key gets one sheet row in which every column key takes one cell per measure.
 * The totals column and totals row are added as null keys, which GetValue answers with totals. The
 * grand total cell is written only when GrandTotal is set.
 */
using System;
using System.Linq;
using OfficeOpenXml;

namespace NReco.PivotData.Output {
	/// <summary>
	/// Writes a pivot table into an EPPlus worksheet; keys and values that implement <see cref="IExcelStyle"/> style their cells.
	/// </summary>
	public class PivotTableExcelWriter : PivotTableWriterBase {

		/// <summary>
		/// Custom style of a cell.
		/// </summary>
		public interface IExcelStyle {
			void ApplyExcelStyle(ExcelRange excelCell);
		}

		ExcelWorksheet worksheet;

		public PivotTableExcelWriter(ExcelWorksheet worksheet) {
			this.worksheet = worksheet;
		}

		public void Write(IPivotTable pvtTbl) {
			int aggrCnt = GetAggregatorsCount(pvtTbl);
			int rowDims = Math.Max(pvtTbl.Rows.Length, 1);
			// There is one header row per column dimension, with at least one, plus a row of
			// measure names when a composite factory has several. For example, two column
			// dimensions and three measures give three header rows.
			int headerRows = Math.Max(pvtTbl.Columns.Length, 1) + (aggrCnt > 1 ? 1 : 0);
			var columnKeys = pvtTbl.ColumnKeys.Concat(TotalsColumn ? new ValueKey[] { null } : new ValueKey[0]).ToArray();
			var factories = aggrCnt > 1 ? ((CompositeAggregatorFactory)pvtTbl.PivotData.AggregatorFactory).Factories : null;
			for (int d = 0; d < pvtTbl.Rows.Length; d++)
				worksheet.Cells[headerRows, d + 1].Value = pvtTbl.Rows[d];
			for (int c = 0; c < columnKeys.Length; c++) {
				// Each column key spans aggrCnt sheet columns after the row label columns. With
				// one row dimension and two measures, key 0 starts at column 2 and key 1 at column
				// 4.
				int col = rowDims + 1 + c * aggrCnt;
				if (columnKeys[c] == null)
					worksheet.Cells[1, col].Value = TotalsColumnHeaderText;
				else
					for (int d = 0; d < pvtTbl.Columns.Length; d++)
						WriteCell(1 + d, col, columnKeys[c].DimKeys[d]);
				for (int m = 0; factories != null && m < aggrCnt; m++)
					worksheet.Cells[headerRows, col + m].Value = factories[m].ToString();
			}
			int row = headerRows + 1;
			foreach (var rowKey in pvtTbl.RowKeys.Concat(TotalsRow ? new ValueKey[] { null } : new ValueKey[0])) {
				if (rowKey == null)
					worksheet.Cells[row, 1].Value = TotalsRowHeaderText;
				else
					for (int d = 0; d < pvtTbl.Rows.Length; d++)
						WriteCell(row, d + 1, rowKey.DimKeys[d]);
				for (int c = 0; c < columnKeys.Length; c++) {
					if (rowKey == null && columnKeys[c] == null && !GrandTotal)
						continue;
					var aggr = pvtTbl.GetValue(rowKey, columnKeys[c]);
					var composite = aggr as CompositeAggregator;
					var aggrs = composite != null ? composite.Aggregators : new[] { aggr };
					for (int m = 0; m < aggrs.Length; m++)
						WriteCell(row, rowDims + 1 + c * aggrCnt + m, aggrs[m]);
				}
				row++;
			}
		}

		void WriteCell(int row, int col, object source) {
			var cell = worksheet.Cells[row, col];
			var aggr = source as IAggregator;
			// An aggregator with no rows gives an empty cell instead of its default Value. Object
			// arrays are written as joined text, and the empty key is written as its text.
			var value = aggr != null ? (aggr.Count > 0 ? aggr.Value : null) : source;
			cell.Value = value is object[] || Key.IsEmpty(value) ? (object)PivotTableHtmlWriter.FormatValue(value) : value;
			if (source is IExcelStyle)
				((IExcelStyle)source).ApplyExcelStyle(cell);
		}
	}
}
