/*
 * Wraps an IPivotTable and replaces each cell value with its percentage of a total chosen by mode:
 * the row total (null column key), the column total (null row key) or the grand total (both keys
 * null). Keys, dimensions and PivotData pass through unchanged. Each GetValue call fetches the
 * cell and its total from the wrapped table and divides them. For composite aggregators each
 * measure is divided by the matching measure of the total, either for all measures or only for the
 * listed indexes, with the others kept as they are.
 */
using System;
using System.Linq;
using PivotHierarchy;

namespace NReco.PivotData {
	/// <summary>
	/// Decorator for pivot table that converts values to percentages of row, grand total, or column.
	/// </summary>
	public class PercentagePivotTable : IPivotTable {

		public enum PercentageMode {
			GrandTotal,
			RowTotal,
			ColumnTotal
		}

		IPivotTable pivotTable;
		KeyIndexCache keyIndexCache;
		Func<ValueKey, ValueKey, IAggregator> calcTotalAggrFunc;
		/// <summary>
		/// Null means every measure of a composite aggregator is converted.
		/// </summary>
		int[] calcMeasureIndexes;
		bool isComposite;

		// how many digits should be used for rounding percentages; null - no rounding will be used
		public int? RoundDigits { get; set; }

		public PercentagePivotTable(IPivotTable pivotTable, PercentageMode percentageMode)
			: this(pivotTable, percentageMode, null) {
		}

		public PercentagePivotTable(IPivotTable pivotTable, PercentageMode percentageMode, int measureIndex)
			: this(pivotTable, percentageMode, new int[] { measureIndex }) {
		}

		/// <summary>
		/// Creates new instance of PercentagePivotTable.
		/// </summary>
		/// <param name="pivotTable">original pivot table</param>
		/// <param name="percentageMode">mode in which values will be converted to percentages.</param>
		/// <param name="measureIndexes">
		///		considered only for composite aggregators - that is the indexes of aggregators that will be converted to percentages. 
		///		null means that all of measures will be exported.
		///</param>
		public PercentagePivotTable(IPivotTable pivotTable, PercentageMode percentageMode, int[] measureIndexes)
			: this(pivotTable, measureIndexes) {

			// Each of the three named modes picks the function that GetValue uses to fetch the
			// denominator.
			switch (percentageMode) {
				default:
					break;
				case PercentageMode.GrandTotal:
					calcTotalAggrFunc = CalcGrandTotal;
					break;
				case PercentageMode.ColumnTotal:
					calcTotalAggrFunc = CalcColumnTotal;
					break;
				case PercentageMode.RowTotal:
					calcTotalAggrFunc = CalcRowTotal;
					break;
			}
		}

		/// <summary>
		/// Shared by the public constructors. When the license check fails, it throws if either
		/// axis of the wrapped table has more than 1000 keys.
		/// </summary>
		PercentagePivotTable(IPivotTable pivotTable, int[] measureIndexes) {
			if (!License.Validator.IsValid()) {
				if (pivotTable.ColumnKeys.Length > 1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString1(), 1000);
				if (pivotTable.RowKeys.Length > 1000)
					throw License.Validator.CreateException(Resources.LazyStringTable.GetString2(), 1000);
			}
			this.pivotTable = pivotTable;
			// Decided once from the factory; GetValue uses it to choose per-measure conversion.
			isComposite = pivotTable.PivotData.AggregatorFactory is CompositeAggregatorFactory;
			keyIndexCache = new KeyIndexCache(this.pivotTable);

			calcMeasureIndexes = measureIndexes;
		}


		public string[] Columns {
			get { return pivotTable.Columns; }
		}

		public string[] Rows {
			get { return pivotTable.Rows; }
		}

		/// <summary>
		/// Gets collection of distince column keys (segments).
		/// </summary>
		public ValueKey[] ColumnKeys {
			get {
				return pivotTable.ColumnKeys;
			}
		}

