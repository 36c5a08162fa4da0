/*
 * Builds per-level lists of linked header nodes from an ordered array of ValueKeys. BuildLevels
 * walks the keys in order. At each level it either opens a new node, when the key's prefix up to
 * that level differs from the previous key's, or increments Occurrences on the last node at that
 * level. A new node becomes a child of the node current at the level above, and Ordinals number it
 * among its siblings for GetPath and GetIndexPath. TruncateKeys separately interleaves extra keys
 * whose trailing levels are Key.Empty wherever a prefix changes.
 */
using System;
using System.Collections.Generic;
using NReco.PivotData;

namespace PivotHierarchy {

	internal sealed class HeaderNode {
		
		internal ValueKey Key;
		internal int Depth;
		internal int Occurrences;
		internal List<HeaderNode> Children;
		internal int VisibleChildCount;
		internal HeaderNode Parent;
		internal bool ShowLabel;
		internal bool CountsAsLeaf;
		internal bool IsMerged;
		internal bool IsChainedChild;
		internal HeaderNode MergedSource;
		/// <summary>
		/// A value of -1 means not assigned. GetPath returns empty for such a node, and LastOrdinal
		/// skips it.
		/// </summary>
		internal int KeyIndex = -1;
		internal int ParentOrdinal = -1;
		internal int Ordinal = -1;

		internal HeaderNode(int level, ValueKey resKey, int keyIndex, int parentOrdinal) {
			Occurrences = 1;
			this.Depth = level;
			this.Key = resKey;
			this.KeyIndex = keyIndex;
			this.ParentOrdinal = parentOrdinal;

			ShowLabel = true;
			CountsAsLeaf = true;
			IsMerged = false;

			// Labels are hidden when the key's last dimension value is ICellAttributes. The node
			// stops counting as a leaf when the value at its own depth is ICellAttributes.
			if (resKey!=null && resKey.DimKeys.Length>0) {
				var levelKey = resKey.DimKeys[Depth];
				if (resKey.DimKeys[resKey.DimKeys.Length-1] is ICellAttributes)
					ShowLabel = false;
				if (levelKey is ICellAttributes)
					CountsAsLeaf = false;
			}
		}

		internal void AddChild(HeaderNode cell) {
			if (Children==null)
				Children = new List<HeaderNode>();
			Children.Add(cell);

			if (cell.CountsAsLeaf) {
				VisibleChildCount++;
			}
		}

		internal int GetVisibleChildCount() {
			// A merged copy reports its source's count, so it mirrors the node it was cloned from.
			if (!IsMerged || MergedSource==null)
				return VisibleChildCount;
			return MergedSource.VisibleChildCount;
		}

		internal string GetPath() {
			if (Ordinal<0)
				return string.Empty;
			var vAddr = Ordinal.ToString();
			if (Parent!=null)
				vAddr = Parent.GetPath() + Resources.LazyStringTable.GetString40() + vAddr;
			return vAddr;
		}

		internal int[] GetIndexPath() {
			var res = new int[Depth + 1];
			var el = this;
			// The loop fills slots from the end while walking up through Parent. If the chain is
			// shorter than Depth+1, the leading slots stay 0.
			for (int i=res.Length-1; i>=0 && el!=null; el = el.Parent, i--) {
				res[i] = el.Ordinal;
			}
			return res;
		}

		internal int CollapseSingleChain() {
			// For A→A→B, the second A is marked chained and 1 is returned, because B's key differs
			// from A's.
			if (Children!=null && Children.Count==1) {
				var child = Children[0];
				if (Key.DimKeys[Depth].Equals(child.Key.DimKeys[child.Depth])) {
					child.IsChainedChild = true;
					return 1 + child.CollapseSingleChain();
				}
			}
			return 0;
		}

		static ValueKey SliceKey(ValueKey k, int level) {
			// For keys [a,b,c] at level 0 this gives [a,Empty,Empty]. At level 2 the same instance
			// is returned.
			if (level>=k.DimKeys.Length-1) {
				return k;
			} else {
				var newKey = new object[k.DimKeys.Length];
				for (int i=0; i<newKey.Length; i++) {
					newKey[i] = i<=level ? k.DimKeys[i] : NReco.PivotData.Key.Empty;
				}
				return new ValueKey(newKey);
			}
		}

		static bool EqualKeys(ValueKey k1, ValueKey k2, int level) {
			// Levels 0 through level inclusive are compared, so this tests for an equal prefix.
			for (int i=level; i>=0; i--) {
				if (!k1.DimKeys[i].Equals(k2.DimKeys[i]))
					return false;
			}
			return true;
		}

