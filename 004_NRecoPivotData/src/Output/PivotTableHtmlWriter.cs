/*
 * Writes a pivot table as one HTML table. The thead holds the column header levels, where header
 * nodes span columns and merged nodes also span rows, followed by an optional row of measure
 * names. Each row key gets one body row with its header cells and values, and a tfoot row holds
 * the totals. A composite value is spread over one cell per measure. Text is HTML-encoded unless a
 * cell source supplies its own HTML, and the writer is flushed at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using PivotHierarchy;

namespace NReco.PivotData.Output {
	/// <summary>
	/// Writes a pivot table as an HTML table; keys and values that implement <see cref="IHtmlCellAttributes"/> give their cell's HTML and attributes.
	/// </summary>
	public class PivotTableHtmlWriter : PivotTableWriterBase {

		/// <summary>
		/// Custom HTML of a cell: its inner HTML (null for the plain text) and its attributes (a null value leaves the attribute out).
		/// </summary>
		public interface IHtmlCellAttributes {
			string GetHtmlCode();
			IEnumerable<KeyValuePair<string, string>> GetHtmlCodeAttributes();
		}

		TextWriter writer;

		public PivotTableHtmlWriter(TextWriter writer) {
			this.writer = writer;
		}

		public void Write(IPivotTable pvtTbl) {
			int aggrCnt = GetAggregatorsCount(pvtTbl);
			int colDims = pvtTbl.Columns.Length, rowDims = pvtTbl.Rows.Length;
			int headerRows = Math.Max(colDims, 1) + (aggrCnt > 1 ? 1 : 0);
			var colLevels = HeaderNode.BuildLevels(pvtTbl.Columns, pvtTbl.ColumnKeys, false);
			writer.Write("<table class=\"pvtTable\"><thead>");
			// At least one header row is written even without column dimensions, so the row
			// dimension names, which span all header rows, are still placed.
			for (int level = 0; level < Math.Max(colDims, 1); level++) {
				writer.Write("<tr>");
				if (level == 0)
					foreach (var rowDim in pvtTbl.Rows)
						WriteCell("th", null, rowDim, 1, headerRows);
				if (colDims > 0)
					foreach (var node in colLevels[level])
						WriteCell("th", node.Key.DimKeys[level], node.Key.DimKeys[level], node.Occurrences * aggrCnt, node.IsMerged ? colDims - level : 1);
				if (level == 0 && TotalsColumn)
					WriteCell("th", null, TotalsColumnHeaderText, aggrCnt, Math.Max(colDims, 1));
				writer.Write("</tr>");
			}
			if (aggrCnt > 1) {
				writer.Write("<tr>");
				var factories = ((CompositeAggregatorFactory)pvtTbl.PivotData.AggregatorFactory).Factories;
				for (int c = 0; c < pvtTbl.ColumnKeys.Length + (TotalsColumn ? 1 : 0); c++)
					foreach (var factory in factories)
						WriteCell("th", null, factory, 1, 1);
				writer.Write("</tr>");
			}
			writer.Write("</thead><tbody>");
			// Header nodes of all levels are grouped by KeyIndex, so body row r writes only the
			// nodes whose KeyIndex is r.
			var rowNodes = HeaderNode.BuildLevels(pvtTbl.Rows, pvtTbl.RowKeys, false).SelectMany(l => l).ToLookup(n => n.KeyIndex);
			for (int r = 0; r < pvtTbl.RowKeys.Length; r++) {
				var rowKey = pvtTbl.RowKeys[r];
				writer.Write("<tr>");
				foreach (var node in rowNodes[r])
					WriteCell("th", node.Key.DimKeys[node.Depth], node.Key.DimKeys[node.Depth], node.IsMerged ? rowDims - node.Depth : 1, node.Occurrences);
				foreach (var colKey in pvtTbl.ColumnKeys)
					WriteValue(pvtTbl.GetValue(rowKey, colKey));
				if (TotalsColumn)
					WriteValue(pvtTbl.GetValue(rowKey, null));
				writer.Write("</tr>");
			}
			writer.Write("</tbody>");
			if (TotalsRow) {
				writer.Write("<tfoot><tr>");
				WriteCell("th", null, TotalsRowHeaderText, Math.Max(rowDims, 1), 1);
				foreach (var colKey in pvtTbl.ColumnKeys)
					WriteValue(pvtTbl.GetValue(null, colKey));
				if (TotalsColumn && GrandTotal)
					WriteValue(pvtTbl.GetValue(null, null));
				else if (TotalsColumn)
					WriteCell("td", null, null, aggrCnt, 1);
				writer.Write("</tr></tfoot>");
			}
			writer.Write("</table>");
			writer.Flush();
		}

		void WriteValue(IAggregator aggr) {
			var composite = aggr as CompositeAggregator;
			if (composite != null) {
				foreach (var inner in composite.Aggregators)
					WriteValue(inner);
				return;
			}
			// A value with no aggregated rows gives an empty cell. The aggregator itself is passed
			// as the source so it can supply its own HTML and attributes.
			WriteCell("td", aggr, aggr.Count > 0 ? aggr.Value : null, 1, 1);
		}

		internal static string FormatValue(object value) {
			if (value is object[])
				return string.Join(", ", ((object[])value).Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		void WriteCell(string tag, object source, object value, int colspan, int rowspan) {
			writer.Write("<" + tag);
			if (colspan > 1)
				writer.Write(" colspan=\"" + colspan + "\"");
			if (rowspan > 1)
				writer.Write(" rowspan=\"" + rowspan + "\"");
			// The default content is the encoded text. Custom HTML replaces it without encoding,
			// while attribute values are always encoded.
			var html = WebUtility.HtmlEncode(FormatValue(value));
			var cellAttrs = source as IHtmlCellAttributes;
			if (cellAttrs != null) {
				html = cellAttrs.GetHtmlCode() ?? html;
				foreach (var attr in cellAttrs.GetHtmlCodeAttributes() ?? new KeyValuePair<string, string>[0])
					if (attr.Value != null)
						writer.Write(" " + attr.Key + "=\"" + WebUtility.HtmlEncode(attr.Value) + "\"");
			}
			writer.Write(">" + html + "</" + tag + ">");
		}
	}
}
