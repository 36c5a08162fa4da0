/*
 * Runs the timer that drives CheckSchedules and finds the user whose schedules are read. Its other
 * methods are steps of a report run: they set the period, keep the trends history, build the
 * status-action table and mail the report. They read and set fields shared with the rest of
 * ReportScheduler, such as the report figures, the email settings and Locked. Start must run
 * before Stop, since Start creates workTimer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace GarvoVex.Service
{
    partial class ReportScheduler
    {
        #region Start and stop
        // Checks the schedules on each tick of the timer, unless a report is still running
        public void Start(double interval = 60000)
        {
            // The interval is in milliseconds, so 60000 gives one check a minute. Elapsed fires on
            // a pool thread, so a tick can come while an earlier check still runs; while Locked is
            // set, that tick does nothing.
            workTimer = new System.Timers.Timer(interval);
            workTimer.Elapsed += (sender, e) =>
            {
                if (Locked)
                {
                    Log.Trace("A report is still running, this check is skipped.");
                    return;
                }
                try
                {
                    CheckSchedules();
                }
                catch (Exception ex)
                {
                    // After a failed check Locked is cleared, so later ticks are not all skipped.
                    Locked = false;
                    Log.Error("Error checking the schedules: " + ex.Message);
                }
            };
            workTimer.Start();
            Log.Info("Report scheduler started, checking the schedules every " + (interval / 1000) + " seconds.");
        }

        public void Stop()
        {
            workTimer.Stop();
            Log.Info("Report scheduler stopped.");
        }
        #endregion

        // The user (HKEY_USERS subkey) whose add-in saved report schedules
        private string SearchSubKeys()
        {
            // Each HKEY_USERS subkey is tried in order and the first holding the Schedules key
            // wins, so with several such users only one is read.
            foreach (string userId in Registry.Users.GetSubKeyNames())
            {
                using (RegistryKey rk = Registry.Users.OpenSubKey(userId + "\\Software\\Draberia\\ExcelAddin\\Schedules"))
                {
                    if (rk != null) return userId;
                }
            }
            return "Not Found";
        }

        // A quick set ("Last 7 Days") makes the period end today; otherwise the schedule's dates stay
        private void ProcessQuickSet()
        {
            int days;
            // Only three words with a number second move the period: "Last 7 Days" ends it today
            // and starts it 7 days back. "- Quick Set -" keeps the schedule's own dates. In every
            // case the period is reported as Custom.
            string[] words = QuickSet.Split(' ');
            if (words.Length == 3 && int.TryParse(words[1], out days))
            {
                EndDate = DateTime.Today;
                StartDate = EndDate.AddDays(-days);
            }
            StartDateString = StartDate.ToString("yyyy-MM-dd");
            EndDateString = EndDate.ToString("yyyy-MM-dd");
            ReportPeriod = "Custom";
        }

        // Adds this run's figures to <account>_Trends.json beside the reports and shows the last runs in the report
        private string ProcessTrends(StringBuilder report, string account)
        {
            StringBuilder rows = new StringBuilder();
            if (ProcessTrendsPref)
            {
                string trendsFile = Path.Combine(UserDocumentFolder, "Malwarebytes Reports", account + "_Trends.json");
                // The whole history is read back, extended by this run and written over the file.
                JArray trends = File.Exists(trendsFile) ? JArray.Parse(File.ReadAllText(trendsFile)) : new JArray();
                trends.Add(new JObject(
                    new JProperty("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm")),
                    new JProperty("endpoints", Machines.Count),
                    new JProperty("active", ActiveAgents),
                    new JProperty("protected", ProtectedAgents),
                    new JProperty("scan_needed", EndpointScanNeeded),
                    new JProperty("remediation_required", EndpointRemediationRequired),
                    new JProperty("reboot_required", EndpointRebootRequired),
                    new JProperty("detections", TotalThreats)));
                File.WriteAllText(trendsFile, trends.ToString());
                // Only the last 12 runs are shown: with 15 runs the first 3 are skipped. Each
                // figure becomes a cell in its stored order, with a percent sign except for the
                // date and the two counts.
                foreach (JToken run in trends.Skip(Math.Max(0, trends.Count - 12)))
                {
                    rows.Append("<tr>");
                    foreach (JProperty figure in ((JObject)run).Properties())
                        rows.Append("<td>" + figure.Value + (figure.Name == "date" || figure.Name == "endpoints" || figure.Name == "detections" ? "" : "%") + "</td>");
                    rows.Append("</tr>");
                }
            }
            // $ShowTrends$ becomes a CSS display value that hides the table when trends are off,
            // and the rows are empty then.
            report.Replace("$ShowTrends$", ProcessTrendsPref ? "table" : "none");
            report.Replace("<!-- trends -->", rows.ToString());
            return report.ToString();
        }

        // The endpoints that need an action: a row per status with its share and count
        private string BuildStatusActionTable()
        {
            string[] names = { "Scan Needed", "Remediation Required", "Reboot Required", "Suspicious Activity", "Isolated" };
            double[] shares = { EndpointScanNeeded, EndpointRemediationRequired, EndpointRebootRequired, EndpointSuspiciousActivity, EndpointIsolated };
            int[] counts = { EndpointScanNeededCount, EndpointRemediationRequiredCount, EndpointRebootRequiredCount, EndpointSuspiciousActivityCount, EndpointIsolatedCount };

            string docHTML = "<table id=\"newspaper-a\" class=\"sortable\"><thead><tr><th scope=\"col\">Status Action</th><th style=\"text-align:right;\" scope=\"col\" nowrap>Endpoint Count</th></tr></thead><tbody>";
            // Both strings are cleared first, so a second call does not append to the first. The
            // three arrays are read by the same index. The strings end as comma lists: quoted
            // names, and counts such as 3,0,1,0,0.
            ActionStatusLabel = "";
            ActionStatusValue = "";
            for (int i = 0; i < names.Length; i++)
            {
                docHTML += "<tr><td>" + names[i] + " (" + shares[i] + "%)</td><td style=\"text-align:right;\">" + String.Format("{0:n0}", counts[i]) + "</td></tr>";
                ActionStatusLabel += (i == 0 ? "\"" : ",\"") + names[i] + "\"";
                ActionStatusValue += (i == 0 ? "" : ",") + counts[i];
            }
            return docHTML + "</tbody></table>";
        }

        // Mails the email file to the schedule's recipients through its SMTP server, with the reports asked for
        private void SendEmail()
        {
            try
            {
                using (MailMessage mail = new MailMessage())
                using (SmtpClient smtp = new SmtpClient(EmailSMTPHost, Convert.ToInt32(EmailSMTPPort)))
                {
                    mail.From = new MailAddress(EmailFrom);
                    // MailAddressCollection.Add takes a comma-separated list, so semicolons become
                    // commas. CC and BCC are added only when not empty.
                    mail.To.Add(EmailTo.Replace(';', ','));
                    if (EmailCC != "") mail.CC.Add(EmailCC.Replace(';', ','));
                    if (EmailBCC != "") mail.Bcc.Add(EmailBCC.Replace(';', ','));
                    mail.Subject = "Draberia Cloud Report - " + ReportName + " (" + AccountName + ")";

                    mail.Body = File.ReadAllText(email_local_file);
                    mail.IsBodyHtml = true;
                    mail.BodyEncoding = Encoding.UTF8;
                    if (SendHTML) mail.Attachments.Add(new Attachment(HTMLAttachment));
                    if (SendPDF) mail.Attachments.Add(new Attachment(PDFAttachment));

                    smtp.EnableSsl = EmailSSL;
                    if (EmailUsername != "") smtp.Credentials = new NetworkCredential(EmailUsername, EmailPassword);
                    smtp.Send(mail);
                    Log.Info("Report \"" + ReportName + "\" mailed to " + EmailTo);
                }
            }
            catch (Exception ex)
            {
                // A failed mail is logged and not rethrown, so the caller goes on. Disposing the
                // message also releases the attached files.
                Log.Error("Error sending email: " + ex.Message);
            }
        }
    }
}
