/*
 * Wraps another pivot table and reports, for each cell, the difference between that cell's value
 * and the value of a comparison cell, optionally as a percentage and rounded. A public constructor
 * picks the comparison source: either a neighbouring row or column, found through the
 * KeyIndexCache's key-to-index maps, or a caller-supplied function that receives a
 * PivotTableValueContext. GetValue reads the current and comparison aggregators from the wrapped
 * table, and GetAggregator turns them into a read-only DifferenceAggregate. For composite
 * aggregator factories, only the measure at MeasureIndex is replaced. Rows, columns and keys pass
 * straight through to the wrapped table.
 */
using System;
using PivotHierarchy;


namespace NReco.PivotData {
	/// <summary>
	/// A pivot table comparing ("difference") other pivot table cell values.
	/// </summary>
	/// <remarks>
	/// Allows to calculate difference between current cell value and aggregated 
	/// value of some other cell (by same dimension key or on provided index shift from current cell).
	/// </remarks>
	public class DifferencePivotTable : IPivotTable {

		public enum DifferenceMode { PreviousRow, NextRow, PreviousColumn, NextColumn };
		

		IPivotTable _PivotTable;
		/// <summary>
		/// Assigned once in a public constructor; it takes row and column keys and returns the
		/// comparison aggregator, or null when there is none.
		/// </summary>
		Func<ValueKey,ValueKey, IAggregator> GetFromValue;
		int MeasureIndex;
		/// <summary>
		/// Cached at construction so GetValue knows whether cells may hold CompositeAggregator
		/// instances whose single measure must be replaced.
		/// </summary>
		bool IsCompositeFactory;

		public bool Percentage { get; set; }
		public int? RoundDigits { get; set; }

		KeyIndexCache _BasePivotTableHelper;
		

