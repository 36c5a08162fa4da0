/*
 * Keeps every value of one field in push order, nulls and duplicates included, and returns them as
 * an array that is both its value and its state.
 */
using System;
using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Lists all values of a field.
	/// </summary>
	public class ListAggregator : IAggregator {
		string field;
		List<object> values = new List<object>();

		public ListAggregator(string field) {
			this.field = field;
		}

		public ListAggregator(string field, object state) : this(field) {
			values.AddRange((object[])state);
		}

		public void Push(object row, Func<object, string, object> getValue) {
			// Unlike the other field aggregators, this one keeps null values, so Count also counts
			// rows with no value.
			values.Add(getValue(row, field));
		}

		public object Value {
			get { return values.ToArray(); }
		}

		public uint Count {
			get { return (uint)values.Count; }
		}

		public void Merge(IAggregator aggregator) {
			// Appends the other's values after this one's, keeping both orders.
			values.AddRange(((ListAggregator)aggregator).values);
		}

		public object GetState() {
			return values.ToArray();
		}
	}

	public class ListAggregatorFactory : FieldAggregatorFactory {

		public ListAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new ListAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new ListAggregator(Field, state);
		}

		protected override string Name {
			get { return "List"; }
		}
	}
}
