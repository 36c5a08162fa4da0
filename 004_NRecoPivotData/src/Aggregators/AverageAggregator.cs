namespace NReco.PivotData {
	/// <summary>
	/// Average of the values of a field; its state holds the count and the sum.
	/// </summary>
	public class AverageAggregator : SumAggregator {

		public AverageAggregator(string field) : base(field) {
		}

		public AverageAggregator(string field, object state) : base(field, state) {
		}

		public override object Value {
			get { return count > 0 ? sum / count : 0M; }
		}
	}

	public class AverageAggregatorFactory : FieldAggregatorFactory {

		public AverageAggregatorFactory(string field) : base(field) {
		}

		public override IAggregator Create() {
			return new AverageAggregator(Field);
		}

		public override IAggregator Create(object state) {
			return new AverageAggregator(Field, state);
		}

		protected override string Name {
			get { return "Average"; }
		}
	}
}
