// Stand-in for Excel's pivot objects (PivotCaches, PivotCache, PivotTables, PivotTable, PivotField): a pivot
// table over its cache's source range, laid out on its sheet as Excel's compact form does for one row field
// and its data fields (count, sum, average, max, min) with a grand total row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel {
	public class PivotCaches {
		readonly Workbook workbook;
		internal readonly List<PivotCache> all = new List<PivotCache>();

		internal PivotCaches(Workbook workbook) {
			this.workbook = workbook;
		}

		public int Count => all.Count;

		// SourceData: a range or an address such as "'Endpoint Data'!R4C1:R20C9"
		public PivotCache Create(XlPivotTableSourceType SourceType, object SourceData = null, object Version = null) {
			PivotCache cache = new PivotCache(workbook, SourceData);
			all.Add(cache);
			return cache;
		}
	}

	public class PivotCache {
		readonly Workbook workbook;
		readonly object source;

		internal PivotCache(Workbook workbook, object source) {
			this.workbook = workbook;
			this.source = source;
		}

		// addresses without a sheet name are on the active sheet
		Range Resolve(object place) {
			return place as Range ?? ((Worksheet)workbook.ActiveSheet).Cells.get_Range(place.ToString());
		}

		/// <summary>
		/// ReadData and DefaultVersion are ignored in this stub, while Excel uses both when it
		/// builds the table.
		/// </summary>
		public PivotTable CreatePivotTable(object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null) {
			Range destination = Resolve(TableDestination);
			Range data = Resolve(source);
			PivotTable table = new PivotTable(this, data, destination,
				Excel.IsGiven(TableName) ? TableName.ToString() : "PivotTable" + (destination.sheet.pivotTables.Count + 1));
			destination.sheet.pivotTables.Add(table);
			table.Lay();
			return table;
		}
	}

	public class PivotTables : IEnumerable {
		readonly Worksheet sheet;

		internal PivotTables(Worksheet sheet) {
			this.sheet = sheet;
		}

		public int Count => sheet.pivotTables.Count;

		public PivotTable Item(object Index) {
			// Names match case-sensitively in this stub; Excel looks up pivot tables by name
			// without regard to case.
			PivotTable found = Index is string ? sheet.pivotTables.Find(p => p.Name == (string)Index)
				: Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= Count ? sheet.pivotTables[Convert.ToInt32(Index) - 1] : null;
			if (found == null)
				throw Excel.BadIndex();
			return found;
		}

		public IEnumerator GetEnumerator() {
			return sheet.pivotTables.ToArray().GetEnumerator();
		}
	}

	public class PivotTable {
		readonly PivotCache cache;
		readonly Range source;
		readonly Range destination;
		readonly List<PivotField> fields;
		readonly List<PivotField> dataFields = new List<PivotField>();

		internal PivotTable(PivotCache cache, Range source, Range destination, string name) {
			this.cache = cache;
			this.source = source;
			this.destination = destination;
			Name = name;
			fields = Enumerable.Range(0, source.ColumnCount).Select(i => new PivotField(this, CellText.Of(source.sheet, source.r1, source.c1 + i), i)).ToList();
		}

		public string Name { get; set; }
		public PivotCache PivotCache() {
			return cache;
		}
		// the cells the table covers; null until it shows something
		public Range TableRange1 { get; private set; }

		public dynamic PivotFields(object Index) {
			PivotField field = Index is string ? fields.Find(f => string.Equals(f.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
				: Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= fields.Count ? fields[Convert.ToInt32(Index) - 1] : null;
			if (field == null)
				throw Excel.BadIndex();
			return field;
		}

		public PivotField AddDataField(object Field, object Caption = null, object Function = null) {
			PivotField source = (PivotField)Field;
			XlConsolidationFunction function = Excel.IsGiven(Function) ? (XlConsolidationFunction)Convert.ToInt32(Function)
				: Records().All(r => r[source.column] == null || r[source.column] is double) ? XlConsolidationFunction.xlSum : XlConsolidationFunction.xlCount;
			PivotField data = new PivotField(this, source.Name, source.column, function);
			data.caption = Excel.IsGiven(Caption) ? Caption.ToString() : null;
			dataFields.Add(data);
			Lay();
			return data;
		}

		/// <summary>
		/// Excel's RefreshTable returns a Boolean; this one returns nothing and only lays the table
		/// out again from the current source cells.
		/// </summary>
		public void RefreshTable() {
			Lay();
		}

		List<object[]> Records() {
			List<object[]> records = new List<object[]>();
			for (int r = source.r1 + 1; r <= source.r2; r++) {
				object[] record = Enumerable.Range(0, source.ColumnCount).Select(i => CellValue.Get(source.sheet, r, source.c1 + i, false)).ToArray();
				if (record.Any(v => v != null))
					records.Add(record);
			}
			return records;
		}

		/// <summary>
		/// Only the row field with the lowest Position is laid out; Excel nests any further row
		/// fields under it and also lays out column and page fields, which this stub ignores.
		/// </summary>
		PivotField RowField => fields.Where(f => f.orientation == XlPivotFieldOrientation.xlRowField).OrderBy(f => f.position).FirstOrDefault();

		// row items in Excel's order (numbers, then text, then blank) and each data field's value for each
		internal List<KeyValuePair<string, double[]>> ChartData(out string[] items) {
			List<object[]> records = Records();
			PivotField row = RowField;
			List<IGrouping<string, object[]>> groups = row == null ? new List<IGrouping<string, object[]>>()
				: records.GroupBy(r => r[row.column] == null ? "(blank)" : CellText.Show(r[row.column], "General"))
					.OrderBy(g => g.Key == "(blank)" ? 2 : g.First()[row.column] is double ? 0 : 1)
					.ThenBy(g => g.First()[row.column] is double ? (double)g.First()[row.column] : 0)
					.ThenBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase).ToList();
			PivotField sortBy = row == null ? null : dataFields.FirstOrDefault(d => d.Caption == row.sortField);
			if (sortBy != null)
				groups = (row.sortOrder == XlSortOrder.xlDescending ? groups.OrderByDescending(g => sortBy.Aggregate(g)) : groups.OrderBy(g => sortBy.Aggregate(g))).ToList();
			items = groups.Select(g => g.Key).ToArray();
			return dataFields.Select(d => new KeyValuePair<string, double[]>(d.Caption,
				(row == null ? new List<IEnumerable<object[]>> { records } : groups.Cast<IEnumerable<object[]>>().ToList()).Select(g => d.Aggregate(g)).ToArray())).ToList();
		}

		// writes the table at its destination: header, one line per row item, grand total
		internal void Lay() {
			if (TableRange1 != null)
				TableRange1.Clear();
			string[] items;
			List<KeyValuePair<string, double[]>> data = ChartData(out items);
			PivotField row = RowField;
			if (row == null && data.Count == 0) {
				TableRange1 = null;
				return;
			}
			Worksheet sheet = destination.sheet;
			int top = destination.r1, left = destination.c1, width = (row != null ? 1 : 0) + Math.Max(1, data.Count);
			int height = row == null ? 2 : items.Length + 2;
			TableRange1 = new Range(sheet, top, left, top + height - 1, left + width - 1);
			if (row != null) {
				CellValue.Set(sheet, top, left, "Row Labels");
				for (int i = 0; i < items.Length; i++)
					CellValue.Set(sheet, top + 1 + i, left, "'" + items[i]);
				CellValue.Set(sheet, top + height - 1, left, "Grand Total");
			}
			int first = left + (row != null ? 1 : 0);
			List<object[]> records = Records();
			for (int d = 0; d < data.Count; d++) {
				CellValue.Set(sheet, top, first + d, data[d].Key);
				if (row != null) {
					for (int i = 0; i < items.Length; i++)
						CellValue.Set(sheet, top + 1 + i, first + d, data[d].Value[i]);
				}
				CellValue.Set(sheet, top + height - 1, first + d, dataFields[d].Aggregate(records));
				if (dataFields[d].NumberFormat != null)
					new Range(sheet, top + 1, first + d, top + height - 1, first + d).NumberFormat = dataFields[d].NumberFormat;
			}
			new Range(sheet, top, left, top, left + width - 1).Font.Bold = true;
			new Range(sheet, top + height - 1, left, top + height - 1, left + width - 1).Font.Bold = true;
		}
	}

	public class PivotField {
		readonly PivotTable table;
		internal readonly int column;
		internal XlPivotFieldOrientation orientation = XlPivotFieldOrientation.xlHidden;
		internal int position;
		internal string caption;
		internal XlSortOrder sortOrder;
		internal string sortField;
		readonly XlConsolidationFunction function;
		string numberFormat;

		internal PivotField(PivotTable table, string name, int column, XlConsolidationFunction function = XlConsolidationFunction.xlCount) {
			this.table = table;
			Name = name;
			this.column = column;
			this.function = function;
		}

		public string Name { get; }

		public dynamic Orientation {
			get { return orientation; }
			set {
				orientation = (XlPivotFieldOrientation)Convert.ToInt32(value);
				if (orientation == XlPivotFieldOrientation.xlDataField) {
					table.AddDataField(this);
					orientation = XlPivotFieldOrientation.xlHidden;
					return;
				}
				position = int.MaxValue;
				table.Lay();
			}
		}

		public dynamic Position {
			get { return position; }
			set { position = Convert.ToInt32(value); table.Lay(); }
		}

		public XlConsolidationFunction Function => function;

		// sorts the field's items by the values of a data field (its caption)
		public void AutoSort(int Order, string Field) {
			sortOrder = (XlSortOrder)Order;
			sortField = Field;
			table.Lay();
		}

		public string Caption {
			get { return caption ?? (function == XlConsolidationFunction.xlSum ? "Sum of " : function == XlConsolidationFunction.xlAverage ? "Average of "
				: function == XlConsolidationFunction.xlMax ? "Max of " : function == XlConsolidationFunction.xlMin ? "Min of " : "Count of ") + Name; }
			set { caption = value; table.Lay(); }
		}

		public string NumberFormat {
			get { return numberFormat; }
			set { numberFormat = value; table.Lay(); }
		}

		internal double Aggregate(IEnumerable<object[]> records) {
			List<object> values = records.Select(r => r[column]).Where(v => v != null).ToList();
			List<double> numbers = values.OfType<double>().ToList();
			switch (function) {
				case XlConsolidationFunction.xlSum: return numbers.Sum();
				case XlConsolidationFunction.xlAverage: return numbers.Count == 0 ? 0 : numbers.Average();
				case XlConsolidationFunction.xlMax: return numbers.Count == 0 ? 0 : numbers.Max();
				case XlConsolidationFunction.xlMin: return numbers.Count == 0 ? 0 : numbers.Min();
				default: return values.Count;
			}
		}
	}
}
