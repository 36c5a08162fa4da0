using System;

namespace NReco.PivotData {
	/// <summary>
	/// Base of the factories whose aggregators read one field of a data row.
	/// </summary>
	public abstract class FieldAggregatorFactory : IAggregatorFactory {

		public string Field { get; private set; }

		protected FieldAggregatorFactory(string field) {
			Field = field;
		}

		public abstract IAggregator Create();

		public abstract IAggregator Create(object state);

		protected abstract string Name { get; }

		public override string ToString() {
			return Name + " of " + Field;
		}

		internal static bool IsNull(object val) {
			return val == null || DBNull.Value.Equals(val);
		}
	}
}
