/*
 * Identifies one cell of a pivot table by its row and column keys, and works out their positions
 * through a shared KeyIndexCache only when they are asked for.
 */
using PivotHierarchy;

namespace NReco.PivotData {
	/// <summary>
	/// Describes an index of value in target pivot table.
	/// </summary>
	public struct PivotTableValueContext {

		public ValueKey RowKey { get; private set; }
		public ValueKey ColumnKey { get; private set; }

		int _RowKeyIndex;
		public int RowKeyIndex {
			get {
				// A value of -2 means the key has not been looked up yet; a missing key stores -1,
				// so the lookup runs at most once for this context value and unknown keys report
				// -1.
				if (_RowKeyIndex < -1 && !_PivotTableIndex.GetRowKeyIndexes().TryGetValue(RowKey, out _RowKeyIndex)) {
					_RowKeyIndex = -1;
				}
				return _RowKeyIndex;
			}
		}

		int _ColumnKeyIndex;
		public int ColumnKeyIndex {
			get {
				if (_ColumnKeyIndex < -1 && !_PivotTableIndex.GetColumnKeyIndexes().TryGetValue(ColumnKey, out _ColumnKeyIndex)) {
					_ColumnKeyIndex= -1;
				}
				return _ColumnKeyIndex;
			}
		}

		public IPivotTable BasePivotTable {
			get {
				return _PivotTableIndex.pivotTable;
			}
		}

		KeyIndexCache _PivotTableIndex;


		/// <summary>
		/// Both indexes start at -2 so that the getters know they still have to resolve them, and
		/// the key maps are built only on first use.
		/// </summary>
		internal PivotTableValueContext(ValueKey rowKey, ValueKey colKey, KeyIndexCache pivotTableIndex) : this() {
			_RowKeyIndex = -2;
			_ColumnKeyIndex = -2;
			RowKey = rowKey;
			ColumnKey = colKey;
			_PivotTableIndex = pivotTableIndex;
		}

		public bool RowKeyExists(ValueKey k) {
			return _PivotTableIndex.GetRowKeyIndexes().ContainsKey(k);
		}

		public bool ColumnKeyExists(ValueKey k) {
			return _PivotTableIndex.GetColumnKeyIndexes().ContainsKey(k);
		}
	}
}
