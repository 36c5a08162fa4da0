/*
 * Wraps an existing pivot table and returns the same keys and values, except that cell aggregators
 * are wrapped with a heat-map fill color. GetValue picks which value a cell is compared by (the
 * cell itself, or its row or column total) and passes it to paint. paint asks
 * CellColorizer.GetColor, which scans a range of values once per range, caches the lowest and
 * highest, and lightens BaseColor by where the value falls between them. Painted cells come back
 * as ColoredCellAggregator, which adds the color to the cell's emitted key/value pairs and to
 * Excel output.
 */
using System;
using System.Collections.Generic;
using PivotAggregateWrappers;

namespace NReco.PivotData {
    public class HeatmapPivotTable : IPivotTable {

        /// <summary>
        /// Table compares every cell with all cells. Row and Column compare within one row or
        /// column. RowTotal and ColumnTotal color each cell by its row or column subtotal, compared
        /// against all such subtotals.
        /// </summary>
        public enum HeatmapMode { Table, Row, Column, RowTotal, ColumnTotal };

        IPivotTable pivotTable;
        /// <summary>
        /// Position of the measure to color when the aggregator is composite; other measures pass
        /// through unchanged.
        /// </summary>
        int measureIndex; 
        bool compositeAggregator;
        uint baseColor;

        /// <summary>
        /// Bound in the constructor to one CellColorizer, so its min/max cache lives as long as
        /// this table.
        /// </summary>
        Func<object, ValueKey, ValueKey, uint> colorFunc;

        public uint BaseColor { get { return baseColor; } set { baseColor = value; } }
        public HeatmapMode Mode { get; private set; }

        public HeatmapPivotTable(IPivotTable pivotTable, HeatmapMode heatmapMode) : this(pivotTable, heatmapMode, 0)
        {
        }

        public HeatmapPivotTable(IPivotTable pivotTable, HeatmapMode heatmapMode, int measureIndex)
        {
			// When the validator reports invalid, wrapping a table with more than 1000 column keys
			// or more than 1000 row keys throws.
			if (!License.Validator.IsValid()) { 
                if (pivotTable.ColumnKeys.Length > 1000) throw License.Validator.CreateException(Resources.LazyStringTable.GetString1(), 1000);
				if (pivotTable.RowKeys.Length > 1000) throw License.Validator.CreateException(Resources.LazyStringTable.GetString2(), 1000);
			}
            this.pivotTable = pivotTable;
            // Pure red in 0xRRGGBB form; colors are built by lightening each channel toward 255.
            baseColor = 0x00FF0000;
            this.measureIndex = measureIndex;
            this.compositeAggregator = pivotTable.PivotData.AggregatorFactory is CompositeAggregatorFactory;
            this.Mode = heatmapMode;
            colorFunc = new CellColorizer(this).GetColor;
        }

        /// <summary>
        /// Ordering used to find the range ends. It is overridable and defaults to the reverse
        /// natural comparer, so ObjectMin holds whichever value this ranks lowest.
        /// </summary>
        protected virtual int Compare(object a, object b)
        {
			return NaturalSortKeyComparer.ReverseInstance.Compare(a, b);
        }

        public string[] Columns
        {
            get { return pivotTable.Columns; }
        }

        public string[] Rows
        {
            get { return pivotTable.Rows; }
        }

        public ValueKey[] ColumnKeys
        {
            get { return pivotTable.ColumnKeys; }
        }

        public ValueKey[] RowKeys
        {
            get { return pivotTable.RowKeys; }
        }

        public IPivotData PivotData
        {
            get { return pivotTable.PivotData; }
        }

        /// <summary>
        /// Returns a unchanged for empty cells, or when the computed color is white (0xFFFFFF or
        /// above). In every other case it wraps a. The color is derived from sourceAggregator,
        /// which may be a subtotal rather than a itself.
        /// </summary>
        private IAggregator paint(IAggregator a, IAggregator sourceAggregator, ValueKey rowKey, ValueKey colKey) {
            if (a.Count == 0) {
                return a;
            }
            uint color = colorFunc(sourceAggregator.Value, rowKey, colKey);
            if (color >= 0x00FFFFFF) return a;
            return new ColoredCellAggregator(a, color);
        }

