// Stand-in for Excel's workbooks (Workbooks, Workbook, _Workbook, Sheets): plain in-memory lists of
// worksheets that are added, named, activated, moved, deleted, counted and enumerated as in Excel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel {
	public class Workbooks : IEnumerable {
		readonly _Application application;
		readonly List<Workbook> books = new List<Workbook>();
		int created;

		internal Workbooks(_Application application) {
			this.application = application;
		}

		public int Count => books.Count;

		public Workbook this[object Index] {
			get {
				if (Index is string) {
					Workbook found = books.Find(b => string.Equals(b.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
					if (found != null)
						return found;
				} else {
					int i = Convert.ToInt32(Index);
					if (i >= 1 && i <= books.Count)
						return books[i - 1];
				}
				throw Excel.BadIndex();
			}
		}

		// a new workbook with one sheet, as Excel makes it, and active
		public Workbook Add(object Template = null) {
			// Template is ignored and the book always starts with one worksheet, unlike Excel,
			// which uses Template or, without it, the application's SheetsInNewWorkbook setting
			// for the sheet count.
			Workbook book = new Workbook(application, "Book" + (++created));
			books.Add(book);
			application.ActiveWorkbook = book;
			return book;
		}

		public IEnumerator GetEnumerator() {
			return books.ToArray().GetEnumerator();
		}
	}

	// What Excel creates; callers reach it also through _Workbook.
	public class Workbook : _Workbook {
		internal Workbook(_Application application, string name) : base(application, name) {
		}
	}

	public class _Workbook {
		internal readonly List<Worksheet> sheets = new List<Worksheet>();
		int created;

		internal _Workbook(_Application application, string name) {
			Application = application;
			Name = name;
			Sheets = new Sheets((Workbook)this);
			Window = new Window((Workbook)this);
			pivotCaches = new PivotCaches((Workbook)this);
			Worksheet first = NewSheet();
			sheets.Add(first);
			ActiveSheet = first;
		}

		public _Application Application { get; }
		public string Name { get; set; }
		public Sheets Sheets { get; }
		public Sheets Worksheets => Sheets;
		public dynamic ActiveSheet { get; internal set; }
		public dynamic ActiveChart { get; internal set; }
		internal Window Window { get; }
		internal readonly PivotCaches pivotCaches;

		public PivotCaches PivotCaches() {
			return pivotCaches;
		}

		public void Activate() {
			Application.ActiveWorkbook = (Workbook)this;
		}

		internal Worksheet NewSheet() {
			string name;
			do {
				name = "Sheet" + (++created);
			} while (Find(name) != null);
			return new Worksheet((Workbook)this, name);
		}

		internal Worksheet Find(string name) {
			return sheets.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		internal void Remove(Worksheet sheet) {
			int i = sheets.IndexOf(sheet);
			if (i < 0)
				return;
			if (sheets.Count == 1)
				throw new COMException("A workbook must contain at least one visible worksheet.", unchecked((int)0x800A03EC));
			sheets.RemoveAt(i);
			if ((object)ActiveSheet == sheet)
				ActiveSheet = sheets[Math.Min(i, sheets.Count - 1)];
			if (ActiveChart != null && ((Chart)ActiveChart).Sheet == sheet)
				ActiveChart = null;
		}

		// puts sheet before Before or after After (sheets or their names), as Add and Move do
		internal void Place(Worksheet sheet, object Before, object After) {
			Worksheet before = Excel.IsGiven(Before) ? Sheets.Get(Before) : null;
			Worksheet after = Excel.IsGiven(After) ? Sheets.Get(After) : null;
			sheets.Remove(sheet);
			if (before != null)
				sheets.Insert(sheets.IndexOf(before), sheet);
			else if (after != null)
				sheets.Insert(sheets.IndexOf(after) + 1, sheet);
			else
				sheets.Insert(Math.Max(0, sheets.IndexOf((Worksheet)ActiveSheet)), sheet);
		}
	}

	public class Sheets : IEnumerable {
		readonly Workbook workbook;

		internal Sheets(Workbook workbook) {
			this.workbook = workbook;
		}

		public int Count => workbook.sheets.Count;

		// by 1-based position or by name
		public dynamic this[object Index] => Get(Index);

		internal Worksheet Get(object index) {
			Worksheet sheet = index as Worksheet;
			if (sheet != null && workbook.sheets.Contains(sheet))
				return sheet;
			if (index is string) {
				sheet = workbook.Find((string)index);
			} else if (Excel.IsGiven(index)) {
				int i = Convert.ToInt32(index);
				if (i >= 1 && i <= workbook.sheets.Count)
					sheet = workbook.sheets[i - 1];
			}
			if (sheet == null)
				throw Excel.BadIndex();
			return sheet;
		}

		// Count new sheets before Before, after After, or before the active sheet; the last one added is active
		public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null) {
			// Type is ignored, so only worksheets are ever added, unlike Excel, which can add
			// chart sheets and other kinds through Type.
			int count = Excel.IsGiven(Count) ? Convert.ToInt32(Count) : 1;
			Worksheet sheet = null;
			for (int i = 0; i < count; i++) {
				sheet = workbook.NewSheet();
				workbook.sheets.Add(sheet);
				workbook.Place(sheet, Before, After);
				if (Excel.IsGiven(After))
					After = sheet;
			}
			if (sheet != null)
				workbook.ActiveSheet = sheet;
			return sheet;
		}

		public IEnumerator GetEnumerator() {
			return workbook.sheets.ToArray().GetEnumerator();
		}
	}

	// helpers shared by the stand-in's classes
	static class Excel {
		public static bool IsGiven(object o) {
			return o != null && !(o is System.Reflection.Missing);
		}

		public static COMException BadIndex() {
			return new COMException("Invalid index.", unchecked((int)0x8002000B));
		}
	}
}
