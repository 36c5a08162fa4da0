/*
 * Tracks the smallest non-null value of one field, compared with NaturalSortKeyComparer.Instance,
 * together with how many values were seen. MaxAggregator reuses all of it and only flips Replaces.
 * Push and Merge share Add, so a merged aggregator counts as its Count values at once.
 */
using System;

namespace NReco.PivotData {
	/// <summary>
	/// Smallest value of a field (<see cref="MaxAggregator"/> keeps the largest one).
	/// </summary>
	public class MinAggregator : IAggregator {
		string field;
		uint count;
		object value;

		public MinAggregator(string field) {
			this.field = field;
		}

		public MinAggregator(string field, object state) : this(field) {
			var arr = (object[])state;
			count = Convert.ToUInt32(arr[0]);
			value = arr[1];
		}

		/// <summary>
		/// The comparison is strictly less, so of equal values the first one seen stays.
		/// </summary>
		protected virtual bool Replaces(object candidate, object current) {
			return NaturalSortKeyComparer.Instance.Compare(candidate, current) < 0;
		}

		void Add(object val, uint valCount) {
			// Null values and empty aggregators leave both the value and the count unchanged.
			if (valCount == 0 || FieldAggregatorFactory.IsNull(val))
				return;
			// The first value is kept without comparing, because there is nothing to compare it to
			// yet.
			if (count == 0 || Replaces(val, value))
				value = val;
			count += valCount;
		}

		public void Push(object row, Func<object, string, object> getValue) {
			Add(getValue(row, field), 1);
		}

		public object Value {
			get { return value; }
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			// Merges through the other's result. A Min over 3 and 7 merged with a Min over 5 and 1
			// gives Add(1, 2), so the value becomes 1 and the count 4.
			Add(aggregator.Value, aggregator.Count);
		}

		public object GetState() {
			return new object[] { count, value };
		}
	}

	public class MaxAggregator : MinAggregator {

		public MaxAggregator(string field) : base(field) {
		}

		public MaxAggregator(string field, object state) : base(field, state) {
		}

		protected override bool Replaces(object candidate, object current) {
			return NaturalSortKeyComparer.Instance.Compare(candidate, current) > 0;
		}
	}

	public class MinAggregatorFactory : FieldAggregatorFactory {

		public MinAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new MinAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new MinAggregator(Field, state);
		}

		protected override string Name {
			get { return "Min"; }
		}
	}

	public class MaxAggregatorFactory : FieldAggregatorFactory {

		public MaxAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new MaxAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new MaxAggregator(Field, state);
		}

		protected override string Name {
			get { return "Max"; }
		}
	}
}
