/*
 * Writes a pivot table as CSV: a header record, one record per row key, then an optional totals
 * record. Every record uses the same layout: row dimension cells when RenderRowHeaderColumn is
 * set, then one cell per measure for each column key, then a totals block when TotalsColumn or
 * GrandTotal is set. Where a totals cell isn't wanted, empty cells are written so each record
 * keeps the header's column count. The optional Format delegates replace the default key, value,
 * measure-header and label text.
 */
using System;
using System.Globalization;

using System.IO;
using PivotHierarchy;

namespace NReco.PivotData.Output {
	public class PivotTableCsvWriter : PivotTableWriterBase {

		public Func<object, string, string> FormatKey { get; set; }
		public Func<IAggregator, int, string> FormatValue { get; set; }
		public Func<IAggregatorFactory, int, string> FormatMeasureHeader { get; set; }
		public Func<string, string> FormatDimensionLabel { get; set; }
		
		public string CsvDelimiter { get; set; }

		public bool RenderRowHeaderColumn { get; set; }
		
		TextWriter Writer { get; set; }

		public PivotTableCsvWriter(TextWriter writer) {
			Writer = writer;
			TotalsColumn = true;
			TotalsRow = true;
			RenderRowHeaderColumn = true;
		}

		public virtual void Write(IPivotTable pvtTbl) {
			// The delimiter falls back to a comma when CsvDelimiter is null.
			var csvWriter = new CsvWriter(Writer, CsvDelimiter ?? ",");
			WriteCsv(csvWriter, pvtTbl);
		}

		/// <summary>
		/// An object array is reduced to its first element, or to an empty cell when it has none;
		/// other values are converted with the invariant culture, and null becomes an empty cell.
		/// </summary>
		void WriteCsv(CsvWriter csv, Object obj) {
			if (obj is object[]) {
				var arr = (object[])obj;
				obj = arr.Length>0 ? arr[0] : null;
			}
			var objStr = obj !=null ? Convert.ChangeType(obj, typeof(string), CultureInfo.InvariantCulture) as string : String.Empty;
			csv.WriteValue(objStr);
		}

		/// <summary>
		/// With several measures, each header yields one cell per measure named "&lt;header&gt;
		/// &lt;measure&gt;", e.g. "2020 Sum"; with one measure, the header name alone is written.
		/// </summary>
		void WriteMeasureName(CsvWriter csv, String name, int aggrCnt, IPivotTable pvtTbl) {
			if (aggrCnt>1) {
				var compositeFactory = (CompositeAggregatorFactory)pvtTbl.PivotData.AggregatorFactory;
				for (int i=0;i<aggrCnt;i++) {
					var measureFacName = FormatMeasureHeader!=null ? FormatMeasureHeader(compositeFactory.Factories[i], i) : compositeFactory.Factories[i].ToString();
					string outputKey = string.Format("{0} {1}", name, measureFacName);
					csv.WriteValue(outputKey);
				}
			} else {
				csv.WriteValue(name);
			}
		}

		void WriteAggregatorValue(CsvWriter csv, IAggregator aggr) {
			WriteCsv(csv, FormatValue!=null ? FormatValue(aggr, 0) : aggr.Value);
		}
		void WriteAggregatorValues(CsvWriter csv, IAggregator aggr) {
			var compAggr = (CompositeAggregator)aggr;
			for (int i=0;i<compAggr.Aggregators.Length;i++) {
				var aggrValue = FormatValue!=null ? FormatValue(compAggr.Aggregators[i],i) : compAggr.Aggregators[i].Value;
				WriteCsv(csv, aggrValue);
			}
		}
		void WriteAggregatorEmptyValues(CsvWriter csv, int count) {
			for (int i = 0; i < count; i++) {
				WriteCsv(csv, (object)null);
			}
		} 

		/// <summary>
		/// The default key format gives an empty string for empty keys, so the column header
		/// builder skips those parts.
		/// </summary>
		String ToString(object key, string dim) {
			if (Key.IsEmpty(key))
				return string.Empty;
			return Convert.ToString(key);
		}
		string GetDimLabel(string dim) {
			return dim;
		}

