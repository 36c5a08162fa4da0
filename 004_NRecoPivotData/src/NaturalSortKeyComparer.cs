/*
 * Orders dimension keys as follows: the empty total key first, then null and DBNull, then numbers
 * of any numeric type by their double value, then strings with their digit runs read as whole
 * numbers. Values of the same comparable type use their own order, and anything else is compared
 * by its invariant text. Compare multiplies the ascending result by the direction sign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace NReco.PivotData {
	/// <summary>
	/// Compares dimension keys in natural order: numbers by value, strings with their digit runs as numbers.
	/// </summary>
	public class NaturalSortKeyComparer : IComparer<object> {

		public static readonly NaturalSortKeyComparer Instance = new NaturalSortKeyComparer(ListSortDirection.Ascending);
		public static readonly NaturalSortKeyComparer ReverseInstance = new NaturalSortKeyComparer(ListSortDirection.Descending);

		int direction;

		public NaturalSortKeyComparer(ListSortDirection direction) {
			// Kept as a sign so Compare can multiply by it, which means a descending instance also
			// puts empty keys and nulls last.
			this.direction = direction == ListSortDirection.Descending ? -1 : 1;
		}

		public int Compare(object x, object y) {
			return direction * CompareAscending(x, y);
		}

		static bool IsNumber(object o) {
			var code = Convert.GetTypeCode(o);
			// TypeCode values from SByte through Decimal are exactly the numeric types, so bool,
			// char, DateTime and string fall outside this range.
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		static int CompareAscending(object x, object y) {
			if (x == y)
				return 0;
			// empty keys and nulls go first
			if (Key.IsEmpty(x) || Key.IsEmpty(y))
				return Key.IsEmpty(x) ? -1 : 1;
			bool xNull = x == null || DBNull.Value.Equals(x), yNull = y == null || DBNull.Value.Equals(y);
			if (xNull || yNull)
				return xNull && yNull ? 0 : (xNull ? -1 : 1);
			if (IsNumber(x) && IsNumber(y))
				return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
			if (x is string && y is string)
				return CompareStrings((string)x, (string)y);
			if (x.GetType() == y.GetType() && x is IComparable)
				return ((IComparable)x).CompareTo(y);
			return CompareStrings(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
		}

		static int CompareStrings(string x, string y) {
			int i = 0, j = 0;
			while (i < x.Length && j < y.Length) {
				if (char.IsDigit(x[i]) && char.IsDigit(y[j])) {
					int si = i, sj = j;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					// Leading zeros are dropped so that a longer run is a bigger number: "9"
					// against "10" compares lengths 1 and 2, so 9 sorts first, while "007" and "7"
					// tie and the scan goes on.
					var nx = x.Substring(si, i - si).TrimStart('0');
					var ny = y.Substring(sj, j - sj).TrimStart('0');
					var r = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : string.CompareOrdinal(nx, ny);
					if (r != 0)
						return r;
				} else {
					var r = string.Compare(x, i, y, j, 1, StringComparison.OrdinalIgnoreCase);
					if (r != 0)
						return r;
					i++;
					j++;
				}
			}
			// Every compared part matched, so the string with characters left over sorts later;
			// for example "a1" comes before "a1b".
			return (x.Length - i).CompareTo(y.Length - j);
		}
	}
}
