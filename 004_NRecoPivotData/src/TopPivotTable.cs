/*
 * Wraps a pivot table and caps its row and column key lists, folding the dropped keys into
 * synthetic "Other" keys that can sit at several levels of a multi-dimension key. Key lists are
 * computed lazily by Calculate and cached until IncludeOtherGroups changes. For each axis,
 * CalculateLimited also fills a per-level table of index ranges into the wrapped table's keys.
 * GetValue then maps any cell whose key holds an OtherKey back to those ranges and merges the
 * wrapped table's aggregators into one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {
	/// <summary>
	/// Introduces limits to an existing <see cref="IPivotTable"/> by grouping to the other category. 
	/// </summary>
	public class TopPivotTable : IPivotTable {
		
		/// <summary>
		/// The wrapped table; its original key arrays are what the ranges in _RowOther and
		/// _ColOther index into.
		/// </summary>
		IPivotTable _PivotTable;
		int _RowsLimit;
		int _ColumnsLimit;
		ValueKey[] _ColKeysLimited;
		ValueKey[] _RowKeysLimited;
		bool _Calculated = false;

		bool _IncludeOtherGroups = true;

		/// <summary>
		/// One entry per row dimension: the inclusive (first, last) range of original row keys
		/// covered by the "Other" key whose first OtherKey value sits at that level.
		/// </summary>
		Tuple<int, int>[] _RowOther;
		Tuple<int, int>[] _ColOther;

		/// <summary>
		/// Gets the offset for column pivot table dimensions (used for column "Other" category).
		/// </summary>
		public OtherKey ColumnOtherKey { get; private set; }

		/// <summary>
		/// Gets the offset for row pivot table dimensions (used for row "Other" category).
		/// </summary>
		public OtherKey RowOtherKey { get; private set; }

		/// <summary>
		/// When false, extra keys are simply cut off and no "Other" keys are added; changing the
		/// value forces the key lists to be rebuilt on next access.
		/// </summary>
		public bool IncludeOtherGroups {
			get { return _IncludeOtherGroups; }
			set {
				if (_IncludeOtherGroups != value)
					_Calculated = false;
				_IncludeOtherGroups = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TopPivotTable"/> class.
		/// </summary>
		/// <param name="pivotTable"></param>
		/// <param name="rowsLimit"></param>
		/// <param name="columnsLimit"></param>
		public TopPivotTable(IPivotTable pivotTable, int rowsLimit, int columnsLimit) {
			_PivotTable = pivotTable;
			_RowsLimit = rowsLimit;
			_ColumnsLimit = columnsLimit;
			// Separate instances for rows and columns, because OtherKeyDimLevel tells them apart
			// by reference.
			ColumnOtherKey = new OtherKey(Resources.LazyStringTable.GetString8());
			RowOtherKey = new OtherKey(Resources.LazyStringTable.GetString8());
		}

		/// <summary>
		/// Runs once, and again only after IncludeOtherGroups has been changed.
		/// </summary>
		void Calculate() {
			if (_Calculated)
				return;
			_RowOther = new Tuple<int, int>[_PivotTable.Rows.Length];
			_RowKeysLimited = CalculateLimited(_PivotTable.RowKeys, _RowsLimit, RowOtherKey, _RowOther);

			_ColOther = new Tuple<int, int>[_PivotTable.Columns.Length];
			_ColKeysLimited = CalculateLimited(_PivotTable.ColumnKeys, _ColumnsLimit, ColumnOtherKey, _ColOther);

			_Calculated = true;
		}

		/// <summary>
		/// Keeps the first limit keys and appends "Other" keys. For keys (Year, Month) =
		/// (2020,1),(2020,2),(2020,3),(2021,1) and limit 2, the result is
		/// (2020,1),(2020,2),(2020,Other),(Other,Other). otherInfo becomes [(3,3),(2,2)], so
		/// (2020,Other) covers index 2 and (Other,Other) covers index 3.
		/// </summary>
		ValueKey[] CalculateLimited(ValueKey[] orgKeys, int limit, OtherKey otherKey, Tuple<int,int>[] otherInfo) {
			// The original array is returned unchanged when the keys already fit.
			if (orgKeys.Length <= limit) {
				return orgKeys;
			} else if (!IncludeOtherGroups) {
				var keys = new ValueKey[limit];
				Array.Copy(orgKeys, keys, limit);
				return keys;
			}
			var specialKeys = new List<ValueKey>();
			// The last kept key and the first dropped key; limit must be at least 1 here, and both
			// keys are compared level by level to find shared prefixes.
			var restKey = orgKeys[limit - 1];
			var otherKeyCur = orgKeys[limit];

			var newKeyVals = new object[otherKeyCur.DimKeys.Length];
			for (int i = 0; i < newKeyVals.Length; i++)
				newKeyVals[i] = otherKey;
			specialKeys.Add(new ValueKey(newKeyVals));
			// At first the all-Other key covers every dropped key.
			otherInfo[0] = new Tuple<int, int>(limit, orgKeys.Length - 1);
			// other category can be split by some hierarchical levels
			// `otherGaps` -  are groups of values from the specific "other" level
			for (int i = 0; i < otherKeyCur.DimKeys.Length - 1; i++) {

				var levelKey = (object[])(newKeyVals.Clone());
				object dimVal = restKey.DimKeys[i];

				// The split stops at the first level where the last kept key and the first dropped
				// key differ.
				if (!Key.Equals(dimVal,
					otherKeyCur.DimKeys[i]))
					break;

				for (int j = 0; j <= i; j++)
					levelKey[j] = restKey.DimKeys[j];

				// Finds the first dropped key whose level i value differs from the kept prefix;
				// earlier dropped keys belong to the prefix-level "Other" key.
				int afterLastAtLevelIdx = -1;
				for (int j = limit + 1; j < orgKeys.Length; j++) {
					if (!Key.Equals(dimVal, orgKeys[j].DimKeys[i]))
					{
						afterLastAtLevelIdx = j;
						break;
					}
				}
				// Every dropped key shares the prefix, so the broader "Other" key would cover
				// nothing: it is removed and its range is left empty as (Length, Length-1).
				if (afterLastAtLevelIdx == -1) {
					specialKeys.RemoveAt(0);
					otherInfo[i] = new Tuple<int, int>(orgKeys.Length, orgKeys.Length - 1);
				} else {
					int otherGapEnd = otherInfo[i].Item2;
					otherInfo[i] = new Tuple<int, int>(afterLastAtLevelIdx, otherGapEnd);
					// The broader range has become empty, so its key is removed.
					if (afterLastAtLevelIdx > otherGapEnd)
						specialKeys.RemoveAt(0);
				}
				specialKeys.Insert(0, new ValueKey(levelKey));
				// The new prefix-level key covers the dropped keys from limit up to, but not
				// including, the start of the broader range.
				otherInfo[i + 1] = new Tuple<int, int>(limit, otherInfo[i].Item1 - 1);
			}
			var rv = new ValueKey[limit + specialKeys.Count];
			Array.Copy(orgKeys, rv, limit);
			for (int i = 0; i < specialKeys.Count; i++) {
				rv[limit + i] = specialKeys[i];
			}
			return rv;
		}

		/// <summary>
		/// Gets the column pivot table dimensions.
		/// </summary>
		public string[] Columns { get { return _PivotTable.Columns; } }

		/// <summary>
		/// Gets the row pivot table dimensions.
		/// </summary>
		public string[] Rows { get { return _PivotTable.Rows; } }

		/// <summary>
		/// Gets list of column keys (ValueKeys) for the previous pivot table.
		/// </summary>
		/// <value></value>
		public ValueKey[] ColumnKeys { get { Calculate(); return _ColKeysLimited; } }

		/// <summary>
		/// Gets the list of row keys (ValueKeys) for the previous pivot table.
		/// </summary>
		/// <value></value>
		public ValueKey[] RowKeys { get { Calculate(); return _RowKeysLimited; } }


		/// <summary>
		/// Gets source pivot data.
		/// </summary>
		public IPivotData PivotData { get { return _PivotTable.PivotData; } }

		/// <summary>
		/// Returns the first level holding this exact OtherKey instance, or -1 when the key is null
		/// or has none.
		/// </summary>
		int OtherKeyDimLevel(ValueKey k, OtherKey otherKey) {
			if (k != null) {
				for (int dimIdx = 0; dimIdx < k.DimKeys.Length; dimIdx++)
					if (k.DimKeys[dimIdx] == otherKey)
						return dimIdx;
			}
			return -1;
		}

		/// <summary>
		/// Builds a new aggregator from the data's factory and merges the source values over the
		/// inclusive index range. Only the outermost call wraps the result, so that it can be
		/// marked as an "Other" cell.
		/// </summary>
		IAggregator GetOtherAggregator(ValueKey[] orgKeys, Tuple<int,int> otherInterval, Func<ValueKey, IAggregator> getAggregatorFunc, bool calculatePercentBase) {
			Calculate();
			var agg = _PivotTable.PivotData.AggregatorFactory.Create();
			for (int i = otherInterval.Item1; i <= otherInterval.Item2; i++) {
				agg.Merge(getAggregatorFunc(orgKeys[i]));
			}
			if ((PivotData.AggregatorFactory is CompositeAggregatorFactory) 
				&& (agg is CompositeAggregator)) {
				var compAgg = (CompositeAggregator)agg;
				for (int i = 0; i < compAgg.Aggregators.Length; i++) { 
					if (calculatePercentBase)
						compAgg.Aggregators[i] = new OtherGroupAggregator(compAgg.Aggregators[i]);
				}
			} else if (calculatePercentBase)
				agg = new OtherGroupAggregator(agg);
			return agg;
		}

		/// <summary>
		/// Row "Other" keys are resolved first. The recursive call passes the original row key and
		/// the same column key, so a cell that is "Other" on both axes also sums the column range.
		/// </summary>
		IAggregator GetCalculatedValue(ValueKey rowKey, ValueKey colKey, bool calculatePercentBase) {
			var rowOtherDimIdx = OtherKeyDimLevel(rowKey, RowOtherKey);
			if (rowOtherDimIdx >= 0) {
				return GetOtherAggregator(_PivotTable.RowKeys, _RowOther[rowOtherDimIdx], 
					(rowKeyOrg)=> GetCalculatedValue(rowKeyOrg, colKey, false), calculatePercentBase);
			}
			var colOtherDimIdx = OtherKeyDimLevel(colKey, ColumnOtherKey);
			if (colOtherDimIdx >= 0) {
				return GetOtherAggregator(_PivotTable.ColumnKeys, _ColOther[ colOtherDimIdx],
					(colKeyOrg) => GetCalculatedValue(rowKey, colKeyOrg, false), calculatePercentBase);
			}
			return _PivotTable.GetValue(rowKey, colKey);
		}


		/// <summary>
		/// Returns cell value (aggregator) for the given column and row keys.
		/// </summary>
		/// <param name="rowKey"></param>
		/// <param name="colKey"></param>
		/// <returns></returns>
		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			return GetCalculatedValue(rowKey, colKey, true);
		}


		/// <summary>
		/// Passes every aggregator call through to the wrapped aggregator and adds only the HTML
		/// cell attributes.
		/// </summary>
		internal class OtherGroupAggregator : IAggregator, Output.PivotTableHtmlWriter.IHtmlCellAttributes {

			IAggregator _Agg;

			internal OtherGroupAggregator(IAggregator agg) {
				_Agg = agg;
			}

			public void Push(object val, Func<object, string, object> dim) {
				_Agg.Push(val, dim);
			}

			public object Value {
				get { return _Agg.Value; }
			}

			public uint Count {
				get { return _Agg.Count; }
			}

			public void Merge(IAggregator agg) {
				_Agg.Merge(agg);
			}

			public object GetState() {
				return _Agg.GetState();
			}

			string Output.PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCode() {
				return null;
			}

			IEnumerable<KeyValuePair<string, string>> Output.PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCodeAttributes() {
				var rv = new[] {
					new KeyValuePair<string,string>(Resources.LazyStringTable.GetString91(), Resources.LazyStringTable.GetString141()),
					new KeyValuePair<string,string>(Resources.LazyStringTable.GetString93(), null)
				};
				if (!License.Validator.IsValid())
					return new[] { rv[0], rv[1], new KeyValuePair<string, string>(Resources.LazyStringTable.GetString137(), Resources.LazyStringTable.GetString138()) };
				return rv;
			}

		}

		/// <summary>
		/// Stands in for a dimension value in synthetic keys. Equality is by reference, and
		/// CompareTo orders it after any other value.
		/// </summary>
		public class OtherKey : IComparable<object>, IComparable, PivotHierarchy.ICellAttributes, Output.PivotTableHtmlWriter.IHtmlCellAttributes {

			public string Text { get; set; }

			public OtherKey(string text) {
				Text = text;
			}

			string Output.PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCode() {
				return Text;
			}

			IEnumerable<KeyValuePair<string, string>> Output.PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCodeAttributes() {
				var rv = new[] { new KeyValuePair<string, string>(Resources.LazyStringTable.GetString134(), Resources.LazyStringTable.GetString140()) };
				if (!License.Validator.IsValid())
					return new[] { rv[0], new KeyValuePair<string, string>(Resources.LazyStringTable.GetString137(), Resources.LazyStringTable.GetString138()) };
				return rv;
			}

			public override string ToString() {
				return Text;
			}

			public override bool Equals(object obj) {
				return this==obj;
			}


			public int CompareTo(object other) {
				if (this == other)
					return 0;
				return 1;
			}
		}
	}
}
