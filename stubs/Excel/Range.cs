// Stand-in for Excel's Range: a rectangle of a worksheet's cells, addressed by A1 strings ("A1:C5", "A:A",
// "1:1"), by row and column indexes or as whole rows and columns; it reads and writes the sheet's cell values
// (Value2 of many cells is a 1-based object[,], as in Excel) and formats.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel {
	// how a range counts, indexes and enumerates: by cell, by row (Rows, EntireRow) or by column (Columns, EntireColumn)
	enum RangeMode { Cells, Rows, Columns }

	public class Range : IEnumerable {
		internal readonly Worksheet sheet;
		internal readonly int r1, c1, r2, c2;
		readonly RangeMode mode;

		internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, RangeMode mode = RangeMode.Cells) {
			if (r1 < 1 || c1 < 1 || r2 > _Worksheet.MaxRows || c2 > _Worksheet.MaxColumns || r1 > r2 || c1 > c2)
				throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
			this.sheet = sheet;
			this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2;
			this.mode = mode;
		}

		internal int RowCount => r2 - r1 + 1;
		internal int ColumnCount => c2 - c1 + 1;
		bool Single => r1 == r2 && c1 == c2;

		public _Application Application => sheet.Application;
		public Worksheet Worksheet => sheet;
		public int Row => r1;
		public int Column => c1;
		public int Count => mode == RangeMode.Rows ? RowCount : mode == RangeMode.Columns ? ColumnCount : checked(RowCount * ColumnCount);

		public Range Cells => new Range(sheet, r1, c1, r2, c2);
		public Range Rows => new Range(sheet, r1, c1, r2, c2, RangeMode.Rows);
		public Range Columns => new Range(sheet, r1, c1, r2, c2, RangeMode.Columns);
		public Range EntireRow => new Range(sheet, r1, 1, r2, _Worksheet.MaxColumns, RangeMode.Rows);
		public Range EntireColumn => new Range(sheet, 1, c1, _Worksheet.MaxRows, c2, RangeMode.Columns);

		// [row, column] relative to this range's first cell, [n] the n-th cell (row or column for Rows and
		// Columns), ["A1"] or ["A1", "C5"] an address; setting one assigns its value, as Excel's default member does
		public dynamic this[object RowIndex, object ColumnIndex = null] {
			get { return At(RowIndex, ColumnIndex); }
			set { At(RowIndex, ColumnIndex).Value = value; }
		}

		Range At(object rowIndex, object columnIndex) {
			if (rowIndex is string || rowIndex is Range)
				return get_Range(rowIndex, columnIndex);
			int i = Convert.ToInt32(rowIndex);
			if (Excel.IsGiven(columnIndex)) {
				int c = columnIndex is string ? ColumnNumber((string)columnIndex) : Convert.ToInt32(columnIndex);
				return new Range(sheet, r1 + i - 1, c1 + c - 1, r1 + i - 1, c1 + c - 1);
			}
			if (mode == RangeMode.Rows)
				return new Range(sheet, r1 + i - 1, c1, r1 + i - 1, c2, RangeMode.Rows);
			if (mode == RangeMode.Columns)
				return new Range(sheet, r1, c1 + i - 1, r2, c1 + i - 1, RangeMode.Columns);
			int row = r1 + (i - 1) / ColumnCount, col = c1 + (i - 1) % ColumnCount;
			return new Range(sheet, row, col, row, col);
		}

		// the box from Cell1 to Cell2 (ranges or addresses; addresses are relative to this range's first cell)
		public Range get_Range(object Cell1, object Cell2 = null) {
			Range a = Cell1 as Range ?? Parse(Cell1.ToString());
			if (!Excel.IsGiven(Cell2))
				return a;
			Range b = Cell2 as Range ?? Parse(Cell2.ToString());
			return new Range(a.sheet, Math.Min(a.r1, b.r1), Math.Min(a.c1, b.c1), Math.Max(a.r2, b.r2), Math.Max(a.c2, b.c2));
		}

		static readonly Regex part = new Regex(@"^\$?([A-Za-z]{0,3})\$?(\d*)$"), r1c1 = new Regex(@"^[Rr](\d+)[Cc](\d+)$");

		Range Parse(string address) {
			Worksheet target = sheet;
			int bang = address.LastIndexOf('!');
			if (bang >= 0) {
				target = sheet.workbook.Sheets.Get(address.Substring(0, bang).Trim('\''));
				address = address.Substring(bang + 1);
			}
			int top = _Worksheet.MaxRows, left = _Worksheet.MaxColumns, bottom = 1, right = 1;
			// Areas separated by commas merge into one bounding rectangle here; Excel keeps each
			// area apart in the range's Areas.
			foreach (string area in address.Split(',')) {
				string[] ends = area.Trim().Split(':');
				foreach (string end in ends) {
					Match rc = r1c1.Match(end.Trim());
					if (rc.Success) {
						int rcRow = int.Parse(rc.Groups[1].Value), rcColumn = int.Parse(rc.Groups[2].Value);
						top = Math.Min(top, rcRow); bottom = Math.Max(bottom, rcRow); left = Math.Min(left, rcColumn); right = Math.Max(right, rcColumn);
						continue;
					}
					Match m = part.Match(end.Trim());
					if (!m.Success || (m.Groups[1].Length == 0 && m.Groups[2].Length == 0) || ends.Length > 2)
						throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
					bool hasCol = m.Groups[1].Length > 0, hasRow = m.Groups[2].Length > 0;
					int col = hasCol ? ColumnNumber(m.Groups[1].Value) : 0, row = hasRow ? int.Parse(m.Groups[2].Value) : 0;
					if (hasCol && hasRow) {
						top = Math.Min(top, row); bottom = Math.Max(bottom, row); left = Math.Min(left, col); right = Math.Max(right, col);
					} else if (hasCol) {
						top = 1; bottom = _Worksheet.MaxRows; left = Math.Min(left, col); right = Math.Max(right, col);
					} else {
						left = 1; right = _Worksheet.MaxColumns; top = Math.Min(top, row); bottom = Math.Max(bottom, row);
					}
				}
			}
			if (target != sheet || (r1 == 1 && c1 == 1))
				return new Range(target, top, left, bottom, right);
			// relative to this range's first cell, whole rows and columns stay whole
			bool wholeColumns = top == 1 && bottom == _Worksheet.MaxRows, wholeRows = left == 1 && right == _Worksheet.MaxColumns;
			return new Range(sheet, wholeColumns ? 1 : top + r1 - 1, wholeRows ? 1 : left + c1 - 1,
				wholeColumns ? bottom : bottom + r1 - 1, wholeRows ? right : right + c1 - 1);
		}

		// "$A$1:$C$5" by default; whole columns as "$A:$C", whole rows as "$1:$3"
		public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null) {
			string row = !Excel.IsGiven(RowAbsolute) || Convert.ToBoolean(RowAbsolute) ? "$" : "", col = !Excel.IsGiven(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute) ? "$" : "";
			if (r1 == 1 && r2 == _Worksheet.MaxRows)
				return col + ColumnLetters(c1) + ":" + col + ColumnLetters(c2);
			if (c1 == 1 && c2 == _Worksheet.MaxColumns)
				return row + r1 + ":" + row + r2;
			string first = col + ColumnLetters(c1) + row + r1;
			return Single ? first : first + ":" + col + ColumnLetters(c2) + row + r2;
		}

		static string ColumnLetters(int column) {
			string letters = "";
			for (; column > 0; column = (column - 1) / 26)
				letters = (char)('A' + (column - 1) % 26) + letters;
			return letters;
		}

		internal static int ColumnNumber(string letters) {
			int n = 0;
			foreach (char ch in letters.ToUpperInvariant())
				n = n * 26 + (ch - 'A' + 1);
			return n;
		}

		public Range get_Resize(object RowSize = null, object ColumnSize = null) {
			int rows = Excel.IsGiven(RowSize) ? Convert.ToInt32(RowSize) : RowCount, cols = Excel.IsGiven(ColumnSize) ? Convert.ToInt32(ColumnSize) : ColumnCount;
			return new Range(sheet, r1, c1, r1 + rows - 1, c1 + cols - 1);
		}
		public RangeIndexer Resize => new RangeIndexer((a, b) => get_Resize(a, b));

		public Range get_Offset(object RowOffset = null, object ColumnOffset = null) {
			int dr = Excel.IsGiven(RowOffset) ? Convert.ToInt32(RowOffset) : 0, dc = Excel.IsGiven(ColumnOffset) ? Convert.ToInt32(ColumnOffset) : 0;
			return new Range(sheet, r1 + dr, c1 + dc, r2 + dr, c2 + dc);
		}
		public RangeIndexer Offset => new RangeIndexer((a, b) => get_Offset(a, b));

		// as Ctrl+arrow from the first cell: to the edge of its block of values, or to the next value, or to the sheet's edge
		public Range get_End(XlDirection Direction) {
			bool vertical = Direction == XlDirection.xlUp || Direction == XlDirection.xlDown;
			int step = Direction == XlDirection.xlUp || Direction == XlDirection.xlToLeft ? -1 : 1;
			int at = vertical ? r1 : c1, limit = vertical ? _Worksheet.MaxRows : _Worksheet.MaxColumns;
			SortedSet<int> filled = new SortedSet<int>();
			foreach (long key in sheet.values.Keys) {
				int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
				if (vertical && c == c1) filled.Add(r);
				if (!vertical && r == r1) filled.Add(c);
			}
			int next = at + step;
			if (next < 1 || next > limit) {
				next = at;
			} else if (filled.Contains(at) && filled.Contains(next)) {
				while (next + step >= 1 && next + step <= limit && filled.Contains(next + step)) next += step;
			} else {
				SortedSet<int> ahead = step > 0 ? filled.GetViewBetween(next, limit) : filled.GetViewBetween(1, next);
				next = ahead.Count > 0 ? (step > 0 ? ahead.Min : ahead.Max) : (step > 0 ? limit : 1);
			}
			next = Math.Max(1, Math.Min(limit, next));
			return vertical ? new Range(sheet, next, c1, next, c1) : new Range(sheet, r1, next, r1, next);
		}
		public RangeIndexer End => new RangeIndexer((a, b) => get_End((XlDirection)Convert.ToInt32(a)));

		// values: one cell's value, or a 1-based object[,] for many; Value turns date-formatted numbers into DateTime
		public dynamic Value {
			get { return Read(true); }
			set { Write(value); }
		}
		public dynamic Value2 {
			get { return Read(false); }
			set { Write(value); }
		}

		object Read(bool dates) {
			if (Single)
				return CellValue.Get(sheet, r1, c1, dates);
			object[,] all = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
					all[r - r1 + 1, c - c1 + 1] = CellValue.Get(sheet, r, c, dates);
			return all;
		}

		void Write(object value) {
			Range other = value as Range;
			if (other != null)
				value = other.Value;
			Array array = value as Array;
			if (array != null && array.Rank == 1) {
				object[,] row = new object[1, array.Length];
				for (int i = 0; i < array.Length; i++)
					row[0, i] = array.GetValue(array.GetLowerBound(0) + i);
				array = row;
			}
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++) {
					object v = value;
					if (array != null) {
						// a single row or column repeats across the range; beyond the array Excel writes #N/A
						int i = array.GetLength(0) == 1 ? 0 : r - r1, j = array.GetLength(1) == 1 ? 0 : c - c1;
						v = i < array.GetLength(0) && j < array.GetLength(1) ? array.GetValue(array.GetLowerBound(0) + i, array.GetLowerBound(1) + j) : CellValue.NotAvailable;
					}
					CellValue.Set(sheet, r, c, v);
				}
		}

		public dynamic NumberFormat {
			get { return Format.Get(this, "NumberFormat"); }
			set { Format.Set(this, "NumberFormat", value); }
		}
		public dynamic HorizontalAlignment {
			get { return Format.Get(this, "HorizontalAlignment"); }
			set { Format.Set(this, "HorizontalAlignment", value); }
		}
		public dynamic VerticalAlignment {
			get { return Format.Get(this, "VerticalAlignment"); }
			set { Format.Set(this, "VerticalAlignment", value); }
		}
		public dynamic IndentLevel {
			get { return Format.Get(this, "IndentLevel"); }
			set { Format.Set(this, "IndentLevel", value); }
		}
		public void InsertIndent(int InsertAmount) {
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
					Format.Set(new Range(sheet, r, c, r, c), "IndentLevel", Math.Max(0, Math.Min(250, Convert.ToInt32(Format.At(sheet, r, c, "IndentLevel")) + InsertAmount)));
		}

		public Font Font => new Font(this);
		public Interior Interior => new Interior(this);
		public Borders Borders => new Borders(this);
		public Validation Validation => new Validation(this);
		public FormatConditions FormatConditions => new FormatConditions(this);

		// widths and heights: one number when the range's columns (rows) share it, else null
		public dynamic ColumnWidth {
			get { return Same(c1, c2, c => sheet.columnWidths.TryGetValue(c, out double w) ? w : Format.StandardWidth); }
			set { for (int c = c1; c <= c2; c++) sheet.columnWidths[c] = Convert.ToDouble(value); }
		}
		public dynamic RowHeight {
			get { return Same(r1, r2, r => sheet.rowHeights.TryGetValue(r, out double h) ? h : Format.StandardHeight); }
			set { for (int r = r1; r <= r2; r++) sheet.rowHeights[r] = Convert.ToDouble(value); }
		}
		static object Same(int from, int to, Func<int, double> of) {
			double first = of(from);
			for (int i = from + 1; i <= to; i++)
				if (of(i) != first) return null;
			return first;
		}

		// columns take the width of their longest text, rows the height of their largest font
		public void AutoFit() {
			bool columns = mode == RangeMode.Columns || (mode == RangeMode.Cells && r1 == 1 && r2 == _Worksheet.MaxRows);
			Dictionary<int, double> fit = new Dictionary<int, double>();
			foreach (long key in new List<long>(sheet.values.Keys)) {
				int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
				if (r < r1 || r > r2 || c < c1 || c > c2) continue;
				double size = Convert.ToDouble(Format.At(sheet, r, c, "Font.Size"));
				double need = columns ? CellText.Of(sheet, r, c).Length * size / 11 + 0.71 + Convert.ToInt32(Format.At(sheet, r, c, "IndentLevel")) * 1.5
					: size * Format.StandardHeight / 11;
				int at = columns ? c : r;
				fit[at] = Math.Max(fit.TryGetValue(at, out double was) ? was : 0, need);
			}
			Dictionary<int, double> sizes = columns ? sheet.columnWidths : sheet.rowHeights;
			foreach (int at in new List<int>(sizes.Keys))
				if (at >= (columns ? c1 : r1) && at <= (columns ? c2 : r2)) sizes.Remove(at);
			foreach (KeyValuePair<int, double> f in fit)
				sizes[f.Key] = Math.Round(Math.Min(columns ? 255 : 409, Math.Max(f.Value, columns ? 0 : Format.StandardHeight)), 2);
		}

		public void ClearContents() {
			foreach (long key in new List<long>(sheet.values.Keys)) {
				int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
				if (r >= r1 && r <= r2 && c >= c1 && c <= c2) sheet.values.Remove(key);
			}
		}
		public void ClearFormats() {
			Format.Clear(this, "");
			// Conditional formats are removed only when they lie wholly inside this range; Excel
			// also takes them off the cleared cells of ones that overlap it.
			sheet.formatConditions.RemoveAll(f => f.AppliesTo.Within(this));
		}
		public void Clear() {
			ClearContents();
			ClearFormats();
		}

		/// <summary>
		/// Replace is ignored and the sheet need not be active, unlike Excel, which fails to select
		/// a range on a sheet that is not active.
		/// </summary>
		public void Select(object Replace = null) {
			sheet.Selection = this;
		}

		// new blank cells here: what was here and after moves down (xlShiftDown) or right (xlShiftToRight)
		public void Insert(object Shift = null, object CopyOrigin = null) {
			bool wholeRows = c1 == 1 && c2 == _Worksheet.MaxColumns, wholeColumns = r1 == 1 && r2 == _Worksheet.MaxRows;
			bool down = Excel.IsGiven(Shift) ? Convert.ToInt32(Shift) == (int)XlInsertShiftDirection.xlShiftDown
				: wholeRows || (!wholeColumns && RowCount <= ColumnCount);
			int n = down ? RowCount : ColumnCount, max = down ? _Worksheet.MaxRows : _Worksheet.MaxColumns;
			Dictionary<long, object> moved = new Dictionary<long, object>();
			foreach (KeyValuePair<long, object> v in new List<KeyValuePair<long, object>>(sheet.values)) {
				int r = (int)(v.Key >> 16), c = (int)(v.Key & 0xFFFF);
				if (down ? (r >= r1 && c >= c1 && c <= c2) : (c >= c1 && r >= r1 && r <= r2)) {
					sheet.values.Remove(v.Key);
					// Values pushed past the sheet's last row or column are dropped here, where
					// Excel refuses the insert instead.
					if (down && r + n <= max) moved[Key(r + n, c)] = v.Value;
					if (!down && c + n <= max) moved[Key(r, c + n)] = v.Value;
				}
			}
			foreach (KeyValuePair<long, object> v in moved)
				sheet.values[v.Key] = v.Value;
			// CopyOrigin is ignored, so inserted cells keep only formats whose areas stretch
			// across them; Excel by default copies the formats of the cells above or to the left.
			foreach (FormatLayer l in sheet.layers) {
				if (down && l.c1 >= c1 && l.c2 <= c2 || down && wholeRows) {
					if (l.r1 >= r1) l.r1 = Math.Min(max, l.r1 + n);
					if (l.r2 >= r1) l.r2 = Math.Min(max, l.r2 + n);
				} else if (!down && l.r1 >= r1 && l.r2 <= r2 || !down && wholeColumns) {
					if (l.c1 >= c1) l.c1 = Math.Min(max, l.c1 + n);
					if (l.c2 >= c1) l.c2 = Math.Min(max, l.c2 + n);
				}
			}
			if (down ? wholeRows : wholeColumns) {
				Dictionary<int, double> sizes = down ? sheet.rowHeights : sheet.columnWidths;
				int from = down ? r1 : c1;
				List<KeyValuePair<int, double>> after = new List<KeyValuePair<int, double>>();
				foreach (KeyValuePair<int, double> s in sizes)
					if (s.Key >= from) after.Add(s);
				foreach (KeyValuePair<int, double> s in after) sizes.Remove(s.Key);
				foreach (KeyValuePair<int, double> s in after)
					if (s.Key + n <= max) sizes[s.Key + n] = s.Value;
			}
		}

		internal static long Key(int row, int column) {
			return ((long)row << 16) | (uint)column;
		}

		internal bool Within(Range outer) {
			return outer.sheet == sheet && r1 >= outer.r1 && r2 <= outer.r2 && c1 >= outer.c1 && c2 <= outer.c2;
		}

		internal bool Intersects(Range other) {
			return other.sheet == sheet && r1 <= other.r2 && other.r1 <= r2 && c1 <= other.c2 && other.c1 <= c2;
		}

		public IEnumerator GetEnumerator() {
			if (mode == RangeMode.Rows) {
				for (int r = r1; r <= r2; r++) yield return new Range(sheet, r, c1, r, c2, RangeMode.Rows);
			} else if (mode == RangeMode.Columns) {
				for (int c = c1; c <= c2; c++) yield return new Range(sheet, r1, c, r2, c, RangeMode.Columns);
			} else {
				for (int r = r1; r <= r2; r++)
					for (int c = c1; c <= c2; c++) yield return new Range(sheet, r, c, r, c);
			}
		}
	}

	// Resize[rows, columns], Offset[rows, columns] and End[direction], as C# writes Excel's indexed properties
	public class RangeIndexer {
		readonly Func<object, object, Range> get;

		internal RangeIndexer(Func<object, object, Range> get) {
			this.get = get;
		}

		public Range this[object A, object B = null] => get(A, B);
	}

	// what a cell holds, as Excel stores what is assigned to it
	static class CellValue {
		// #N/A, as Excel's Value2 gives it
		internal static readonly object NotAvailable = -2146826246;
		static readonly Regex isoDate = new Regex(@"^\d{4}[-/]\d{1,2}[-/]\d{1,2}( \d{1,2}:\d{2}(:\d{2}(\.\d+)?)?( ?[AaPp][Mm])?)?$");
		static readonly Regex usDate = new Regex(@"^\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2})?( ?[AaPp][Mm])?)?$");

		internal static object Get(Worksheet sheet, int r, int c, bool dates) {
			object v;
			if (!sheet.values.TryGetValue(Range.Key(r, c), out v))
				return null;
			if (dates && v is double && CellText.IsDateFormat(Format.At(sheet, r, c, "NumberFormat") as string))
				return DateTime.FromOADate((double)v);
			return v;
		}

		// numbers become doubles, dates their serial number (and a date format on a General cell), and text that
		// reads as a number or a date becomes one unless the cell is formatted as text or the text starts with '
		internal static void Set(Worksheet sheet, int r, int c, object v) {
			long key = Range.Key(r, c);
			string format = Format.At(sheet, r, c, "NumberFormat") as string;
			if (v is DBNull || v is System.Reflection.Missing || (v is string && ((string)v).Length == 0))
				v = null;
			if (v is Enum)
				v = Convert.ToInt32(v);
			if (v is string && format != "@") {
				string s = (string)v;
				double d;
				DateTime t;
				if (s.StartsWith("'"))
					v = s.Substring(1);
				else if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
					v = d;
				else if ((isoDate.IsMatch(s.Trim()) || usDate.IsMatch(s.Trim())) && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
					v = t;
			}
			if (v is DateTime) {
				DateTime t = (DateTime)v;
				if (format == "General")
					new Range(sheet, r, c, r, c).NumberFormat = t.TimeOfDay == TimeSpan.Zero ? "m/d/yyyy" : "m/d/yyyy h:mm";
				v = t.ToOADate();
			} else if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is float || v is decimal)
				v = Convert.ToDouble(v);
			if (v == null)
				sheet.values.Remove(key);
			else
				sheet.values[key] = v is double || v is bool || v is string || v == NotAvailable ? v : v.ToString();
		}
	}
}
