/*
 * Converts a pivot table into a flat DataTable. Its columns are the row dimension values first,
 * then one column per measure for each column key, then optional totals columns. CreateResultTable
 * fixes the schema first, including measure types inferred by scanning all pivot cells. Write then
 * fills the rows, computing each cell's column index from the row dimension count, the column key
 * index and the measure count. The subtotal flags cut row or column keys to one level less before
 * both steps, and empty keys and empty aggregators are written as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Data;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using PivotHierarchy;

namespace NReco.PivotData.Output {
	public class PivotTableDataTableWriter : PivotTableWriterBase {

		public string ColumnCaptionSeparator { get; set; }
		public Func<object, string, string> FormatColumnKey { get; set; }
        public Func<IAggregatorFactory, string> FormatAggregatorName { get; set; }

        public bool SubtotalRows { get; set; }
        public bool SubtotalColumns { get; set; }

		string dtName;
		public PivotTableDataTableWriter(string tableName) {
			ColumnCaptionSeparator = " / ";
			dtName = tableName;
		}

        /// <summary>
        /// Caption and column type of one measure; there is one descriptor per aggregator, in
        /// aggregator order.
        /// </summary>
        internal class MeasureDescriptor {
            internal Type DataType;
            internal String Caption;
        }

		public DataTable Write(IPivotTable pvtTbl) {
            var pvtRows = pvtTbl.RowKeys;
            // With SubtotalRows and more than one row dimension, the row keys are passed through
            // HeaderNode.TruncateKeys with a depth of one less than the row dimension count.
            if (SubtotalRows && pvtTbl.Rows.Length>1)
                pvtRows = HeaderNode.TruncateKeys(pvtRows, pvtTbl.Rows.Length-1).ToArray();
            var pvtCols = pvtTbl.ColumnKeys;
            if (SubtotalColumns && pvtTbl.Columns.Length>1)
                pvtCols = HeaderNode.TruncateKeys(pvtCols, pvtTbl.Columns.Length - 1).ToArray();
            
			var aggrs = GetAggregatorsInfo(pvtTbl);

			// build result table structure
			var resultTable = CreateResultTable(pvtTbl, pvtCols, aggrs);

			// fill result table
            Action<object[], int, IAggregator> writeAggrFn = WriteAggregatorValue;
            if (pvtTbl.PivotData.AggregatorFactory is CompositeAggregatorFactory)
                writeAggrFn = WriteAggregatorValues;

			for (var r=0;r<pvtRows.Length;r++) {
				var rowKey = pvtRows[r];
				// prepare data row
				object[] dataRow = new object[resultTable.Columns.Count];
				for (var d=0;d<rowKey.DimKeys.Length;d++) {
					var val = rowKey.DimKeys[d];
					if (Key.IsEmpty(val)) // dirty trick to avoid problems with data readers (missed headers etc)
						val = DBNull.Value;
					dataRow[d] = val; 
				}
				for (var c=0;c<pvtCols.Length;c++) {
                    // The block for column key c starts after the row dimension cells; e.g. with 2
                    // row dimensions and 3 measures, c=1 fills columns 5 to 7.
                    writeAggrFn(dataRow, rowKey.DimKeys.Length + c * aggrs.Length, pvtTbl.GetValue(rowKey, pvtCols[c]));
				}
				// put data
                if (TotalsColumn)
                    writeAggrFn(dataRow, rowKey.DimKeys.Length + pvtCols.Length * aggrs.Length, pvtTbl.GetValue(rowKey, null));
				resultTable.Rows.Add(dataRow);
			}
            if (TotalsRow || GrandTotal) {
                object[] dataRow = new object[resultTable.Columns.Count];
                // The label goes into the first column only when that column is string-typed,
                // since a typed column can't hold the text; otherwise the cell is DBNull.
                dataRow[0] = TotalsRowHeaderText != null && resultTable.Columns[0].DataType==typeof(String) ? (object)TotalsRowHeaderText : DBNull.Value;
				for (var c=0;c<pvtCols.Length;c++) {
                    writeAggrFn(dataRow, pvtTbl.Rows.Length+c*aggrs.Length, pvtTbl.GetValue(null, pvtCols[c]));
				}
				if (GrandTotal)
					writeAggrFn(dataRow, pvtTbl.Rows.Length + pvtCols.Length * aggrs.Length, pvtTbl.GetValue(null,null));
				resultTable.Rows.Add(dataRow);
			}
			return resultTable;
		}

        void WriteAggregatorValue(object[] dataRow, int idx, IAggregator aggr) {
			dataRow[idx] = GetAggregatorValue(aggr, 0);
        }
        void WriteAggregatorValues(object[] dataRow, int idx, IAggregator aggr) {
            var composite = (CompositeAggregator)aggr;
            for (int i=0;i<composite.Aggregators.Length;i++)
                dataRow[idx+i] = GetAggregatorValue(composite.Aggregators[i], i);
        }

		/// <summary>
		/// Override point for cell values: an aggregator with no counted records, or with a null
		/// value, yields DBNull.
		/// </summary>
		protected virtual Object GetAggregatorValue(IAggregator aggr, int aggrIdx) {
            var val = aggr.Value;
            // rows without records in data source -- can be ignored (avoid problems on reports)
			if (aggr.Count == 0 || val == null)
				return DBNull.Value;
			return val;
		}

		/// <summary>
		/// Columns are added in the same order Write indexes them: row dimensions, then each column
		/// key times each measure, then the totals.
		/// </summary>
		DataTable CreateResultTable(IPivotTable pvtTbl, ValueKey[] colKeys, MeasureDescriptor[] aggrs) {
			var result = new DataTable(dtName);
			
			Action<string,Type> addColumn = (colName,colType) => {
				// The name is lowercased, with " / " turned into "_" and spaces removed, e.g.
				// "North / Sum" becomes "north_sum". On a clash, the current column count is
				// appended, and the caption keeps the original text.
				string resultColName = ResolveValidColumnName(colName);
				if (result.Columns.Contains(resultColName))
					resultColName += result.Columns.Count.ToString();
				// dirty trick: headers would not be created by DataReader if column name contains spaces
				result.Columns.Add(resultColName, colType).Caption = colName;
			};

			// add row dimension columns
			for (var d = 0; d < pvtTbl.Rows.Length; d++) {
				var dimKeyType = GetDimKeyType(pvtTbl.RowKeys, d);
				var dimColName = pvtTbl.Rows[d];
				if (!License.Validator.IsValid())
					dimColName += " [Eval]";
                addColumn(dimColName, dimKeyType);
			}

			// add data columns
			for (var c=0;c<colKeys.Length;c++) {
				var colName = GetColumnName(pvtTbl, colKeys[c]);
				for (var m = 0; m < aggrs.Length; m++) {
                    // With one measure, the column uses the key name alone; otherwise
                    // ColumnCaptionSeparator and the measure caption are appended to it.
                    var aggrColName = aggrs.Length == 1 ? colName : colName + ColumnCaptionSeparator + aggrs[m].Caption;
                    addColumn(aggrColName, aggrs[m].DataType);
				}
			}

			// add summary data column
			if (TotalsColumn || GrandTotal) {
				for (var m = 0; m < aggrs.Length; m++) {
                    var aggrColName = aggrs.Length == 1 ? TotalsColumnHeaderText : TotalsColumnHeaderText + ColumnCaptionSeparator + aggrs[m].Caption;
                    addColumn(aggrColName, aggrs[m].DataType);
				}
			}
			return result;
		}

		Type GetDimKeyType(ValueKey[] rowKeys, int rowI) {
			return PivotDataHelper.GetDimensionType(rowKeys.Select( rowKey => rowKey.DimKeys[rowI] ));
        }

        /// <summary>
        /// The default column key format turns empty keys into "#empty" and formats others with the
        /// invariant culture.
        /// </summary>
        string ToString(object key, string dim) {
            if (Key.IsEmpty(key))
                return "#empty";
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        string ResolveValidColumnName(string colName) {
            return colName.Replace(" / ", "_").Replace(" ", string.Empty).ToLower();
        }

		string GetColumnName(IPivotTable pvtTbl, ValueKey colKey) {
			var formatValue = FormatColumnKey ?? ToString;
			var keysString = new string[colKey.DimKeys.Length];
			for (var d = 0; d < colKey.DimKeys.Length; d++) {
				keysString[d] = formatValue(colKey.DimKeys[d], pvtTbl.Columns[d]);
			}
			// With the default separator, keys ("North", 2020) give "North / 2020".
			return string.Join(ColumnCaptionSeparator, keysString);
		}

        string GetAggregatorName(IAggregatorFactory aggrFactory) {
            return aggrFactory.ToString();
        }

        /// <summary>
        /// Scans the cells and merges their value types with UpdateAggregatorType, reading
        /// sub-aggregator idx for composite cells. It stops once the type becomes object, and falls
        /// back to string when no non-null value is found.
        /// </summary>
        Type GetAggregatorType(IPivotData data, int idx) {
            Type aggrType = null;
            bool composite = data.AggregatorFactory is CompositeAggregatorFactory;
            foreach (var cell in data) {
                if (composite) {
                    CompositeAggregator composAgg;
                    if ((composAgg = cell.Value as CompositeAggregator) != null) {
                        if (UpdateAggregatorType(composAgg.Aggregators[idx].Value, ref aggrType)) 
                            continue;
                        break;
                    }
                }
                if (!UpdateAggregatorType(cell.Value.Value, ref aggrType))
                    break;
            }
            return aggrType ?? typeof(String);
        }

        MeasureDescriptor[] GetAggregatorsInfo(IPivotTable pvtTbl) {            
            var aggrNameFn = FormatAggregatorName ?? GetAggregatorName;
            var result = new List<MeasureDescriptor>();
            if (pvtTbl.PivotData.AggregatorFactory is CompositeAggregatorFactory) {
                var compAggrFactory = (CompositeAggregatorFactory)pvtTbl.PivotData.AggregatorFactory;
                for (int i = 0; i < compAggrFactory.Factories.Length;i++) {
                    var aggrFactory = compAggrFactory.Factories[i];
                    result.Add(new MeasureDescriptor { Caption = aggrNameFn(aggrFactory), DataType = GetAggregatorType(pvtTbl.PivotData, i) });
                }
            } else {
                var aggrFactory = pvtTbl.PivotData.AggregatorFactory.Create();
                result.Add(new MeasureDescriptor { Caption = aggrNameFn(pvtTbl.PivotData.AggregatorFactory), DataType = GetAggregatorType(pvtTbl.PivotData, 0) });
            }
            return result.ToArray();
        }


        /// <summary>
        /// Merge rule: null and DBNull are ignored and the first seen type is taken. A type derived
        /// from the current one keeps it, while a base of the current one replaces it. Unrelated
        /// types, e.g. int then double, become object and return false to stop the scan.
        /// </summary>
        static Boolean UpdateAggregatorType(Object val, ref Type aggrType) {
            if (val==null || DBNull.Value.Equals(val))
                return true;
            var curType = val.GetType();
            if (aggrType == null) {
                aggrType = curType;
            } else if (aggrType != curType) {
                if (aggrType.IsAssignableFrom(curType)) {
                    return true;
                } else if (curType.IsAssignableFrom(aggrType)) {
                    aggrType = curType;
                } else {
                    aggrType = typeof(Object);
                    return false; // can't do better -- return
                }
            }
            return true;
        }

	}
}
