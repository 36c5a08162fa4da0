/*
 * Adds up the non-null values of one field as decimals and counts them. The sum and count are
 * protected so that AverageAggregator can divide one by the other, and together they make up the
 * state.
 */
using System;

namespace NReco.PivotData {
	/// <summary>
	/// Sums the values of a field.
	/// </summary>
	public class SumAggregator : IAggregator {
		protected string field;
		protected uint count;
		protected decimal sum;

		public SumAggregator(string field) {
			this.field = field;
		}

		public SumAggregator(string field, object state) : this(field) {
			var arr = (object[])state;
			count = Convert.ToUInt32(arr[0]);
			sum = Convert.ToDecimal(arr[1]);
		}

		public void Push(object row, Func<object, string, object> getValue) {
			var val = getValue(row, field);
			if (FieldAggregatorFactory.IsNull(val))
				return;
			// Converts in the invariant culture, so the string "1.5" adds one and a half, while a
			// value that Convert cannot turn into a decimal throws.
			sum += Convert.ToDecimal(val, System.Globalization.CultureInfo.InvariantCulture);
			count++;
		}

		public virtual object Value {
			get { return sum; }
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			// An AverageAggregator is a SumAggregator, so it also merges through this cast.
			var other = (SumAggregator)aggregator;
			count += other.count;
			sum += other.sum;
		}

		public object GetState() {
			return new object[] { count, sum };
		}
	}

	public class SumAggregatorFactory : FieldAggregatorFactory {

		public SumAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new SumAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new SumAggregator(Field, state);
		}

		protected override string Name {
			get { return "Sum"; }
		}
	}
}
