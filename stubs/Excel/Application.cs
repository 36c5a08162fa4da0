// Stand-in for Excel's Application object (Microsoft.Office.Interop.Excel.Application): a plain
// in-memory object holding what is set on it, its workbooks, and the active workbook's window.
using System;

namespace Microsoft.Office.Interop.Excel {
	// What Excel creates; callers reach it through _Application.
	public class Application : _Application {
	}

	public class _Application {
		public _Application() {
			Workbooks = new Workbooks(this);
		}

		// Excel 2016 and later
		public string Version { get; set; } = "16.0";

		// true when a user (not an automation client) started Excel
		public bool UserControl { get; set; } = true;

		public bool DisplayAlerts { get; set; } = true;
		public bool UseSystemSeparators { get; set; } = true;
		public ErrorCheckingOptions ErrorCheckingOptions { get; } = new ErrorCheckingOptions();

		public Workbooks Workbooks { get; }
		public Workbook ActiveWorkbook { get; internal set; }

		// the active workbook's sheets; null while no workbook is open, as in Excel
		public Sheets Worksheets => ActiveWorkbook?.Worksheets;
		public Sheets Sheets => ActiveWorkbook?.Sheets;
		public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
		public dynamic ActiveChart => ActiveWorkbook?.ActiveChart;
		public Window ActiveWindow => ActiveWorkbook?.Window;

		// the active sheet's cells, columns, rows and ranges
		public Range Cells => Active.Cells;
		public Range Columns => Active.Columns;
		public Range Rows => Active.Rows;
		public Range Range => Active.Cells;
		public Range get_Range(object Cell1, object Cell2 = null) {
			return Active.get_Range(Cell1, Cell2);
		}

		Worksheet Active {
			get {
				Worksheet sheet = ActiveWorkbook?.ActiveSheet as Worksheet;
				if (sheet == null)
					throw new InvalidOperationException("No worksheet is active.");
				return sheet;
			}
		}
	}

	public class ErrorCheckingOptions {
		public bool BackgroundChecking { get; set; } = true;
	}

	// A workbook's window: what it shows belongs to the sheet active in it, as in Excel.
	public class Window {
		readonly Workbook workbook;

		internal Window(Workbook workbook) {
			this.workbook = workbook;
		}

		Worksheet Sheet => (Worksheet)workbook.ActiveSheet;

		public XlWindowView View {
			get { return Sheet.View; }
			set { Sheet.View = value; }
		}
		public int SplitRow {
			get { return Sheet.SplitRow; }
			set { Sheet.SplitRow = value; }
		}
		public bool FreezePanes {
			get { return Sheet.FreezePanes; }
			set { Sheet.FreezePanes = value; }
		}
		public bool DisplayGridlines {
			get { return Sheet.DisplayGridlines; }
			set { Sheet.DisplayGridlines = value; }
		}
	}
}
