/*
 * Turns cell A1 into a status banner with large white text on a blue fill. Clear wipes every cell,
 * hides gridlines and shows a loading message. Cancelled restyles the same cell without clearing
 * the sheet and shows a cancelled message. Both autofit all columns and then release the range's
 * COM wrapper.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ElriLin
{

    public partial class ExcelHelper
    {
        public void Cancelled()
        {
            Range loadingCell = AddIn.ExcelApp.Cells[1, 1];
            loadingCell.Select();
            loadingCell.RowHeight = 33;
            loadingCell.Font.Color = Color.White;
            loadingCell.Font.Size = 18;
            loadingCell.VerticalAlignment = XlVAlign.xlVAlignCenter;
            // Interior.Color takes an OLE color integer, so the System.Drawing color is converted
            // first.
            loadingCell.Interior.Color = System.Drawing.ColorTranslator.ToOle(Globals.Blue);
            AddIn.ExcelApp.Cells[1, 1] = "Cancelled";
            AddIn.ExcelApp.Columns.AutoFit();
            if (loadingCell != null && Marshal.IsComObject(loadingCell)) Marshal.ReleaseComObject(loadingCell);
        }

        public void Clear()
        {
            AddIn.ExcelApp.Cells.ClearContents();
            AddIn.ExcelApp.Cells.ClearFormats();
            AddIn.ExcelApp.Cells.Clear();
            AddIn.ExcelApp.ActiveWindow.DisplayGridlines = false;
            Range loadingCell = AddIn.ExcelApp.Cells[1, 1];
            loadingCell.Select();
            loadingCell.RowHeight = 33;
            loadingCell.Font.Color = Color.White;
            // Only the loading banner gets an indent.
            loadingCell.InsertIndent(1);
            loadingCell.Font.Size = 18;
            loadingCell.VerticalAlignment = XlVAlign.xlVAlignCenter;
            loadingCell.Interior.Color = System.Drawing.ColorTranslator.ToOle(Globals.Blue);
            AddIn.ExcelApp.Cells[1, 1] = "Loading...    ";
            AddIn.ExcelApp.Columns.AutoFit();
            // Releases the runtime wrapper for the range, which is not used after this.
            if (loadingCell != null && Marshal.IsComObject(loadingCell)) Marshal.ReleaseComObject(loadingCell);
        }

    }
}
