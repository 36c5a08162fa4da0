/*
 * Counts every pushed row, whatever its values, and keeps just that number as its state.
 */
using System;

namespace NReco.PivotData {
	/// <summary>
	/// Counts data rows.
	/// </summary>
	public class CountAggregator : IAggregator {
		uint count;

		public CountAggregator() {
		}

		public CountAggregator(object state) {
			// The state is the uint that GetState returns.
			count = Convert.ToUInt32(state);
		}

		public void Push(object row, Func<object, string, object> getValue) {
			count++;
		}

		public object Value {
			get { return count; }
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			// Adds the other aggregator's Count, so it merges any IAggregator, not only another
			// CountAggregator.
			count += aggregator.Count;
		}

		public object GetState() {
			return count;
		}
	}

	public class CountAggregatorFactory : IAggregatorFactory {

		public IAggregator Create() {
			return new CountAggregator();
		}

		public IAggregator Create(object state) {
			return new CountAggregator(state);
		}

		public override string ToString() {
			return "Count";
		}
	}
}
