/*
 * Keeps a running count, mean and sum of squared deviations from the mean (m2), so variance comes
 * out without storing the values. Push and Merge both go through Add, which combines two groups by
 * their counts, means and m2. Value divides m2 by n or n - 1 and takes the square root for the
 * deviation types.
 */
using System;

namespace NReco.PivotData {

	/// <summary>
	/// Picks what Value returns: population or sample variance, or their square roots.
	/// </summary>
	public enum VarianceAggregatorValueType {
		Variance,
		StdDev,
		SampleVariance,
		SampleStdDev
	}

	/// <summary>
	/// Variance or standard deviation of the values of a field; the state holds count, mean and the sum of squared deviations.
	/// </summary>
	public class VarianceAggregator : IAggregator {
		string field;
		VarianceAggregatorValueType valueType;
		uint count;
		double mean;
		double m2;

		public VarianceAggregator(string field, VarianceAggregatorValueType valueType) {
			this.field = field;
			this.valueType = valueType;
		}

		public VarianceAggregator(string field, VarianceAggregatorValueType valueType, object state) : this(field, valueType) {
			var arr = (object[])state;
			count = Convert.ToUInt32(arr[0]);
			mean = Convert.ToDouble(arr[1]);
			m2 = Convert.ToDouble(arr[2]);
		}

		void Add(uint n, double otherMean, double otherM2) {
			if (n == 0)
				return;
			var total = count + n;
			var delta = otherMean - mean;
			// Take a group holding the one value 2 and add the value 4: total is 2 and delta is 2,
			// so m2 gains 2 × 2 × 1 × 1 / 2 = 2 and the mean becomes 3. Population variance is
			// then 2 / 2 = 1, and sample variance is 2 / 1 = 2.
			m2 += otherM2 + delta * delta * count * n / total;
			mean += delta * n / total;
			count = total;
		}

		public void Push(object row, Func<object, string, object> getValue) {
			var val = getValue(row, field);
			if (FieldAggregatorFactory.IsNull(val))
				return;
			Add(1, Convert.ToDouble(val, System.Globalization.CultureInfo.InvariantCulture), 0);
		}

		public object Value {
			get {
				var sample = valueType == VarianceAggregatorValueType.SampleVariance || valueType == VarianceAggregatorValueType.SampleStdDev;
				var n = sample ? count - 1 : count;
				// count is unsigned, so count - 1 wraps when count is 0, and testing count first
				// keeps that case null. A sample of one value gives n = 0 and also returns null.
				if (count == 0 || n == 0)
					return null;
				var variance = m2 / n;
				return valueType == VarianceAggregatorValueType.StdDev || valueType == VarianceAggregatorValueType.SampleStdDev
					? Math.Sqrt(variance) : variance;
			}
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			var other = (VarianceAggregator)aggregator;
			Add(other.count, other.mean, other.m2);
		}

		public object GetState() {
			return new object[] { count, mean, m2 };
		}
	}

	public class VarianceAggregatorFactory : FieldAggregatorFactory {

		public VarianceAggregatorValueType ValueType { get; private set; }

		public VarianceAggregatorFactory(string field, VarianceAggregatorValueType valueType) : base(field) {
			ValueType = valueType;
		}

		public override IAggregator Create() {
			return new VarianceAggregator(Field, ValueType);
		}

		public override IAggregator Create(object state) {
			return new VarianceAggregator(Field, ValueType, state);
		}

		protected override string Name {
			get { return ValueType.ToString(); }
		}
	}
}
