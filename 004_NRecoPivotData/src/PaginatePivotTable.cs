/*
 * Wraps an IPivotTable and exposes only one page (offset and limit) of its row keys and its column
 * keys, optionally adding a leading "previous" key and a trailing "next" key to each axis. The
 * paged arrays are built once, lazily, on the first read of RowKeys or ColumnKeys, so
 * IncludePrevNextGroups must be set before that. A navigation key carries a NavigationPage in
 * every dimension slot. GetValue recognises such keys and returns a shared placeholder aggregator
 * whose value is PrevNextValueText, and passes every other cell to the wrapped table.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NReco.PivotData.Output;
using PivotHierarchy;

namespace NReco.PivotData {

	/// <summary>
	/// Decorator for pivot table that provides pagination for rows and columns. 
	/// </summary>
	public class PaginatePivotTable : IPivotTable {

		/// <summary>
		/// The wrapped table; Rows, Columns, PivotData and all non-navigation cells are delegated
		/// to it.
		/// </summary>
		IPivotTable pivotTable;

		ValueKey[] rowKeys;
		ValueKey[] colKeys;
		/// <summary>
		/// Set by prepare so paging runs only once; rowKeys and colKeys stay null until then.
		/// </summary>
		bool prepared;
		IAggregator prevNextAggregator;

		public string PrevNextValueText { get; set; }

		public bool IncludePrevNextGroups { get; set; }

		public class Page {
			public int Offset { get; set; }
			public int Limit { get; set; }

			public Page() {
				Offset = 0;
				Limit = int.MaxValue;
			}

			public Page(int offset, int limit) {
				Offset = offset;
				Limit = limit;
			}
		}

		Page rowPage;
		Page colPage;

		public PaginatePivotTable(IPivotTable pivotTable, Page rowPage, Page columnPage) {
			this.pivotTable = pivotTable;
			this.rowPage = rowPage;
			this.colPage = columnPage;

			PrevNextValueText = Resources.LazyStringTable.GetString8();
			IncludePrevNextGroups = true;

			// With a CompositeAggregatorFactory a cell needs one value per measure, so the single
			// placeholder is repeated in a CompositeAggregator, e.g. 3 factories give 3 slots that
			// all reference the same PrevNextAggregator.
			var aggregatorsCount = pivotTable.PivotData.AggregatorFactory is CompositeAggregatorFactory ?
					((CompositeAggregatorFactory)pivotTable.PivotData.AggregatorFactory).Factories.Length : 1;
			prevNextAggregator = new PrevNextAggregator(this);

			if (aggregatorsCount>1) {
				var aggregators = new IAggregator[aggregatorsCount];
				for (int i=0; i<aggregators.Length; i++) {
					aggregators[i] = prevNextAggregator;
				}
				prevNextAggregator = new CompositeAggregator(aggregators);
			}
		}

		/// <summary>
		/// Describes where a navigation key leads: the target offset, the limit and the axis's
		/// total key count. It reaches the HTML writer only as attributes, because GetHtmlCode and
		/// ToString return empty strings.
		/// </summary>
		internal class NavigationPage : Page, ICellAttributes, PivotTableHtmlWriter.IHtmlCellAttributes {
			string body;
			int totalCount;

			internal NavigationPage(string body, int offset, int limit, int totalCount) : base(offset, limit) {
				this.body = body;
				this.totalCount = totalCount;
			}

			public string GetHtmlCode() {
				return string.Empty;
			}

			public IEnumerable<KeyValuePair<string, string>> GetHtmlCodeAttributes() {
				var attrs = new KeyValuePair<string, string>[] {
					new KeyValuePair<string, string>(Resources.LazyStringTable.GetString134(), body),
					new KeyValuePair<string, string>(Resources.LazyStringTable.GetString135(), Offset.ToString()),
					new KeyValuePair<string, string>(Resources.LazyStringTable.GetString136(), totalCount.ToString())
				};
				// When the license check fails, a fourth attribute pair is appended after the
				// three built above.
				if (!License.Validator.IsValid()) {
					return new KeyValuePair<string, string>[] { attrs[0], attrs[1], attrs[2], new KeyValuePair<string, string>(Resources.LazyStringTable.GetString137(), Resources.LazyStringTable.GetString138()) };
				} else {
					return attrs;
				}
			}

			public override string ToString() {
				return string.Empty;
			}
		}

		/// <summary>
		/// A read-only placeholder for navigation cells: Count is 0, and Push, Merge and GetState
		/// throw NotSupportedException, so it cannot be merged with real aggregators.
		/// </summary>
		internal class PrevNextAggregator : IAggregator, PivotTableHtmlWriter.IHtmlCellAttributes {
			PaginatePivotTable pivotTable;

			internal PrevNextAggregator(PaginatePivotTable pivotTable) {
				this.pivotTable = pivotTable;
			}

			public void Push(object value, Func<object, string, object> transformFunc) {
				throw new NotSupportedException();
			}

			public object Value {
				// Read at each access, so a change to PrevNextValueText after construction still
				// shows.
				get { return pivotTable.PrevNextValueText; }
			}

			public uint Count {
				get { return 0;  }
			}

			public void Merge(IAggregator aggregator) {
				throw new NotSupportedException();
			}

			public object GetState() {
				throw new NotSupportedException();
			}

			string PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCode() {
				return pivotTable.PrevNextValueText;
			}

			IEnumerable<KeyValuePair<string, string>> PivotTableHtmlWriter.IHtmlCellAttributes.GetHtmlCodeAttributes() {
				var attrs = new KeyValuePair<string, string>[] {
					new KeyValuePair<string, string>(Resources.LazyStringTable.GetString91(), Resources.LazyStringTable.GetString139()),
					new KeyValuePair<string, string>(Resources.LazyStringTable.GetString93(), null)
				};
				if (!License.Validator.IsValid()) {
					return new KeyValuePair<string, string>[] { attrs[0], attrs[1], new KeyValuePair<string, string>(Resources.LazyStringTable.GetString137(), Resources.LazyStringTable.GetString138()) };
				} else {
					return attrs;
				}
			}
		}

		void prepare() {
			if (prepared)
				return;
			rowKeys = PreparePage(pivotTable.RowKeys, rowPage, pivotTable.Rows.Length);
			colKeys = PreparePage(pivotTable.ColumnKeys, colPage, pivotTable.Columns.Length);
			prepared = true;
		}

		/// <summary>
		/// Example: 25 keys, offset 10, limit 10 gives nextOffsetLimit 20 &lt; 25, so both isPrev
		/// and isNext are true; with navigation groups the result has 12 keys: previous (offset 0)
		/// at index 0, source keys 10 to 19 at indexes 1 to 10, and next (offset 20) at index 11.
		/// </summary>
		ValueKey[] PreparePage(ValueKey[] keys, Page page, int dimKeysCount) {
			int limit = page.Limit;
			int offset = page.Offset;

			// add 'prev' and 'next' groups
			if (keys.Length <= limit && offset==0)
				return keys;
			// Computed as long because the default Limit of int.MaxValue plus a nonzero offset
			// would overflow int.
			long nextOffsetLimit = (long)offset+limit;
			bool isPrev = offset > 0;
			bool isNext = nextOffsetLimit < keys.Length;

			// Last page example: 25 keys, offset 20, limit 10 gives 30 > 25, so 25 - 20 = 5 keys.
			// An offset past the end makes this negative, and it is clamped to 0, leaving only the
			// previous key.
			var subKeysCount = Math.Max(0, nextOffsetLimit <= keys.Length ? limit : keys.Length - offset);
			var resultKeysCount = subKeysCount;
			int subKeysOffset = 0;
			if (IncludePrevNextGroups) {
				if (isPrev) { resultKeysCount++;  subKeysOffset++; }
				if (isNext) { resultKeysCount++;  }
			}
			
			var resultKeys = new ValueKey[resultKeysCount];
			if (subKeysCount > 0) {
				Array.Copy(keys, offset, resultKeys, subKeysOffset, subKeysCount);
			}
			if (IncludePrevNextGroups) {
				if (isPrev) {
					// The target offset is clamped at 0, so offset 5 with limit 10 links back to
					// offset 0.
					resultKeys[0] = CreatePrevNextPageKey(new NavigationPage(Resources.LazyStringTable.GetString9(), Math.Max(0,offset-limit), limit, keys.Length), dimKeysCount);
				}
				if (isNext) {
					resultKeys[resultKeys.Length - 1] = CreatePrevNextPageKey(new NavigationPage(Resources.LazyStringTable.GetString10(), offset+limit, limit, keys.Length), dimKeysCount);
				}
			}
			return resultKeys;
		}

		/// <summary>
		/// Fills all dimKeysCount slots with the same NavigationPage, so the key has as many parts
		/// as the axis has dimensions.
		/// </summary>
		ValueKey CreatePrevNextPageKey(NavigationPage infoKey, int dimKeysCount) {
			var dimKeys = new object[dimKeysCount];
			for (int i = 0; i < dimKeys.Length; i++)
				dimKeys[i] = infoKey;
			return new ValueKey(dimKeys);
		}

		public string[] Columns {
			get { return pivotTable.Columns; }
		}

		public string[] Rows {
			get { return pivotTable.Rows; }
		}

		/// <summary>
		/// Gets collection of distince column keys (segments).
		/// </summary>
		public ValueKey[] ColumnKeys {
			get {
				prepare();
				return colKeys;
			}
		}

		/// <summary>
		/// Gets collection of distince row keys (segments).
		/// </summary>
		public ValueKey[] RowKeys {
			get {
				prepare();
				return rowKeys;
			}
		}

		public IPivotData PivotData {
			get { return pivotTable.PivotData; }
		}

		/// <summary>
		/// Only the first dimension slot is checked; a null key or a key with no dimension values
		/// is never a navigation key.
		/// </summary>
		bool IsPrevNextInfoKey(ValueKey valueKey) {
			return valueKey!=null && valueKey.DimKeys.Length > 0 && valueKey.DimKeys[0] is NavigationPage;
		}

		/// <summary>
		/// If any key is PrevNext key - returns special aggregator with text value ("prev" or "next").
		/// Otherwise calls value aggregator from original pivot table.
		/// </summary>
		/// <param name="rowKey"></param>
		/// <param name="colKey"></param>
		/// <returns></returns>
		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey) {
			// A navigation key on either axis takes precedence over the real data for that cell.
			if (IsPrevNextInfoKey(rowKey) || IsPrevNextInfoKey(colKey))
				return prevNextAggregator;
			return pivotTable.GetValue(rowKey, colKey);
		}

	}
}
