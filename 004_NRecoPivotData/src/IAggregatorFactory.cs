namespace NReco.PivotData {
	/// <summary>
	/// Creates aggregators of one kind.
	/// </summary>
	public interface IAggregatorFactory {

		IAggregator Create();

		/// <summary>
		/// Creates an aggregator from the state returned by <see cref="IAggregator.GetState"/>.
		/// </summary>
		IAggregator Create(object state);
	}
}
