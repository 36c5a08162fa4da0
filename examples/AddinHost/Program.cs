// Does Excel's part for the add-in and no more: the Excel stand-in application with a workbook, the add-in module
// handed that application and initialized, and the ribbon's controls as buttons in a window. A click raises the
// control's OnClick; after each click the host prints each sheet's name and its used cells.
// Its argument, when given, is the cloud's address, saved as the add-in's Configuration saves it.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElriLin;
using Microsoft.Office.Interop.Excel;
using ObroVik.MSO;

namespace AddinHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // the cloud to use, as the add-in's Configuration would save it
            if (args.Length > 0)
            {
                new Crypto().SetSettings("ExcelAddin", "ConfigCloudServer", args[0]);
                new Crypto().SetSettings("ExcelAddin", "ConfigEprServer", args[0]);
            }
            var excel = new Microsoft.Office.Interop.Excel.Application();
            excel.Workbooks.Add();
            var addin = new AddinModule { HostApplication = excel };
            addin.RaiseAddinInitialize();

            var window = new Form { Text = "Excel - Draberia Cloud", Size = new Size(1000, 400) };
            var ribbon = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            window.Controls.Add(ribbon);
            foreach (OBDELIXRibbonTab tab in addin.GetContainer().Components.OfType<OBDELIXRibbonTab>())
                AddControls(ribbon, tab, excel);
            System.Windows.Forms.Application.Run(window);
        }

        // a button for each control that can be clicked, a label for each label, in the ribbon's order
        static void AddControls(FlowLayoutPanel ribbon, OBDELIXRibbonControl parent, _Application excel)
        {
            foreach (OBDELIXRibbonControl control in parent.Controls)
            {
                if (control is OBDELIXRibbonButton || control is OBDELIXRibbonSplitButton)
                {
                    var button = new Button { Text = control.Caption, AutoSize = true, Tag = control };
                    button.Click += (s, e) =>
                    {
                        control.Click();
                        PrintSheets(excel);
                        foreach (Control c in ribbon.Controls)
                            if (c.Tag is OBDELIXRibbonControl) c.Text = ((OBDELIXRibbonControl)c.Tag).Caption;
                    };
                    ribbon.Controls.Add(button);
                }
                else if (control is OBDELIXRibbonLabel)
                    ribbon.Controls.Add(new System.Windows.Forms.Label { Text = control.Caption, AutoSize = true, Tag = control });
                AddControls(ribbon, control, excel);
            }
        }

        static void PrintSheets(_Application excel)
        {
            foreach (Worksheet sheet in excel.ActiveWorkbook.Worksheets)
            {
                Console.WriteLine("== " + sheet.Name);
                Range used = sheet.UsedRange;
                for (int r = 1; r <= used.Rows.Count; r++)
                    for (int c = 1; c <= used.Columns.Count; c++)
                    {
                        Range cell = used.Cells[r, c];
                        if (cell.Value2 != null)
                            Console.WriteLine(cell.get_Address(false, false) + "\t" + cell.Value2);
                    }
            }
            Console.Out.Flush();
        }
    }
}
