namespace NReco.PivotData {
	/// <summary>
	/// Pivot table view of pivot data: row and column dimensions with their keys.
	/// </summary>
	public interface IPivotTable {

		string[] Columns { get; }

		string[] Rows { get; }

		ValueKey[] ColumnKeys { get; }

		ValueKey[] RowKeys { get; }

		IPivotData PivotData { get; }

		/// <summary>
		/// Gets the cell value; a null key gives the totals of the other axis.
		/// </summary>
		IAggregator GetValue(ValueKey rowKey, ValueKey colKey);
	}
}
