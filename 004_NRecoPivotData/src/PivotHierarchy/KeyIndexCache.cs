/*
 * Maps each row and column key of one pivot table to its position in the table's key arrays,
 * building each map on its first request and reusing it for every later call.
 */
using System.Collections.Generic;
using NReco.PivotData;

namespace PivotHierarchy {
	/// <summary>
	/// Lazily builds lookups from row and column keys to their positions in a pivot table.
	/// </summary>
	internal class KeyIndexCache {

		internal IPivotTable pivotTable;

		IDictionary<ValueKey, int> _ColumnKeyIndexes;
		IDictionary<ValueKey, int> _RowKeyIndexes;

		internal KeyIndexCache(IPivotTable pivotTable) {
			this.pivotTable = pivotTable;
		}

		/// <summary>
		/// If a key occurs more than once, the later assignment overwrites the earlier one, so the
		/// map keeps that key's last position.
		/// </summary>
		IDictionary<ValueKey, int> CreateIndex(ValueKey[] keys) {
			var idx = new Dictionary<ValueKey, int>();
			for (int i = 0; i < keys.Length; i++)
				idx[keys[i]] = i;
			return idx;
		}

		internal IDictionary<ValueKey, int> GetColumnKeyIndexes() {
			return _ColumnKeyIndexes ?? (_ColumnKeyIndexes = CreateIndex(pivotTable.ColumnKeys));
		}

		internal IDictionary<ValueKey, int> GetRowKeyIndexes() {
			return _RowKeyIndexes ?? (_RowKeyIndexes = CreateIndex(pivotTable.RowKeys));
		}
	}
}