        public IAggregator GetValue(ValueKey rowKey, ValueKey colKey)
        {
            var a = pivotTable.GetValue(rowKey, colKey);
            var cmpA = a;
            switch (Mode) {
                case HeatmapMode.RowTotal:
                    // In RowTotal mode, every cell in a row is colored by that row's total (column
                    // key null), so the whole row shares one shade.
                    if (colKey != null) cmpA = pivotTable.GetValue(rowKey, null);
                    break;
                case HeatmapMode.ColumnTotal:
                    if (rowKey != null) cmpA = pivotTable.GetValue(null, colKey);
                    break;
            }
            // Subtotal cells (null keys or keys with empty parts) are skipped. The exception is
            // the side whose totals are being compared: in ColumnTotal mode the row key check is
            // waived, and in RowTotal mode the column key check is waived.
            if (((rowKey != null && !rowKey.HasEmpty) || Mode == HeatmapMode.ColumnTotal) // <-- compare only cells, not subtotals
                && ((colKey != null && !colKey.HasEmpty) || Mode == HeatmapMode.RowTotal))
            {
                CompositeAggregator ca, cmpCa;
                if (compositeAggregator && (ca = a as CompositeAggregator) != null)
                {
                    // Assumes the comparison value is composite whenever the cell is, since both
                    // come from the same pivot data.
                    cmpCa = (CompositeAggregator)cmpA;
                    // If measureIndex is beyond the composite's measures, the cell is returned
                    // uncolored.
                    if (ca.Aggregators.Length > measureIndex)
                    {
                        var agg = paint(ca.Aggregators[measureIndex], cmpCa.Aggregators[measureIndex], rowKey, colKey);
                        if (agg != null)
                        {
                            // Clones the array so the wrapped table's composite aggregator is not
                            // modified; only the chosen measure is replaced.
                            var newAgg = (IAggregator[])ca.Aggregators.Clone();
                            newAgg[measureIndex] = agg;
                            return new CompositeAggregator(newAgg);
                        }
                    }
                    return a;
                }
                var paintedAgg = paint(a, cmpA, rowKey, colKey);
                if (paintedAgg != null)
                {
                    return paintedAgg;
                }
            }
            return a;
        }

        internal class CellColorizer
        {
            HeatmapPivotTable owner;
            /// <summary>
            /// Cached range statistics, keyed by what GetMinMaxKey returns. They are computed once
            /// and never refreshed.
            /// </summary>
            Dictionary<ValueKey, CellStats> minMaxValues;

            internal CellColorizer(HeatmapPivotTable owner)
            {
                this.owner = owner;
                minMaxValues = new Dictionary<ValueKey, CellStats>();
            }

            /// <summary>
            /// Table, RowTotal and ColumnTotal share one range, so they all use the single Empty1D
            /// key.
            /// </summary>
            private ValueKey GetMinMaxKey(ValueKey rowKey, ValueKey colKey)
            {
                switch (owner.Mode)
                {
                    case HeatmapMode.Row: return rowKey;
                    case HeatmapMode.Column: return colKey;
                    default: return ValueKey.Empty1D;
                }
            }

            private IAggregator GetSingleAggregator(IAggregator a) {
                if (owner.compositeAggregator)
                {
                    CompositeAggregator agg;
                    if ( (agg = a as CompositeAggregator)!=null )
                        return agg.Aggregators[owner.measureIndex];
                }
                return a;
            }

            /// <summary>
            /// Yields the values a cell is ranked against. Row gives every column in that row.
            /// Column gives every row in that column. RowTotal and ColumnTotal give all row or
            /// column subtotals. Table gives every cell.
            /// </summary>
            private IEnumerable<IAggregator> GetAggregatorsRange(ValueKey rowKey, ValueKey colKey)
            {
                var pvtTbl = owner.pivotTable;
                switch (owner.Mode) {
                    case HeatmapMode.Row:
                        for (int ci = 0; ci < pvtTbl.ColumnKeys.Length; ci++)
                            yield return GetSingleAggregator(pvtTbl.GetValue(rowKey, pvtTbl.ColumnKeys[ci]));
                        break;
                    case HeatmapMode.RowTotal:
                        for (int ri = 0; ri < pvtTbl.RowKeys.Length; ri++)
                            yield return GetSingleAggregator(pvtTbl.GetValue(pvtTbl.RowKeys[ri], null));
                        break;
                    case HeatmapMode.Column:
                        for (int ri = 0; ri < pvtTbl.RowKeys.Length; ri++)
                            yield return GetSingleAggregator(pvtTbl.GetValue(pvtTbl.RowKeys[ri], colKey));
                        break;
                    case HeatmapMode.ColumnTotal:
                        for (int ci = 0; ci < pvtTbl.ColumnKeys.Length; ci++)
                            yield return GetSingleAggregator(pvtTbl.GetValue(null, pvtTbl.ColumnKeys[ci]));
                        break;
                    default:
                        for (int ci = 0; ci < pvtTbl.ColumnKeys.Length; ci++)
                            for (int ri = 0; ri < pvtTbl.RowKeys.Length; ri++)
                                yield return GetSingleAggregator(pvtTbl.GetValue(pvtTbl.RowKeys[ri], pvtTbl.ColumnKeys[ci]));
                        break;
                }
            }

