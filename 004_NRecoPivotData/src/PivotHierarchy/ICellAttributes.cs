namespace PivotHierarchy {
	/// <summary>
	/// Marks a dimension key that is rendered as a special header cell (not a data key).
	/// </summary>
	internal interface ICellAttributes {
	}
}
