/*
 * Wraps an already aggregated PivotDataState (a shared key-value table, one index array per row,
 * and one stored value per row) as a queryable pivot data set. The constructor turns every stored
 * value into an aggregator through the factory. The lookup indexes are built lazily on the first
 * indexer call, and rows with equal keys are merged at that point. Exact keys are answered from
 * the stored rows. Keys containing the empty key are computed by merging every matching row and
 * then cached. Enumeration turns each surviving row's index array back into key objects.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace NReco.PivotData {
	/// <summary>
	/// Aggregated data that is partially materialized. Allows user to query aggregated values, 
	/// having only some part of aggregated values in memory.
	/// </summary>
	public class FixedPivotData : IPivotData, IEnumerable<KeyValuePair<object[],IAggregator>>, IEnumerable {
		PivotDataState PvtState;
		string[] DimNames;
		IAggregatorFactory AggrFactory;

		/// <summary>
		/// Maps each key value to its position in PvtState.KeyValues. Key.Empty is always present
		/// once ProcessOnce has run.
		/// </summary>
		Dictionary<object,uint> DimKeyValIndex;
		/// <summary>
		/// Maps a row's index array to the row that owns it. After merging, it points at the last
		/// of any duplicate rows.
		/// </summary>
		Dictionary<uint[],uint> ValKeyIndex;
		IAggregator[] Aggregators;
		/// <summary>
		/// Starts at the row count and loses one for each duplicate row merged by ProcessOnce.
		/// </summary>
		int CValueKeys;
		/// <summary>
		/// Holds the results of queries that use the empty key, keyed by their index arrays, so
		/// each such query is scanned only once.
		/// </summary>
		Dictionary<uint[],IAggregator> CachedValues;
		/// <summary>
		/// Set by ProcessOnce. While false, the two index dictionaries are null.
		/// </summary>
		bool DistinctValueKeys;

		public string[] Dimensions { get { return DimNames; } }

		public IAggregatorFactory AggregatorFactory { get { return AggrFactory; } }

		public int Count { get { return CValueKeys; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="NReco.PivotData.FixedPivotData"/> class.
		/// </summary>
		/// <param name="dimensions">Dimensions</param>
		/// <param name="aggregator">Aggregator</param>
		/// <param name="pvtState">Aggregated data (materialized values).</param>
		public FixedPivotData(string[] dimensions, IAggregatorFactory aggregator, PivotDataState pvtState) {
			PvtState = pvtState;
			CValueKeys = PvtState.ValueKeys.Length;
			DimNames = dimensions;
			if (PvtState.DimCount!=dimensions.Length)
				throw new ArgumentException(Resources.LazyStringTable.GetString3(), Resources.LazyStringTable.GetString4());
			// Without a valid license, the constructor accepts at most 100000 values.
			if (!License.Validator.IsValid() && pvtState.Values.Length>100000)
				throw new Exception(Resources.LazyStringTable.GetString5());
			AggrFactory = aggregator;

			// each value is cloned in separate aggregator
			CloneValues();

			CachedValues = new Dictionary<uint[],IAggregator>( KeyArrayComparer.CreateComparer(dimensions.Length, pvtState.KeyValues.Length) );
		}

		void CloneValues() {
			var vals = PvtState.Values;
			var valAggrs = new IAggregator[vals.Length];
			// For example, 100000 values on 8 processors gives 12500 per worker, so the loop runs
			// in parallel. With 40000 values the share is 5000, so the work stays on one thread.
			int workerSize = vals.Length / (Environment.ProcessorCount>0 ? Environment.ProcessorCount : 1);
			Action<Tuple<int, int>, ParallelLoopState> clonework = ( range, loopcontrol ) => {
				for (int i = range.Item1; i<range.Item2; i++)
					valAggrs[i] = AggrFactory.Create(vals[i]);
			};
			if (workerSize < 10000) {
				// dataset is too small to use concurrency
				clonework(new Tuple<int, int>(0, vals.Length), null);
			}
			else {
				Parallel.ForEach( Partitioner.Create(0, vals.Length, workerSize), clonework );
			}
			Aggregators = valAggrs;
		}

		void ProcessOnce() {
			DimKeyValIndex = new Dictionary<object, uint>(PvtState.KeyValues.Length);
			bool hasEmpty = false;
			// A later duplicate key value overwrites the earlier position.
			for (uint i = 0; i<PvtState.KeyValues.LongLength; i++) {
				var keyVal = PvtState.KeyValues[i];
				DimKeyValIndex[keyVal] = i;
				if (Key.IsEmpty(keyVal))
					hasEmpty = true;
			}
			// When no stored key value is empty, Key.Empty gets uint.MaxValue. No row contains
			// that index, so CalcSubset treats that dimension as a wildcard.
			if (!hasEmpty) {
				// make sure IsEmpty is always there
				DimKeyValIndex[ Key.Empty ] = uint.MaxValue;
			}

			ValKeyIndex = new Dictionary<uint[], uint>(PvtState.ValueKeys.Length, 
				KeyArrayComparer.CreateComparer((int)PvtState.DimCount, PvtState.KeyValues.Length) );
			uint ii;
			for (uint vi = 0; vi<PvtState.ValueKeys.LongLength; vi++) {
				var vk = PvtState.ValueKeys[vi];
				// aggregate duplicated values
				if (ValKeyIndex.TryGetValue(vk, out ii)) {
					Aggregators[vi].Merge(Aggregators[ii]);
					Aggregators[ii] = null;
					CValueKeys --;
				}
				ValKeyIndex[ vk ] = vi;
			}

			DistinctValueKeys = true;
		}

		/// <summary>
		/// Gets aggregated data state (that is currently materialized).
		/// </summary>
		/// <returns>The state.</returns>
		public PivotDataState GetState() {
			return PvtState;
		}


		/// <summary>
		/// Gets aggregated value.
		/// </summary>
		/// <param name="dimKeys">Dimension keys.</param>
		/// <exception cref="System.ArgumentException">Dimension keys count does not match Dimensions count</exception>
		/// <exception cref="T:System.InvalidOperationException">could not load aggregated value</exception>
		public IAggregator this[params object[] dimKeys] {
			get {
				if (dimKeys.Length != DimNames.Length)
					throw new ArgumentException(Resources.LazyStringTable.GetString6());
				if(!DistinctValueKeys)
					ProcessOnce();

				// Translates each key object into its position in KeyValues. An unknown key value
				// throws instead of returning an empty aggregator.
				var key = new uint[dimKeys.Length];
				uint ii;
				bool hasEmpty = false;
				for (int i = 0; i<key.Length; i++) {
					var d = dimKeys[i];
					if (Key.IsEmpty(d))
						hasEmpty = true;
					if(!DimKeyValIndex.TryGetValue(d, out ii))
						throw new ArgumentException( string.Format(Resources.LazyStringTable.GetString7(), DimNames[i], d) );
					key[i] = ii;
				}
				if (hasEmpty) {
					return Subset(key);
				}

				// An exact key with no stored row yields a fresh, empty aggregator that is not
				// kept.
				if (!ValKeyIndex.TryGetValue(key, out ii))
					return AggrFactory.Create();

				return Aggregators[ii];
			}
		}

		IAggregator Subset(uint[] qvalKeys) {
			IAggregator aggr;
			uint ii;
			// A stored row can itself hold the empty key's index. In that case the stored
			// aggregate is returned without scanning.
			if (ValKeyIndex.TryGetValue(qvalKeys, out ii))
				return Aggregators[ii];
			if (CachedValues.TryGetValue(qvalKeys, out aggr))
				return aggr;
			aggr = CalcSubset(qvalKeys);
			// The key array was created fresh by the indexer, so caching it as the key is not
			// affected by the caller.
			CachedValues[qvalKeys] = aggr;
			return aggr;
		}

		/// <summary>
		/// Scans every surviving row in order. For the query [E,5], where E is the empty key's
		/// index, any row whose second index is 5 is merged into the new aggregator.
		/// </summary>
		IAggregator CalcSubset(uint[] qvalKeys) {
			int i, dimCount = DimNames.Length;
			var aggr = AggrFactory.Create();
			var dimEmptyKeyIndex = DimKeyValIndex[Key.Empty];
			var matches = PvtState.ValueKeys;
			for (int mi = matches.Length, m = 0; m<mi; m++) {
				var eAggr = Aggregators[m];
				if (eAggr == null)
					continue;
				var k = matches[m];
				bool match = true;
				for (i = 0; i<dimCount; i++) {
					if (qvalKeys[i] != dimEmptyKeyIndex && qvalKeys[i] != k[i]) {
						match = false;
						break;
					}
				}
				if (match)
					aggr.Merge(eAggr);
			}
			return aggr;
		}

		/// <summary>
		/// Reads the Aggregators array as it stands and skips null slots left by merged duplicates.
		/// </summary>
		public IEnumerator<KeyValuePair<object[], IAggregator>> GetEnumerator() {
			object[] keyValues = PvtState.KeyValues;
			uint[][] keys = PvtState.ValueKeys;
			int n = keys.Length, dn=DimNames.Length;
			var vAggregators = Aggregators;
			for (uint i = 0; i<n; i++) {
				var aggr = vAggregators[i];
				if (aggr==null)
					continue;
				var valKeys = keys[i];
				var oDimKey = new object[dn];
				for (int d = 0; d<dn; d++) {
					oDimKey[d] = keyValues[valKeys[d]];
				}
				yield return new KeyValuePair<object[], IAggregator>(oDimKey, aggr);
			}

			yield break;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
	    }

		class KeyArrayComparer : IEqualityComparer<uint[]> {
			int keysCount;

			/// <summary>
			/// Picks a comparer specialised by dimension count: a single index, a pair of indexes,
			/// or a general array.
			/// </summary>
			public static IEqualityComparer<uint[]> CreateComparer(int dimCount, int valueCount) {
				switch (dimCount) {
					case 1: return new SingleKeyComparer();
					case 2: return new PairKeyComparer(valueCount);
					default: return new KeyArrayComparer(valueCount);
				}
			}

			private KeyArrayComparer(int valueCount) {
				// Caps the hash multiplier at 314159.
				keysCount = Math.Min(valueCount, 314159);
			}

			public bool Equals(uint[] x, uint[] y) {
				if (x == y) return true;
				if (x.Length != y.Length) return false;
				for (int i = 0; i < x.Length; i++)
					if (x[i] != y[i])
						return false;
				return true;
			}

			/// <summary>
			/// Folds the indexes with the multiplier. For example, [1,2,3] with keysCount 10 gives
			/// 3, then 31, then 312, then 3123.
			/// </summary>
			public int GetHashCode(uint[] obj) {
				if (obj == null) return 0;
				int hash = obj.Length;
				for (int i = 0; i < obj.Length; ++i)
					hash = hash * keysCount + (int)obj[i];
				return hash;
			}
		}

		class SingleKeyComparer : IEqualityComparer<uint[]> {
			public bool Equals(uint[] x, uint[] y) {
				if (x.Length != y.Length)
					return false;
				return x[0]==y[0];
			}
			public int GetHashCode(uint[] obj) {
				if (obj == null) return 0;
				// The hash is simply the single index.
				return (int)obj[0];
			}
		}
		class PairKeyComparer : IEqualityComparer<uint[]> {
			int keysCount;
			public PairKeyComparer(int valueCount) {
				this.keysCount = Math.Min(valueCount, 314159);
			}
			public bool Equals(uint[] x, uint[] y) {
				if (x.Length != y.Length)
					return false;
				return x[0]==y[0] && x[1] == y[1];
			}

			public int GetHashCode(uint[] obj) {
				if (obj == null) return 0;
				// For example, [3,7] with keysCount 100 hashes to 307.
				return (int)obj[0] * keysCount + (int)obj[1];
			}
		}

	}
}
