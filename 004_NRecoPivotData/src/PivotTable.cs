/*
 * Builds a two-axis view of pivot data. The constructor maps the row and column dimension names to
 * their positions in the data, then collects and sorts each axis's distinct key combinations.
 * GetValue puts a row key and a column key back into a full key, with Key.Empty for every other
 * dimension, so the pivot data answers with a total. The sort methods reorder the key arrays in
 * place by cell values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// Pivot table over pivot data: the keys of its row and column dimensions, with totals for null keys.
	/// </summary>
	public class PivotTable : IPivotTable {
		string[] rows;
		string[] columns;
		IPivotData pivotData;
		/// <summary>
		/// Holds, in row order, each row dimension's position among the pivot data's dimensions;
		/// GetValue uses it to place the parts of a row key.
		/// </summary>
		int[] rowDimIndexes;
		int[] colDimIndexes;
		ValueKey[] rowKeys;
		ValueKey[] colKeys;

		/// <summary>
		/// When sorting by values, keeps the keys of one group (same keys of the upper dimensions) together in their order.
		/// </summary>
		public bool PreserveGroupOrder { get; set; }

		public PivotTable(string[] rows, string[] columns, IPivotData pivotData, IComparer<ValueKey> rowsComparer = null, IComparer<ValueKey> colsComparer = null) {
			this.rows = rows ?? new string[0];
			this.columns = columns ?? new string[0];
			this.pivotData = pivotData;
			rowDimIndexes = GetDimIndexes(this.rows);
			colDimIndexes = GetDimIndexes(this.columns);
			rowKeys = GetKeys(rowDimIndexes, rowsComparer);
			colKeys = GetKeys(colDimIndexes, colsComparer);
		}

		int[] GetDimIndexes(string[] dims) {
			return dims.Select(d => {
				var idx = Array.IndexOf(pivotData.Dimensions, d);
				if (idx < 0)
					throw new ArgumentException("Unknown dimension: " + d);
				return idx;
			}).ToArray();
		}

		ValueKey[] GetKeys(int[] dimIndexes, IComparer<ValueKey> comparer) {
			if (dimIndexes.Length == 0)
				return new ValueKey[0];
			var keys = new HashSet<ValueKey>();
			foreach (var entry in pivotData)
				keys.Add(new ValueKey(dimIndexes.Select(i => entry.Key[i]).ToArray()));
			var res = keys.ToArray();
			// Without a comparer, every dimension falls back to NaturalSortKeyComparer, because
			// this custom comparer is given no comparers of its own.
			Array.Sort(res, comparer ?? new CustomSortKeyComparer(new IComparer<object>[0]));
			return res;
		}

		public string[] Columns {
			get { return columns; }
		}

		public string[] Rows {
			get { return rows; }
		}

		public ValueKey[] ColumnKeys {
			get { return colKeys; }
		}

		public ValueKey[] RowKeys {
			get { return rowKeys; }
		}

		public IPivotData PivotData {
			get { return pivotData; }
		}

		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			// With dimensions (year, region, product), rows [year] and columns [product], row key
			// (1) and column key ("A") give (1, Empty, "A"), the total over all regions.
			var dimKeys = new object[pivotData.Dimensions.Length];
			for (int i = 0; i < dimKeys.Length; i++)
				dimKeys[i] = Key.Empty;
			if (rowKey != null)
				for (int i = 0; i < rowDimIndexes.Length; i++)
					dimKeys[rowDimIndexes[i]] = rowKey.DimKeys[i];
			if (colKey != null)
				for (int i = 0; i < colDimIndexes.Length; i++)
					dimKeys[colDimIndexes[i]] = colKey.DimKeys[i];
			return pivotData[dimKeys];
		}

		/// <summary>
		/// Sorts rows by the values of a column (or of the totals column when null).
		/// </summary>
		public void SortRowKeys(int? columnIndex, int measureIndex, ListSortDirection direction) {
			var colKey = columnIndex.HasValue ? colKeys[columnIndex.Value] : null;
			SortKeys(rowKeys, k => GetValue(k, colKey), measureIndex, direction);
		}

		/// <summary>
		/// Sorts columns by the values of a row (or of the totals row when null).
		/// </summary>
		public void SortColumnKeys(int? rowIndex, int measureIndex, ListSortDirection direction) {
			var rowKey = rowIndex.HasValue ? rowKeys[rowIndex.Value] : null;
			SortKeys(colKeys, k => GetValue(rowKey, k), measureIndex, direction);
		}

		void SortKeys(ValueKey[] keys, Func<ValueKey, IAggregator> getValue, int measureIndex, ListSortDirection direction) {
			var comparer = direction == ListSortDirection.Descending ? NaturalSortKeyComparer.ReverseInstance : NaturalSortKeyComparer.Instance;
			var sortValues = new Dictionary<ValueKey, object>();
			var positions = new Dictionary<ValueKey, int>();
			var groupPositions = new Dictionary<ValueKey, int>();
			for (int i = 0; i < keys.Length; i++) {
				var aggr = getValue(keys[i]);
				// For a composite value, only the chosen measure is used.
				sortValues[keys[i]] = aggr is CompositeAggregator ? ((CompositeAggregator)aggr).Aggregators[measureIndex].Value : aggr.Value;
				positions[keys[i]] = i;
				// Records where each group, meaning all key parts but the last, first appears.
				// This lets PreserveGroupOrder keep groups in their current order and sort only
				// within each group.
				if (!groupPositions.ContainsKey(GroupKey(keys[i])))
					groupPositions[GroupKey(keys[i])] = i;
			}
			Array.Sort(keys, (a, b) => {
				int r = 0;
				if (PreserveGroupOrder && a.DimKeys.Length > 1)
					r = groupPositions[GroupKey(a)].CompareTo(groupPositions[GroupKey(b)]);
				if (r == 0)
					r = comparer.Compare(sortValues[a], sortValues[b]);
				// Ties fall back to the previous position, because Array.Sort is not stable and
				// would otherwise reorder equal values.
				return r != 0 ? r : positions[a].CompareTo(positions[b]);
			});
		}

		static ValueKey GroupKey(ValueKey key) {
			// For example, (1, "A") gives the group (1). A one-part key gives an empty group,
			// which is why grouping is skipped for one-part keys.
			return new ValueKey(key.DimKeys.Take(key.DimKeys.Length - 1).ToArray());
		}
	}
}
