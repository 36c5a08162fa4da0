/*
 * Keeps every non-null value of one field as a decimal. When Value is read, it sorts them and
 * interpolates linearly between the two values around position (Count - 1) × quantile. Merging
 * appends the other's values, and the state is the whole value list.
 */
using System;
using System.Collections.Generic;

namespace NReco.PivotData {
	/// <summary>
	/// Quantile (0.5 is the median) of the values of a field, interpolated between the nearest values.
	/// </summary>
	public class QuantileAggregator : IAggregator {
		string field;
		decimal quantile;
		List<decimal> values = new List<decimal>();

		public QuantileAggregator(string field, decimal quantile) {
			this.field = field;
			this.quantile = quantile;
		}

		public QuantileAggregator(string field, decimal quantile, object state) : this(field, quantile) {
			foreach (var val in (object[])state)
				values.Add(Convert.ToDecimal(val));
		}

		public void Push(object row, Func<object, string, object> getValue) {
			var val = getValue(row, field);
			if (FieldAggregatorFactory.IsNull(val))
				return;
			// Strings are read in the invariant culture, so "2.5" means two and a half.
			values.Add(Convert.ToDecimal(val, System.Globalization.CultureInfo.InvariantCulture));
		}

		public object Value {
			get {
				if (values.Count == 0)
					return null;
				// Sorts the stored list in place, so a later GetState returns it sorted.
				values.Sort();
				// With a quantile from 0 to 1, pos lies between 0 and Count - 1. For the values 1,
				// 2, 3, 4 and a quantile of 0.5, pos is 1.5 and idx is 1, so the result is 2 + (3
				// - 2) × 0.5 = 2.5.
				var pos = (values.Count - 1) * quantile;
				var idx = (int)Math.Floor(pos);
				// At the last position there is no next value to interpolate toward, so a quantile
				// of 1 returns the largest value.
				if (idx + 1 >= values.Count)
					return values[idx];
				return values[idx] + (values[idx + 1] - values[idx]) * (pos - idx);
			}
		}

		public uint Count {
			get { return (uint)values.Count; }
		}

		public void Merge(IAggregator aggregator) {
			values.AddRange(((QuantileAggregator)aggregator).values);
		}

		public object GetState() {
			return values.ConvertAll(v => (object)v).ToArray();
		}
	}

	public class QuantileAggregatorFactory : FieldAggregatorFactory {

		public decimal Quantile { get; private set; }

		public QuantileAggregatorFactory(string field, decimal quantile) : base(field) {
			Quantile = quantile;
		}

		public override IAggregator Create() {
			return new QuantileAggregator(Field, Quantile);
		}

		public override IAggregator Create(object state) {
			return new QuantileAggregator(Field, Quantile, state);
		}

		protected override string Name {
			get { return "Quantile " + Quantile.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}
	}
}
