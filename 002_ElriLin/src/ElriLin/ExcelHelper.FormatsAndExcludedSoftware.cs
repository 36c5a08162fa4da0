/*
 * Registers column formats and filters software names for the Excel helper. AddFormatter sorts a
 * column index into one of the Globals collections by data type, and FormatDerivedColumns later
 * walks Globals.derivedCol to colour and annotate the row-4 cell of each derived column.
 * NormalizeJsonString rebuilds a JSON object with properties in name order, recursing into nested
 * objects and into objects held directly in arrays. InitiazeExcludedSoftware fills a list of name
 * prefixes that ExcludeSoftware checks by StartsWith. Until the list is filled, ExcludeSoftware
 * returns false for every name.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using Range = Microsoft.Office.Interop.Excel.Range;
using HtmlAgilityPack;

namespace ElriLin
{
    public partial class ExcelHelper
    {
        private string userName = "";
        private string mgmtServer = "";
        Crypto crypto = new Crypto();

        /// <summary>
        /// The as cast leaves AddIn null when the current instance is not an AddinModule, and
        /// FormatDerivedColumns would then throw when it reads AddIn.ExcelApp.
        /// </summary>
        AddinModule AddIn = ObroVik.MSO.OBDELIXAddinModule.CurrentInstance as AddinModule;
        MessageWindow Message = new MessageWindow();

        /// <summary>
        /// Holds name prefixes, not full names. Each ExcelHelper instance has its own list, which
        /// stays empty until InitiazeExcludedSoftware runs.
        /// </summary>
        List<string> ExcludedSoftware = new List<string>();

        /// <summary>
        /// Styles only the row-4 cell of every column registered as Derived through AddFormatter,
        /// giving it the Globals.Derived colour and an input message built from the tooltip passed
        /// to AddFormatter.
        /// </summary>
        public void FormatDerivedColumns()
        {
            // Declared outside the loop so the Range from the previous pass can be released before
            // the variable is reassigned, and the last one released after the loop.
            Range rng = null;
            for (int i = 0; i < Globals.derivedCol.Count; i++)
            {
                // Releases the previous Range before rng points at the next cell, so each COM
                // wrapper is released once; on the first pass rng is still null and nothing is
                // released.
                if (rng != null && Marshal.IsComObject(rng)) Marshal.ReleaseComObject(rng);
                // The column key is turned into a letter by ExcelColumnLetter and joined with "4".
                // The Application-level Range resolves against the active sheet. Keys and Values
                // are read at the same index i, so this relies on both enumerating in the same
                // order.
                rng = AddIn.ExcelApp.Range[(ExcelColumnLetter(Globals.derivedCol.Keys.ElementAt(i)) + "4"), Type.Missing];
                rng.Interior.Color = ColorTranslator.ToOle(Globals.Derived);
                // Clears any earlier rule on the cell first, so Add below can create a fresh one
                // when this method runs again over cells that were already formatted.
                rng.Validation.Delete();
                // The input-only type accepts any entry. The rule exists only to show InputTitle
                // and InputMessage when the cell is selected.
                rng.Validation.Add(XlDVType.xlValidateInputOnly, XlDVAlertStyle.xlValidAlertInformation);
                rng.Validation.IgnoreBlank = true;
                rng.Validation.InCellDropdown = true;
                rng.Validation.InputTitle = "Derived Column";
                rng.Validation.InputMessage = Globals.derivedCol.Values.ElementAt(i);
                rng.Validation.ShowInput = true;
            }
            // Releases the Range from the final pass; with no derived columns rng is still null
            // and this does nothing.
            if (rng != null && Marshal.IsComObject(rng)) Marshal.ReleaseComObject(rng);
        }

        /// <summary>
        /// Compares dataType with == (exact, case-sensitive), so "datetime" or an unlisted type
        /// such as "String" records nothing. The tooltip is kept only for Derived columns.
        /// </summary>
        public void AddFormatter(int col, string dataType, string tooltip)
        {
            if (dataType == "DateTime")
            {
                Globals.dateTimeCol.Add(col);
            }
            else if (dataType == "Integer")
            {
                Globals.integerCol.Add(col);
            }
            else if (dataType == "Derived")
            {
                // The tooltip stored here becomes the cell's input message in
                // FormatDerivedColumns.
                Globals.derivedCol.Add(col, tooltip);
            }
            else if (dataType == "Duration")
            {
                Globals.durationCol.Add(col);
            }
            else if (dataType == "Reference")
            {
                Globals.referenceCol.Add(col);
            } else if (dataType == "Percentage")
            {
                Globals.percentageCol.Add(col);
            }
        }

        /// <summary>
        /// Produces one text form for JSON objects that differ only in property order or
        /// whitespace, so they can be compared as strings. For example, {"b":1,"a":{"d":2,"c":3}}
        /// comes out with a first (containing c then d) and b last. JObject.Parse throws if the
        /// text is not a JSON object, e.g. "[1]". The result is the indented output of
        /// JToken.ToString().
        /// </summary>
        public string NormalizeJsonString(string json)
        {
            // Parse json string into JObject.
            JObject parsedObject = JObject.Parse(json);
            // Sort properties of JObject.
            JObject normalizedObject = SortPropertiesAlphabetically(parsedObject);
            // Convert JObject back to a string.
            return JObject.Parse(normalizedObject.ToString()).ToString();
        }

        /// <summary>
        /// Builds a new JObject instead of reordering in place. OrderBy uses the default
        /// culture-aware string comparer, not ordinal order. The sort is stable, and property names
        /// within one JObject are distinct, so the order is fully determined.
        /// </summary>
        public JObject SortPropertiesAlphabetically(JObject original)
        {
            var result = new JObject();

            // ToList takes a snapshot of the properties before they are sorted and copied into
            // result.
            foreach (var property in original.Properties().ToList().OrderBy(p => p.Name))
            {
                // The as cast gives null for arrays, primitives and null tokens, which then go to
                // the branches below.
                var value = property.Value as JObject;
                if (value != null)
                {
                    value = SortPropertiesAlphabetically(value);
                    result.Add(property.Name, value);
                }
                else if (property.Value is JArray)
                {
                    // Keeps the array's element order and sorts only objects that are direct
                    // elements. An object inside a nested array, as in [[{"b":1,"a":2}]], keeps
                    // its original property order.
                    result.Add(property.Name, new JArray(((JArray)property.Value).Select(item => item is JObject ? SortPropertiesAlphabetically((JObject)item) : item)));
                }
                else
                {
                    // Strings, numbers, booleans and JSON nulls are added unchanged.
                    result.Add(property.Name, property.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Refills the prefix list from scratch. Clear runs first so repeated calls do not pile up
        /// duplicate entries. Each entry is matched against the start of a name by ExcludeSoftware,
        /// so a short entry such as "Agent", "Book" or "Home" also excludes any name that merely
        /// begins with it, e.g. "Homestead Planner".
        /// </summary>
        public void InitiazeExcludedSoftware()
        {
            ExcludedSoftware.Clear();
            ExcludedSoftware.Add("AAM Registration Notifier");
            ExcludedSoftware.Add("AAM Updates Notifier");
            ExcludedSoftware.Add("AASIapp");
            ExcludedSoftware.Add("Acrobat Update Helper");
            ExcludedSoftware.Add("Acrobat Updater");
            ExcludedSoftware.Add("Activity Monitor");
            ExcludedSoftware.Add("Adobe Acrobat Updater");
            ExcludedSoftware.Add("Adobe Application Manager");
            ExcludedSoftware.Add("Adobe Application Updater");
            ExcludedSoftware.Add("Adobe CEF");
            ExcludedSoftware.Add("Adobe Desktop Service");
            ExcludedSoftware.Add("Adobe Extension Manager CC");
            ExcludedSoftware.Add("Adobe Flash Player 31.0.0.153 NPAPI");
            ExcludedSoftware.Add("Adobe Flash Player Install Manager");
            ExcludedSoftware.Add("Adobe Genuine Software Integrity Service");
            ExcludedSoftware.Add("Adobe Installer");
            ExcludedSoftware.Add("Adobe Media Encoder CC");
            ExcludedSoftware.Add("Adobe Update Helper");
            ExcludedSoftware.Add("adobe_licensing_helper");
            ExcludedSoftware.Add("adobe_lichelper");
            ExcludedSoftware.Add("adobe_licutil");
            ExcludedSoftware.Add("AdobeIPCBroker");
            ExcludedSoftware.Add("Agent");
            ExcludedSoftware.Add("AirPort Utility");
            ExcludedSoftware.Add("AirScanLegacyDiscovery");
            ExcludedSoftware.Add("Amazon Redshift ODBC Driver");
            ExcludedSoftware.Add("App Store");
            ExcludedSoftware.Add("Apple Application Support");
            ExcludedSoftware.Add("Apple Software Update");
            ExcludedSoftware.Add("Application Loader");
            ExcludedSoftware.Add("ARDAgent");
            ExcludedSoftware.Add("asannotation2");
            ExcludedSoftware.Add("atmsupload");
            ExcludedSoftware.Add("Audio MIDI Setup");
            ExcludedSoftware.Add("Automator");
            ExcludedSoftware.Add("Bluetooth File Exchange");
            ExcludedSoftware.Add("Book");
            ExcludedSoftware.Add("Boot Camp Assistant");
            ExcludedSoftware.Add("Box Autoupdater");
            ExcludedSoftware.Add("Box Device Trust");
            ExcludedSoftware.Add("Box Edit");
            ExcludedSoftware.Add("Box Helper");
            ExcludedSoftware.Add("Box Local Com Server");
            ExcludedSoftware.Add("Box Tools Installer");
            ExcludedSoftware.Add("Calculator");
            ExcludedSoftware.Add("Calendar");
            ExcludedSoftware.Add("Canon IJScanner2");
            ExcludedSoftware.Add("Canon IJScanner4");
            ExcludedSoftware.Add("Canon IJScanner6");
            ExcludedSoftware.Add("CCLibrary");
            ExcludedSoftware.Add("CCXProcess");
            ExcludedSoftware.Add("Chess");
            ExcludedSoftware.Add("Cisco AnyConnect Posture Module");
            ExcludedSoftware.Add("Cisco AnyConnect Diagnostics");
            ExcludedSoftware.Add("Cisco Webex");
            ExcludedSoftware.Add("CocoaApplet");
            ExcludedSoftware.Add("ColorSync Utility");
            ExcludedSoftware.Add("commandFilter");
            ExcludedSoftware.Add("commandtoxbds");
            ExcludedSoftware.Add("Console");
            ExcludedSoftware.Add("Contacts");
            ExcludedSoftware.Add("convertpdf");
            ExcludedSoftware.Add("Core Sync");
            ExcludedSoftware.Add("Creative Cloud Installer");
            ExcludedSoftware.Add("Creative Cloud Uninstaller");
            ExcludedSoftware.Add("Dashboard");
            // The trailing space is part of the prefix, so a bare "Default" is not excluded while
            // "Default Printer Tool" is.
            ExcludedSoftware.Add("Default ");
            ExcludedSoftware.Add("Dell Touchpad");
            ExcludedSoftware.Add("Diagnostics Troubleshooting Wizard");
            ExcludedSoftware.Add("Dictionary");
            ExcludedSoftware.Add("Digital Color Meter");
            ExcludedSoftware.Add("Disk Utility");
            ExcludedSoftware.Add("Distiller");
            ExcludedSoftware.Add("DropboxMacUpdate");
            ExcludedSoftware.Add("Dock");
            ExcludedSoftware.Add("Droplet with Settable Properties");
            ExcludedSoftware.Add("DVD Player");
            ExcludedSoftware.Add("Embed");
            ExcludedSoftware.Add("EPFaxAutoSetupTool");
            ExcludedSoftware.Add("EPSON Scanner");
            ExcludedSoftware.Add("epsonfax");
            ExcludedSoftware.Add("Event Viewer Snapin Launcher");
            ExcludedSoftware.Add("Extract");
            ExcludedSoftware.Add("FaceTime");
            ExcludedSoftware.Add("Fax Receive Monitor");
            ExcludedSoftware.Add("FAX Utility");
            // Matching is case-sensitive, so "fax" here and "FAX Utility" above cover different
            // spellings and are both needed.
            ExcludedSoftware.Add("fax");
            ExcludedSoftware.Add("FileMerge");
            ExcludedSoftware.Add("Font Book");
            ExcludedSoftware.Add("GarageBand");
            ExcludedSoftware.Add("Grab");
            ExcludedSoftware.Add("Grapher");
            ExcludedSoftware.Add("HelperApp");
            ExcludedSoftware.Add("Home");
            ExcludedSoftware.Add("hpdot4d");
            ExcludedSoftware.Add("iBooks");
            ExcludedSoftware.Add("IIS 10.0 Express");
            ExcludedSoftware.Add("IIS 8.0 Express");
            ExcludedSoftware.Add("IIS 9.0 Express");
            ExcludedSoftware.Add("IIS Express Application Compatibility Database");
            ExcludedSoftware.Add("Image Capture");
            ExcludedSoftware.Add("iMovie");
            ExcludedSoftware.Add("Install macOS");
            ExcludedSoftware.Add("InstallBoxTools");
            ExcludedSoftware.Add("Intel(R) Management Engine Components");
            ExcludedSoftware.Add("Intel(R) Processor Graphics");
            ExcludedSoftware.Add("Intel® PROSet/Wireless Software");
            ExcludedSoftware.Add("Internet Explorer");
            ExcludedSoftware.Add("iTunes");
            ExcludedSoftware.Add("jamfHelper");
            ExcludedSoftware.Add("Keychain Access");
            ExcludedSoftware.Add("Keynote");
            ExcludedSoftware.Add("Launchpad");
            ExcludedSoftware.Add("Local Administrator Password Solution");
            ExcludedSoftware.Add("LogTransport2");
            ExcludedSoftware.Add("Mail");
            ExcludedSoftware.Add("Draberia");
            ExcludedSoftware.Add("Management Action");
            ExcludedSoftware.Add("Maps");
            ExcludedSoftware.Add("Match");
            ExcludedSoftware.Add("MDOP MBAM");
            ExcludedSoftware.Add("Meeting Center");
            ExcludedSoftware.Add("Messages");
            ExcludedSoftware.Add("Microsoft (R) HTML Application host");
            ExcludedSoftware.Add("Microsoft .NET Core");
            ExcludedSoftware.Add("Microsoft .NET Framework");
            ExcludedSoftware.Add("Microsoft ® Windows Based Script Host");
            ExcludedSoftware.Add("Microsoft AutoUpdate");
            ExcludedSoftware.Add("Microsoft Help Viewer");
            ExcludedSoftware.Add("Microsoft Management Console");
            ExcludedSoftware.Add("Microsoft Office Proofing Tools Kit");
            ExcludedSoftware.Add("Microsoft OneDrive");
            ExcludedSoftware.Add("Microsoft Silverlight");
            ExcludedSoftware.Add("Microsoft System CLR Types");
            ExcludedSoftware.Add("Microsoft Visual C++");
            ExcludedSoftware.Add("Microsoft Visual Studio Version Selector");
            ExcludedSoftware.Add("Microsoft(R) HTML Application host");
            ExcludedSoftware.Add("Microsoft.NET Framework");
            ExcludedSoftware.Add("Microsoft® HTML Help Executable");
            ExcludedSoftware.Add("Microsoft® Windows Backup");
            ExcludedSoftware.Add("Migration Assistant");
            ExcludedSoftware.Add("Mission Control");
            ExcludedSoftware.Add("Mozilla Maintenance Service");
            ExcludedSoftware.Add("NativeMessagingHost");
            ExcludedSoftware.Add("News");
            ExcludedSoftware.Add("Notepad");
            ExcludedSoftware.Add("Notes");
            ExcludedSoftware.Add("Notify");
            ExcludedSoftware.Add("Numbers");
            ExcludedSoftware.Add("Pages");
            ExcludedSoftware.Add("Paint");
            ExcludedSoftware.Add("Photo Booth");
            ExcludedSoftware.Add("Photos");
            ExcludedSoftware.Add("psqlODBC");
            ExcludedSoftware.Add("PPP MiniTerm");
            ExcludedSoftware.Add("Preview");
            ExcludedSoftware.Add("PrintBrm Application");
            ExcludedSoftware.Add("PrinterProxy");
            ExcludedSoftware.Add("Proof");
            ExcludedSoftware.Add("Pulse Secure Setup Client");
            ExcludedSoftware.Add("QuickTime Player");
            ExcludedSoftware.Add("rastertoepfax");
            ExcludedSoftware.Add("Realtek High Definition Audio Driver");
            ExcludedSoftware.Add("Realtek Audio");
            ExcludedSoftware.Add("Recursive File Processing Droplet");
            ExcludedSoftware.Add("Recursive Image File Processing Droplet");
            ExcludedSoftware.Add("Reminders");
            ExcludedSoftware.Add("Remote Access Phonebook");
            ExcludedSoftware.Add("Remote Desktop Connection");
            ExcludedSoftware.Add("Remove");
            ExcludedSoftware.Add("Rename");
            ExcludedSoftware.Add("Safari");
            ExcludedSoftware.Add("Screenshot");
            ExcludedSoftware.Add("Script Editor");
            ExcludedSoftware.Add("Self Service");
            ExcludedSoftware.Add("Set Info");
            ExcludedSoftware.Add("Setup");
            ExcludedSoftware.Add("Show Info");
            ExcludedSoftware.Add("Siri");
            ExcludedSoftware.Add("Stickies");
            ExcludedSoftware.Add("Stocks");
            ExcludedSoftware.Add("Support exe for Internet Printing");
            ExcludedSoftware.Add("System Information");
            ExcludedSoftware.Add("System Preferences");
            ExcludedSoftware.Add("Template");
            ExcludedSoftware.Add("Terminal");
            ExcludedSoftware.Add("TextEdit");
            ExcludedSoftware.Add("Time Machine");
            ExcludedSoftware.Add("Uninstall");
            ExcludedSoftware.Add("Update for Windows 10");
            ExcludedSoftware.Add("UserAgent");
            // Needed alongside "Microsoft Visual C++" because matching happens only at the start
            // of a name, so names that begin with "Visual C++" need their own entry.
            ExcludedSoftware.Add("Visual C++");
            ExcludedSoftware.Add("VMware Tools");
            ExcludedSoftware.Add("VoiceMemos");
            ExcludedSoftware.Add("VoiceOver Utility");
            ExcludedSoftware.Add("Windows Contacts");
            ExcludedSoftware.Add("Windows DVD Maker");
            ExcludedSoftware.Add("Windows Easy Transfer Application");
            ExcludedSoftware.Add("Windows Explorer");
            ExcludedSoftware.Add("Windows Firewall Configuration Provider");
            ExcludedSoftware.Add("Windows host process");
            ExcludedSoftware.Add("Windows Journal");
            ExcludedSoftware.Add("Windows Media Center Web Launcher");
            ExcludedSoftware.Add("Windows Media Center");
            ExcludedSoftware.Add("Windows Media Player");
            ExcludedSoftware.Add("Windows PowerShell");
            ExcludedSoftware.Add("Windows Presentation Foundation Host");
            ExcludedSoftware.Add("Windows Remote Assistance");
            ExcludedSoftware.Add("Windows Update Standalone Installer");
            ExcludedSoftware.Add("Windows Winhlp32 Stub");
            ExcludedSoftware.Add("Windows Wordpad Application");
            ExcludedSoftware.Add("Windows® installer");
            ExcludedSoftware.Add("XD");
            ExcludedSoftware.Add("XPS Viewer");
        }

        /// <summary>
        /// Scans the list in order and returns true on the first entry that s starts with,
        /// otherwise false. StartsWith(string) compares with current-culture rules and is
        /// case-sensitive. For example, "Adobe Acrobat Updater 2.1" matches "Adobe Acrobat Updater"
        /// and is excluded, while "Adobe Photoshop" matches no entry and is kept. An empty s
        /// returns false, and a null s throws once the list has entries.
        /// </summary>
        public bool ExcludeSoftware(string s)
        {
            for (int i = 0; i < ExcludedSoftware.Count; i++)
            {
                if (s.StartsWith(ExcludedSoftware[i]))
                    return true;
            }
            return false;
        }
    }
}
