// Stand-in for Excel's worksheets (Worksheet, _Worksheet, Tab, PageSetup): a plain in-memory sheet whose
// cells keep their values and formats, with its shapes, charts, pivot tables, page setup and window state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel {
	// What Excel creates; callers reach it also through _Worksheet.
	public class Worksheet : _Worksheet {
		internal Worksheet(Workbook workbook, string name) : base(workbook, name) {
		}
	}

	public class _Worksheet {
		internal const int MaxRows = 1048576, MaxColumns = 16384;
		internal readonly Workbook workbook;
		string name;

		// cells: values by position, formats as layers over rectangles (the last one set wins)
		internal readonly Dictionary<long, object> values = new Dictionary<long, object>();
		internal readonly List<FormatLayer> layers = new List<FormatLayer>();
		internal readonly Dictionary<int, double> columnWidths = new Dictionary<int, double>();
		internal readonly Dictionary<int, double> rowHeights = new Dictionary<int, double>();
		internal readonly List<FormatCondition> formatConditions = new List<FormatCondition>();
		internal readonly List<PivotTable> pivotTables = new List<PivotTable>();

		// what the workbook's window shows of this sheet
		internal XlWindowView View = XlWindowView.xlNormalView;
		internal int SplitRow;
		internal bool FreezePanes;
		internal bool DisplayGridlines = true;

		internal _Worksheet(Workbook workbook, string name) {
			this.workbook = workbook;
			this.name = name;
			Shapes = new Shapes((Worksheet)this);
			Selection = new Range((Worksheet)this, 1, 1, 1, 1);
		}

		public _Application Application => workbook.Application;
		public Workbook Parent => workbook;
		public int Index => workbook.sheets.IndexOf((Worksheet)this) + 1;

		// Excel's rules: 1 to 31 characters, none of : \ / ? * [ ], unique in the workbook
		public string Name {
			get { return name; }
			set {
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0
					|| value.StartsWith("'") || value.EndsWith("'"))
					throw new COMException("You typed an invalid name for a sheet or chart.", unchecked((int)0x800A03EC));
				Worksheet other = workbook.Find(value);
				if (other != null && other != this)
					throw new COMException("That name is already taken. Try a different one.", unchecked((int)0x800A03EC));
				name = value;
			}
		}

		public Range Cells => new Range((Worksheet)this, 1, 1, MaxRows, MaxColumns);
		public Range Columns => new Range((Worksheet)this, 1, 1, MaxRows, MaxColumns, RangeMode.Columns);
		public Range Rows => new Range((Worksheet)this, 1, 1, MaxRows, MaxColumns, RangeMode.Rows);
		public Range Range => Cells;
		public Range get_Range(object Cell1, object Cell2 = null) {
			return Cells.get_Range(Cell1, Cell2);
		}

		// from A1 to the last cell that holds a value (A1 alone on an empty sheet)
		public Range UsedRange {
			get {
				if (values.Count == 0)
					return new Range((Worksheet)this, 1, 1, 1, 1);
				// Only cells holding values count here, unlike Excel, whose used range also takes
				// in cells that carry only formatting.
				int r1 = MaxRows, c1 = MaxColumns, r2 = 1, c2 = 1;
				foreach (long key in values.Keys) {
					int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
					r1 = Math.Min(r1, r); c1 = Math.Min(c1, c); r2 = Math.Max(r2, r); c2 = Math.Max(c2, c);
				}
				return new Range((Worksheet)this, r1, c1, r2, c2);
			}
		}

		internal Range Selection { get; set; }
		public Shapes Shapes { get; }
		public PageSetup PageSetup { get; } = new PageSetup();
		public Tab Tab { get; } = new Tab();

		public dynamic ChartObjects(object Index = null) {
			ChartObjects all = new ChartObjects(Shapes);
			return Excel.IsGiven(Index) ? (object)all.Item(Index) : all;
		}

		public dynamic PivotTables(object Index = null) {
			PivotTables all = new PivotTables((Worksheet)this);
			return Excel.IsGiven(Index) ? (object)all.Item(Index) : all;
		}

		public void Activate() {
			workbook.ActiveSheet = this;
			workbook.Activate();
		}

		public void Select(object Replace = null) {
			// Replace is ignored and only this sheet becomes active, unlike Excel, where Replace
			// false adds the sheet to the sheets already selected.
			Activate();
		}

		public void Delete() {
			workbook.Remove((Worksheet)this);
		}

		public void Move(object Before = null, object After = null) {
			workbook.Place((Worksheet)this, Before, After);
		}

		// writes the used cells' text to a PDF file (XPS is not written)
		public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
			object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null) {
			// XPS throws here, unlike Excel, which writes both formats; the output is plain text
			// without formatting, and Quality, IncludeDocProperties, IgnorePrintAreas, From, To
			// and OpenAfterPublish are ignored.
			if (Type != XlFixedFormatType.xlTypePDF)
				throw new NotSupportedException("Only PDF export is written.");
			string file = Excel.IsGiven(Filename) ? Filename.ToString() : System.IO.Path.Combine(Environment.CurrentDirectory, workbook.Name + ".pdf");
			if (!file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
				file += ".pdf";
			Range used = UsedRange;
			List<string> lines = new List<string>();
			for (int r = used.Row; r < used.Row + used.RowCount; r++) {
				List<string> cells = new List<string>();
				for (int c = used.Column; c < used.Column + used.ColumnCount; c++)
					cells.Add(CellText.Of(this, r, c));
				lines.Add(string.Join("  ", cells).TrimEnd());
			}
			// Only Orientation from the page setup affects the output; margins, zoom and
			// fit-to-page settings are ignored, unlike Excel's export.
			bool landscape = PageSetup.Orientation == XlPageOrientation.xlLandscape;
			File.WriteAllBytes(file, Pdf(lines, landscape ? 842 : 595, landscape ? 595 : 842));
		}

		// a plain PDF: pages of Helvetica lines
		static byte[] Pdf(List<string> lines, int width, int height) {
			int perPage = (height - 72) / 10;
			List<List<string>> pages = new List<List<string>>();
			for (int i = 0; i < Math.Max(1, lines.Count); i += perPage)
				pages.Add(lines.Skip(i).Take(perPage).ToList());
			List<string> objects = new List<string>();
			objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
			objects.Add("<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>");
			objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
			foreach (List<string> page in pages) {
				StringBuilder text = new StringBuilder("BT /F1 8 Tf 36 " + (height - 36) + " Td 10 TL\n");
				foreach (string line in page) {
					string safe = new string(line.Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray());
					text.Append("(" + safe.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n");
				}
				text.Append("ET");
				objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + width + " " + height + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
				objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
			}
			StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
			List<int> offsets = new List<int>();
			for (int i = 0; i < objects.Count; i++) {
				offsets.Add(pdf.Length);
				pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
			}
			int xref = pdf.Length;
			pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
			foreach (int offset in offsets)
				pdf.Append(offset.ToString("D10") + " 00000 n \n");
			pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}
	}

	// the sheet tab's colour
	public class Tab {
		object color = false;

		public dynamic Color {
			get { return color; }
			set { color = Format.Normalize("Color", value); }
		}
		public dynamic ThemeColor { get; set; }
		public dynamic TintAndShade { get; set; } = 0.0;
	}

	public class PageSetup {
		public double TopMargin { get; set; } = 54;
		public double BottomMargin { get; set; } = 54;
		public double LeftMargin { get; set; } = 50.4;
		public double RightMargin { get; set; } = 50.4;
		public dynamic FitToPagesWide { get; set; } = 1;
		public dynamic FitToPagesTall { get; set; } = 1;
		public dynamic Zoom { get; set; } = 100;
		public XlPageOrientation Orientation { get; set; } = XlPageOrientation.xlPortrait;
		public bool CenterHorizontally { get; set; }
		public bool CenterVertically { get; set; }
	}

}
