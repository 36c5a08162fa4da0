namespace NReco.PivotData.Output {
	/// <summary>
	/// Options shared by pivot table writers: which totals are written and their header texts.
	/// </summary>
	public abstract class PivotTableWriterBase {

		public bool TotalsRow { get; set; }

		public bool TotalsColumn { get; set; }

		public bool GrandTotal { get; set; }

		public string TotalsRowHeaderText { get; set; }

		public string TotalsColumnHeaderText { get; set; }

		protected PivotTableWriterBase() {
			TotalsRow = true;
			TotalsColumn = true;
			GrandTotal = true;
			TotalsRowHeaderText = "Totals";
			TotalsColumnHeaderText = "Totals";
		}

		protected int GetAggregatorsCount(IPivotTable pvtTbl) {
			var composite = pvtTbl.PivotData.AggregatorFactory as CompositeAggregatorFactory;
			return composite != null ? composite.Factories.Length : 1;
		}
	}
}
