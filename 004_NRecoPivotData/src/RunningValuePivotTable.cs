using System;
using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Running total pivot table implementation for <see cref="IPivotTable"/>.
	/// </summary>
	public class RunningValuePivotTable : IPivotTable {
		
		IPivotTable _PivotTable;
		Func<ValueKey, ValueKey, IAggregator> _ValueSelector;
		int _MeasureIndex;
		bool _CompositeAggregator;

		IAggregatorFactory _RunningFunc;

		IDictionary<ValueKey, int> _ColKeysIndex;
		IDictionary<ValueKey, int> _RowKeysIndex;

		public enum Direction { Column, Row };

		/// <summary>
		/// Initializes a new instance of the <see cref="RunningValuePivotTable"/> class.
		/// </summary>
		/// <param name="pivotTable">The base pivot table.</param>
		/// <param name="direction">The direction to calculate running total.</param>
		public RunningValuePivotTable(IPivotTable pivotTable, Direction direction)
			: this(pivotTable, direction, 0) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RunningValuePivotTable"/> class.
		/// </summary>
		/// <param name="pivotTable">The base pivot table.</param>
		/// <param name="direction">The direction to calculate running total.</param>
		/// <param name="measureIndex">Index of pivot table measure to calculate running total (in case of multi-measure pivot table).</param>
		public RunningValuePivotTable(IPivotTable pivotTable, Direction direction, int measureIndex) {
			// Without a valid license, a base table with more than 1000 column keys or 1000 row
			// keys is rejected here.
			if(!License.Validator.IsValid()) {
				if (pivotTable.ColumnKeys.Length>1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString1(), 1000);
				if(pivotTable.RowKeys.Length>1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString2(), 1000);
			}
			_PivotTable = pivotTable;
			_MeasureIndex = measureIndex;
			// A composite factory means each cell holds one aggregator per measure, so only the
			// one at _MeasureIndex is accumulated.
			_CompositeAggregator = _PivotTable.PivotData.AggregatorFactory is CompositeAggregatorFactory;
			_RunningFunc = new SumAggregatorFactory(null); // default aggregation - sum

			// Column direction accumulates down a column, over row keys 0..rowKeyIdx for a fixed
			// colKey. Row direction accumulates across a row, over column keys for a fixed rowKey.
			if (direction == Direction.Column)
				_ValueSelector = GetRunningRowValue;
			else if (direction == Direction.Row)
				_ValueSelector = GetRunningColumnValue;
		}


		/// <summary>
		/// Changes default running total behaviour to use another aggregator (instead of sum).
		/// </summary>
		/// <param name="aggregatorFactory">Aggregator factory to use.</param>
		/// <returns></returns>
		public RunningValuePivotTable UseAggregateFunction(IAggregatorFactory aggregatorFactory) {
			// Affects only later GetValue calls. Returns this so it can be chained after the
			// constructor.
			_RunningFunc = aggregatorFactory;
			return this;
		}


		/// <summary>
		/// Maps each key to its position. If a key repeats, the last position wins.
		/// </summary>
		IDictionary<ValueKey, int> CreateIndex(ValueKey[] keys) {
			var idx = new Dictionary<ValueKey, int>();
			for (int i = 0; i < keys.Length; i++)
				idx[keys[i]] = i;
			return idx;
		}

		/// <summary>
		/// Built on first use and then cached. Later changes to the base table's keys are not
		/// picked up.
		/// </summary>
		IDictionary<ValueKey, int> ColumnKeysIndex {
			get {
				return _ColKeysIndex ?? (_ColKeysIndex = CreateIndex(_PivotTable.ColumnKeys));
			}
		}

		IDictionary<ValueKey, int> RowKeysIndex {
			get {
				return _RowKeysIndex ?? (_RowKeysIndex = CreateIndex(_PivotTable.RowKeys));
			}
		}

	

		/// <summary>
		/// Example: with column keys A, B, C and colKey B, the values at A and B are pushed, so the
		/// default sum gives A+B. A null or unknown colKey returns null.
		/// </summary>
		IAggregator GetRunningColumnValue(ValueKey rowKey, ValueKey colKey) {
			// calculate running total aggregator
			IAggregator aggregator = _RunningFunc.Create();
			int colKeyIdx;
			if ( (colKey!=null) && ColumnKeysIndex.TryGetValue(colKey, out colKeyIdx)) {
				// The Length bound keeps the index in range if the base keys no longer match the
				// cached index.
				for (int i = 0; i <= colKeyIdx && i<_PivotTable.ColumnKeys.Length; i++) {
					var measureAgg = _PivotTable.GetValue(rowKey, _PivotTable.ColumnKeys[i]);
					// if composite aggregator - required measure
					if (_CompositeAggregator) {
						CompositeAggregator compositeAgg;
						if ((compositeAgg = measureAgg as CompositeAggregator) != null)
							measureAgg = compositeAgg.Aggregators[_MeasureIndex];
					}
					// The selector returns the pushed value unchanged, so the running aggregator
					// consumes the cell value itself.
					aggregator.Push(measureAgg.Value,(v,msr)=>v);
				}
				return aggregator;
			}
			// return null to use default aggregator value
			return null;
		}

		/// <summary>
		/// Mirror of GetRunningColumnValue: it accumulates the cells at row keys 0..rowKeyIdx in
		/// the same column.
		/// </summary>
		IAggregator GetRunningRowValue(ValueKey rowKey, ValueKey colKey) {
			// calculate running total aggregator
			IAggregator aggregator = _RunningFunc.Create();
			int rowKeyIdx;
			if ((rowKey != null) && RowKeysIndex.TryGetValue(rowKey, out rowKeyIdx)) {
				for (int i = 0; i <= rowKeyIdx && i < _PivotTable.RowKeys.Length; i++) {
					var measureAgg = _PivotTable.GetValue(_PivotTable.RowKeys[i], colKey);
					// if composite aggregator - required measure
					if (_CompositeAggregator) {
						CompositeAggregator compositeAgg;
						if ((compositeAgg = measureAgg as CompositeAggregator) != null)
							measureAgg = compositeAgg.Aggregators[_MeasureIndex];
					}
					aggregator.Push(measureAgg.Value,(v,msr)=>v);
				}
				return aggregator;
			}
			// return null to use default aggregator value
			return null;
		}

		/// <summary>
		/// Gets the column pivot table dimensions.
		/// </summary>
		public string[] Columns { get { return _PivotTable.Columns; } }


		/// <summary>
		/// Gets the row pivot table dimensions.
		/// </summary>
		public string[] Rows { get { return _PivotTable.Rows; } }

        /// <summary>
        /// Gets list of column keys (ValueKeys) for the previous pivot table.
        /// </summary>
        /// <value></value>
        public ValueKey[] ColumnKeys { get { return _PivotTable.ColumnKeys; } }

        /// <summary>
        /// Gets the list of row keys (ValueKeys) for the previous pivot table.
        /// </summary>
        /// <value></value>
        public ValueKey[] RowKeys { get { return _PivotTable.RowKeys; } }

		/// <summary>
		/// Gets source pivot data.
		/// </summary>
		public IPivotData PivotData { get { return _PivotTable.PivotData; } }
		

		/// <summary>
		/// Returns cell value (aggregator) for the given column and row keys.
		/// </summary>
		/// <param name="rowKey"></param>
		/// <param name="colKey"></param>
		/// <returns></returns>
		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			// The base cell is fetched only to keep the other measures of a composite cell.
			var agg = _PivotTable.GetValue(rowKey, colKey);
			var runningAggregator = _ValueSelector(rowKey, colKey);
			// if there is no running value - use the default one
			if (runningAggregator == null)
				runningAggregator = _RunningFunc.Create();
			// if single aggregator
			if (!_CompositeAggregator)
				return runningAggregator;
			// if composite aggregator, replace aggregate function for the current measure
			CompositeAggregator compositeAgg;
			if ((compositeAgg = agg as CompositeAggregator) != null) {
				// pivot table could return the same composite aggregator for all values, so clone it first
				var newAggs = (IAggregator[])compositeAgg.Aggregators.Clone();
				// Only the selected measure becomes a running value. The other measures keep their
				// base aggregators.
				newAggs[_MeasureIndex] = runningAggregator;
				return new CompositeAggregator(newAggs);
			}
			// Under a composite factory, a cell that is not a CompositeAggregator is returned as
			// the running aggregator alone.
			return runningAggregator;
		}


	}
}
