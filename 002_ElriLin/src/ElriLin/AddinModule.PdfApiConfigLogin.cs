/*
 * Ribbon click handlers for the add-in: exporting the active worksheet to PDF, opening the API URL
 * and server configuration forms, and logging in. The PDF export and API handlers return early
 * unless CheckIfLoggedIn succeeds, while configuration and login work without a prior login. Login
 * runs in order: the modal login form closes, SwitchedUser is cleared, and GetServerInfo runs. Its
 * result and SwitchedUser then decide whether to offer deleting old sheets or to reset the ribbon
 * labels.
 */
using ObroVik.MSO;
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.IO;
using System.Data.SqlClient;
using System.ServiceProcess;
using Excel = Microsoft.Office.Interop.Excel;
using System.Net.Http;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;

namespace ElriLin
{
    public partial class AddinModule : OBDELIXAddinModule
    {
        /// <summary>
        /// Exports the active sheet to PDF.
        /// Sheets whose name contains Data are not exported; only sheets whose name contains Reports are.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        private void ExportSheetToPdf_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn())
                return;
            try
            {
                object misValue = System.Reflection.Missing.Value;

                DateTime dateStamp = DateTime.Now;
                // The time format uses hyphens instead of colons, which Windows file names reject;
                // with one-second resolution, two exports in the same second get the same path.
                string pdfName = "Sylario_ " + dateStamp.ToString("yyyy-MM-dd HH-mm-ss") + ".pdf";
                // The PDF goes to the process's current directory, not the workbook's folder.
                string currentPath = System.IO.Directory.GetCurrentDirectory();
                string pdfPath = currentPath + "\\" + pdfName;
                Excel.Worksheet worksheet = ExcelApp.ActiveSheet;
                if (worksheet == null)
                {
                    this.Message.MessageBox("Nothing to export to PDF.", "", Globals.MessageType.Information);
                    return;
                }


                // string.Contains is case-sensitive here, so a sheet named "data" is not caught by
                // this check.
                if (worksheet.Name.Contains("Data"))
                {
                    this.Message.MessageBox("Please use the normal Excel print function to select how you would like to print the data.\r\n" +
                        "This button is used to print the sheets with charts and pivot tables.", "", Globals.MessageType.Information);
                    return;
                }
                // Margins are in points, so 18 is a quarter inch on each side.
                worksheet.PageSetup.TopMargin = 18;
                worksheet.PageSetup.BottomMargin = 18;
                worksheet.PageSetup.LeftMargin = 18;
                worksheet.PageSetup.RightMargin = 18;
                worksheet.PageSetup.FitToPagesWide = 1;
                // Zoom must be false for FitToPagesWide to apply; the sheet is then scaled to one
                // page across, and its height is left to the existing page setup.
                worksheet.PageSetup.Zoom = false;
                worksheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                worksheet.PageSetup.CenterHorizontally = true;
                worksheet.PageSetup.CenterVertically = true;

                Excel.XlFixedFormatType paramExportFormat = Excel.XlFixedFormatType.xlTypePDF;
                Excel.XlFixedFormatQuality paramExportQuality = Excel.XlFixedFormatQuality.xlQualityStandard;
                bool paramOpenAfterPublish = true;
                bool paramIncludeDocProps = true;
                // Ignoring print areas exports the sheet's used content even when a print area is
                // defined.
                bool paramIgnorePrintAreas = true;



                // Only sheets whose name contains "Reports" are exported; a sheet matching neither
                // "Data" nor "Reports" gets the same message as an empty selection.
                if (ExcelApp.ActiveSheet != null && (worksheet.Name.Contains("Reports")))
                {
                    // The From and To arguments of 1 and 1 limit the PDF to the first page, and
                    // OpenAfterPublish opens it in the default viewer.
                    ExcelApp.ActiveSheet.ExportAsFixedFormat(paramExportFormat, pdfPath, paramExportQuality, paramIncludeDocProps, paramIgnorePrintAreas, 1, 1, paramOpenAfterPublish, misValue);
                }
                else
                {
                    this.Message.MessageBox("Nothing to export to PDF.", "", Globals.MessageType.Information);
                }
                // Releases the COM reference to the sheet; if an exception is thrown earlier, this
                // step is skipped.
                if (worksheet != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(worksheet)) System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheet);
            }
            catch (Exception ex)
            {
                this.Message.MessageBox(ex.Message, "Error exporting to PDF", Globals.MessageType.Error);
            }
        }

        /// <summary>
        /// Function that allows the load of the form with the API URLs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        private void ButtonShowAPI_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (!CheckIfLoggedIn())
                return;

            try
            {
                // Result blocks the UI thread until tracking finishes, and a failure surfaces as
                // an exception that the catch below turns into a message.
                var response = Globals.Analytics.TrackEvent("API", "Show", "Source").Result;
                // formApiWin is a shared instance, shown modally and not disposed here, so the
                // same form is reused on later clicks.
                formApiWin.ShowDialog();
            }
            catch (Exception ex)
            {
                this.Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

        /// <summary>
        ///  Function that allows the load of the form for server configurations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        private void ObdelixRibbonButtonConfig_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Unlike the other handlers, this one has no login check or try block, so a tracking
            // failure propagates to the caller.
            var response = Globals.Analytics.TrackEvent("Configurations", "Action", "Edit").Result;
            using (FormConfiguration form = new FormConfiguration())
                form.ShowDialog();
        }

        /// <summary>
        /// Function that allows the login of the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        private void ObdelixRibbonButtonLogin_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ServerLogin();
        }

        //function that shows the login form and requests the saving of the server information if valid (server address, api key and host name).
        //It also offers to delete the worksheets if the user switched
        private void ServerLogin()
        {
            try
            {
                // Control resumes only after the form closes, however it was closed; the outcome
                // is judged by GetServerInfo below.
                using (FormLogin login = new FormLogin())
                    login.ShowDialog();

                // Cleared before the server check so that a later true value cannot come from an
                // earlier login.
                SwitchedUser = false;
                bool resultFromServer = GetServerInfo();

                if (resultFromServer && SwitchedUser)
                {
                    // Offered only when the server check succeeds and SwitchedUser is true.
                    DeleteOldSheets("Do you want to delete all the worksheets with data from the previous credentials?");
                }
                else if (!resultFromServer)
                {
                    // The two labels get a single space rather than an empty string.
                    obdelixRibbonLabel1.Caption = " ";
                    obdelixRibbonLabel2.Caption = " ";
                    obdelixRibbonLabel3.Caption = "Not logged in";
                }

            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message + ex.StackTrace, "Error", Globals.MessageType.Error);
            }
        }

    }
}