		/// <summary>
		/// Gets collection of distince row keys (segments).
		/// </summary>
		public ValueKey[] RowKeys {
			get {
				return pivotTable.RowKeys;
			}
		}

		public IPivotData PivotData {
			get { return pivotTable.PivotData; }
		}

		/// <summary>
		/// Asks the wrapped table for the cell with a null column key, which serves as the total
		/// across the row.
		/// </summary>
		IAggregator CalcRowTotal(ValueKey rowKey, ValueKey colKey) {
			return pivotTable.GetValue(rowKey, null);
		}

		IAggregator CalcColumnTotal(ValueKey rowKey, ValueKey colKey) {
			return pivotTable.GetValue(null, colKey);
		}

		IAggregator CalcGrandTotal(ValueKey rowKey, ValueKey colKey) {
			return pivotTable.GetValue(null, null);
		}

		/// <summary>
		/// An immutable result that keeps the source aggregator's Count alongside the computed
		/// percentage; Push, Merge and GetState are unsupported.
		/// </summary>
		internal class PercentageAggregator : IAggregator {
			uint count;
			object value;
			internal PercentageAggregator(uint count, object value) {
				this.count = count;
				this.value = value;
			}
			public void Push(object value, Func<object, string, object> transformFunc) {
				throw new NotSupportedException();
			}

			public object Value {
				get { return this.value; }
			}

			public uint Count {
				get { return count; }
			}

			public void Merge(IAggregator aggregator) {
				throw new NotSupportedException();
			}

			public object GetState() {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Example: value 25 with total 200 gives 12.5; with RoundDigits = 0, Math.Round on decimal
		/// rounds to even, giving 12. A source Count of 0 or a zero total yields a null value with
		/// the original Count.
		/// </summary>
		IAggregator CalcPercent(IAggregator primaryAggr, IAggregator totalAggr, ValueKey rowKey, ValueKey colKey) {
			if (primaryAggr.Count > 0) {
				decimal value = Convert.ToDecimal(primaryAggr.Value);
				decimal total = Convert.ToDecimal(totalAggr.Value);
				if (total != 0) {
					value = value * 100 / total;
					if (RoundDigits.HasValue)
						value = Math.Round(value, RoundDigits.Value);
					return new PercentageAggregator(primaryAggr.Count, value);
				}
			}
			return new PercentageAggregator(primaryAggr.Count, null);
		}

		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			var primaryAggr = pivotTable.GetValue(rowKey, colKey);
			var totalAggr = this.calcTotalAggrFunc(rowKey, colKey);
			if (isComposite) {
				var primaryCompositeAggr = primaryAggr as CompositeAggregator;
				if (primaryCompositeAggr != null) {
					// When the cell is composite, its total is taken to be composite too, with
					// measures at the same indexes.
					var totalCompositeAggr = (CompositeAggregator)totalAggr;
					// The array is copied so the wrapped table's aggregator is not altered, and
					// unlisted measures keep their original aggregators.
					var aggrs = (IAggregator[])primaryCompositeAggr.Aggregators.Clone();
					if (calcMeasureIndexes != null) {
						for (int i = 0; i < calcMeasureIndexes.Length; i++) {
							var aggrIndex = calcMeasureIndexes[i];
							aggrs[aggrIndex] = CalcPercent(aggrs[aggrIndex], totalCompositeAggr.Aggregators[aggrIndex], rowKey, colKey);
						}
					} else {
						for (int i = 0; i < aggrs.Length; i++) {
							aggrs[i] = CalcPercent(aggrs[i], totalCompositeAggr.Aggregators[i], rowKey, colKey);
						}
					}
					return new CompositeAggregator(aggrs);
				}
			}
			// Reached for non-composite data, or when the cell is not a CompositeAggregator; the
			// whole aggregator is converted.
			return CalcPercent(primaryAggr, totalAggr, rowKey, colKey);
		}
	}
}