		internal static List<HeaderNode>[] BuildLevels(string[] dims, ValueKey[] resKeys, bool outline, string[] collapse = null) {
			var res = new List<HeaderNode>[dims.Length];
			var fieldCollapsed = new bool[dims.Length];
			for (int i=0; i<dims.Length; i++) {
				res[i] = new List<HeaderNode>();
				// Collapsing never applies in outline mode or to the last dimension.
				fieldCollapsed[i] = collapse!=null && !outline && i<dims.Length-1 && 
					Array.IndexOf(collapse, dims[i])>=0;
			}

			var levelAggIndexes = new int[dims.Length];
			var lastCells = new HeaderNode[dims.Length];
			var lastDimIndex = dims.Length-1;
			for (int ri = 0; ri<resKeys.Length; ri++) {
				var rk = resKeys[ri];
				var prevResKey = ri>0 ? resKeys[ri-1] : null;
				HeaderNode prevCell = null;
				for (int i=0; i<dims.Length; i++) {
					// In outline mode every key creates a node at every level, so no nodes are
					// shared.
					if (outline || prevResKey==null || !EqualKeys(prevResKey, rk, i)) {
						bool isDataHeaderCell = rk.DimKeys[i] is ICellAttributes;
						bool isEmptyNonLeaf = (i<lastDimIndex &&
							NReco.PivotData.Key.IsEmpty(rk.DimKeys[i+1])
							&& !isDataHeaderCell);
						HeaderNode hc;
						
						// Data-header nodes get -1. Other nodes get the running count of
						// non-data-header nodes at this level.
						hc = new HeaderNode(i, SliceKey(rk, i), ri, isDataHeaderCell ? -1 : levelAggIndexes[i]);
						// When the next level is empty, the node is merged and unlabeled. The
						// break then stops deeper levels from getting nodes for this key.
						if (isEmptyNonLeaf) {
							hc.IsMerged = true;
							hc.ShowLabel = false;
						}
						if (!isDataHeaderCell) {
							levelAggIndexes[i]++;
						}
						res[i].Add(hc);
						
						if (prevCell!=null) {
							hc.Parent = prevCell;
							prevCell.AddChild(hc);
							// The new node takes one more than the last assigned sibling ordinal.
							// Top-level nodes are numbered across res[i], and the first node gets
							// 0.
							hc.Ordinal = LastOrdinal(prevCell.Children) + 1;
						} else {
							hc.Ordinal = LastOrdinal(res[i]) + 1;
						}

						// A collapsed field adds an unlabeled merged sibling without an ordinal.
						// That sibling does not raise VisibleChildCount, but IncrementChain bumps
						// Occurrences on the parent and all its ancestors.
						if (fieldCollapsed[i] && hc.CountsAsLeaf && !isEmptyNonLeaf) {
							var extraCell = new HeaderNode(hc.Depth, hc.Key, hc.KeyIndex, hc.ParentOrdinal);
							extraCell.ShowLabel = false;
							extraCell.CountsAsLeaf = false;
							extraCell.IsMerged = true;
							extraCell.Parent = hc.Parent;
							extraCell.MergedSource = hc;
							res[i].Add(extraCell);
							if (prevCell!=null) {
								prevCell.AddChild(extraCell);
								IncrementChain(prevCell);
							}
						}

						lastCells[i] = hc;
						prevCell = hc;
						if (isEmptyNonLeaf) {
							break;
						}
					} else {
						// The prefix matches the previous key, so the existing node spans this key
						// too.
						lastCells[i].Occurrences++;
						
						prevCell = lastCells[i];
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Nodes without children are yielded depth-first, in list order.
		/// </summary>
		internal static IEnumerable<HeaderNode> IterateChildren(IList<HeaderNode> nodes) {
			foreach (var node in nodes) {
				if (node.Children!=null) {
					foreach (var child in IterateChildren(node.Children))
						yield return child;
				} else {
					yield return node;
				}
			}
		}

		internal static IEnumerable<ValueKey> TruncateKeys(IEnumerable<ValueKey> keys, int length) {
			var lastKeys = new ValueKey[length];
			foreach (var key in keys) {
				// Deeper levels are checked first, so their extra keys come out before shallower
				// ones. For length 1 and keys [a,x],[a,y],[b,z], the output is
				// [a,x],[a,y],[a,Empty],[b,z],[b,Empty].
				for (int level=length-1; level>=0; level--) {
					var prevKey = lastKeys[level];
					if (prevKey==null) {
						lastKeys[level] = key;
						continue;
					}
					if (EqualKeys(prevKey, key, level))
						continue;
					var dimKeys = new object[key.DimKeys.Length];
					for (int i=0; i<dimKeys.Length; i++) {
						dimKeys[i] = i>level ? NReco.PivotData.Key.Empty : prevKey.DimKeys[i];
					}
					yield return new ValueKey(dimKeys);
					lastKeys[level] = key;
				}
				yield return key;
			}
			// After the input ends, each tracked level emits a closing key built from the last key
			// it stored.
			for (int level=length-1; level>=0; level--) {
				var prevKey = lastKeys[level];
				if (prevKey==null)
					continue;
				var dimKeys = new object[prevKey.DimKeys.Length];
				for (int i=0; i<dimKeys.Length; i++) {
					dimKeys[i] = i>level ? NReco.PivotData.Key.Empty : prevKey.DimKeys[i];
				}
				yield return new ValueKey(dimKeys);
			}
		}

		internal static void IncrementChain(HeaderNode node) {
			// The loop increments the given node and every ancestor up to the root.
			for (; node!=null; node = node.Parent) {
				node.Occurrences++;
			}
		}

		internal static int LastOrdinal(List<HeaderNode> cells) {
			for (int i=cells.Count-1; i>=0; i--) {
				if (cells[i].Ordinal>=0) {
					return cells[i].Ordinal;
				}
			}
			return -1;
		}

	}

}
