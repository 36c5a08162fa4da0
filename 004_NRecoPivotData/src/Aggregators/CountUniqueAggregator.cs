/*
 * Collects the distinct non-null values of one field in first-seen order: a HashSet tests for
 * duplicates and a list keeps the order. CountUniqueAggregator reports how many there are, and
 * ListUniqueAggregator returns the values themselves. Both share a state made of the count and the
 * value array.
 */
using System;
using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Counts the distinct values of a field (<see cref="ListUniqueAggregator"/> lists them).
	/// </summary>
	public class CountUniqueAggregator : IAggregator {
		string field;
		/// <summary>
		/// Number of non-null values pushed, duplicates included. Pushing "a", "a", "b" gives Count
		/// 3 but Value 2.
		/// </summary>
		uint count;
		protected List<object> values = new List<object>();
		HashSet<object> uniqueValues = new HashSet<object>();

		public CountUniqueAggregator(string field) {
			this.field = field;
		}

		public CountUniqueAggregator(string field, object state) : this(field) {
			var arr = (object[])state;
			count = Convert.ToUInt32(arr[0]);
			// A missing value array is restored as empty.
			Add((object[])arr[1] ?? new object[0]);
		}

		/// <summary>
		/// Only values the set has not seen are appended, so the list stays free of duplicates and
		/// keeps first-seen order.
		/// </summary>
		void Add(IEnumerable<object> vals) {
			foreach (var val in vals)
				if (uniqueValues.Add(val))
					values.Add(val);
		}

		public void Push(object row, Func<object, string, object> getValue) {
			var val = getValue(row, field);
			if (FieldAggregatorFactory.IsNull(val))
				return;
			count++;
			Add(new[] { val });
		}

		public virtual object Value {
			get { return (uint)values.Count; }
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			var other = (CountUniqueAggregator)aggregator;
			count += other.count;
			// Adds only the other's values that are new here, so Value counts the union while
			// Count sums both counts.
			Add(other.values);
		}

		public object GetState() {
			return new object[] { count, values.ToArray() };
		}
	}

	public class ListUniqueAggregator : CountUniqueAggregator {

		public ListUniqueAggregator(string field) : base(field) {
		}

		public ListUniqueAggregator(string field, object state) : base(field, state) {
		}

		public override object Value {
			get { return values.ToArray(); }
		}
	}

	public class CountUniqueAggregatorFactory : FieldAggregatorFactory {

		public CountUniqueAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new CountUniqueAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new CountUniqueAggregator(Field, state);
		}

		protected override string Name {
			get { return "Count Unique"; }
		}
	}

	public class ListUniqueAggregatorFactory : FieldAggregatorFactory {

		public ListUniqueAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new ListUniqueAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new ListUniqueAggregator(Field, state);
		}

		protected override string Name {
			get { return "List Unique"; }
		}
	}
}
