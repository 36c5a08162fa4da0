using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ElriLin
{
    public partial class ExcelHelper
    {
        // Gets the data of the active sheet's pivot table with that name, the range its chart shows
        public Excel.Range IdentifyPivotRangesByName(string pivotTableName)
        {
            Excel.Worksheet sheet = (Excel.Worksheet)AddIn.ExcelApp.ActiveSheet;
            // TableRange1 is the pivot table body without its page fields. A name that does not
            // exist on the active sheet makes the COM call fail.
            return sheet.PivotTables(pivotTableName).TableRange1;
        }

        // Gets the letters of a column from its number: 1 is A, 27 is AA
        public string ExcelColumnLetter(int column)
        {
            string letters = "";
            // There is no zero digit, so 1 is subtracted before each step. Example: 28 gives 27 %
            // 26 = 1, which is 'B', then 27 / 26 = 1, which is 'A', so the result is "AB". Zero or
            // a negative number returns "".
            for (; column > 0; column = (column - 1) / 26)
                letters = (char)('A' + (column - 1) % 26) + letters;
            return letters;
        }

        // Gets a duration as it is shown to the user, e.g. "1 minute, 5.3 seconds"
        public string ToReadableString(TimeSpan span)
        {
            // Days, hours and minutes are left out when zero. Seconds are always shown with one
            // decimal, using the current culture's decimal separator. Example: 65.3 s gives "1
            // minute, 5.3 seconds".
            string[] parts =
            {
                span.Days > 0 ? span.Days + (span.Days == 1 ? " day" : " days") : null,
                span.Hours > 0 ? span.Hours + (span.Hours == 1 ? " hour" : " hours") : null,
                span.Minutes > 0 ? span.Minutes + (span.Minutes == 1 ? " minute" : " minutes") : null,
                (span.Seconds + span.Milliseconds / 1000.0).ToString("0.0") + " seconds"
            };
            return string.Join(", ", parts.Where(p => p != null));
        }
    }
}