            /// <summary>
            /// Empty aggregators are ignored, so a range with no data leaves ObjectMin null.
            /// Numeric ends are set only when ObjectMin's type is numeric.
            /// </summary>
            private CellStats GetMinMax(ValueKey rowKey, ValueKey colKey)
            {
                var mmKey = GetMinMaxKey(rowKey, colKey);
                CellStats vMinMax;
                if (!minMaxValues.TryGetValue(mmKey, out vMinMax))
                {
                    vMinMax = new CellStats();
                    var aggs = GetAggregatorsRange(rowKey, colKey);
                    foreach (var aggObj in aggs)
                    {
                        if (aggObj.Count == 0) continue;
                        var cvalue = aggObj.Value;
                        if (vMinMax.ObjectMin == null || owner.Compare(vMinMax.ObjectMin, cvalue) > 0)
                            vMinMax.ObjectMin = cvalue;
                        if (vMinMax.ObjectMax == null || owner.Compare(vMinMax.ObjectMax, cvalue) < 0)
                            vMinMax.ObjectMax = cvalue;
                        vMinMax.Count++;
                    }
                    if (vMinMax.ObjectMin != null)
                    {
                        vMinMax.IsNumeric = IsNumericType(vMinMax.ObjectMin.GetType());
                        if (vMinMax.IsNumeric) {
                            vMinMax.NumericMin = Convert.ToDouble(vMinMax.ObjectMin);
                            vMinMax.NumericMax = Convert.ToDouble(vMinMax.ObjectMax);
                        }
                    }
                    minMaxValues[mmKey] = vMinMax;
                }
                return vMinMax;
            }

            /// <summary>
            /// Moves one channel toward 255 by the given fraction. For example, light 0 with
            /// lightness 0.5 gives 0 + Math.Round(127.5) = 128.
            /// </summary>
            private uint LightenByte(uint light, double lightness) {
                double diff = 255u - light;
                return light + (uint)Math.Round(diff * lightness);
            }

            /// <summary>
            /// With the default comparer, NumericMin is the larger number. Example: the range runs
            /// from 10 down to 2 and the base color is red. A value of 10 gives lightness 0, which
            /// is full red. A value of 6 gives 0.5, which is 0xFF8080. A value of 2 gives 1, which
            /// is white, so paint leaves that cell unpainted.
            /// </summary>
            internal uint GetColor(object value, ValueKey rowKey, ValueKey colKey) {
                var minMax = GetMinMax(rowKey, colKey);
                uint r = (owner.BaseColor & 0x00FF0000) >> 16,
                     g = (owner.BaseColor & 0x0000FF00) >> 8,
                     b = (owner.BaseColor & 0xFF);
                double lightness = 1.0;
                if (minMax.IsNumeric && minMax.NumericMin > minMax.NumericMax) {
                    var valueNumber = Convert.ToDouble(value);
                    lightness = 1.0 - Math.Abs( (valueNumber - minMax.NumericMax) / (minMax.NumericMin - minMax.NumericMax) );
                }
                else if (minMax.ObjectMin != null) {
                    lightness = minMax.ObjectMin.Equals(value) ? 1.0 : 0.0;
                }
                return (LightenByte(r, lightness) << 16) | (LightenByte(g, lightness) << 8) | LightenByte(b, lightness);
            }

            internal static bool IsNumericType(Type type)
            {
                // Nullable types are unwrapped. TypeCode values from SByte through Decimal cover
                // the integral and floating-point types and decimal.
                var typeCode = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
                return typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal;
            }

            internal struct CellStats {
                internal object ObjectMax, ObjectMin;
                internal int Count;
                internal bool IsNumeric;
                internal double NumericMax, NumericMin;
            }
        }

        internal class ColoredCellAggregator : AggregatorWrapper
        {
            uint color;
            internal ColoredCellAggregator(IAggregator a, uint c) : base(a)
            {
                color = c;
            }
            /// <summary>
            /// Pairs whose key matches the resource key, ignoring case, are held back and their
            /// trimmed value is kept. A single pair with that key is then emitted last, formatted
            /// from the color and that previous value.
            /// </summary>
            protected override IEnumerable<KeyValuePair<string, string>> EnumerateInnerPairs()
            {
                string prevValue = null;
                foreach (var p in base.EnumerateInnerPairs()) {
                    if (p.Key.Equals(Resources.LazyStringTable.GetString92(), StringComparison.OrdinalIgnoreCase)) {
                        prevValue = p.Value.Trim();
                        continue;
                    }
                    yield return p;
                }
                yield return new KeyValuePair<string, string>( Resources.LazyStringTable.GetString92(), string.Format(Resources.LazyStringTable.GetString142(), color, prevValue) );
            }
            protected override void WriteInnerToExcel(OfficeOpenXml.ExcelRange cell)
            {
                cell.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                // Solid fill built from the packed 0xRRGGBB value.
                cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.FromArgb((int)color));
            }
        }
    }
}
