using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Compares value keys dimension by dimension, each with its own comparer.
	/// </summary>
	public class CustomSortKeyComparer : IComparer<ValueKey> {
		IComparer<object>[] dimComparers;

		public CustomSortKeyComparer(IComparer<object>[] dimComparers) {
			this.dimComparers = dimComparers;
		}

		public int Compare(ValueKey x, ValueKey y) {
			for (int i = 0; i < x.DimKeys.Length; i++) {
				var comparer = i < dimComparers.Length ? dimComparers[i] : NaturalSortKeyComparer.Instance;
				var r = comparer.Compare(x.DimKeys[i], y.DimKeys[i]);
				if (r != 0)
					return r;
			}
			return 0;
		}
	}
}
