using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// In-memory cube: aggregates data rows by the keys of its dimensions and gives values and totals.
	/// </summary>
	public class PivotData : IPivotData {
		string[] dimensions;
		IAggregatorFactory aggregatorFactory;
		Dictionary<ValueKey, IAggregator> values = new Dictionary<ValueKey, IAggregator>();
		Dictionary<ValueKey, IAggregator> totals = new Dictionary<ValueKey, IAggregator>();

		public string[] Dimensions {
			get { return dimensions; }
		}

		public IAggregatorFactory AggregatorFactory {
			get { return aggregatorFactory; }
		}

		/// <summary>
		/// When false, totals are aggregated together with the data rows; otherwise when they are first read.
		/// </summary>
		public bool LazyTotals { get; private set; }

		public int Count {
			get { return values.Count; }
		}

		public PivotData(string[] dimensions, IAggregatorFactory aggregatorFactory) : this(dimensions, aggregatorFactory, true) {
		}

		public PivotData(string[] dimensions, IAggregatorFactory aggregatorFactory, bool lazyTotals) {
			this.dimensions = dimensions;
			this.aggregatorFactory = aggregatorFactory;
			LazyTotals = lazyTotals;
		}

		/// <summary>
		/// Creates pivot data from data rows: data records (a data reader), data rows, dictionaries or objects.
		/// </summary>
		public PivotData(string[] dimensions, IAggregatorFactory aggregatorFactory, IEnumerable data) : this(dimensions, aggregatorFactory, true) {
			ProcessData(data, GetFieldValue);
		}

		static object GetFieldValue(object row, string field) {
			if (row is IDataRecord)
				return ((IDataRecord)row)[field];
			if (row is DataRow)
				return ((DataRow)row)[field];
			if (row is IDictionary)
				return ((IDictionary)row)[field];
			var prop = row.GetType().GetProperty(field);
			if (prop != null)
				return prop.GetValue(row, null);
			var fld = row.GetType().GetField(field);
			if (fld == null)
				throw new ArgumentException(String.Format("Row has no field '{0}'.", field));
			return fld.GetValue(row);
		}

		public void ProcessData(IEnumerable data, Func<object, string, object> getValue) {
			if (LazyTotals)
				totals.Clear();
			foreach (var row in data) {
				var dimKeys = new object[dimensions.Length];
				for (int i = 0; i < dimKeys.Length; i++)
					dimKeys[i] = getValue(row, dimensions[i]);
				GetOrAdd(values, new ValueKey(dimKeys)).Push(row, getValue);
				if (!LazyTotals)
					foreach (var totalKey in TotalKeys(dimKeys))
						GetOrAdd(totals, totalKey).Push(row, getValue);
			}
		}

		IAggregator GetOrAdd(Dictionary<ValueKey, IAggregator> dict, ValueKey key) {
			IAggregator aggr;
			if (!dict.TryGetValue(key, out aggr))
				dict[key] = aggr = aggregatorFactory.Create();
			return aggr;
		}

		/// <summary>
		/// Gets the keys of every total that a value of the given keys goes into.
		/// </summary>
		IEnumerable<ValueKey> TotalKeys(object[] dimKeys) {
			for (int mask = 1; mask < (1 << dimKeys.Length); mask++) {
				var totalKey = new object[dimKeys.Length];
				for (int i = 0; i < dimKeys.Length; i++)
					totalKey[i] = (mask & (1 << i)) != 0 ? Key.Empty : dimKeys[i];
				yield return new ValueKey(totalKey);
			}
		}

		/// <summary>
		/// Adds an aggregated value (merged into the value of the same keys).
		/// </summary>
		internal void AddValue(object[] dimKeys, IAggregator aggr) {
			totals.Clear();
			IAggregator existing;
			var key = new ValueKey(dimKeys);
			if (values.TryGetValue(key, out existing))
				existing.Merge(aggr);
			else
				values[key] = aggregatorFactory.Create(aggr.GetState());
		}

		/// <summary>
		/// Replaces the values with the ones of the given state.
		/// </summary>
		public void SetState(PivotDataState state) {
			if (state.DimCount != dimensions.Length)
				throw new ArgumentException(Resources.LazyStringTable.GetString3(), Resources.LazyStringTable.GetString4());
			values.Clear();
			for (int i = 0; i < state.ValueKeys.Length; i++)
				AddValue(state.ValueKeys[i].Select(k => state.KeyValues[k]).ToArray(), aggregatorFactory.Create(state.Values[i]));
		}

		public IAggregator this[params object[] dimKeys] {
			get {
				if (dimKeys.Length != dimensions.Length)
					throw new ArgumentException(Resources.LazyStringTable.GetString6());
				var key = new ValueKey(dimKeys);
				IAggregator aggr;
				if (!key.HasEmpty)
					return values.TryGetValue(key, out aggr) ? aggr : aggregatorFactory.Create();
				if (!totals.TryGetValue(key, out aggr)) {
					aggr = aggregatorFactory.Create();
					foreach (var entry in values)
						if (Matches(dimKeys, entry.Key.DimKeys))
							aggr.Merge(entry.Value);
					totals[key] = aggr;
				}
				return aggr;
			}
		}

		static bool Matches(object[] totalKey, object[] dimKeys) {
			for (int i = 0; i < totalKey.Length; i++)
				if (!Key.IsEmpty(totalKey[i]) && !object.Equals(totalKey[i], dimKeys[i]))
					return false;
			return true;
		}

		public IEnumerator<KeyValuePair<object[], IAggregator>> GetEnumerator() {
			foreach (var entry in values)
				yield return new KeyValuePair<object[], IAggregator>(entry.Key.DimKeys, entry.Value);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
