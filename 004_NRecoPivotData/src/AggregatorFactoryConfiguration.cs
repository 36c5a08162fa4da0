/*
 * Describes an aggregator by its registered name and parameter list, with value equality so that
 * two configurations holding the same name and equal parameters compare equal and produce the same
 * hash code.
 */
using System;

namespace NReco.PivotData {
	/// <summary>
	/// Simple serializable object that describes Aggregator.
	/// </summary>
	[Serializable]
	public class AggregatorFactoryConfiguration {

		/// <summary>
		/// Get or set aggregator registered name.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Get or set aggregator parameters.
		/// </summary>
		public object[] Params { get; set; }


		public AggregatorFactoryConfiguration() {
		}

		public AggregatorFactoryConfiguration(string name, object[] aggrParams) {
			Name = name;
			Params = aggrParams;
		}

		public override int GetHashCode() {
			// The hash XORs the name's hash with each parameter's hash, so a null Params and an
			// empty array both leave just the name hash, in line with Equals treating those two
			// cases as equal.
			var hc = Name.GetHashCode();
			if (Params!=null)
				for (int i=0; i<Params.Length; i++)
					hc ^= Params[i].GetHashCode();
			return hc;
		}

		public override bool Equals(object obj) {
			var o = obj as AggregatorFactoryConfiguration;
			if (o == null)
				return false;
			if (Name != o.Name)
				return false;
			if (this.Params != null) {
				if (o.Params == null)
					return Params.Length == 0;
				if (Params.Length != o.Params.Length)
					return false;
				for (int i = 0; i < Params.Length; i++)
					if (!Params[i].Equals(o.Params[i]))
						return false;
			} else if (o.Params != null && o.Params.Length>0)
				return false;
			return true;
		}
	}

}
