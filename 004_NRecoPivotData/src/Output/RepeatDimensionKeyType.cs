using System;

namespace NReco.PivotData.Output {

    /// <summary>
    /// Defines where dimension keys are repeated.
    /// </summary>
    [Flags]
    public enum RepeatDimensionKeyType : int {
        No = 0,
        Columns = 1,
        Rows = 2,
        ColumnsAndRows = 3,
    }
}
