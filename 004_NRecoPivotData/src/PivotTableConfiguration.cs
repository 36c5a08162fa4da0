using System;
using System.ComponentModel;

namespace NReco.PivotData {
	[Serializable]
	public class PivotTableConfiguration
	{
		/// <summary>
		/// Rows and Columns hold strings and Measures holds integers; the properties store and
		/// return the same array instance without copying, so a caller that edits the array changes
		/// this configuration too.
		/// </summary>
		string[] fRows, fCols;
		int[] fMeasures;
		/// <summary>
		/// Several key orders can be listed, each naming an axis, a position on it and a direction;
		/// nothing here checks Index against the length of Rows or Columns.
		/// </summary>
		AxisKeysOrder[] fOrderKeys;
		/// <summary>
		/// Holds one value-based ordering and stays null until it is assigned.
		/// </summary>
		AxisValuesOrder fSortByValue;

		bool fPreserveGroupOrder, fSortGroupsBySubtotals;

		public string[] Rows {
			get { return fRows; }
			set { fRows = value; }
		}
		public string[] Columns {
			get { return fCols; }
			set { fCols = value; }
		}
		public int[] Measures {
			get { return fMeasures; }
			set { fMeasures = value; }
		}
		public AxisKeysOrder[] OrderKeys {
			get { return fOrderKeys; } set { fOrderKeys = value; }
		}
		public AxisValuesOrder SortByValue {
			get { return fSortByValue; } set { fSortByValue = value; }
		}
		public bool PreserveGroupOrder {
			get { return fPreserveGroupOrder; } set { fPreserveGroupOrder = value; }
		}
		public bool SortGroupsBySubtotals {
			get { return fSortGroupsBySubtotals; } set { fSortGroupsBySubtotals = value; }
		}

		public PivotTableConfiguration()
		{
			// Both flags start false, the same value a bool field has by default.
			PreserveGroupOrder = false;
			SortGroupsBySubtotals = false;
		}


		public enum TableAxis { Rows, Columns };

		public class AxisKeysOrder {
			TableAxis fAxis;
			int fIdx;
			ListSortDirection fDir;

			public TableAxis Axis { get { return fAxis; } set { fAxis = value; } }
			/// <summary>
			/// Index is a plain int here, so a key order always carries a position.
			/// </summary>
			public int Index { get { return fIdx; } set { fIdx = value; } }
			public ListSortDirection Direction { get { return fDir; } set { fDir = value; } }

			public AxisKeysOrder()
			{
			}

			public AxisKeysOrder( TableAxis axis, int index, ListSortDirection direction ) {
				Axis = axis;
				Index = index;
				Direction = direction;
			}
		}
		
		public class AxisValuesOrder {
			TableAxis fAxis;
			/// <summary>
			/// Index and Measure are nullable, so either can be left unset as null.
			/// </summary>
			int? fAxisIdx;
			ListSortDirection fDir;
			int? fMeasureIdx;

			public TableAxis Axis { get { return fAxis; } set { fAxis = value; } }
			public int? Index { get { return fAxisIdx; } set { fAxisIdx = value; } }
			public ListSortDirection Direction { get { return fDir; } set { fDir = value; } }
			public int? Measure { get { return fMeasureIdx; } set { fMeasureIdx = value; } }

			public AxisValuesOrder()
			{
			}

			/// <summary>
			/// This constructor leaves Measure null; set it afterwards through the Measure
			/// property.
			/// </summary>
			public AxisValuesOrder(TableAxis axis, int? index, ListSortDirection direction) {
				Axis = axis;
				Index = index;
				Direction = direction;
			}
		}

	}
}
