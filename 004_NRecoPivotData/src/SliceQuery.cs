using System;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// Makes new pivot data from a part of other pivot data: some of its dimensions and measures, the values that pass filters.
	/// </summary>
	public class SliceQuery {
		IPivotData pvtData;
		List<int> dimIndexes = new List<int>();
		List<int> measures = new List<int>();
		List<Func<KeyValuePair<object[], IAggregator>, bool>> filters = new List<Func<KeyValuePair<object[], IAggregator>, bool>>();

		public SliceQuery(IPivotData pvtData) {
			this.pvtData = pvtData;
		}

		int GetDimIndex(string dimension) {
			var idx = Array.IndexOf(pvtData.Dimensions, dimension);
			if (idx < 0)
				throw new ArgumentException("Unknown dimension: " + dimension);
			return idx;
		}

		/// <summary>
		/// Keeps the dimension in the result (all dimensions are kept when none is named).
		/// </summary>
		public SliceQuery Dimension(string dimension) {
			dimIndexes.Add(GetDimIndex(dimension));
			return this;
		}

		/// <summary>
		/// Keeps the measure of a composite aggregator in the result (all are kept when none is named).
		/// </summary>
		public SliceQuery Measure(int index) {
			measures.Add(index);
			return this;
		}

		/// <summary>
		/// Keeps the values whose key of the dimension is one of the given keys.
		/// </summary>
		public SliceQuery Where(string dimension, params object[] keys) {
			var idx = GetDimIndex(dimension);
			return Where(entry => keys.Contains(entry.Key[idx]));
		}

		public SliceQuery Where(Func<KeyValuePair<object[], IAggregator>, bool> predicate) {
			filters.Add(predicate);
			return this;
		}

		public PivotData Execute(bool lazyTotals = false) {
			var dims = dimIndexes.Count > 0 ? dimIndexes.ToArray() : Enumerable.Range(0, pvtData.Dimensions.Length).ToArray();
			var factory = pvtData.AggregatorFactory;
			var composite = factory as CompositeAggregatorFactory;
			if (composite != null && measures.Count > 0)
				factory = measures.Count == 1 ? composite.Factories[measures[0]] : new CompositeAggregatorFactory(measures.Select(m => composite.Factories[m]).ToArray());
			var result = new PivotData(dims.Select(d => pvtData.Dimensions[d]).ToArray(), factory, lazyTotals);
			foreach (var entry in pvtData) {
				if (!filters.All(f => f(entry)))
					continue;
				var aggr = entry.Value;
				if (composite != null && measures.Count > 0) {
					var aggrs = ((CompositeAggregator)aggr).Aggregators;
					aggr = measures.Count == 1 ? aggrs[measures[0]] : new CompositeAggregator(measures.Select(m => aggrs[m]).ToArray());
				}
				result.AddValue(dims.Select(d => entry.Key[d]).ToArray(), aggr);
			}
			return result;
		}
	}
}
