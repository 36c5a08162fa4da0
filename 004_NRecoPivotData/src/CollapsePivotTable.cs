/*
 * Wraps an existing pivot table and replaces its row and column key lists with shorter lists in
 * which only chosen header branches are opened, while labels, data access and every value lookup
 * still go to the wrapped table. The constructor builds a header tree for each axis and walks it
 * with BuildKeys against the configured expanded index paths. An axis with fewer than two
 * dimensions or no keys keeps the wrapped table's own keys.
 */
using System;
using NReco.PivotData;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {

	public class CollapsePivotTable : IPivotTable {

		IPivotTable tbl;
		/// <summary>
		/// Null when the row axis was not collapsed, which makes RowKeys fall back to the wrapped
		/// table's keys; columnKeys works the same way for ColumnKeys.
		/// </summary>
		ValueKey[] rowKeys;
		ValueKey[] columnKeys;

		public CollapsePivotTable(IPivotTable pvtTbl, CollapsePivotTableConfiguration cfg) {
			tbl = pvtTbl;
			if (pvtTbl.Rows.Length>1 &&  pvtTbl.RowKeys.Length>0) {
				// Expanded entries are index paths from the top level: [2] opens the third
				// top-level header and [2,0] its first child. The comparer makes arrays equal by
				// content, so Contains finds a path built later as a new array.
				HashSet<int[]> expandedRows = new HashSet<int[]>(cfg.ExpandedRows ?? new int[0][], IntArrayComparer.Instance);
				var rowNodes = PivotHierarchy.HeaderNode.BuildLevels(pvtTbl.Rows, pvtTbl.RowKeys,false,null);
				List<ValueKey> newRowKeys = new List<ValueKey>();
				BuildKeys(rowNodes[0], pvtTbl.Rows.Length, new int[0], expandedRows, newRowKeys);
				rowKeys = newRowKeys.ToArray();
			}
			if (pvtTbl.Columns.Length > 1 && pvtTbl.ColumnKeys.Length > 0) {
				HashSet<int[]> expandedCols = new HashSet<int[]>(cfg.ExpandedColumns ?? new int[0][], IntArrayComparer.Instance);
				var colNodes = PivotHierarchy.HeaderNode.BuildLevels(pvtTbl.Columns, pvtTbl.ColumnKeys, false, null);
				List<ValueKey> newColKeys = new List<ValueKey>();
				BuildKeys(colNodes[0], pvtTbl.Columns.Length, new int[0], expandedCols, newColKeys);
				columnKeys = newColKeys.ToArray();
			}
		}

		/// <summary>
		/// Depth-first walk that appends one key per visible header, in header order. pkey is the
		/// parent's index path; once its length reaches levels-1 the nodes are on the last level
		/// and all their keys are added. Otherwise a node is opened into its children only if its
		/// path is in expandedKeys, else its own key stands for the whole branch. With rows
		/// Country, City and expanded {[1]}, the result is country 0's key, every city key under
		/// country 1, then country 2's key.
		/// </summary>
		void BuildKeys(IList<PivotHierarchy.HeaderNode> nodes, int levels, int[] pkey, HashSet<int[]> expandedKeys, List<ValueKey> newKeys) {
			int[] key;
			if (pkey.Length >= levels - 1) {
				for (int i = 0; i < nodes.Count; i++)
				{
					newKeys.Add(nodes[i].Key);
				}
				return;
			}
			key = new int[pkey.Length + 1];
			Array.Copy(pkey, key, pkey.Length);
			for (int i = 0; i < nodes.Count; i++)
			{
				// The same array is reused for each sibling; the recursive call copies it into a
				// new array, so a child's path never changes when a later sibling overwrites this
				// slot.
				key[key.Length - 1] = i;
				var node = nodes[i];
				if (expandedKeys.Contains(key)) {
					BuildKeys(node.Children, levels, key, expandedKeys, newKeys);
				} else {
					newKeys.Add(node.Key);
				}
			}
		}

		public string[] Columns{
			get { return tbl.Columns; }
		}

		public string[] Rows{
			get { return tbl.Rows; }
		}

		public ValueKey[] ColumnKeys{
			get { return columnKeys ?? tbl.ColumnKeys; }
		}

		public ValueKey[] RowKeys{
			get { return rowKeys ?? tbl.RowKeys; }
		}

		public IPivotData PivotData{
			get { return tbl.PivotData; }
		}

		/// <summary>
		/// Lookups pass through unchanged, so every key from the collapsed lists is answered by the
		/// wrapped table.
		/// </summary>
		public IAggregator GetValue(ValueKey rowKey, ValueKey colKey){
			return tbl.GetValue(rowKey, colKey);
		}

		/// <summary>
		/// Content-based equality and hashing for index paths. The hash of [2,5] is 2*31+5 = 67;
		/// paths of three or more elements start from 1 and fold each element in as 31*hash+value.
		/// </summary>
		internal sealed class IntArrayComparer : IEqualityComparer<int[]>
        {
            internal static IntArrayComparer Instance = new IntArrayComparer();

            public bool Equals(int[] x, int[] y)
            {
                if (x.Length != y.Length) { return false; }
	            switch (x.Length){
		            case 1: return x[0] == y[0];
		            case 2: return x[0] == y[0] && x[1] == y[1];
		            case 3: return x[0] == y[0] && x[1] == y[1] && x[2] == y[2];
		            default:
			            for (int i = 0; i < x.Length; i++)
			            {
				            if (x[i] != y[i]) { return false; }
			            }
			            return true;
	            }
            }

            public int GetHashCode(int[] obj)
            {
                if (obj == null) { return 0; }
                switch (obj.Length)
                {
                    case 1: return obj[0].GetHashCode();
                    case 2: return obj[0] * 31 + obj[1];
                    default:
                        var hash = 1;
                        for (int i = 0; i < obj.Length; i++)
                        {
                            hash = 31 * hash + obj[i];
                        }
                        return hash;
                }
            }
        }

	}

	
}
