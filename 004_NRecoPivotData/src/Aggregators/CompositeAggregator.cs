/*
 * Feeds each row to every inner aggregator in array order and reports their values as an array in
 * that same order, so an index picks one measure. The state is the inner states plus a trailing
 * count. The factory rebuilds the inner aggregators from those states by index.
 */
using System;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// Several aggregators (measures) that are fed with the same data rows.
	/// </summary>
	public class CompositeAggregator : IAggregator {

		public IAggregator[] Aggregators { get; private set; }

		public CompositeAggregator(IAggregator[] aggregators) {
			Aggregators = aggregators;
		}

		public void Push(object row, Func<object, string, object> getValue) {
			for (int i = 0; i < Aggregators.Length; i++)
				Aggregators[i].Push(row, getValue);
		}

		public object Value {
			get { return Aggregators.Select(a => a.Value).ToArray(); }
		}

		public uint Count {
			// Inner aggregators may skip nulls, so the largest inner count stands for the rows
			// seen. For example, counts of 3 and 2 give 3. An empty array gives 0 because Max
			// would throw on no elements.
			get { return Aggregators.Length > 0 ? Aggregators.Max(a => a.Count) : 0; }
		}

		public void Merge(IAggregator aggregator) {
			// Both sides must come from the same factories in the same order, since the inner
			// aggregators are merged by index.
			var other = (CompositeAggregator)aggregator;
			for (int i = 0; i < Aggregators.Length; i++)
				Aggregators[i].Merge(other.Aggregators[i]);
		}

		/// <summary>
		/// Gets the states of the aggregators followed by the count.
		/// </summary>
		public object GetState() {
			var state = new object[Aggregators.Length + 1];
			for (int i = 0; i < Aggregators.Length; i++)
				state[i] = Aggregators[i].GetState();
			// Create(state) reads only the first Factories.Length entries, so this trailing count
			// is not read back.
			state[Aggregators.Length] = Count;
			return state;
		}
	}

	public class CompositeAggregatorFactory : IAggregatorFactory {

		public IAggregatorFactory[] Factories { get; private set; }

		public CompositeAggregatorFactory(params IAggregatorFactory[] factories) {
			Factories = factories;
		}

		public IAggregator Create() {
			return new CompositeAggregator(Factories.Select(f => f.Create()).ToArray());
		}

		public IAggregator Create(object state) {
			var states = (object[])state;
			return new CompositeAggregator(Factories.Select((f, i) => f.Create(states[i])).ToArray());
		}

		public override string ToString() {
			return string.Join(", ", Factories.Select(f => f.ToString()));
		}
	}
}
