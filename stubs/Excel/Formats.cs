// Stand-in for Excel's cell formats (Font, Interior, Borders, Validation, FormatConditions): each is a view of
// the formats its range's cells keep, or holds its own values where it belongs to a condition or a chart.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Microsoft.Office.Interop.Excel {
	// formats set on a rectangle of cells; a later layer wins, a clearing layer resets the keys starting with Key
	class FormatLayer {
		internal int r1, c1, r2, c2;
		internal string Key;
		internal object Value;
		internal bool Clears;

		internal bool Covers(int r, int c) {
			return r >= r1 && r <= r2 && c >= c1 && c <= c2;
		}
		internal bool Matches(string key) {
			return Clears ? key.StartsWith(Key) : key == Key;
		}
	}

	static class Format {
		internal const double StandardWidth = 8.43, StandardHeight = 15;

		// what an unformatted cell has
		static readonly Dictionary<string, object> defaults = new Dictionary<string, object> {
			{ "NumberFormat", "General" }, { "HorizontalAlignment", 1 }, { "VerticalAlignment", (int)XlVAlign.xlVAlignBottom }, { "IndentLevel", 0 },
			{ "Font.Bold", false }, { "Font.Size", 11.0 }, { "Font.Color", 0.0 },
			{ "Interior.Color", 16777215.0 }, { "Interior.PatternColorIndex", (int)XlColorIndex.xlColorIndexAutomatic }, { "Interior.ThemeColor", null },
			{ "Interior.TintAndShade", 0.0 }, { "Borders.LineStyle", (int)XlLineStyle.xlLineStyleNone },
			{ "Validation.IgnoreBlank", true }, { "Validation.InCellDropdown", true }, { "Validation.ShowInput", true }
		};

		/// <summary>
		/// Excel takes an unformatted cell's font and size from the workbook's Normal style; this
		/// stub answers with the fixed table above, whatever that style is.
		/// </summary>
		internal static object Default(string key) {
			object v;
			return defaults.TryGetValue(key, out v) ? v : null;
		}

		// as Excel gives them back: colours as OLE numbers (System.Drawing.Color is marshalled so), enums as ints
		internal static object Normalize(string key, object value) {
			if (value is Color)
				return (double)ColorTranslator.ToOle((Color)value);
			if (value is Enum)
				return Convert.ToInt32(value);
			if (value != null && (key.EndsWith("Color") && !key.EndsWith("ThemeColor") || key.EndsWith("Size") || key.EndsWith("TintAndShade")))
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (value != null && key.EndsWith("Bold"))
				return Convert.ToBoolean(value);
			return value;
		}

		internal static object At(Worksheet sheet, int r, int c, string key) {
			for (int i = sheet.layers.Count - 1; i >= 0; i--) {
				FormatLayer l = sheet.layers[i];
				if (l.Covers(r, c) && l.Matches(key))
					return l.Clears ? Default(key) : l.Value;
			}
			return Default(key);
		}

		// one value when all the range's cells share it, else null (as Excel answers a mixed range)
		internal static object Get(Range range, string key) {
			List<FormatLayer> layers = range.sheet.layers;
			for (int i = layers.Count - 1; i >= 0; i--) {
				FormatLayer l = layers[i];
				if (!l.Matches(key) || l.r1 > range.r2 || range.r1 > l.r2 || l.c1 > range.c2 || range.c1 > l.c2)
					continue;
				if (l.r1 <= range.r1 && l.r2 >= range.r2 && l.c1 <= range.c1 && l.c2 >= range.c2)
					return l.Clears ? Default(key) : l.Value;
				object first = At(range.sheet, range.r1, range.c1, key);
				for (int r = range.r1; r <= range.r2; r++)
					for (int c = range.c1; c <= range.c2; c++)
						if (!Equals(At(range.sheet, r, c, key), first)) return null;
				return first;
			}
			return Default(key);
		}

		internal static void Set(Range range, string key, object value) {
			Add(range, key, Normalize(key, value), false);
		}

		internal static void Clear(Range range, string prefix) {
			Add(range, prefix, null, true);
		}

		static void Add(Range range, string key, object value, bool clears) {
			List<FormatLayer> layers = range.sheet.layers;
			// layers wholly under the new one no longer show
			layers.RemoveAll(l => (clears ? l.Key.StartsWith(key) : l.Key == key && !l.Clears)
				&& l.r1 >= range.r1 && l.r2 <= range.r2 && l.c1 >= range.c1 && l.c2 <= range.c2);
			if (clears && !layers.Exists(l => l.Key.StartsWith(key) && l.r1 <= range.r2 && range.r1 <= l.r2 && l.c1 <= range.c2 && range.c1 <= l.c2))
				return;
			layers.Add(new FormatLayer { r1 = range.r1, c1 = range.c1, r2 = range.r2, c2 = range.c2, Key = key, Value = value, Clears = clears });
		}
	}

	// formats of a range's cells, or of a condition or a chart part that holds its own
	public abstract class Formats {
		readonly Range range;
		readonly string prefix;
		readonly Dictionary<string, object> own;

		internal Formats(Range range, string prefix) {
			this.range = range;
			this.prefix = prefix;
		}

		internal Formats() {
			own = new Dictionary<string, object>();
		}

		protected object Get(string name) {
			if (range != null)
				return Format.Get(range, prefix + name);
			object v;
			return own.TryGetValue(name, out v) ? v : null;
		}

		protected void Set(string name, object value) {
			if (range != null)
				Format.Set(range, prefix + name, value);
			else
				own[name] = Format.Normalize(name, value);
		}

		protected void Clear() {
			if (range != null)
				Format.Clear(range, prefix);
			else
				own.Clear();
		}
	}

	/// <summary>
	/// Excel's Font also has Name, Italic, Underline and more; this stub has only Bold, Color and
	/// Size.
	/// </summary>
	public class Font : Formats {
		internal Font(Range range) : base(range, "Font.") {
		}
		internal Font() {
		}

		public dynamic Bold {
			get { return Get("Bold"); }
			set { Set("Bold", value); }
		}
		public dynamic Color {
			get { return Get("Color"); }
			set { Set("Color", value); }
		}
		public dynamic Size {
			get { return Get("Size"); }
			set { Set("Size", value); }
		}
	}

	public class Interior : Formats {
		internal Interior(Range range) : base(range, "Interior.") {
		}
		internal Interior() {
		}

		public dynamic Color {
			get { return Get("Color"); }
			set { Set("Color", value); }
		}
		public dynamic PatternColorIndex {
			get { return Get("PatternColorIndex"); }
			set { Set("PatternColorIndex", value); }
		}
		public dynamic ThemeColor {
			get { return Get("ThemeColor"); }
			set { Set("ThemeColor", value); }
		}
		public dynamic TintAndShade {
			get { return Get("TintAndShade"); }
			set { Set("TintAndShade", value); }
		}
	}

	/// <summary>
	/// Excel's Borders is a collection indexed by edge that also has Color and Weight; this stub
	/// keeps only LineStyle, set and read for the whole range at once.
	/// </summary>
	public class Borders : Formats {
		internal Borders(Range range) : base(range, "Borders.") {
		}

		public dynamic LineStyle {
			get { return Get("LineStyle"); }
			set { Set("LineStyle", value); }
		}
	}

	// a data validation rule on the range's cells
	public class Validation : Formats {
		internal Validation(Range range) : base(range, "Validation.") {
		}

		public int Type => Get("Type") is int ? (int)Get("Type") : throw new System.Runtime.InteropServices.COMException("The cells have no validation.", unchecked((int)0x800A03EC));

		/// <summary>
		/// Excel raises an error when Add is called on cells that already have validation; this
		/// stub writes the new settings over the old ones.
		/// </summary>
		public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null) {
			Set("Type", Type);
			Set("AlertStyle", Excel.IsGiven(AlertStyle) ? AlertStyle : XlDVAlertStyle.xlValidAlertStop);
			if (Excel.IsGiven(Operator)) Set("Operator", Operator);
			if (Excel.IsGiven(Formula1)) Set("Formula1", Formula1);
			if (Excel.IsGiven(Formula2)) Set("Formula2", Formula2);
		}

		public void Delete() {
			Clear();
		}

		public bool IgnoreBlank {
			get { return (bool)Get("IgnoreBlank"); }
			set { Set("IgnoreBlank", value); }
		}
		public bool InCellDropdown {
			get { return (bool)Get("InCellDropdown"); }
			set { Set("InCellDropdown", value); }
		}
		public bool ShowInput {
			get { return (bool)Get("ShowInput"); }
			set { Set("ShowInput", value); }
		}
		public string InputTitle {
			get { return (string)Get("InputTitle") ?? ""; }
			set { Set("InputTitle", value); }
		}
		public string InputMessage {
			get { return (string)Get("InputMessage") ?? ""; }
			set { Set("InputMessage", value); }
		}
	}

	// the conditional formats that apply within a range; they live on the sheet in priority order
	public class FormatConditions {
		readonly Range range;

		internal FormatConditions(Range range) {
			this.range = range;
		}

		List<FormatCondition> Here => range.sheet.formatConditions.FindAll(f => f.AppliesTo.Intersects(range));

		public int Count => Here.Count;
		public dynamic this[object Index] => Here[Convert.ToInt32(Index) - 1];

		// a new condition comes first, as in Excel
		public FormatCondition Add(XlFormatConditionType Type, object Operator = null, object Formula1 = null, object Formula2 = null,
			object String = null, object TextOperator = null, object DateOperator = null, object ScopeType = null) {
			FormatCondition condition = new FormatCondition(range, Type, Excel.IsGiven(Operator) ? Operator : null,
				Excel.IsGiven(Formula1) ? Formula1.ToString() : null, Excel.IsGiven(Formula2) ? Formula2.ToString() : null);
			range.sheet.formatConditions.Insert(0, condition);
			return condition;
		}

		public void Delete() {
			foreach (FormatCondition f in Here)
				f.Delete();
		}
	}

	public class FormatCondition {
		internal FormatCondition(Range appliesTo, XlFormatConditionType type, object op, string formula1, string formula2) {
			AppliesTo = appliesTo;
			Type = (int)type;
			Operator = op == null ? (object)null : Convert.ToInt32(op);
			Formula1 = formula1;
			Formula2 = formula2;
		}

		public Range AppliesTo { get; }
		public int Type { get; }
		public dynamic Operator { get; }
		public string Formula1 { get; }
		public string Formula2 { get; }
		public Interior Interior { get; } = new Interior();
		public Font Font { get; } = new Font();
		public int Priority => AppliesTo.sheet.formatConditions.IndexOf(this) + 1;

		public void SetFirstPriority() {
			AppliesTo.sheet.formatConditions.Remove(this);
			AppliesTo.sheet.formatConditions.Insert(0, this);
		}

		public void SetLastPriority() {
			AppliesTo.sheet.formatConditions.Remove(this);
			AppliesTo.sheet.formatConditions.Add(this);
		}

		public void Delete() {
			AppliesTo.sheet.formatConditions.Remove(this);
		}
	}

	// a cell's displayed text under its number format
	static class CellText {
		internal static string Of(_Worksheet sheet, int r, int c) {
			return Show(CellValue.Get((Worksheet)sheet, r, c, false), Format.At((Worksheet)sheet, r, c, "NumberFormat") as string);
		}

		internal static string Show(object value, string format) {
			if (value == null)
				return "";
			if (value is bool)
				return (bool)value ? "TRUE" : "FALSE";
			if (value == CellValue.NotAvailable)
				return "#N/A";
			if (!(value is double) || format == "@")
				return value.ToString();
			double d = (double)value;
			if (string.IsNullOrEmpty(format) || format == "General")
				return d.ToString("G10", CultureInfo.CurrentCulture);
			// Unlike Excel, which formats negatives, zero and text with the second to fourth
			// sections, this stub keeps only the first section and drops bracketed parts whole. So
			// "0;(0)" shows -5 as -5 rather than (5). "[h]:mm" becomes ":mm": the elapsed hours
			// are lost, and with no h before it, mm is read as the month.
			format = Plain(format);
			if (IsDateFormat(format))
				return DateTime.FromOADate(d).ToString(DateFormat(format), CultureInfo.CurrentCulture);
			return d.ToString(format, CultureInfo.CurrentCulture);
		}

		// the first section, without Excel's [colour] and ;@ parts
		static string Plain(string format) {
			StringBuilder plain = new StringBuilder();
			bool quoted = false, bracket = false;
			foreach (char ch in format) {
				if (ch == '"') quoted = !quoted;
				else if (!quoted && ch == '[') bracket = true;
				else if (!quoted && ch == ']') { bracket = false; continue; }
				else if (!quoted && ch == ';') break;
				if (!bracket) plain.Append(ch);
			}
			return plain.ToString();
		}

		internal static bool IsDateFormat(string format) {
			if (string.IsNullOrEmpty(format) || format == "General" || format == "@")
				return false;
			string f = Plain(format).ToLowerInvariant();
			int quote;
			while ((quote = f.IndexOf('"')) >= 0) {
				int end = f.IndexOf('"', quote + 1);
				f = end < 0 ? f.Substring(0, quote) : f.Remove(quote, end - quote + 1);
			}
			return f.IndexOfAny(new[] { 'y', 'd', 'h', 's' }) >= 0 || (f.IndexOf('m') >= 0 && f.IndexOfAny(new[] { '0', '#' }) < 0);
		}

		// Excel's y m d h s AM/PM to .NET's: m is minutes after h or before s, hours are 12-hour with AM/PM
		static string DateFormat(string excel) {
			bool twelve = excel.IndexOf("AM/PM", StringComparison.OrdinalIgnoreCase) >= 0;
			List<string> tokens = new List<string>();
			for (int i = 0; i < excel.Length;) {
				char ch = char.ToLowerInvariant(excel[i]);
				if (string.Compare(excel, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0) {
					tokens.Add("tt"); i += 5;
				} else if ("ymdhs".IndexOf(ch) >= 0) {
					int j = i;
					while (j < excel.Length && char.ToLowerInvariant(excel[j]) == ch) j++;
					tokens.Add(new string(ch, j - i)); i = j;
				} else if (excel[i] == '"') {
					int end = excel.IndexOf('"', i + 1);
					end = end < 0 ? excel.Length - 1 : end;
					tokens.Add("'" + excel.Substring(i + 1, end - i - 1) + "'"); i = end + 1;
				} else {
					tokens.Add(ch == '/' || ch == ':' || char.IsLetter(ch) || ch == '\\' ? "'" + excel[i] + "'" : excel[i].ToString()); i++;
				}
			}
			StringBuilder net = new StringBuilder();
			string lastLetter = "";
			for (int i = 0; i < tokens.Count; i++) {
				string t = tokens[i];
				if (t[0] == 'm' && t.Length <= 2) {
					string nextLetter = "";
					for (int j = i + 1; j < tokens.Count && nextLetter.Length == 0; j++)
						if ("ymdhs".IndexOf(tokens[j][0]) >= 0) nextLetter = tokens[j];
					t = lastLetter.StartsWith("h") || nextLetter.StartsWith("s") ? t : t.ToUpperInvariant();
				} else if (t[0] == 'm') {
					t = t.ToUpperInvariant();
				} else if (t[0] == 'h') {
					t = twelve ? t : t.ToUpperInvariant();
				}
				if ("ymdhs".IndexOf(char.ToLowerInvariant(t[0])) >= 0) lastLetter = t.ToLowerInvariant();
				net.Append(t);
			}
			return net.ToString();
		}
	}
}
