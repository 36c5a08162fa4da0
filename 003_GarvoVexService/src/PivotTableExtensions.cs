using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PivotTableDemo
{
    public static class PivotTableExtensions
    {
        /// <summary>
        /// Pivots items into a table: a row per row key (first column), a column per column key, each cell the
        /// aggregate of the items with that row and column key.
        /// </summary>
        public static DataTable ToPivotTable<T, TColumn, TRow, TData>(this IEnumerable<T> source,
            Func<T, TColumn> columnSelector, Func<T, TRow> rowSelector, Func<IEnumerable<T>, TData> dataSelector)
        {
            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn(typeof(TRow).Name));
            List<TColumn> columns = source.Select(columnSelector).Distinct().ToList();
            foreach (TColumn column in columns)
                table.Columns.Add(new DataColumn(Convert.ToString(column), typeof(TData)));

            foreach (var row in source.GroupBy(rowSelector))
            {
                List<object> values = new List<object> { row.Key };
                foreach (TColumn column in columns)
                    values.Add(dataSelector(row.Where(item => Equals(columnSelector(item), column))));
                table.Rows.Add(values.ToArray());
            }
            return table;
        }
    }
}
