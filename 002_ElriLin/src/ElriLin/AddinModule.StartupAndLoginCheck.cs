/*
 * Handles add-in startup and the login check that comes before report work. At initialization, the
 * add-in builds the About caption from its own product version, turns off Excel background error
 * checking, forces "." as the thread's decimal separator, fetches server info and creates the
 * analytics helper. CheckIfLoggedIn reads stored settings through crypto to choose which saved
 * token applies. It starts a login when none is stored or when CheckToken's account request fails;
 * otherwise it loads the decrypted token and optional flags into Globals. DeleteOldSheets removes
 * generated report and data sheets after the user confirms, and resets the machine list and report
 * definition held in Globals.
 */
using ObroVik.MSO;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace ElriLin
{
    public partial class AddinModule : OBDELIXAddinModule
    {
        /// <summary>
        /// Works on the active workbook and only acts if some sheet name contains " Reports" or "
        /// Data"; msg is the confirmation text. It returns without change when nothing matches or
        /// the user answers No.
        /// </summary>
        private void DeleteOldSheets(string msg)
        {
            try
            {
                Workbook wb = null;
                bool needDeleting = false;

                wb = ExcelApp.ActiveWorkbook;

                // Excel sheet collections are 1-based, so the scan runs from 1 to Count; it stops
                // at the first match because one match is enough to ask.
                for (int i = 1; i <= wb.Worksheets.Count; i++)
                {
                    if (wb.Worksheets[i].Name.Contains(" Reports") || wb.Worksheets[i].Name.Contains(" Data"))
                    {
                        needDeleting = true;
                        break;
                    }
                }
                if (needDeleting)
                {
                    // Widens the message text area by 50 for this prompt and shrinks it by 50
                    // afterwards, so the two calls must stay paired around the box.
                    Message.ChangeRichTextBoxSize(50);
                    Message.MessageBox(msg, "Please confirm", Globals.MessageType.YesNo);
                    Message.ChangeRichTextBoxSize(-50);
                    if (!Message.YesNoDialog)
                    {
                        return;
                    }
                    ExcelApp.ActiveWindow.View = XlWindowView.xlNormalView;
                    // With alerts off, Delete removes each sheet without Excel asking for its own
                    // confirmation.
                    ExcelApp.ActiveSheet.Application.DisplayAlerts = false;
                    // Walks from the last index down so a deletion never shifts the indexes still
                    // to visit; with sheets 3 and 4 matching, 4 goes first and 3 is still at 3.
                    for (int i = wb.Worksheets.Count; i > 0; i--)
                    {
                        if (wb.Worksheets[i].Name.Contains(" Reports") || wb.Worksheets[i].Name.Contains(" Data"))
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(wb.Worksheets[i])) System.Runtime.InteropServices.Marshal.ReleaseComObject(wb.Worksheets[i]);
                            wb.Worksheets[i].Delete();
                        }
                    }
                    // Clears cached state built from the deleted sheets, so later report runs
                    // start empty rather than with stale machines or definitions.
                    Globals.Machines = new Dictionary<string, List<string>>();
                    Globals.ReportDefJson = new JObject();
                }
                if (wb != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(wb)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wb);
            }
            catch (Exception e)
            {
                Message.MessageBox(e.Message, "Error in DeleteOldSheets() method", Globals.MessageType.Error);
            }
        }
        /// <summary>
        /// Returns true only when a suitable token is stored and the server accepts it, after
        /// loading Globals.Token and any optional settings. Returns false after starting
        /// ServerLogin, or when any exception is shown.
        /// </summary>
        private bool CheckIfLoggedIn()
        {
            try
            {
                // A missing UseToken entry means username-plus-token mode.
                if (crypto.GetSettings("ExcelAddin", "UseToken") == null)
                {
                    useToken = false;
                }
                else
                {
                    useToken = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "UseToken"));
                }
                // Username mode needs both Username and Token; token mode needs TokenOnly. If the
                // required entry is missing, a Username and Token pair under the OneView subkey is
                // accepted instead before prompting.
                if ((!useToken && (crypto.GetSettings("ExcelAddin", "Username") == null || crypto.GetSettings("ExcelAddin", "Token") == null))
                    || (useToken && crypto.GetSettings("ExcelAddin", "TokenOnly") == null))
                {
                    if (crypto.GetSettings("ExcelAddin\\OneView", "Username") == null || crypto.GetSettings("ExcelAddin\\OneView", "Token") == null)
                    {
                        Message.MessageBox("Please log into the Draberia Cloud.", "Not logged in", Globals.MessageType.Information);
                        ServerLogin();
                        return false;
                    }
                }
                // CheckToken sends whatever Globals.Token holds at this point, since the stored
                // token is only copied into Globals.Token further down.
                if (!CheckToken())
                {
                    Message.MessageBox("The existing login Token is no longer valid, it might have expired.\r\nPlease login again.", "Invalid Token", Globals.MessageType.Warning);
                    ServerLogin();
                    return false;
                }

                // When OneViewAccount is true, the token comes from the OneView subkey whatever
                // UseToken says.
                if (crypto.GetSettings("ExcelAddin", "OneViewAccount") == null) isOneView = false; else isOneView = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "OneViewAccount"));

                if (isOneView)
                {
                    Globals.Token = crypto.Decrypt(crypto.GetSettings("ExcelAddin\\OneView", "Token"));
                }
                else {
                    if (useToken)
                    {
                        Globals.Token = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "TokenOnly"));
                    }
                    else
                    {
                        Globals.Token = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Token"));
                    }
                }

                // Each optional setting overrides its Globals value only when present. Text that
                // Convert.ToBoolean or Convert.ToInt32 cannot parse throws, and the catch turns
                // that into an error box and false.
                if (crypto.GetSettings("ExcelAddin", "UTC") != null)
                    Globals.UTC = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "UTC"));
                if (crypto.GetSettings("ExcelAddin", "ConfigIds") != null)
                    Globals.ConfigIds = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "ConfigIds"));
                if (crypto.GetSettings("ExcelAddin", "NoCombineDetections") != null)
                    Globals.NoCombine = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "NoCombineDetections"));
                if (crypto.GetSettings("ExcelAddin", "GroupNoChildren") != null)
                    Globals.GroupNoChildren = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "GroupNoChildren"));
                if (crypto.GetSettings("ExcelAddin", "GroupZero") != null)
                    Globals.GroupZero = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "GroupZero"));
                if (crypto.GetSettings("ExcelAddin", "ApiBatch") != null)
                    Globals.ApiBatch = Convert.ToInt32(crypto.GetSettings("ExcelAddin", "ApiBatch"));
                if (crypto.GetSettings("ExcelAddin", "ApiBatchSuspicious") != null)
                    Globals.ApiBatchSuspicious = Convert.ToInt32(crypto.GetSettings("ExcelAddin", "ApiBatchSuspicious"));
                if (crypto.GetSettings("ExcelAddin", "ConfigCloudServer") != null)
                    Globals.CloudServer = (crypto.GetSettings("ExcelAddin", "ConfigCloudServer"));
                if (crypto.GetSettings("ExcelAddin", "ConfigEprServer") != null)
                    Globals.EprServer = (crypto.GetSettings("ExcelAddin", "ConfigEprServer"));
                if (crypto.GetSettings("ExcelAddin", "MaximumRowsToStripe") != null)
                    Globals.MaximumRowsToStripe = Convert.ToInt32(crypto.GetSettings("ExcelAddin", "MaximumRowsToStripe"));
                if (crypto.GetSettings("ExcelAddin", "Mask") != null)
                    Globals.Mask = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "Mask"));
                return true;
            }
            catch (Exception e)
            {
                Message.MessageBox(e.Message + e.StackTrace, "Error in CheckIfLoggedIn() method", Globals.MessageType.Error);
                return false;
            }

        }

        /// <summary>
        /// Treats the token as valid if a GET to server + "/api/v1/account" completes; any
        /// exception counts as invalid, and the response body is discarded.
        /// </summary>
        private bool CheckToken()
        {
            try
            {
                RestClientInterface accountClient = new RestClientInterface(server + "/api/v1/account", HttpVerb.GET);
                accountClient.MakeRequest(Globals.Token).ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #region ObroVik MSO Code - DO NOT REMOVE IT

        /// <summary>
        /// COM registration entry point; it only forwards the type to the base module's
        /// registration.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void AddinRegister(System.Type t)
        {
            ObroVik.MSO.OBDELIXAddinModule.OBDELIXRegister(t);
        }
        /// <summary>
        /// Creates the container on first use, so later calls return the same instance.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }
        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        #endregion


        private void ObdelixRibbonButtonAbout_OnClick(object sender, ObroVik.MSO.IRibbonControl control, bool pressed)
        {
            // Waits for the analytics call to finish before the dialog opens; Globals.Analytics
            // must already exist, which AddinInitialize sets up.
            var httpResponse = Globals.Analytics.TrackEvent("About", "Show", "Information").Result;
            ShowAboutBox();
        }
        private void AddinModule_AddinInitialize(object sender, System.EventArgs e)
        {
            try
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string version = myFileVersionInfo.ProductVersion;

                string[] parts = version.Split('.');
                string majorVersion = string.Join(".", parts.Take(3));

                obdelixRibbonButtonAbout.Caption = "About Excel Addin " + majorVersion;

                Globals.ExcelAddinVersion = majorVersion;
                Globals.ExcelVersion = ExcelApp.Version;

                (AddinModule.CurrentInstance as AddinModule).ExcelApp.ErrorCheckingOptions.BackgroundChecking = false;

                String currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                // The clone is edited and assigned back rather than the current culture itself,
                // because the thread's culture object can be read-only. A comma-decimal culture
                // keeps its other formats but then parses "1.5" as one and a half.
                System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();

                if (culture.NumberFormat.NumberDecimalSeparator != ".")
                {
                    culture.NumberFormat.NumberDecimalSeparator = ".";
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }

                GetServerInfo();
                // The helper takes Globals.ExcelVersion, so this must stay after that value is set
                // above.
                Globals.Analytics = new GoogleAnalyticsHelper("UA-000000000-0", Globals.ExcelVersion);

                formApiWin.Hide();
            }
            catch (Exception ex)
            {
                Message.MessageBox(ex.Message, "Error initializing Addin", Globals.MessageType.Error);
            }
        }

        private void ShowAboutBox()
        {
            AboutBox dlg = new AboutBox();
            dlg.MoreRichTextBox.Text = "Developed in C# using the Draberia Cloud API\n\nThis addin serves the data from the Draberia Endpoint Protection and Incident Response systems\n\nThis is a user community shared utility, please contact the author directly for questions and comments";
            dlg.ShowDialog();
        }
        /// <summary>
        /// Host application as Excel's _Application; the as-cast yields null if the host is not
        /// Excel.
        /// </summary>
        public _Application ExcelApp
        {
            get { return this.HostApplication as _Application; }
        }
        /// <summary>
        /// Compares names exactly and case-sensitively across the worksheets of the active
        /// workbook; the loop does not stop early, so every sheet is visited.
        /// </summary>
        public bool WorksheetExists(string SheetName)
        {
            bool worksheetExists = false;
            foreach (_Worksheet sheet in ExcelApp.Worksheets)
            {
                if (sheet.Name == SheetName)
                {
                    worksheetExists = true;
                }
            }
            return worksheetExists;
        }
    }
}
