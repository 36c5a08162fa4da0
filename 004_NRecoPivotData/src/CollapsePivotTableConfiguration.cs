/*
 * Holds two settable jagged integer arrays, for rows and columns, both null until assigned.
 */
namespace NReco.PivotData {

	public class CollapsePivotTableConfiguration {

		public int[][] ExpandedRows { get; set; }

		public int[][] ExpandedColumns { get; set; }
	}
}
