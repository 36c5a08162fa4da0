using System;

namespace NReco.PivotData {
	/// <summary>
	/// Accumulates values of data rows into one aggregated value.
	/// </summary>
	public interface IAggregator {

		/// <summary>
		/// Adds a data row; <paramref name="getValue"/> returns a field value of the row.
		/// </summary>
		void Push(object row, Func<object, string, object> getValue);

		object Value { get; }

		/// <summary>
		/// Number of data rows aggregated.
		/// </summary>
		uint Count { get; }

		void Merge(IAggregator aggregator);

		/// <summary>
		/// Gets a serializable state that <see cref="IAggregatorFactory.Create(object)"/> restores.
		/// </summary>
		object GetState();
	}
}
