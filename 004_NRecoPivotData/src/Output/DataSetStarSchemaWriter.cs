/*
 * Builds a star schema inside the given DataSet from pivot data: one facts table, plus one
 * two-column dimension table per pivot dimension, linked to the facts table by relations. Write
 * first scans every pivot row and gives each distinct value of each dimension an integer surrogate
 * key. It then creates and fills each dimension table and adds a matching int key column to the
 * facts table. Measure columns are appended after all key columns, so the facts column order is
 * dimension keys first, then aggregator values. Each pivot row then becomes one facts row, whose
 * keys come from the same per-dimension maps used to fill the dimension tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using System.Linq;



namespace NReco.PivotData.Output {
	/// <summary>
	/// Converts pivot table data into star schema in a <see cref="DataSet"/>: 
	/// https://en.wikipedia.org/wiki/Star_schema
	/// </summary>
	public class DataSetStarSchemaWriter {
		/// <summary>
		/// Holds the tables produced by Write; FactsTableMeasureColumns lists the facts columns
		/// that hold aggregator values, in aggregator order.
		/// </summary>
		public class MappingResult {
			private DataTable factsTable;
			public DataTable FactsTable {
				get { return factsTable; }
				internal set { factsTable = value; }
			}

			private DataColumn[] factsTableMeasureColumns;
			public DataColumn[] FactsTableMeasureColumns {
                get { return factsTableMeasureColumns; }
				internal set { factsTableMeasureColumns = value; }
			}

			private DataTable[] dimTables;
			public DataTable[] DimensionTables {
                get { return dimTables; }
				internal set { dimTables = value; }
			}
		}

		DataSet ds;
		public DataSetStarSchemaWriter(DataSet ds) {
			this.ds = ds;
			FactsTableName = "Facts";
			ResolveDimTableName = DefaultResolveDimTableName;
			ResolveAggregatorFieldName = DefaultResolveAggregatorFieldName;
		}
		
		string factTableName;
		public string FactsTableName { get { return factTableName; } set { factTableName = value; } }

		Func<string, string> resolveDimTableName;
		public Func<string, string> ResolveDimTableName { get { return resolveDimTableName; } set { resolveDimTableName = value; } }

		Func<int, string> resolveAggrFieldName;
		public Func<int, string> ResolveAggregatorFieldName { get { return resolveAggrFieldName; } set { resolveAggrFieldName = value; } }

		Func<string, object[], Type> resolveDimType;
		public Func<string, object[], Type> ResolveDimType { get { return resolveDimType; } set { resolveDimType = value; } }

		/// <summary>
		/// The default table name is the dimension name with spaces removed, e.g. "Order Date"
		/// becomes "OrderDate", which then also prefixes the facts key column "OrderDateKey".
		/// </summary>
		string DefaultResolveDimTableName(string dim) {
			return dim.Replace(" ", "");
		}

		string DefaultResolveAggregatorFieldName(int aggrIdx) {
			return String.Format("Aggr{0}", aggrIdx);
		}

		/// <summary>
		/// Column types are taken from the runtime types of the first pivot row's values. For a
		/// composite factory, one column is added per sub-factory and captioned with that factory's
		/// ToString.
		/// </summary>
		void WriteAggregatorColumns(IPivotData pvtData, DataTable dstFactsTable) {
			if (pvtData.AggregatorFactory is CompositeAggregatorFactory) {
				var aggrFactories = ((CompositeAggregatorFactory)pvtData.AggregatorFactory).Factories;
				var aggr = (CompositeAggregator)pvtData.First().Value;
				for (int i = 0; i < aggrFactories.Length; i++) {
					var type = aggr.Aggregators[i].Value.GetType();
					var measureCol = dstFactsTable.Columns.Add(ResolveAggregatorFieldName(i), type);
                    measureCol.Caption = aggrFactories[i].ToString();
				}
			} else {
				var type = pvtData.Select(x => x.Value.Value.GetType()).First();
				var measureCol = dstFactsTable.Columns.Add(ResolveAggregatorFieldName(0), type);
                measureCol.Caption = pvtData.AggregatorFactory.ToString();
            }
		}

		/// <summary>
		/// Returns the runtime type of the first value that is neither null nor DBNull; when there
		/// are no values, or all of them are null, the column falls back to string.
		/// </summary>
		Type GetColumnType(IEnumerable<object> values) {
			return values.Where(x => x != null && !DBNull.Value.Equals(x)) // ignore nulls
					.Select(x => x.GetType()) // get runtime type for each dim field value
					.FirstOrDefault()??typeof(string);
		}

		public MappingResult Write(IPivotData pvtData) {
			// Measure column types are read from the first row, so an empty pivot is rejected
			// before anything is added to the DataSet.
			if (pvtData.Count==0)
				throw new ArgumentException("Pivot table must have at least one row");
			// The maps must be complete before any table is built, because both the dimension
			// table rows and the facts key values come from them.
			var dimKeyMaps = GetDimensionMaps(pvtData);
			var result = new MappingResult() {
				DimensionTables = new DataTable[pvtData.Dimensions.Length]
			};
            
			// create facts table
			var dstFactsTable = new DataTable(FactsTableName);
			result.FactsTable = dstFactsTable;
			ds.Tables.Add(dstFactsTable);
			var dimKeyTypes = new Dictionary<int, Type>();
			// create dimension tables
			for (int dim=0;dim<pvtData.Dimensions.Length;dim++) {
				var dimName = pvtData.Dimensions[dim];

				var dimTableName = ResolveDimTableName(dimName);
				var dimKeyColumn = String.Format("{0}Key",dimTableName);
				// int data type used to generate Facts.*Key columns that are references to dimension table PK
				var factDimKeyColumn = dstFactsTable.Columns.Add(dimKeyColumn, typeof(int)); 
				
                // determine dimension dstType
				var dimType = GetColumnType(dimKeyMaps[dim].Keys);
				dimKeyTypes[dim] = dimType;
                var dstDimTable = CreateDimTable(dimName, dimTableName, dimType);
                result.DimensionTables[dim] = dstDimTable;
                ds.Tables.Add(dstDimTable);
                FillDimTable(dstDimTable, dimType, dimKeyMaps[dim]);
				// create relation
				ds.Relations.Add(String.Format("FK_{0}",dimKeyColumn),dstDimTable.PrimaryKey[0],factDimKeyColumn,false);
			}

			// Called after the dimension loop, so the measure columns come after all dimension key
			// columns.
			WriteAggregatorColumns(pvtData, dstFactsTable);

			int factsTableColumns = dstFactsTable.Columns.Count;
			int pvtDataDims = pvtData.Dimensions.Length;
			// record measures
			Action<object[], int, IAggregator> storeAggrFn = StoreAggregatorValue;
            // In the single-aggregator case, the only measure column sits right after the key
            // columns, at the index equal to the dimension count.
            result.FactsTableMeasureColumns = new [] { dstFactsTable.Columns[pvtDataDims] };
			if (pvtData.AggregatorFactory is CompositeAggregatorFactory) {
				var aggrCount = ((CompositeAggregatorFactory)pvtData.AggregatorFactory).Factories.Length;
				storeAggrFn = StoreAggregatorValues;
				result.FactsTableMeasureColumns = new DataColumn[aggrCount];
				for (int i=0;i<aggrCount;i++)
					result.FactsTableMeasureColumns[i]=dstFactsTable.Columns[pvtDataDims+i];
			}
			foreach (var pvtRow in pvtData) {
				var dstFactRow = new object[factsTableColumns];
				// record dimensions values
				for (var dim = 0; dim < pvtDataDims; dim++) {
					// Replaces the raw dimension value with its surrogate key from the map.
					dstFactRow[dim] = dimKeyMaps[dim][pvtRow.Key[dim]];
				}
                // store aggregator value(s)
                storeAggrFn(dstFactRow, pvtDataDims, pvtRow.Value);
                // add row to facts table
                dstFactsTable.Rows.Add(dstFactRow);
			}

			return result;
		}

        void StoreAggregatorValue(object[] factRow, int idx, IAggregator aggr) { 
			factRow[idx] = aggr.Value; 
		}
        /// <summary>
        /// Spreads the composite sub-aggregator values into consecutive columns starting at idx;
        /// e.g. idx 2 with three sub-aggregators fills columns 2, 3 and 4.
        /// </summary>
        void StoreAggregatorValues(object[] factRow, int idx, IAggregator aggr) {
            var compAggregator = (CompositeAggregator)aggr;
            var aggrCnt = compAggregator.Aggregators.Length;
            for (int i=0;i<aggrCnt;i++)
                factRow[idx+i] = compAggregator.Aggregators[i].Value;
        }
        
        /// <summary>
        /// The layout is fixed: an int primary key "Key", then "Value" of dimType, captioned with
        /// the original dimension name. FillDimTable writes rows in this column order.
        /// </summary>
        DataTable CreateDimTable(String dim, String dimTableName, Type dimType) {
            var dstTable = new DataTable(dimTableName);
			var pkColumn = dstTable.Columns.Add("Key", typeof(int));
			dstTable.PrimaryKey = new DataColumn[] {pkColumn};

			var col = dstTable.Columns.Add("Value", dimType);
			col.Caption = dim;
            return dstTable;            
        }

        void FillDimTable(DataTable dstDimTable, Type dimType, IDictionary<object, int> dimKeys) {
            foreach (KeyValuePair<object, int> dimPair in dimKeys) {
				// record dimension values into dim table
				var dstKeyRow = new object[] { dimPair.Value, dimPair.Key };
				dstDimTable.Rows.Add(dstKeyRow);
			}
        }

		/// <summary>
		/// For each dimension, numbers the distinct values from 1 in order of first appearance. For
		/// keys ("A","x"), ("B","x"), ("A","y"), dimension 0 gets A=1, B=2 and dimension 1 gets
		/// x=1, y=2.
		/// </summary>
		Dictionary<object, int>[] GetDimensionMaps(IPivotData pvtData) {
			var dimNames = pvtData.Dimensions;
			var dimMaps = new Dictionary<object,int>[dimNames.Length];
			for (var dim=0;dim<dimNames.Length;dim++)
				dimMaps[dim] = new Dictionary<object, int>();
			foreach (var pvtRow in pvtData) {
				for (var dim=0;dim<dimNames.Length;dim++) {
					var dimValue = pvtRow.Key[dim];
					if (!dimMaps[dim].ContainsKey(dimValue))
						dimMaps[dim][dimValue] = dimMaps[dim].Count+1;
				}
			}
			return dimMaps;
		}
	}
}
