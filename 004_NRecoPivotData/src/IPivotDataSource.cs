using System;
using System.Collections;

namespace NReco.PivotData {

    /// <summary>
    /// Source of raw data rows for pivot data.
    /// </summary>
    public interface IPivotDataSource {

        /// <summary>
        /// Passes the data rows and the field value accessor to the specified handler.
        /// </summary>
        /// <param name="handler">Handler that accepts data rows and a function returning a field value for a row.</param>
        void ReadData(Action<IEnumerable, Func<object, string, object>> handler);
    }
}
