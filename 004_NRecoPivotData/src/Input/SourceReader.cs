/*
 * Builds pivot data from a source. The factory creates an IPivotData from the configuration, and
 * PivotDataExtensions.ProcessData then fills it with the source's rows.
 */
namespace NReco.PivotData.Input {
	/// <summary>
	/// Read input <see cref="IPivotDataSource"/> and aggregate it to create <see cref="IPivotData"/>
	/// </summary>
	public class SourceReader {
		IPivotDataSource input;
		PivotDataConfiguration pvtConfig;
		PivotDataFactory pvtDataFactory;

		public SourceReader(IPivotDataSource source, PivotDataConfiguration pvtCfg) :
			this(source,pvtCfg,new PivotDataFactory()) {
			
		}
		public SourceReader(IPivotDataSource source, PivotDataConfiguration pvtCfg, PivotDataFactory pvtFactory) {
			this.input = source;
			this.pvtConfig = pvtCfg;
			this.pvtDataFactory = pvtFactory;
		}

		/// <summary>
		/// Each call creates new pivot data and reads the whole source again.
		/// </summary>
		public virtual IPivotData Read() {
			return Read(input);
		}

		private IPivotData Read(IPivotDataSource input) {
			var pvtData = pvtDataFactory.Create(pvtConfig);
			PivotDataExtensions.ProcessData(pvtData, input);
			return pvtData;
		}
	}

}
