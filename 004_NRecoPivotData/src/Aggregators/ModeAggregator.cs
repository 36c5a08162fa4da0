/*
 * Counts how often each non-null value of one field occurs. On reading Value, it picks the values
 * with the highest frequency and sorts the tied ones with NaturalSortKeyComparer.Instance. Single
 * mode takes the first of them, and multimodal returns them all. The state stores the count and
 * the frequencies as matching key and count arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// Most frequent value of a field; multimodal gives all values that are the most frequent.
	/// </summary>
	public class ModeAggregator : IAggregator {
		string field;
		bool multimodal;
		uint count;
		Dictionary<object, uint> frequencies = new Dictionary<object, uint>();

		public ModeAggregator(string field, bool multimodal) {
			this.field = field;
			this.multimodal = multimodal;
		}

		/// <summary>
		/// The stored count in arr[0] is not read, because Add rebuilds it from the frequencies.
		/// </summary>
		public ModeAggregator(string field, bool multimodal, object state) : this(field, multimodal) {
			var arr = (object[])state;
			var keys = (object[])arr[1];
			var counts = (uint[])arr[2];
			for (int i = 0; i < keys.Length; i++)
				Add(keys[i], counts[i]);
		}

		void Add(object val, uint n) {
			uint cur;
			// A value not yet seen leaves cur at 0, so its frequency starts at n.
			frequencies.TryGetValue(val, out cur);
			frequencies[val] = cur + n;
			count += n;
		}

		public void Push(object row, Func<object, string, object> getValue) {
			var val = getValue(row, field);
			if (!FieldAggregatorFactory.IsNull(val))
				Add(val, 1);
		}

		public object Value {
			get {
				if (count == 0)
					return null;
				var max = frequencies.Values.Max();
				// For the values a, b, a, b, c, the top frequency is 2, so the modes are a and b
				// in comparer order.
				var modes = frequencies.Where(f => f.Value == max).Select(f => f.Key).OrderBy(k => k, NaturalSortKeyComparer.Instance).ToArray();
				return multimodal ? (object)modes : modes[0];
			}
		}

		public uint Count {
			get { return count; }
		}

		public void Merge(IAggregator aggregator) {
			foreach (var f in ((ModeAggregator)aggregator).frequencies)
				Add(f.Key, f.Value);
		}

		public object GetState() {
			// A Dictionary lists Keys and Values in matching order, so index i of both arrays
			// describes one value.
			return new object[] { count, frequencies.Keys.ToArray(), frequencies.Values.ToArray() };
		}
	}

	public class ModeAggregatorFactory : FieldAggregatorFactory {

		public bool Multimodal { get; private set; }

		public ModeAggregatorFactory(string field, bool multimodal) : base(field) {
			Multimodal = multimodal;
		}

		public override IAggregator Create() {
			return new ModeAggregator(Field, Multimodal);
		}

		public override IAggregator Create(object state) {
			return new ModeAggregator(Field, Multimodal, state);
		}

		protected override string Name {
			get { return "Mode"; }
		}
	}
}
