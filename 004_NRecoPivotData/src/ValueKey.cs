namespace NReco.PivotData {
	/// <summary>
	/// Composite key of dimension keys that addresses a value (or a total) of pivot data.
	/// </summary>
	public sealed class ValueKey {

		public static readonly ValueKey Empty1D = new ValueKey(Key.Empty);

		public object[] DimKeys { get; private set; }

		public ValueKey(params object[] dimKeys) {
			DimKeys = dimKeys;
		}

		/// <summary>
		/// True when any of dimension keys is <see cref="Key.Empty"/>.
		/// </summary>
		public bool HasEmpty {
			get {
				for (int i = 0; i < DimKeys.Length; i++)
					if (Key.IsEmpty(DimKeys[i]))
						return true;
				return false;
			}
		}

		public override bool Equals(object obj) {
			var other = obj as ValueKey;
			if (other == null || other.DimKeys.Length != DimKeys.Length)
				return false;
			for (int i = 0; i < DimKeys.Length; i++)
				if (!object.Equals(DimKeys[i], other.DimKeys[i]))
					return false;
			return true;
		}

		public override int GetHashCode() {
			int hash = DimKeys.Length;
			for (int i = 0; i < DimKeys.Length; i++)
				hash = hash * 31 + (DimKeys[i] != null ? DimKeys[i].GetHashCode() : 0);
			return hash;
		}

		public override string ToString() {
			return string.Join(", ", DimKeys);
		}
	}
}
