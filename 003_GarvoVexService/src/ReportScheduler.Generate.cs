/*
 * Fills two HTML templates from the assembly's folder, a full report and a shorter email body, by
 * replacing $Name$ tokens and HTML comment markers with account details, endpoint counts, prepared
 * tables and chart values that the class already holds. Threshold pairs (red and yellow) grade
 * each indicator; each breach appends a coloured block to KPITableMessage and raises
 * NumberOfKPIWarnings, and some breaches also pick a CSS class in the email. The filled report and
 * email are written to a reports subfolder of UserDocumentFolder, optionally converted to PDF by
 * an external process, then SendEmail runs and an analytics event is recorded. All steps share the
 * class's fields, so the order of calls in Generate matters.
 */
using Common.Logging;
using DraberiaExcelAddin;
using ElriLin;
using Newtonsoft.Json;
using NReco.PivotData;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace GarvoVex.Service
{
    internal partial class ReportScheduler
    {
        /// <summary>
        /// Builds, saves and sends one scheduled report run. It reads the figures and HTML
        /// fragments that other parts of the class have prepared; it does not collect them itself.
        /// Any exception is caught, logged and not rethrown, so callers see a normal return even
        /// when nothing was written or sent.
        /// </summary>
        public void Generate()
        {
            // A single try covers the whole run. A failure at any step stops all later ones, so
            // files written so far are kept and PDF, email and analytics are skipped.
            try
            {                

                // Both warning accumulators are reset on every call. Without the reset, blocks and
                // counts from an earlier run on the same instance would carry into this report and
                // into the fewer-than-4 test further down.
                NumberOfKPIWarnings = 0;
                KPITableMessage = new StringBuilder();
                Assembly asm = Assembly.GetExecutingAssembly();
                string basePath = asm.CodeBase;
                basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
                // A second-resolution stamp keeps file names unique and sortable. Two runs for the
                // same account within the same second produce the same names, and
                // File.WriteAllText overwrites the earlier files.
                string fileDate = DateTime.Now.ToString("yyyyMMdd_HHmmss");

                Log.Trace("Report path: " + UserDocumentFolder);

                // CreateDirectory does nothing if the folder already exists, so it is safe to call
                // on every run. It must come before the report and email files are written into
                // that folder.
                Directory.CreateDirectory(Path.Combine(UserDocumentFolder, "Malwarebytes Reports"));
                // email_file is a class field, not a local, so the email template URI stays
                // visible to other members after this call.
                email_file = basePath + @"/email_schedule.html";
                string htmlTemplate = basePath + @"/MBExecReport.html";
               
                // The report and email file names differ only by the "mwb_email_" prefix, and they
                // share the same account and timestamp so the two files from one run pair up.
                // Because AccountName is put straight into the file name, any character that is
                // not allowed in a path makes Path.Combine or the write fail, and the catch block
                // handles that.
                string newReport = Path.Combine(UserDocumentFolder, "Malwarebytes Reports", "mwb_" + AccountName + "_" + fileDate + ".html");
                string newEmailFile = Path.Combine(UserDocumentFolder, "Malwarebytes Reports", "mwb_email_" + AccountName + "_" + fileDate + ".html");

                Log.Trace("User document folder: " + newReport);

                Uri fileUri = new System.Uri(htmlTemplate);
                string htmlTemplateFile = fileUri.LocalPath;

                fileUri = new System.Uri(email_file);
                string emailTemplateFile = fileUri.LocalPath;

                fileUri = new System.Uri(newReport);
                string newHTMLreport = fileUri.LocalPath;

                fileUri = new System.Uri(newEmailFile);
                string newEmailHTML = fileUri.LocalPath;

                fileUri = new System.Uri(basePath);
                string basePathLocalPath = fileUri.LocalPath;

                // email_local_file keeps the path of the filled email file, so other members can
                // find it once this method has saved it.
                email_local_file = newEmailHTML;

                // The templates are read in full into StringBuilders. StringBuilder.Replace
                // changes the builder in place and returns the same instance, so each "x =
                // x.Replace(...)" below is a mutation and not a copy. A missing template throws
                // here, and nothing else in the run happens.
                report = new StringBuilder(File.ReadAllText(htmlTemplateFile));
                emailFile = new StringBuilder(File.ReadAllText(emailTemplateFile));
                // StringBuilder.Replace swaps every occurrence of a token, so a token may appear
                // in the template as often as needed. A token that is missing from the template is
                // simply skipped and causes no error.
                report = report.Replace("$Account$", AccountName);
                report = report.Replace("$Group$", GroupName);
                report = report.Replace("$LicensedProduct$", LicensedProduct);
                report = report.Replace("$ReportPeriod$", ReportPeriod);
                report = report.Replace("$StartDate$", StartDateString);
                report = report.Replace("$EndDate$", EndDateString);
                // $AI$ and $InstalledEndpoints$ both use Machines.Count. $AI$ is formatted with
                // group separators, so 1234 becomes "1,234" in an en-US culture, while
                // $InstalledEndpoints$ is the plain number "1234".
                report = report.Replace("$AI$", string.Format("{0:n0}", Machines.Count));
                report = report.Replace("$InstalledEndpoints$", Machines.Count.ToString());

                // The "f" format gives the full date and a short time in the current culture.
                // Globals.UTC decides whether UTC or local time is used. Globals.Timezone is
                // appended as-is in both cases, so it must match that choice.
                report = report.Replace("$ReportTimestamp$", (Globals.UTC) ? DateTime.UtcNow.ToString("f") + Globals.Timezone : DateTime.Now.ToString("f") + Globals.Timezone);
                // The $ReportUser$ token is replaced in both branches. When ShowUser is off it
                // becomes an empty string, so the literal token never shows in the output.
                if (ShowUser) report = report.Replace("$ReportUser$", UserName);
                else report = report.Replace("$ReportUser$", "");

                // ------------------------------------------------------------
                // Start fill email table 

                string reportName = "<tr><td width=\"25%\"><p>Report Name:</p></td><td width=\"75%\"><p>" + ReportName + "</p></td></tr>";
                // These rows are ready-made table rows that go in place of HTML comment markers in
                // the email template, so a row only appears where the template has that marker.
                string reportDuration = "<tr><td><p>Duration:</p></td><td><p>" + ReportDuration + "</p></td></tr>";
                string reportNextRun = "<tr><td><p>Next Run:</p></td><td><p>" + NextRun + "</p></td></tr>";
                string reportUser = "<tr><td><p>User:</p></td><td><p>" + UserName + "</p></td></tr>";
                // The report name row is always inserted. The user row below is inserted only when
                // ShowUser is set; otherwise the "<!-- report_user -->" comment stays in the email
                // and renders as nothing.
                emailFile = emailFile.Replace("<!-- report_name -->", reportName);

                emailFile = emailFile.Replace("$Account$", AccountName);

                // When ShowUser is false the marker is left alone, so the email shows no User row.
                if (ShowUser) emailFile = emailFile.Replace("<!-- report_user -->", reportUser);

                emailFile = emailFile.Replace("$Endpoint$", TotalEndpoints.ToString("N0"));
                emailFile = emailFile.Replace("$Group$", GroupName);
                emailFile = emailFile.Replace("$ReportPeriod$", ReportPeriod);
                emailFile = emailFile.Replace("$StartDate$", StartDateString);
                emailFile = emailFile.Replace("$EndDate$", EndDateString);
                emailFile = emailFile.Replace("<!-- duration -->", reportDuration);
                emailFile = emailFile.Replace("<!-- next_run -->", reportNextRun);
                // An empty fragment means there is nothing to show, so a short sentence takes its
                // place. A non-empty fragment has its "newspaper-a" class swapped for
                // "kpidetection", so the same table gets different styling inside the email.
                emailFile = emailFile.Replace("$ThreatSummary$", (ThreatCategories == "") ? "There are no detections for this period." : ThreatCategories.Replace("newspaper-a", "kpidetection"));
                emailFile = emailFile.Replace("$TopDetections$", (InfectedFiles == "") ? "There are no detections for this period." : InfectedFiles.Replace("newspaper-a", "kpidetection"));
                emailFile = emailFile.Replace("$EndpointSummary$", (HealthStatus == "") ? "There are no endpoints identified for the report." : HealthStatus.Replace("newspaper-a", "kpidetection"));
                // BuildStatusActionTable is called here for the email and again later for the
                // report. The email copy gets the same class swap as the fragments above; the
                // report copy is used as returned.
                emailFile = emailFile.Replace("$EndpointActions$", BuildStatusActionTable().Replace("newspaper-a", "kpidetection"));
                emailFile = emailFile.Replace("$AI$", string.Format("{0:n0}", Machines.Count));
                emailFile = emailFile.Replace("$PA$", ActiveAgents.ToString());
                // The "#" tokens carry an absolute count shown in front of the percentage, for
                // example 57 becomes "57 / ". A zero count gives an empty string, so only the
                // percentage shows.
                emailFile = emailFile.Replace("$PA#$", (ActiveAgentsCount == 0) ? "" : string.Format("{0:n0}", ActiveAgentsCount) + " / ");
                emailFile = emailFile.Replace("$SN$", EndpointScanNeeded.ToString());
                emailFile = emailFile.Replace("$RR$", EndpointRemediationRequired.ToString());
                emailFile = emailFile.Replace("$RB$", EndpointRebootRequired.ToString());
                emailFile = emailFile.Replace("$SN#$", (EndpointScanNeededCount == 0) ? "" : string.Format("{0:n0}", EndpointScanNeededCount) + " / ");
                emailFile = emailFile.Replace("$RR#$", (EndpointRemediationRequiredCount == 0) ? "" : string.Format("{0:n0}", EndpointRemediationRequiredCount) + " / ");
                emailFile = emailFile.Replace("$RB#$", (EndpointRebootRequiredCount == 0) ? "" : string.Format("{0:n0}", EndpointRebootRequiredCount) + " / ");

                // HTML report
                report = report.Replace("$PA$", ActiveAgents.ToString());
                // Only the report gets $PA$ and $PA#$ here. The email received the same values a
                // few lines above, and its colour class is chosen by the threshold test that
                // follows.
                report = report.Replace("$PA#$", (ActiveAgentsCount == 0) ? "" : string.Format("{0:n0}", ActiveAgentsCount) + " / ");

                // Active agents KPI indicators 
                if (ActiveAgents < KPIAARed)
                {
                    //send email in red
                    MsgActiveEndpoints = MsgActiveEndpoints.Replace("$XDays$", ConfigActiveHours.ToString());

                    // Each KPI block is a fresh copy of KPITableTemplate with four tokens filled:
                    // colour, icon class, headline and message. It is then appended to
                    // KPITableMessage, and later the whole set is placed at $KPIMessageTables$.
                    // For active endpoints a lower value is worse, so the red test uses '<' and is
                    // checked before yellow. With red 50 and yellow 80, a value of 65 takes the
                    // yellow branch.
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Active endpoints below " + KPIAARed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgActiveEndpoints);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;

                    // Only the email gets a colour class for active endpoints. A red or yellow
                    // breach also adds a warning block to the report, while the green branch adds
                    // no block.
                    emailFile = emailFile.Replace("$activeagents$", "MwbRed LargeText");
                }
                else if (ActiveAgents < KPIAAYellow)
                {
                    //send email in yellow
                    MsgActiveEndpoints = MsgActiveEndpoints.Replace("$XDays$", ConfigActiveHours.ToString());

                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Active endpoints less than " + KPIAAYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgActiveEndpoints);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;

                    emailFile = emailFile.Replace("$activeagents$", "MwbYellow LargeText");
                }
                else
                {
                    emailFile = emailFile.Replace("$activeagents$", "MwbGreen LargeText");
                }

                // Protected endpoint figures always go into the report. The grading and the
                // endpoint sections below depend on EnableAgentInfo.
                report = report.Replace("$PE$", ProtectedAgents.ToString());
                report = report.Replace("$PE#$", (ProtectedAgentsCount == 0) ? "" : string.Format("{0:n0}", ProtectedAgentsCount) + " / ");

                // With EnableAgentInfo set, protected endpoints are graded like active endpoints,
                // where below the threshold is worse, but no email colour class is set. The
                // endpoint sections are shown, and the Windows and macOS tables each show only
                // when that platform is present. Without it, all four display tokens become "none"
                // and no protected-endpoint warning can be raised.
                if (EnableAgentInfo)
                {
                    if (ProtectedAgents < KPIPARed)
                    {
                        //send KPI email in red
                        string buildTable = KPITableTemplate;
                        buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                        buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                        buildTable = buildTable.Replace("$KPIItem$", "Protected endpoints below " + KPIPARed.ToString() + "%");
                        buildTable = buildTable.Replace("$KPIItemMessage$", MsgProtectedEndpoints);
                        KPITableMessage.Append(buildTable);
                        NumberOfKPIWarnings++;
                    }
                    else if (ProtectedAgents < KPIPAYellow)
                    {
                        //send KPI email in yellow
                        string buildTable = KPITableTemplate;
                        buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                        buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                        buildTable = buildTable.Replace("$KPIItem$", "Protected endpoints less than " + KPIPAYellow.ToString() + "%");
                        buildTable = buildTable.Replace("$KPIItemMessage$", MsgProtectedEndpoints);
                        KPITableMessage.Append(buildTable);
                        NumberOfKPIWarnings++;
                    }
                    // These display tokens hold CSS display values ("table", "table-row" or
                    // "none"), so the template can hide whole sections without the code removing
                    // any markup.
                    report = report.Replace("$ShowEndpointInfo$", "table");
                    report = report.Replace("$ShowEndpointInfoRow$", "table-row");
                    if (WindowsEndpoints)
                    {
                        report = report.Replace("$ShowWindowsEndpoint$", "table");
                    }
                    else
                    {
                        report = report.Replace("$ShowWindowsEndpoint$", "none");
                    }
                    if (MacEndpoints)
                    {
                        report = report.Replace("$ShowMacEndpoint$", "table");
                    }
                    else
                    {
                        report = report.Replace("$ShowMacEndpoint$", "none");
                    }
                }
                else
                {
                    // When EnableAgentInfo is off, every endpoint-detail token is set to "none".
                    // None of them can stay as a raw token, which would not be a valid display
                    // value.
                    report = report.Replace("$ShowEndpointInfo$", "none");
                    report = report.Replace("$ShowEndpointInfoRow$", "none");
                    report = report.Replace("$ShowWindowsEndpoint$", "none");
                    report = report.Replace("$ShowMacEndpoint$", "none");
                }

                // License information
                double licenseUsedPc = ((100 * LicenseUsed) / (double)LicensedSeats);
                // The percentage string starts at "0", so when no licence data was found the later
                // threshold tests compare 0, and with non-negative thresholds no licence-usage
                // warning is raised. Because LicensedSeats is cast to double, zero seats gives
                // Infinity or NaN rather than an exception.
                string licenseUsedPcString = "0";
                if (FoundLicenseInfo)
                {
                    // Values below 1% keep one decimal so a small but nonzero use does not read as
                    // 0. For example, 3 of 400 seats gives 0.75, which rounds to 0.8. Larger
                    // values round to whole numbers with midpoints away from zero, so 250 of 400
                    // seats gives 62.5, which becomes 63.
                    if (licenseUsedPc < 1) licenseUsedPcString = Math.Round(licenseUsedPc, 1, MidpointRounding.AwayFromZero).ToString();
                    else licenseUsedPcString = Math.Round(licenseUsedPc, MidpointRounding.AwayFromZero).ToString();
                }
                // The licence row is shown only for the "All" group. A single group's view does
                // not get account-wide licence figures, and the licence KPIs below use the same
                // condition.
                if (FoundLicenseInfo && GroupName == "All")
                {
                    report = report.Replace("$ShowLicense$", "table-row");
                }
                else
                {
                    report = report.Replace("$ShowLicense$", "none");
                }
                // Zero seats or zero used gives an empty string rather than "0", which keeps the
                // "used / total" layout free of meaningless zeros.
                report = report.Replace("$TotalLicense$", (LicensedSeats == 0) ? "" : string.Format("{0:n0}", LicensedSeats));
                report = report.Replace("$LU#$", (LicenseUsed == 0) ? "" : string.Format("{0:n0}", LicenseUsed) + " / ");
                // $LU$ is formatted straight from the unrounded double with "N0", while the KPI
                // test and message use licenseUsedPcString. Both values come from the same
                // licenseUsedPc.
                report = report.Replace("$LU$", licenseUsedPc.ToString("N0"));
                report = report.Replace("$ExpireDays$", LicenseExpirationDays.ToString());
                // The rounded string is parsed back to a double for the comparison. ToString and
                // Parse both use the current culture, so a decimal comma written above parses
                // correctly here. Here higher is worse, so the red test uses '>'. With red 95 and
                // yellow 85, a value of 90 gives a yellow block.
                if (double.Parse(licenseUsedPcString) > KPILURed && GroupName == "All")
                {
                    //send KPI email in red
                    MsgLicensesUsed = MsgLicensesUsed.Replace("$PcLicenseUsed$", licenseUsedPcString);
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Licenses used over " + KPILURed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgLicensesUsed);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                }
                else if (double.Parse(licenseUsedPcString) > KPILUYellow && GroupName == "All")
                {
                    //send KPI email in yellow
                    MsgLicensesUsed = MsgLicensesUsed.Replace("$PcLicenseUsed$", licenseUsedPcString);
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Licenses used more than " + KPILUYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgLicensesUsed);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                }
                // For expiry fewer days is worse, so the red test uses '<'. With red 15 and yellow
                // 30, 20 days remaining gives a yellow block and 10 days gives a red one. Like
                // licence usage, this applies only to the "All" group.
                if (LicenseExpirationDays < KPILERed && GroupName == "All")
                {
                    //send KPI email in red
                    MsgLicenseExpire = MsgLicenseExpire.Replace("$ExpireInDays$", LicenseExpirationDays.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "License expiring in less than " + KPILERed.ToString() + " days");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgLicenseExpire);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                }
                else if (LicenseExpirationDays < KPILEYellow && GroupName == "All")
                {
                    //send KPI email in yellow
                    MsgLicenseExpire = MsgLicenseExpire.Replace("$ExpireInDays$", LicenseExpirationDays.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "License expiring soon in less than " + KPILEYellow.ToString() + " days");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgLicenseExpire);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                }

                // End of license information

                // Actions summary
                report = report.Replace("$SN$", EndpointScanNeeded.ToString());
                // The five action counters fill both a percentage token and a "#" count token. The
                // count token uses the same "N / " or empty rule as the active-agent figures.
                report = report.Replace("$RR$", EndpointRemediationRequired.ToString());
                report = report.Replace("$RB$", EndpointRebootRequired.ToString());
                report = report.Replace("$SA$", EndpointSuspiciousActivity.ToString());
                report = report.Replace("$IQ$", EndpointIsolated.ToString());
                report = report.Replace("$SN#$", (EndpointScanNeededCount == 0) ? "" : string.Format("{0:n0}", EndpointScanNeededCount) + " / ");
                report = report.Replace("$RR#$", (EndpointRemediationRequiredCount == 0) ? "" : string.Format("{0:n0}", EndpointRemediationRequiredCount) + " / ");
                report = report.Replace("$RB#$", (EndpointRebootRequiredCount == 0) ? "" : string.Format("{0:n0}", EndpointRebootRequiredCount) + " / ");
                report = report.Replace("$SA#$", (EndpointSuspiciousActivityCount == 0) ? "" : string.Format("{0:n0}", EndpointSuspiciousActivityCount) + " / ");
                report = report.Replace("$IQ#$", (EndpointIsolatedCount == 0) ? "" : string.Format("{0:n0}", EndpointIsolatedCount) + " / ");

                // Scan needed KPI indicators
                if (EndpointScanNeeded > KPISNRed)
                {
                    //send KPI email in red
                    MsgScanNeeded = MsgScanNeeded.Replace("$ScanNeeded$", EndpointScanNeeded.ToString());
                    // For scan-needed and the action counters that follow, higher is worse, so the
                    // tests use '>'. A value exactly equal to a threshold does not trigger it:
                    // with yellow 10, a value of 10 is green and 11 is yellow.
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Scan needed endpoints over " + KPISNRed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgScanNeeded);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;

                    emailFile = emailFile.Replace("$scanneeded$", "MwbRed LargeText");
                }
                else if (EndpointScanNeeded > KPISNYellow)
                {
                    //send KPI email in yellow
                    MsgScanNeeded = MsgScanNeeded.Replace("$ScanNeeded$", EndpointScanNeeded.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Scan needed endpoints more than " + KPISNYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgScanNeeded);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;

                    emailFile = emailFile.Replace("$scanneeded$", "MwbYellow LargeText");
                }
                else
                {
                    emailFile = emailFile.Replace("$scanneeded$", "MwbGreen LargeText");
                }


                // Remediation required KPI indicators
                if (EndpointRemediationRequired > KPIRRRed)
                {
                    // Remediation-required follows the same red-then-yellow '>' grading as
                    // scan-needed. It adds a report block and also sets its own email colour
                    // class.
                    MsgRemediationRequired = MsgRemediationRequired.Replace("$RemediationRequired$", EndpointRemediationRequired.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Remediation required endpoints over " + KPIRRRed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgRemediationRequired);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                    emailFile = emailFile.Replace("$remediationrequired$", "MwbRed LargeText");
                }
                else if (EndpointRemediationRequired > KPIRRYellow)
                {
                    MsgRemediationRequired = MsgRemediationRequired.Replace("$RemediationRequired$", EndpointRemediationRequired.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Remediation required endpoints more than " + KPIRRYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgRemediationRequired);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                    emailFile = emailFile.Replace("$remediationrequired$", "MwbYellow LargeText");
                }
                else
                {
                    emailFile = emailFile.Replace("$remediationrequired$", "MwbGreen LargeText");
                }

                // Reboot required KPI indicators
                if (EndpointRebootRequired > KPIBRRed)
                {
                    // Reboot-required uses the same grading pattern. The result colours the
                    // email's reboot figure through the $rebootrequired$ class token.
                    MsgRebootRequired = MsgRebootRequired.Replace("$RebootRequired$", EndpointRebootRequired.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Reboot Required endpoints over " + KPIBRRed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgRebootRequired);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                    emailFile = emailFile.Replace("$rebootrequired$", "MwbRed LargeText");
                }
                else if (EndpointRebootRequired > KPIBRYellow)
                {
                    MsgRebootRequired = MsgRebootRequired.Replace("$RebootRequired$", EndpointRebootRequired.ToString());
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Reboot Required endpoints more than " + KPIBRYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgRebootRequired);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                    emailFile = emailFile.Replace("$rebootrequired$", "MwbYellow LargeText");
                }
                else
                {
                    emailFile = emailFile.Replace("$rebootrequired$", "MwbGreen LargeText");
                }

                // Suspicious Activities KPI indicators
                if (EPREnabled)
                {
                    // Suspicious activity is shown and graded only when EPREnabled is set. When it
                    // is off, the row is hidden and no warning can come from this counter. The
                    // email gets no class token for this counter.
                    report = report.Replace("$ShowSuspiciousActivityRow$", "table-row");

                    // EPREnabled is set at this point. Red is checked first with '>', so a value
                    // above both thresholds produces one red block, never a red and a yellow one.
                    if (EndpointSuspiciousActivity > KPISARed)
                    {
                        string buildTable = KPITableTemplate;
                        buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                        buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                        buildTable = buildTable.Replace("$KPIItem$", "Endpoints with suspicious activites over " + KPISARed.ToString() + "%");
                        buildTable = buildTable.Replace("$KPIItemMessage$", MsgSuspiciousActivities);
                        KPITableMessage.Append(buildTable);
                        NumberOfKPIWarnings++;
                    }
                    else if (EndpointSuspiciousActivity > KPISAYellow)
                    {
                        string buildTable = KPITableTemplate;
                        buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                        buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                        buildTable = buildTable.Replace("$KPIItem$", "Endpoints with suspicious activites more than " + KPISAYellow.ToString() + "%");
                        buildTable = buildTable.Replace("$KPIItemMessage$", MsgSuspiciousActivities);
                        KPITableMessage.Append(buildTable);
                        NumberOfKPIWarnings++;
                    }
                }
                else
                {
                    report = report.Replace("$ShowSuspiciousActivityRow$", "none");
                }

                // Isolated KPI indicators
                if (EndpointIsolated > KPIIQRed)
                {
                    //send KPI email in red
                    string buildTable = KPITableTemplate;
                    // The isolated counter is always graded, whatever EPREnabled says. It adds
                    // report blocks only and no email class.
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Red");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "RedIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Isolated (quarantined) endpoints over " + KPIIQRed.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgIsolated);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;
                }
                else if (EndpointIsolated > KPIIQYellow)
                {
                    //send email in yellow
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Yellow");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "YellowIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Isolated (quarantined) endpoints more than " + KPIIQYellow.ToString() + "%");
                    buildTable = buildTable.Replace("$KPIItemMessage$", MsgIsolated);
                    KPITableMessage.Append(buildTable);
                    NumberOfKPIWarnings++;

                }

                // The most-at-risk names are substituted as they are. Dots in the user and
                // endpoint names are turned into spaces, so a name such as first.last shows as
                // "first last".
                report = report.Replace("$MG$", MostAtRiskGroup);
                // Only the user and endpoint names get the dot replacement; the group name is
                // inserted unchanged.
                report = report.Replace("$MU$", MostAtRiskUser.Replace(".", " "));
                report = report.Replace("$ME$", MostAtRiskEndpoint.Replace(".", " "));

                // Each report section uses a table fragment plus Label and Value tokens. These
                // strings come from other members of the class, and empty ones are inserted as
                // empty.
                report = report.Replace("$TABLE-ACTIONSTATUS$", BuildStatusActionTable());
                report = report.Replace("$ActionStatusLabel$", ActionStatusLabel);
                report = report.Replace("$ActionStatusValue$", ActionStatusValue);

                report = report.Replace("$TABLE-HEALTHSTATUS$", HealthStatus);
                report = report.Replace("$HealthStatusLabel$", HealthStatusLabel);
                report = report.Replace("$HealthStatusValue$", HealthStatusValue);
                report = report.Replace("$HealthStatusLabelValue$", HealthStatusLabelValue);

                report = report.Replace("$TABLE-PROTECTIONSTATUS$", ProtectionStatus);
                report = report.Replace("$ProtectionStatusLabel$", ProtectionStatusLabel);
                report = report.Replace("$ProtectionStatusValue$", ProtectionStatusValue);
                report = report.Replace("$ProtectionStatusLabelValue$", ProtectionStatusLabelValue);

                // The platform-specific tables fall back to a "There are no Windows/macOS
                // endpoints." sentence when their fragment is empty, so the section does not
                // render blank.
                report = report.Replace("$TABLE-UpdatePackageVersionWindows$", (UpdatePackageVersionWindows == "") ? "There are no Windows endpoints." : UpdatePackageVersionWindows);
                report = report.Replace("$UpdatePackageVersionWindowsLabel$", UpdatePackageVersionWindowsLabel);
                report = report.Replace("$UpdatePackageVersionWindowsColorLabel$", UpdatePackageVersionWindowsColorLabel);
                report = report.Replace("$UpdatePackageVersionWindowsValue$", UpdatePackageVersionWindowsValue);

                report = report.Replace("$TABLE-ComponentPackageVersionWindows$", (ComponentPackageVersionWindows == "") ? "There are no Windows endpoints." : ComponentPackageVersionWindows);
                report = report.Replace("$ComponentPackageVersionWindowsLabel$", ComponentPackageVersionWindowsLabel);
                report = report.Replace("$ComponentPackageVersionWindowsColorLabel$", ComponentPackageVersionWindowsColorLabel);
                report = report.Replace("$ComponentPackageVersionWindowsValue$", ComponentPackageVersionWindowsValue);

                report = report.Replace("$TABLE-UpdatePackageVersionMac$", (UpdatePackageVersionMac == "") ? "There are no macOS endpoints." : UpdatePackageVersionMac);
                report = report.Replace("$UpdatePackageVersionMacLabel$", UpdatePackageVersionMacLabel);
                report = report.Replace("$UpdatePackageVersionMacColorLabel$", UpdatePackageVersionMacColorLabel);
                report = report.Replace("$UpdatePackageVersionMacValue$", UpdatePackageVersionMacValue);

                report = report.Replace("$TABLE-ComponentPackageVersionMac$", (ComponentPackageVersionMac == "") ? "There are no macOS endpoints." : ComponentPackageVersionMac);
                report = report.Replace("$ComponentPackageVersionMacLabel$", ComponentPackageVersionMacLabel);
                report = report.Replace("$ComponentPackageVersionMacColorLabel$", ComponentPackageVersionMacColorLabel);
                report = report.Replace("$ComponentPackageVersionMacValue$", ComponentPackageVersionMacValue);

                report = report.Replace("$TABLE-THREATDATA$", ThreatData);
                report = report.Replace("$ThreatDataLabel$", ThreatDataLabel);
                report = report.Replace("$ThreatDataValue$", ThreatDataValue);
                report = report.Replace("$TABLE-THREATCATEGORIES$", ThreatCategories);
                report = report.Replace("$ThreatCategoriesLabel$", ThreatCategoriesLabel);
                report = report.Replace("$ThreatCategoriesValue$", ThreatCategoriesValue);
                report = report.Replace("$TABLE-INFECTEDFILES$", InfectedFiles);
                report = report.Replace("$InfectedFilesLabel$", InfectedFilesLabel);
                report = report.Replace("$InfectedFilesValue$", InfectedFilesValue);

                report = report.Replace("$TABLE-MOSTATRISKGROUPS$", MostAtRiskGroups);
                report = report.Replace("$MostAtRiskGroupsLabel$", MostAtRiskGroupsLabel);
                report = report.Replace("$MostAtRiskGroupsValue$", MostAtRiskGroupsValue);
                report = report.Replace("$TABLE-MOSTATRISKENDPOINTS$", MostAtRiskEndpoints);
                report = report.Replace("$MostAtRiskEndpointsLabel$", MostAtRiskEndpointsLabel);
                report = report.Replace("$MostAtRiskEndpointsValue$", MostAtRiskEndpointsValue);

                report = report.Replace("$TABLE-ENDPOINTONLINE$", EndpointOnline);
                report = report.Replace("$EndpointOnlineLabel$", EndpointOnlineLabel);
                report = report.Replace("$EndpointOnlineValue$", EndpointOnlineValue);
                report = report.Replace("$EndpointOnlineLabelValue$", EndpointOnlineLabelValue);

                report = report.Replace("$TABLE-ENDPOINTOS$", EndpointOS);
                report = report.Replace("$EndpointOSLabel$", EndpointOSLabel);
                report = report.Replace("$EndpointOSValue$", EndpointOSValue);

                report = report.Replace("$TABLE-ENDPOINTPOLICIES$", EndpointPolicies);
                report = report.Replace("$EndpointPoliciesLabel$", EndpointPoliciesLabel);
                report = report.Replace("$EndpointPoliciesValue$", EndpointPoliciesValue);

                // The endpoint version tables use the same empty-fragment fallback. The Label,
                // ColorLabel and Value tokens are filled whether or not the table is empty.
                report = report.Replace("$TABLE-ENDPOINTVERSIONWINDOWS$", (EndpointVersionWindows == "") ? "There are no Windows endpoints." : EndpointVersionWindows);
                report = report.Replace("$TABLE-ENDPOINTVERSIONMAC$", (EndpointVersionMac == "") ? "There are no macOS endpoints." : EndpointVersionMac);
                report = report.Replace("$EndpointVersionWindowsLabel$", EndpointVersionWindowsLabel);
                report = report.Replace("$EndpointVersionWindowsColorLabel$", EndpointVersionWindowsColorLabel);
                report = report.Replace("$EndpointVersionMacLabel$", EndpointVersionMacLabel);
                report = report.Replace("$EndpointVersionMacColorLabel$", EndpointVersionMacColorLabel);
                report = report.Replace("$EndpointVersionWindowsValue$", EndpointVersionWindowsValue);
                report = report.Replace("$EndpointVersionMacValue$", EndpointVersionMacValue);

                // The Windows and macOS application tables fall back to a sentence when empty.
                // Whether they are displayed at all is decided below by EnableSoftwareInstalled
                // and the platform flags.
                report = report.Replace("$TABLE-TOPAPPLICATIONS$", (TopApplications == "") ? "There are no Windows endpoints." : TopApplications);
                report = report.Replace("$TopApplicationsLabel$", TopApplicationsLabel);
                report = report.Replace("$TopApplicationsValue$", TopApplicationsValue);

                report = report.Replace("$TABLE-TOPAPPLICATIONSMAC$", (TopApplicationsMac == "") ? "There are no macOS endpoints." : TopApplicationsMac);
                report = report.Replace("$TopApplicationsMacLabel$", TopApplicationsMacLabel);
                report = report.Replace("$TopApplicationsMacValue$", TopApplicationsMacValue);

                // The application sections follow the same display rule as the endpoint sections:
                // each platform table shows only when the feature is on and that platform is
                // present, and otherwise it gets "none".
                if (EnableSoftwareInstalled)
                {
                    if (WindowsEndpoints)
                    {
                        report = report.Replace("$ShowWindowsApplication$", "table");
                    }
                    else
                    {
                        report = report.Replace("$ShowWindowsApplication$", "none");
                    }
                    if (MacEndpoints)
                    {
                        report = report.Replace("$ShowMacApplication$", "table");
                    }
                    else
                    {
                        report = report.Replace("$ShowMacApplication$", "none");
                    }
                }
                else
                {
                    report = report.Replace("$ShowWindowsApplication$", "none");
                    report = report.Replace("$ShowMacApplication$", "none");
                }

                //Agent inactivity hours
                report = report.Replace("$ConfigActiveHours$", "<span style=\"font-weight:bold; color:" + ColorFlatGreen + ";\">" + ConfigActiveHours.ToString() + "</span> hours (<span style=\"font-weight:bold; color:" + ColorFlatGreen + ";\">" + Math.Round((decimal)(ConfigActiveHours / 24), 1) + "</span> days)");
                report = report.Replace("$ConfigExpiredHours$", "<span style=\"font-weight:bold; color:" + ColorFlatRed + ";\">" + ConfigExpiredHours.ToString() + "</span> hours (<span style=\"font-weight:bold; color:" + ColorFlatRed + ";\">" + Math.Round((decimal)(ConfigExpiredHours / 24), 1) + "</span> days)");
                report = report.Replace("$ConfigActiveText$", "<span style=\"font-weight:bold; color:" + ColorFlatGreen + ";\">" + ConfigActiveText + "</span>");
                report = report.Replace("$ConfigExpiredText$", "<span style=\"font-weight:bold; color:" + ColorFlatRed + ";\">" + ConfigExpiredText + "</span>");
                report = report.Replace("$ConfigOfflineText$", "<span style=\"font-weight:bold; color:" + ColorFlatBlue + ";\">" + ConfigOfflineText + "</span>");

                // Health, Protected and Online strings go into numbered tokens as they are,
                // without any formatting here.
                report = report.Replace("$Health1$", Health1);
                report = report.Replace("$Health2$", Health2);
                report = report.Replace("$Health3$", Health3);

                report = report.Replace("$Protected1$", Protected1);
                report = report.Replace("$Protected2$", Protected2);
                report = report.Replace("$Protected3$", Protected3);

                report = report.Replace("$Online1$", Online1);
                report = report.Replace("$Online2$", Online2);

                // 1.2: variables to show latest engine and threat pack versions for comparison
                report = report.Replace("$LatestWindowsEngine$", LatestWindowsEngine);
                // Latest engine and package versions are placed next to the endpoint version
                // tables so installed versions can be compared with them.
                report = report.Replace("$LatestWindowsUpdatePackageVersion$", LatestWindowsUpdatePackageVersion);
                report = report.Replace("$LatestWindowsComponentPackageVersion$", LatestWindowsComponentPackageVersion);
                report = report.Replace("$LatestMacOsEngine$", LatestMacOsEngine);
                report = report.Replace("$LatestMacUpdatePackageVersion$", LatestMacOsUpdatePackageVersion);
                report = report.Replace("$LatestMacComponentPackageVersion$", LatestMacOsComponentPackageVersion);

                // 3.0: variables to show logo on report
                report = report.Replace("$CorpImage$", TitleImage);

                // TotalThreats is converted to Int32 before it is formatted with group separators.
                // A value that does not fit in Int32 throws and ends the run in the catch block.
                report = report.Replace("$TT$", string.Format("{0:n0}", Convert.ToInt32(TotalThreats)));

                // An empty ActiveThreats string is stored back on the field as "0".
                if (ActiveThreats == "") ActiveThreats = "0";

                // Every red and yellow threshold is also written into the report, so its text can
                // show the limits it was graded against.
                report = report.Replace("$KPIAAYellow$", KPIAAYellow.ToString());
                report = report.Replace("$KPIAARed$", KPIAARed.ToString());
                report = report.Replace("$KPIPAYellow$", KPIPAYellow.ToString());
                report = report.Replace("$KPIPARed$", KPIPARed.ToString());
                report = report.Replace("$KPISNYellow$", KPISNYellow.ToString());
                report = report.Replace("$KPISNRed$", KPISNRed.ToString());
                report = report.Replace("$KPIRRYellow$", KPIRRYellow.ToString());
                report = report.Replace("$KPIRRRed$", KPIRRRed.ToString());
                report = report.Replace("$KPIBRYellow$", KPIBRYellow.ToString());
                report = report.Replace("$KPIBRRed$", KPIBRRed.ToString());
                report = report.Replace("$KPISAYellow$", KPISAYellow.ToString());
                report = report.Replace("$KPISARed$", KPISARed.ToString());
                report = report.Replace("$KPIIQYellow$", KPIIQYellow.ToString());
                report = report.Replace("$KPIIQRed$", KPIIQRed.ToString());
                report = report.Replace("$KPILUYellow$", KPILUYellow.ToString());
                report = report.Replace("$KPILURed$", KPILURed.ToString());
                report = report.Replace("$KPILEYellow$", KPILEYellow.ToString());
                report = report.Replace("$KPILERed$", KPILERed.ToString());

                // All KPI are within specifications
                if (KPITableMessage.Length < 100)
                {
                    // When no warning block was appended, a single green block is added. The check
                    // is the builder length (under 100 characters) rather than
                    // NumberOfKPIWarnings, so it assumes any appended warning block is at least
                    // that long.
                    string msgAllOK = "";
                    // The current second chooses between two "all OK" messages: seconds 31–59 give
                    // MsgAllOK1 and seconds 0–30 give MsgAllOK2. This varies the wording from run
                    // to run.
                    if (DateTime.Now.Second > 30)
                    {
                        msgAllOK = MsgAllOK1;
                    }
                    else
                    {
                        msgAllOK = MsgAllOK2;
                    }
                    // This green block does not raise NumberOfKPIWarnings, so it does not count
                    // toward the limit of four below.
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Green");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "GreenIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "All performance indicators within specifications");
                    buildTable = buildTable.Replace("$KPIItemMessage$", msgAllOK);
                    KPITableMessage.Append(buildTable);
                }

                // Detections
                if (TotalThreats > 0 && NumberOfKPIWarnings < 4)
                {
                    // A detections block is added only when fewer than four warnings were raised,
                    // which keeps the section from growing too long. With threats present it shows
                    // a short description beside the threat category table, with the same class
                    // swap as in the email. With no threats the next branch adds a congratulation
                    // block. At four or more warnings neither is added.
                    string buildTable = KPITableTemplate;
                    string newDescription = "<div style=\"float:left; width:45%; \"><p></p><p style=\"margin-right:15px;\">These are the threats detected for the time period and endpoints selected.</p></div><div style=\"float:right; width:55%;\">";
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Blue");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "BlueIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "Detected threats for this period");
                    buildTable = buildTable.Replace("$KPIItemMessage$", newDescription + ThreatCategories.Replace("newspaper-a", "kpidetection"));
                    KPITableMessage.Append(buildTable);
                }
                else if (NumberOfKPIWarnings < 4)
                {
                    // This branch runs when there are no threats, or TotalThreats is not positive,
                    // and fewer than four warnings were raised.
                    string buildTable = KPITableTemplate;
                    buildTable = buildTable.Replace("$KPITableMsgColor$", "Green");
                    buildTable = buildTable.Replace("$KPIBackgroundColor$", "GreenIcon");
                    buildTable = buildTable.Replace("$KPIItem$", "No threats detected for this period");
                    buildTable = buildTable.Replace("$KPIItemMessage$", "Congratulations, there are no threats detected within this period on the selected endpoints.");
                    KPITableMessage.Append(buildTable);
                }

                // All KPI blocks go into the report at one token. The blocks are in the order they
                // were appended: warnings first, then the all-OK block, then detections.
                report = report.Replace("$KPIMessageTables$", KPITableMessage.ToString());

                // --------------------------------------------------------------------------
                // Process Trends

                string reportHTML = ProcessTrends(report, AccountName);


                //Save report
                File.WriteAllText(newHTMLreport, report.ToString());
                // Both files are written after all substitutions are done. Any token that was not
                // handled stays in the output as literal $...$ text.
                File.WriteAllText(newEmailHTML, emailFile.ToString());
                // HTMLAttachment and, if requested, PDFAttachment are set before SendEmail runs
                // below, so the saved files are in place when the email step starts.
                HTMLAttachment = newHTMLreport;

                // Convert to PDF
                if (SendPDF)
                {
                    // PDF conversion runs an external HTML-to-PDF command, found by name. If it is
                    // not found, Start throws and the email and analytics steps are skipped by the
                    // catch.
                    Log.Trace("Generating PDF report.");
                    Process webToPDF = new Process();
                    // The working directory is the assembly's folder, so an executable or
                    // resources placed next to the service can be found.
                    webToPDF.StartInfo.WorkingDirectory = basePathLocalPath;
                    webToPDF.StartInfo.FileName = "wkhtmltopdf";
                    // The output PDF has the same path as the HTML report but with a .pdf
                    // extension. Both paths are quoted because the documents folder or AccountName
                    // may contain spaces. The footer shows page numbering on the right and date
                    // and time on the left.
                    webToPDF.StartInfo.Arguments = "--lowquality --print-media-type --page-size Letter --footer-spacing 2 --footer-right \"[page] of [toPage]\" --footer-left \"[isodate]    [time]\" --footer-font-size 6 \"" + newHTMLreport + "\" \"" + Path.ChangeExtension(newHTMLreport, ".pdf") + "\"";
                    webToPDF.StartInfo.CreateNoWindow = true;
                    webToPDF.StartInfo.UseShellExecute = false;
                    // Both streams are redirected. Standard output is drained asynchronously by
                    // BeginOutputReadLine while standard error is read to the end on this thread.
                    // Draining both keeps the child process from blocking on a full pipe.
                    webToPDF.StartInfo.RedirectStandardOutput = true;
                    webToPDF.StartInfo.RedirectStandardError = true;
                    webToPDF.Start();
                    webToPDF.BeginOutputReadLine();
                    // ReadToEnd returns only when the process closes standard error, usually at
                    // exit. WaitForExit then makes sure the process has fully finished before the
                    // PDF path is used.
                    string errorsToPDF = webToPDF.StandardError.ReadToEnd();
                    webToPDF.WaitForExit();
                    webToPDF.Close();
                    // PDFAttachment is assigned after WaitForExit returns, so the converter has
                    // finished by the time SendEmail runs.
                    PDFAttachment = Path.ChangeExtension(newHTMLreport, ".pdf");
                    Log.Trace("PDF report generated.");
                }


                // ---------- Send email ------------------------
                SendEmail();

                // --------- Log report usage to Analytics ------
                string methodReport = "Unknown";
                // The analytics label records which formats were enabled. If neither SendHTML nor
                // SendPDF is set, the label stays "Unknown".
                if (SendHTML && SendPDF) methodReport = "HTML+PDF";
                else if (SendHTML && !SendPDF) methodReport = "HTML";
                else if (SendPDF && !SendHTML) methodReport = "PDF";
                // TrackEvent returns a task and .Result blocks until it completes. An exception
                // inside the task comes out as an AggregateException and reaches the catch below,
                // after the email has already been sent.
                var analyticsTask = Globals.Analytics.TrackEvent("Reports", "Schedule", methodReport);
                var result = analyticsTask.Result;

            } catch (Exception ex)
            {
                // Only ex.Message is logged, without the stack trace. For an AggregateException
                // from the analytics call, that message is the wrapper's message rather than the
                // inner exception's.
                Log.Error("Error extracting report data: " + ex.Message);
            }
        }
    }
}
