namespace NReco.PivotData {
	public static class PivotDataExtensions {

		/// <summary>
		/// Helper function that reads data from IPivotDataSource and feeds it as input to PivotData object.
		/// </summary>
		public static void ProcessData(this PivotData pvtData, IPivotDataSource source) {
			source.ReadData((r,tf)=>pvtData.ProcessData(r, tf));
		}

	}
}
