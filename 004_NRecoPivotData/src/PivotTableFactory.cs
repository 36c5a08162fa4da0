/*
 * Builds a PivotTable from an IPivotData and a PivotTableConfiguration in three steps. First it
 * slices the data down to the dimensions used on rows and columns, and to the chosen measures.
 * Then it creates the table with per-axis key comparers, taken from the dimension comparers
 * registered beforehand and flipped by any descending OrderKeys entries. Finally, when SortByValue
 * is set and refers to a valid measure and index, it sorts the keys by value. That sort either
 * calls PivotTable's own row or column sort, or, when group order is preserved and groups are
 * sorted by subtotals, sorts the key array in place with MultiLevelGroupedKeyComparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NReco.PivotData {
    public class PivotTableFactory
    {
        /// <summary>
        /// Keyed by dimension name, with a later registration replacing an earlier one. Only tables
        /// created after registration see it.
        /// </summary>
        Dictionary<string, IComparer<object>> dimKeyComparers = new Dictionary<string, IComparer<object>>();

        public PivotTableFactory()
        {
        }

        /// <summary>
        /// Customizes sort order for keys in specified dimension 
        /// </summary>
        /// <remarks>Use this method when you want to change sorting order for any dimension (with default sorting mode - not related with custom order configuration that 
        /// applies via PivotTableConfiguration). Use NaturalSortKeyComparer.ReverseInstance to have default descending sorting order and maintain numeric and alphabetic sorting
        /// for numbers and strings.
        /// </remarks>
        public void RegisterDimensionComparer( string dimension, IComparer<object> dimKeyComparer ) {
            dimKeyComparers[dimension] = dimKeyComparer;
        }


        /// <summary>
        /// Returns new IPivotData with only specified dimensions and measures
        /// </summary>
        protected virtual IPivotData Slice( IPivotData pvtData, string[] dims, int[] measures ) {
            var q = new SliceQuery( pvtData );
            foreach (var d in dims) {
                q.Dimension(d);
            }
            // A null measures array leaves all measures in the slice.
            if (measures!=null) {
                foreach (var m in measures) {
                    q.Measure(m);
                }
            }
            return q.Execute(true);
        }

        /// <summary>
        /// Creates PivotTable from IPivotData and configuration settings
        /// </summary>
        public virtual PivotTable Create( IPivotData pvtData, PivotTableConfiguration config ) {

			var dims = getDistinctDims(config);
			// Measures are only sliced when the data has a composite factory. With a single
			// aggregator, config.Measures is ignored.
			var sliceMeasures = config.Measures!=null && pvtData.AggregatorFactory is CompositeAggregatorFactory;
			// For example, data with dimensions [A,B,C], rows [A] and columns [B] gives 2<3, so
			// the data is sliced and C is removed.
			var doSlice = sliceMeasures | dims.Length<pvtData.Dimensions.Length;
			if (doSlice) {
				pvtData = Slice(pvtData, dims, sliceMeasures ? config.Measures : null);
			}

			var pivotTable = new PivotTable( config.Rows, config.Columns, pvtData,
			                                rowsComparer: createAxisComparer( PivotTableConfiguration.TableAxis.Rows, config.Rows, config),
			                                colsComparer: createAxisComparer( PivotTableConfiguration.TableAxis.Columns, config.Columns,config) );

			if (config.SortByValue!=null) {
				pivotTable.PreserveGroupOrder = config.PreserveGroupOrder;

				// A negative or too large measure index, or an Index past the opposite axis' key
				// count, skips value sorting silently instead of throwing.
				if (!config.SortByValue.Measure.HasValue || doesMeasureExist(config.SortByValue.Measure.Value, pvtData)) {

					switch (config.SortByValue.Axis) {
						case PivotTableConfiguration.TableAxis.Rows:
							if (!config.SortByValue.Index.HasValue || config.SortByValue.Index.Value < pivotTable.ColumnKeys.Length) {
								sortTableByRows(pivotTable, config);
							}
							break;
						case PivotTableConfiguration.TableAxis.Columns:
							if (!config.SortByValue.Index.HasValue || config.SortByValue.Index.Value < pivotTable.RowKeys.Length) {
								sortTableByColumns(pivotTable, config);
							}
							break;
					}
				}
			}
			return pivotTable;
        }

		void sortTableByRows(PivotTable table, PivotTableConfiguration config) {
			// Grouped sorting needs at least two row dimensions. getColumn looks up a full or
			// partial row key at the selected column key, or at a null column key when no Index is
			// given.
			if (config.PreserveGroupOrder && config.SortGroupsBySubtotals && table.Rows.Length>1) {
				Func<ValueKey, IAggregator> getColumn = (valKey) =>
					table.GetValue(valKey, config.SortByValue.Index.HasValue ? table.ColumnKeys[config.SortByValue.Index.Value] : null);
				Array.Sort(table.RowKeys,new MultiLevelGroupedKeyComparer(
					table.Rows.Length,
					table.PivotData.AggregatorFactory is CompositeAggregatorFactory,
					config.SortByValue.Direction == ListSortDirection.Descending,
					getColumn, config.SortByValue.Measure.HasValue ? config.SortByValue.Measure.Value:0));
			} else {
				table.SortRowKeys( config.SortByValue.Index, config.SortByValue.Measure.HasValue ? config.SortByValue.Measure.Value : 0,
				config.SortByValue.Direction);
			}
		}
		void sortTableByColumns(PivotTable table, PivotTableConfiguration config) {
			if (config.PreserveGroupOrder && config.SortGroupsBySubtotals && table.Columns.Length>1) {
				Func<ValueKey, IAggregator> getRow = (valKey) =>
					table.GetValue(config.SortByValue.Index.HasValue ? table.RowKeys[config.SortByValue.Index.Value] : null, valKey);
				
				Array.Sort(table.ColumnKeys,new MultiLevelGroupedKeyComparer(
					table.Columns.Length,
					table.PivotData.AggregatorFactory is CompositeAggregatorFactory,
					config.SortByValue.Direction == ListSortDirection.Descending,
					getRow, config.SortByValue.Measure.HasValue ? config.SortByValue.Measure.Value:0));
			} else {
				table.SortColumnKeys(config.SortByValue.Index, config.SortByValue.Measure.HasValue ? config.SortByValue.Measure.Value : 0,
				config.SortByValue.Direction);
			}
		}
		
		/// <summary>
		/// Checks if <see cref="PivotTableConfiguration.AxisValuesOrder.Measure"/> is valid
		/// </summary>
		bool doesMeasureExist( int idx, IPivotData pvtData ) {
			// A non-composite factory has exactly one measure, so only index 0 is valid.
			if (idx<0)  return false;
			int measuresCount = 1;
			if (pvtData.AggregatorFactory is CompositeAggregatorFactory) {
				measuresCount = ((CompositeAggregatorFactory)pvtData.AggregatorFactory).Factories.Length;
			}
			return idx<measuresCount;
		}
		
		string[] getDistinctDims( PivotTableConfiguration config ) {
			var dims = new List<string>();
			if (config.Rows!=null)		dims.AddRange(config.Rows);
			if (config.Columns!=null)	dims.AddRange(config.Columns);
			// Distinct keeps the first occurrence, so row dimensions come before column dimensions
			// and a dimension on both axes appears once.
			return dims.Distinct().ToArray();
		}


		/// <summary>
		/// Returns the key comparer for the specified dimension.
		/// </summary>
		protected virtual IComparer<object> GetDimensionComparer( string dimension ) {
			if (!dimKeyComparers.ContainsKey(dimension)) {
				return NaturalSortKeyComparer.Instance;
			}
			return dimKeyComparers[dimension];
		}

		IComparer<ValueKey> createAxisComparer( PivotTableConfiguration.TableAxis axis, string[] dims, PivotTableConfiguration cfg ) {
			// Null dims gives zero comparers, so the axis key comparer has no levels.
			var keyComparers = new IComparer<object>[dims!=null ? dims.Length : 0];
			for (int i=0;i<keyComparers.Length;i++) {
				keyComparers[i] = GetDimensionComparer( dims[i] );
			}

			if (cfg.OrderKeys!=null) {
				foreach (var dimOrd in cfg.OrderKeys) {
					if (dimOrd.Axis != axis)  continue;
					// OrderKeys entries for the other axis or with an out-of-range Index are
					// ignored. Ascending entries leave the comparer unchanged, and two descending
					// entries for one index wrap it twice, which restores ascending order.
					if (dimOrd.Index>=keyComparers.Length)  continue;
					if (dimOrd.Index<0) continue;
					if (dimOrd.Direction == ListSortDirection.Descending) {
						keyComparers[dimOrd.Index] = new ReverseKeyComparer(keyComparers[dimOrd.Index]);
					}
				}
			}
			return new CustomSortKeyComparer( keyComparers );
		}

		internal class ReverseKeyComparer : IComparer<object>
		{
			IComparer<object> innerComparer;
			internal ReverseKeyComparer( IComparer<object> c ) {
				innerComparer = c;
			}
			public int Compare( object x, object y ) {
				return -innerComparer.Compare(x, y);
			}
		}

		/// <summary>
		/// Orders multi-level axis keys so that children stay grouped under their parents. Keys
		/// that first differ at level i are ordered by the value of their level-i subtotals, and
		/// keys with identical parents are ordered by their own values.
		/// </summary>
		class MultiLevelGroupedKeyComparer : IComparer<ValueKey> {

			Func<ValueKey, IAggregator> getSortMeasure;
			
			bool isComposite;
			int measureIdx;

			/// <summary>
			/// Scratch keys are reused and overwritten on every Compare, so one instance should
			/// serve only one sort at a time.
			/// </summary>
			ValueKey x, y;

			IComparer<object> useKeyComparer;

			internal MultiLevelGroupedKeyComparer( int dims, bool isComposite, bool isDescSort, Func<ValueKey, IAggregator> getSortMeasure, int measureIdx ) {
				this.isComposite = isComposite;
				this.getSortMeasure = getSortMeasure;
				// dims is the axis dimension count, and copyKeys fills exactly that many slots.
				x = new ValueKey(new object[dims]);
				y = new ValueKey(new object[dims]);
				this.measureIdx = measureIdx;
				useKeyComparer = isDescSort ? NaturalSortKeyComparer.ReverseInstance : NaturalSortKeyComparer.Instance;
			}

			/// <summary>
			/// Builds the ancestor key at level idx. For example, [2020,Q1,Jan] with idx 0 becomes
			/// [2020,Empty,Empty], whose aggregator holds the subtotal for 2020.
			/// </summary>
			void copyKeys(ValueKey toCopy, object[] dest, int idx) {
				for (int k=0; k<=idx; k++) {
					dest[k] = toCopy.DimKeys[k];
				}
				for (int k=idx+1; k<toCopy.DimKeys.Length; k++) {
					dest[k] = Key.Empty;
				}
			}

			public int Compare(ValueKey a, ValueKey b) {
				// checks if a,b have the same parents..
				for (int i=0;i<a.DimKeys.Length-1;i++) {
					if (!a.DimKeys[i].Equals( b.DimKeys[i] )) {
						copyKeys(a, x.DimKeys, i);
						var xVal = getAggregatorValue(getSortMeasure(x), measureIdx);
						copyKeys(b, y.DimKeys, i);
						var yVal = getAggregatorValue(getSortMeasure(y), measureIdx);
						var r = useKeyComparer.Compare(xVal, yVal);
						if (r!=0)  return r;
						return NaturalSortKeyComparer.Instance.Compare(a.DimKeys[i], b.DimKeys[i]);
					}
				}
				// otherwise compare simple keys
				return useKeyComparer.Compare( getAggregatorValue(getSortMeasure(a),measureIdx) ,  getAggregatorValue(getSortMeasure(b),measureIdx) );
			}

			object getAggregatorValue(IAggregator aggr, int idx) {
				// For composite data, the inner aggregator at measureIdx supplies the value. A
				// non-composite aggregator, or an index beyond its inner aggregators, falls back
				// to the whole aggregator's Value.
				if (isComposite) {
					var caggr = aggr as CompositeAggregator;
					if (caggr!=null && idx < caggr.Aggregators.Length) {
						return caggr.Aggregators[idx].Value;
					}
				}
				return aggr.Value;
			}

		}
    }
}
