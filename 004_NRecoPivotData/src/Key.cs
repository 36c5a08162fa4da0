namespace NReco.PivotData {
	/// <summary>
	/// Dimension key helpers: the "empty" key stands for all keys of a dimension (totals).
	/// </summary>
	public sealed class Key {

		/// <summary>
		/// Key that matches any value of its dimension.
		/// </summary>
		public static readonly object Empty = new Key();

		Key() {
		}

		public static bool IsEmpty(object key) {
			return key == Empty;
		}

		public override string ToString() {
			return string.Empty;
		}
	}
}
