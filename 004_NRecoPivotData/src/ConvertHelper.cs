/*
 * Turns a value into a decimal and gives defaultValue for null, DBNull, an unparsable string or a
 * failed conversion. Strings are parsed in the invariant culture with NumberStyles.Any, so
 * "1,234.5" gives 1234.5.
 */
using System;
using System.Globalization;

namespace NReco.PivotData {
	internal static class ConvertHelper {

		internal static decimal ConvertToDecimal(object val, decimal defaultValue) {
			if (val == null || DBNull.Value.Equals(val))
				return defaultValue;
			if (val is decimal)
				return (decimal)val;
			var str = val as string;
			if (str != null) {
				decimal res;
				return decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out res) ? res : defaultValue;
			}
			try {
				return Convert.ToDecimal(val, CultureInfo.InvariantCulture);
			} catch (Exception) {
				return defaultValue;
			}
		}
	}
}