		/// <summary>
		/// Initializes a new instance of the <see cref="NReco.PivotData.DifferencePivotTable"/> class.
		/// </summary>
		/// <param name="pivotTable">Original pivot table</param>
		/// <param name="diffMode">Difference mode</param>
		public DifferencePivotTable(IPivotTable pivotTable, DifferenceMode diffMode) : this(pivotTable, diffMode, 0) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NReco.PivotData.DifferencePivotTable"/> class.
		/// </summary>
		/// <param name="pivotTable">Original pivot table</param>
		/// <param name="diffMode">Difference mode</param>
		/// <param name="measureIndex">Measure index (default 0)</param>
		public DifferencePivotTable(IPivotTable pivotTable, DifferenceMode diffMode, int measureIndex) : this(pivotTable, measureIndex) {
			switch (diffMode) {
				case DifferenceMode.NextColumn: GetFromValue = GetFromNextColumn; break;
				case DifferenceMode.PreviousColumn: GetFromValue = GetFromPreviousColumn; break;
				case DifferenceMode.NextRow: GetFromValue = GetFromNextRow; break;
				case DifferenceMode.PreviousRow: GetFromValue = GetFromPreviousRow; break;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NReco.PivotData.DifferencePivotTable"/> class with 
		/// specified aggregator function.
		/// </summary>
		/// <param name="pivotTable">Original pivot table</param>
		/// <param name="getFromValue">Function to aggregate value to compare</param>
		/// <param name="measureIndex">Measure index.</param>
		public DifferencePivotTable(IPivotTable pivotTable, Func<PivotTableValueContext, IAggregator> getFromValue, int measureIndex) : this(pivotTable, measureIndex) {
			// Adapts the caller's function to the key-pair delegate shape; each call builds a
			// fresh context that shares the same index cache.
			GetFromValue = (rowKey, colKey) => getFromValue(
				new PivotTableValueContext(rowKey, colKey, _BasePivotTableHelper)
			);
		}

		private DifferencePivotTable(IPivotTable basePivotTable, int measureIndex) {
			// When the validator reports an invalid state, a wrapped table with more than 1000
			// column keys or more than 1000 row keys is rejected with an exception.
			if (!License.Validator.IsValid()) {
				if (basePivotTable.ColumnKeys.Length > 1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString1(), 1000);
				if (basePivotTable.RowKeys.Length > 1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString2(), 1000);
			}

			_PivotTable = basePivotTable;
			// Built from the wrapped table; the neighbour lookups use its key-to-index maps to
			// find a cell's position.
			_BasePivotTableHelper = new KeyIndexCache(_PivotTable);
			MeasureIndex = measureIndex;
			IsCompositeFactory = _PivotTable.PivotData.AggregatorFactory is CompositeAggregatorFactory;
		}

		/// <summary>
		/// Finds the column's position and reads the next one in the same row, e.g. index 2 of 5
		/// reads index 3. An unknown key or the last column yields null, so that cell gets no
		/// difference.
		/// </summary>
		private IAggregator GetFromNextColumn(ValueKey rowKey, ValueKey colKey) {
			int colIndex;
			if (!_BasePivotTableHelper.GetColumnKeyIndexes().TryGetValue(colKey, out colIndex))
				return null;
			if (colIndex+1 >= _PivotTable.ColumnKeys.Length)
				return null;
			return _PivotTable.GetValue(rowKey, _PivotTable.ColumnKeys[colIndex+1]);
		}

		/// <summary>
		/// Mirror of the next-column lookup; the first column has no predecessor and yields null.
		/// </summary>
		private IAggregator GetFromPreviousColumn(ValueKey rowKey, ValueKey colKey) {
			int colIndex;
			if (!_BasePivotTableHelper.GetColumnKeyIndexes().TryGetValue(colKey, out colIndex))
				return null;
			if (colIndex-1 < 0)
				return null;
			return _PivotTable.GetValue(rowKey, _PivotTable.ColumnKeys[colIndex-1]);
		}

		/// <summary>
		/// Same scheme as the column lookups, but it moves along RowKeys and keeps the column key.
		/// </summary>
		private IAggregator GetFromNextRow(ValueKey rowKey, ValueKey colKey) {
			int rowIndex;
			if (!_BasePivotTableHelper.GetRowKeyIndexes().TryGetValue(rowKey, out rowIndex))
				return null;
			if (rowIndex+1 >= _PivotTable.RowKeys.Length)
				return null;
			return _PivotTable.GetValue(_PivotTable.RowKeys[rowIndex+1], colKey);
		}

		private IAggregator GetFromPreviousRow(ValueKey rowKey, ValueKey colKey) {
			int rowIndex;
			if (!_BasePivotTableHelper.GetRowKeyIndexes().TryGetValue(rowKey, out rowIndex))
				return null;
			if (rowIndex-1 < 0)
				return null;
			return _PivotTable.GetValue(_PivotTable.RowKeys[rowIndex-1], colKey);
		}

		public string[] Columns { get { return _PivotTable.Columns; } }

		public string[] Rows { get { return _PivotTable.Rows; } }

		public ValueKey[] ColumnKeys { get { return _PivotTable.ColumnKeys; } }

		public ValueKey[] RowKeys { get { return _PivotTable.RowKeys; } }

		public IPivotData PivotData { get { return _PivotTable.PivotData; } }
		
		IAggregator GetAggregator(IAggregator curValueAggr, IAggregator cmpValueAggr) {
			// With no comparison value, the cell keeps its count but has a null value.
			if (cmpValueAggr==null)
				return new DifferenceAggregate(curValueAggr.Count);
			// Values that cannot be converted count as 0 through the 0m fallback.
			var curVal = ConvertHelper.ConvertToDecimal(curValueAggr.Value, 0m);
			var cmpVal = ConvertHelper.ConvertToDecimal(cmpValueAggr.Value, 0m);
			var diffVal = curVal - cmpVal;
			// The percentage is relative to the comparison value: current 150 and comparison 120
			// give 30 * 100 / 120 = 25.
			if (Percentage) {
				if (cmpVal!=0m) {
					diffVal = diffVal * 100m / cmpVal;
				} else {
					// A zero base would divide by zero, so the result carries a null value
					// instead.
					return new DifferenceAggregate(curValueAggr.Count);
				}
			}
			if (RoundDigits.HasValue) {
				// Math.Round on decimal uses banker's rounding by default, so 2.5 rounded to 0
				// digits gives 2.
				diffVal = Math.Round(diffVal, RoundDigits.Value);
			}

			return new DifferenceAggregate(curValueAggr.Count, diffVal);
		}

		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			// Null keys, or keys with an empty part, skip the comparison lookup, so those cells
			// get a null difference.
			bool isEmptyRowColKey = rowKey == null || colKey == null || rowKey.HasEmpty || colKey.HasEmpty;
			var curValue = _PivotTable.GetValue(rowKey, colKey);
			var comparingValue = isEmptyRowColKey ? null : GetFromValue(rowKey, colKey);
			if (IsCompositeFactory) {
				var curComposite = curValue as CompositeAggregator;
				if (curComposite!=null) {
					var comparingComposite = (CompositeAggregator)comparingValue;
					// Cloning the array means replacing one measure leaves the wrapped table's
					// array untouched; the other measures pass through unchanged.
					var composite = (IAggregator[])curComposite.Aggregators.Clone();
					composite[MeasureIndex] = GetAggregator(composite[MeasureIndex], comparingComposite!=null ? comparingComposite.Aggregators[MeasureIndex] : null);
					return new CompositeAggregator(composite);
				}
			}
			
			return GetAggregator(curValue, comparingValue);
		}

		/// <summary>
		/// A read-only result aggregator that holds the computed difference. Push, Merge and
		/// GetState throw NotSupportedException because the value is derived, not accumulated.
		/// </summary>
		internal class DifferenceAggregate : IAggregator {

			uint MyCount;
			object NullableValue;

			internal DifferenceAggregate(uint count, object nullableValue=null) {
				this.MyCount = count;
				this.NullableValue = nullableValue; // null if invalid difference
			}


			public void Push(object val, Func<object, string, object> customAggregatorFn) {
				throw new NotSupportedException();
			}

			public object Value {
				get {
					return NullableValue;  
				}
			}

			/// <summary>
			/// When a value is present the count is at least 1, so a cell with a computed
			/// difference never reports a count of 0.
			/// </summary>
			public uint Count {
				get {
					if (NullableValue == null)
						return MyCount;
					return Math.Max(MyCount,1);
				}
			}

			public void Merge(IAggregator aggr) {
				throw new NotSupportedException();
			}

			public object GetState() {
				throw new NotSupportedException();
			}
		}
	}
}
