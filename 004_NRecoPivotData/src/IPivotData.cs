using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Multidimensional dataset of aggregated values (a cube).
	/// </summary>
	public interface IPivotData : IEnumerable<KeyValuePair<object[], IAggregator>> {

		string[] Dimensions { get; }

		IAggregatorFactory AggregatorFactory { get; }

		/// <summary>
		/// Number of aggregated values (not counting totals).
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Gets the value for the dimension keys; <see cref="Key.Empty"/> keys give totals.
		/// </summary>
		IAggregator this[params object[] dimKeys] { get; }
	}
}
