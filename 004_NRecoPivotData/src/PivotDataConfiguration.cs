using System;

namespace NReco.PivotData {
	/// <summary>
	/// Simple serializable object that describes PivotData object.
	/// </summary>
	[Serializable]
	public class PivotDataConfiguration {

		/// <summary>
		/// Get or set dimension names.
		/// </summary>
		public string[] Dimensions { get; set; }
		
		/// <summary>
		/// Gets or sets aggregators.
		/// </summary>
		public AggregatorFactoryConfiguration[] Aggregators { get; set; }

		/// <summary>
		/// Should PivotData avoid immediate totals calculation? Default: true
		/// </summary>
		public bool LazyTotals { get; set; }

		public PivotDataConfiguration() {
			LazyTotals = true;
		}

	}
}