		void WriteCsv(CsvWriter csv, IPivotTable pvtTbl) {
			var formatKeyValue = FormatKey ?? ToString;
			var formatDimLabel = FormatDimensionLabel ?? GetDimLabel;
			int aggCnt = GetAggregatorsCount(pvtTbl);
			Action<CsvWriter,IAggregator> writeAggrFn = WriteAggregatorValue;
			if (pvtTbl.PivotData.AggregatorFactory is CompositeAggregatorFactory)
				writeAggrFn = WriteAggregatorValues;
			if (RenderRowHeaderColumn) {
				if (pvtTbl.Rows.Length > 0) {
					for (int i = 0; i < pvtTbl.Rows.Length; i++) {
						// write dimension fields names as first columns
						csv.WriteValue(formatDimLabel(pvtTbl.Rows[i]));
					}
				} else {
					// With no row dimensions, a single header cell is still written, so the totals
					// record label below lines up with it.
					csv.WriteValue(TotalsColumnHeaderText);
				}
			}
			for (var c=0;c<pvtTbl.ColumnKeys.Length;c++) {
				var columnRowKey = pvtTbl.ColumnKeys[c];
				// column header
				string keyOut = string.Empty;
				for (var d = 0; d < pvtTbl.Columns.Length; d++) {
					var keyPart = formatKeyValue(columnRowKey.DimKeys[d], pvtTbl.Columns[d]);
					if (!string.IsNullOrEmpty(keyPart)) {
						// Non-empty key parts are joined by spaces, e.g. ("North", empty, "Q1")
						// becomes "North Q1".
						if (keyOut.Length > 0) keyOut += " ";
						keyOut += keyPart;
					}
				}
				WriteMeasureName(csv, keyOut, aggCnt, pvtTbl);
			}
			if (TotalsColumn || GrandTotal) {
				// totals column sign
				WriteMeasureName(csv, TotalsColumnHeaderText, aggCnt, pvtTbl);
			}

			csv.NextRecord();
			
			for (var rowIdx=0;rowIdx<pvtTbl.RowKeys.Length;rowIdx++) {
				var rowKey = pvtTbl.RowKeys[rowIdx];
				if (RenderRowHeaderColumn) {
					// write first column (fixed column would contain dimension values)
					for (int d = 0; d < rowKey.DimKeys.Length; d++) {
						csv.WriteValue(formatKeyValue( rowKey.DimKeys[d], pvtTbl.Rows[d]));
					}
				}
				for (int c = 0; c < pvtTbl.ColumnKeys.Length; c++) {
					writeAggrFn(csv, pvtTbl.GetValue(rowKey, pvtTbl.ColumnKeys[c]));
				}
				// When the totals block exists only because of GrandTotal, blank cells fill it so
				// the row stays aligned with the header.
				if (TotalsColumn) {
					writeAggrFn(csv, pvtTbl.GetValue(rowKey, null));
				} else if (GrandTotal) {
					WriteAggregatorEmptyValues(csv, aggCnt);
				}
				csv.NextRecord();
			}
			if (TotalsRow || GrandTotal) {
				// write totals line
				if (RenderRowHeaderColumn) {
					// Blank cells fill all but the last row-header column, and the totals label
					// goes in that last one.
					for (var d = 0; d < pvtTbl.Rows.Length-1; d++) {
						csv.WriteValue("");
					}
					csv.WriteValue(TotalsRowHeaderText);
				}
				for (var c=0;c<pvtTbl.ColumnKeys.Length;c++) {
					if (TotalsRow)
						writeAggrFn(csv, pvtTbl.GetValue(null, pvtTbl.ColumnKeys[c])); 
					else
						WriteAggregatorEmptyValues(csv, aggCnt);
				}
				// The grand total fills the totals block only when GrandTotal is set; if the block
				// exists only because of TotalsColumn, blanks are written instead.
				if (GrandTotal)
					writeAggrFn(csv, pvtTbl.GetValue(null, null));
				else if (TotalsColumn)
					WriteAggregatorEmptyValues(csv, aggCnt);
				csv.NextRecord();
			}
		}
		
	}
}
