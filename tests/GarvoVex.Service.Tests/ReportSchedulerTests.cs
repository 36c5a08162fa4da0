using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ElriLin;
using Group = ElriLin.Group;
using Newtonsoft.Json.Linq;
using Xunit;
using static GarvoVex.Service.Tests.ServiceFixture;

namespace GarvoVex.Service.Tests
{
    /// <summary>
    /// one ServiceFixture is shared by all the tests of this class
    /// </summary>
    public class ReportSchedulerTests : IClassFixture<ServiceFixture>
    {
        // a quicker schedule (no agent info, software or PDF) with these fields changed
        static JObject Quick(string name, params object[] fields)
        {
            JObject schedule = Schedule(name);
            // the defaults come first and the pairs are applied in order, so a caller's pair for
            // the same path wins. Each path must exist in Schedule, or SelectToken returns null
            // and the Replace throws
            fields = new object[] { "endpoint.agent_info", false, "endpoint.software_installed", false, "preferences.pdf", false }.Concat(fields).ToArray();
            for (int i = 0; i < fields.Length; i += 2) schedule.SelectToken((string)fields[i]).Replace(JToken.FromObject(fields[i + 1]));
            return schedule;
        }

        static JObject Wrong(string name, params object[] fields)
        {
            // the wrong password comes last, so it overrides any given in fields. Login then fails
            // and nothing after it runs, which keeps the due-date tests short
            return Quick(name, fields.Concat(new object[] { "credentials.password", new ElriLin.Crypto().Encrypt("wrong") }).ToArray());
        }

        static string Ran(string log)
        {
            // sorted and joined so that the run order does not matter; "" when nothing ran
            return string.Join(" ", Regex.Matches(log, "Run this =================> (\\w+)").Cast<Match>().Select(m => m.Groups[1].Value).OrderBy(n => n));
        }

        [Fact]
        public void StartStop_RunsOnTheTimer_SkipsTicksDuringARun()
        {
            Run run = new Run { Profile = Save(new[] { Quick("Ticking") }) };
            // only the log written from here on is checked
            int start = ReadLog().Length;
            ReportScheduler scheduler = new ReportScheduler(Logger);
            FieldInfo locked = typeof(ReportScheduler).GetField("Locked", BindingFlags.NonPublic | BindingFlags.Instance);
            // stands for a run still in progress, so each tick has to be skipped
            locked.SetValue(scheduler, true); // a run is still on
            scheduler.Start(1000);
            // waits at most 300 × 100 ms = 30 s for a skipped tick
            for (int i = 0; i < 300 && !ReadLog().Substring(start).Contains("this check is skipped"); i++) Thread.Sleep(100);
            Assert.Equal("", Ran(ReadLog().Substring(start)));
            locked.SetValue(scheduler, false);
            // at most 60 s; the failed email is taken as the end of the run
            for (int i = 0; i < 600 && !ReadLog().Substring(start).Contains("Error sending email"); i++) Thread.Sleep(100);
            Thread.Sleep(300);
            scheduler.Stop();
            string log = ReadLog().Substring(start);
            // the whole log must still end with the stop line after this wait, so no tick ran
            // after Stop
            Thread.Sleep(300);

            Assert.Equal("Ticking", Ran(log));
            Assert.Contains("TRACE A report is still running, this check is skipped.", log);
            Assert.EndsWith("INFO  Report scheduler stopped." + Environment.NewLine, ReadLog());
            // exactly one report file, so the schedule ran once although several ticks passed
            // unlocked
            Assert.Single(run.Files("mwb_Contoso*.html"));
        }

        [Fact]
        public void DueSchedules_ThisHourEarlierAndImmediate_NotLaterDisabledOrExpired()
        {
            string later = Day(7) + " 08:00:00", log = Check(new[] { Wrong("due"), Wrong("earlier", "schedule.next_run", Day(-1) + " 08:00:00"),
                Wrong("immediate", "schedule.next_run", later, "schedule.run_immediately", true), Wrong("later", "schedule.next_run", later),
                Wrong("disabled", "enabled", false), Wrong("expired", "schedule.next_run", "Expired") }).Log;
            // names in alphabetical order, as Ran sorts them
            Assert.Equal("due earlier immediate", Ran(log));
        }

        [Fact]
        public void Login_WithPasswordOrOneView_AWrongPasswordIsLoggedAndNothingElseRuns()
        {
            Run run = Check(new[] { Quick("OneView", "credentials", new { email = "tech@oneview.example", password = new ElriLin.Crypto().Encrypt("OneView#2"), oneview = true, oneview_siteid = "ov-site-contoso" }) });
            Assert.Contains(run.Calls, c => c.EndsWith("/api/v1/account"));
            Assert.Contains("<td>Endpoint Protection and Response (EPR)</td>", run.Report);   // the licence the cloud gives

            run = Check(new[] { Wrong("Wrong") });
            Assert.Contains("ERROR Invalid email or password", run.Log);
            // a failed login makes no call but the login's own
            Assert.DoesNotContain(run.Calls, c => !c.Contains("/auth/login"));
            Assert.DoesNotContain(run.Calls, c => c.Contains("Password"));   // sent in the body, not the URL
            Assert.Empty(run.Files("*"));
            // a failed login leaves last_run unset
            Assert.Null(Saved("Wrong")["last_run"]);
        }

        [Fact]
        public void Collection_PagedEndpoints_AgentInfoAndSoftwareWhenAsked_DetectionsReusedWhenSaved()
        {
            // one record per page, so the paging shows as start_index 0, 1, 2
            Run run = Check(new[] { Quick("Collect", "endpoint.agent_info", true, "endpoint.software_installed", true, "detection.save_to_disk", true) }, null, s => s.BatchRecords = 1);
            Assert.Equal("0 1 2", string.Join(" ", run.Calls.Where(c => c.EndsWith("group_id=g-eu-it")).Select(c => Regex.Match(c, "start_index=(\\d+)").Groups[1].Value)));
            Assert.Equal(8, run.Calls.Count(c => c.StartsWith("POST") && c.EndsWith("/agent_info")));
            // since is 30 days back, in UTC, to the hour
            Assert.Contains(run.Calls, c => c.Contains("/threats?") && c.Contains("&since=" + DateTime.Today.AddDays(-30).ToUniversalTime().ToString("yyyy-MM-ddTHH")));
            Assert.Contains("Installed endpoints</td><td>8 (8)", run.Report);
            Assert.Contains(">Google Chrome<", run.Report);
            Assert.DoesNotContain("Acrobat Update Helper", run.Report);   // software the add-in leaves out

            // the saved detections are read again, not fetched; no agent info or software unless asked
            string saved = run.Files("Contoso_Ltd_Detections.json").Single();
            // only the Trojan.Agent detections are kept, so the count in the second report shows
            // whether this file was read
            File.WriteAllText(saved, new JArray(JArray.Parse(File.ReadAllText(saved)).Where(t => (string)t["threat_name"] == "Trojan.Agent")).ToString());
            // removes the first run's reports, so the report read next is the second run's
            foreach (string file in run.Files("mwb_*")) File.Delete(file);
            run = Check(new[] { Quick("Collect") }, run.Profile);
            Assert.DoesNotContain(run.Calls, c => c.Contains("/threats") || c.Contains("/agent_info") || c.Contains("/asset_info"));
            Assert.Contains("<td>Detections</td><td>1</td>", run.Report);
        }

        [Fact]
        public void FillGroups_PathsEndAtAnUnknownParent_DeepGroupsCountInEachAncestor()
        {
            JToken machine7 = Cloud(HttpVerb.GET, "/api/v1/machines/m-0007"), machine8 = Cloud(HttpVerb.GET, "/api/v1/machines/m-0008");
            string[] deep = { "g-lab", "g-d1", "g-d2", "g-d3", "g-d4" };
            try
            {
                // builds the chain Lab >> D1 >> D2 >> D3 >> D4; Orphan's parent "0" is no known
                // group, so its path ends at itself
                for (int i = 1; i < deep.Length; i++) Cloud(HttpVerb.POST, "/api/v1/groups", new { id = deep[i], name = "D" + i, parent_id = deep[i - 1] });
                Cloud(HttpVerb.POST, "/api/v1/groups", new { id = "g-orphan", name = "Orphan", parent_id = "0" });
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0007", new { group_id = "g-orphan" });
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0008", new { group_id = "g-d4" });
                // runs on a task with a 10 s limit, so a parent walk that never ends fails the
                // test instead of hanging it
                Task<List<Group>> fill = Task.Run(() => new ReportScheduler(Logger) { Token = AdminToken }.FillGroups());
                Assert.True(fill.Wait(10000));
                Assert.Equal("Orphan", fill.Result.Single(g => g.Value == "g-orphan").Text);
                Assert.Equal("Lab >> D1 >> D2 >> D3 >> D4", fill.Result.Single(g => g.Value == "g-d4").Text);
                Group lab = fill.Result.Single(g => g.Value == "g-lab");
                Assert.Equal(1, lab.CountChildren);
                // ids end with ";"; D4's machine counts in Lab as well as in D4
                Assert.Equal("g-lab;g-d4;", lab.ChildrenIds);
            }
            finally
            {
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0007", machine7);
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0008", machine8);
                foreach (string id in deep.Skip(1).Concat(new[] { "g-orphan" })) Cloud(HttpVerb.DELETE, "/api/v1/groups/" + id);
            }
        }

        [Fact]
        public void Endpoints_ALaterEndpointWithoutStatusOrLastSeen_IsReportedAsExpired()
        {
            JToken machine3 = Cloud(HttpVerb.GET, "/api/v1/machines/m-0003");
            Run run;
            try
            {
                // m-0003 loses both its status and its last-seen time
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0003", new { status = (object)null, last_seen_at = (object)null });
                run = Check(new[] { Quick("NoStatus") });
            }
            finally
            {
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0003", machine3);
            }
            Assert.DoesNotContain("Error in GetEndpoints", run.Log);
            // 2 expired of the 8 endpoints is 25%
            Assert.Contains("<td>Expired (25%)</td><td  style=\"text-align:right;\">2</td>", run.Report);   // and 45 days ago
        }

        [Fact]
        public void Detections_RepeatsCountInTheTables_GrandTotalOfAllNamesPastTheTopTen()
        {
            // copies an existing threat under four new ids, names and scans
            JToken threat = Cloud(HttpVerb.GET, "/api/v1/threats/t-001");
            string[] added = { "Worm.One", "Worm.Two", "Worm.Three", "Worm.Four" };
            Run run;
            try
            {
                foreach (string name in added)
                {
                    threat["id"] = "t-" + name;
                    threat["scan_id"] = "sc-" + name;
                    threat["threat_name"] = name;
                    Cloud(HttpVerb.POST, "/api/v1/threats", threat);
                }
                run = Check(new[] { Quick("Names") });
            }
            finally
            {
                foreach (string name in added) Cloud(HttpVerb.DELETE, "/api/v1/threats/t-" + name);
            }
            // only the threat-name table, up to its closing tag
            string names = Regex.Match(run.Report, "Threat Name</th>.*?</table>").Value;
            Assert.Contains("<td>Trojan.Agent</td><td  style=\"text-align:right;\">3</td>", names);   // one scan's three, combined
            Assert.EndsWith("<td>Grand Total</td><td  style=\"text-align:right;\">14</td></tr></tfoot></table>", names);   // 11 names shown 10
        }

        [Fact]
        public void AgentInfo_AMachineThatFailsIsLeftOut_ProtectionWhateverThePluginOrder_NoMachinesNoError()
        {
            JToken machine2 = Cloud(HttpVerb.GET, "/api/v1/machines/m-0002"), machine6 = Cloud(HttpVerb.GET, "/api/v1/machines/m-0006");
            JToken[] plugins = machine6["plugins"].ToArray();   // EP, AM
            Run run;
            try
            {
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0002", new { plugins = new[] { new { plugin_version = "1.0" } } });   // a plugin without a name
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0006", new { plugins = new[] { Cloud(HttpVerb.GET, "/api/v1/machines/m-0005")["plugins"][0], plugins[0] } });   // IR, EP
                run = Check(new[] { Quick("Agents", "endpoint.agent_info", true) });
            }
            finally
            {
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0002", machine2);
                Cloud(HttpVerb.PUT, "/api/v1/machines/m-0006", machine6);
            }
            Assert.Contains("Computer Name: EU-IT-WS02", run.Log);
            Assert.Contains("<td>Protected (71%)</td><td  style=\"text-align:right;\">5</td>", run.Report);   // of the 7 machines left, m-0006 among them

            // g-lab has no machines, so agent info and software have nothing to fetch
            run = Check(new[] { Quick("NoMachines", "endpoint.groups", new[] { "g-lab" }, "endpoint.agent_info", true, "endpoint.software_installed", true) });
            Assert.DoesNotContain("Error in GetAgentInfo", run.Log);
        }

        [Fact]
        public void Report_HtmlEmailFileAndPdf_KpisAgainstTheSchedulesThresholds_TopListsTrends()
        {
            JObject schedule = Schedule("Executive");
            schedule["kpis"]["KPISNRed"] = 30;   // 3 of 8 endpoints need a scan
            Run run = Check(new[] { schedule });

            string report = run.Report, email = File.ReadAllText(run.Files("mwb_email_*.html").Single());
            Assert.Contains("<td>Contoso_Ltd</td></tr>\n<tr><td>Group:</td><td>Default Group, Europe,", report);
            Assert.Contains("Last 30 Days (from " + Day(-30) + " to " + Day(0) + ")", report);
            Assert.Contains("<th class=\"Red\">Scan needed endpoints over 30%</th>", report);
            Assert.Contains(">Trojan.Agent<", report);
            Assert.Matches("<tr><td>[0-9-]+ [0-9:]+</td><td>8</td><td>75%</td>", report);   // this run in the trends
            Assert.Contains("<p>Report Name:</p></td><td width=\"75%\"><p>Executive</p>", email);
            // no $placeholder$ of the templates is left unreplaced
            Assert.DoesNotMatch("\\$[A-Za-z0-9#-]+\\$", report + email);
            Assert.StartsWith("%PDF", File.ReadAllText(run.Files("mwb_Contoso*.pdf").Single()));
        }

        [Fact]
        public void Mail_ReachesTheSmtpServer_FromToCcBccSubjectBodyAndAttachments()
        {
            SmtpReceiver smtp = new SmtpReceiver();
            JObject schedule = Schedule("Mailed", smtp.Port);
            schedule["email"]["email_cc"] = "it@contoso.example";
            schedule["email"]["email_bcc"] = "audit@contoso.example";
            Run run = Check(new[] { schedule });

            Assert.Contains("INFO  Report \"Mailed\" mailed to ciso@contoso.example", run.Log);
            // cc and bcc both become envelope recipients, in the order to, cc, bcc
            Assert.Equal("FROM:<reports@contoso.example> TO:<ciso@contoso.example> TO:<it@contoso.example> TO:<audit@contoso.example>", string.Join(" ", smtp.Envelope));
            Assert.Contains("Subject: Draberia Cloud Report - Mailed (Contoso_Ltd)", smtp.Message);
            // base64 has no "-", so the body ends where the MIME boundary begins
            string body = Regex.Match(smtp.Message, "text/html; charset=utf-8\r\ncontent-transfer-encoding: base64\r\n\r\n([^-]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            Assert.Contains("<h2>Scheduled report for Contoso_Ltd</h2>", Encoding.UTF8.GetString(Convert.FromBase64String(body)));
            // both report files are attached
            Assert.Equal(2, run.Files("mwb_Contoso*").Count(file => smtp.Message.Contains("attachment; filename=" + Path.GetFileName(file))));
        }

        [Fact]
        public void UpdateSchedule_LastRunItsDurationAndNextRun_OrExpiredAfterTheEndDate()
        {
            // next year, so the monthly start is always in the future. Day 31 from January 31
            // gives the last day of February, 28 or 29, at 12:00
            int year = DateTime.Today.Year + 1;
            // "12 PM" is noon, so the daily schedule next runs tomorrow at 12:00:00
            Check(new[] { Quick("Daily", "schedule.repeat", "Daily", "schedule.start_process_time", "12 PM"),
                Quick("Ended", "schedule.start_date", Day(-30), "schedule.end_date", Day(-1), "schedule.run_immediately", true),
                Quick("Weekly", "schedule.start_date", Day(3), "schedule.start_process_time", "12 PM", "schedule.run_immediately", true,
                    "schedule.day_of_week", Enumerable.Range(0, 7).Select(d => d == (int)DateTime.Today.AddDays(5).DayOfWeek)),
                Quick("Monthly", "schedule.repeat", "Monthly", "schedule.day_of_month", 31, "schedule.start_date", year + "-01-31", "schedule.end_date", Day(800),
                    "schedule.start_process_time", "12 PM", "schedule.run_immediately", true) });

            JToken daily = Saved("Daily");
            Assert.Equal(Day(1) + " 12:00:00", (string)daily["next_run"]);
            Assert.StartsWith(Day(0), (string)daily["last_run"]);
            Assert.Matches("^\\d\\d:\\d\\d:\\d\\d$", (string)daily["last_run_duration"]);
            Assert.Equal("Expired", (string)Saved("Ended")["next_run"]);
            Assert.False((bool)Saved("Ended")["run_immediately"]);
            // the first chosen weekday on or after the start date, which is 3 days on
            Assert.Equal(Day(5) + " 12:00:00", (string)Saved("Weekly")["next_run"]);   // the day chosen after the start date
            Assert.Equal(new DateTime(year, 2, DateTime.DaysInMonth(year, 2), 12, 0, 0).ToString("yyyy-MM-dd HH:mm:ss"), (string)Saved("Monthly")["next_run"]);

            ReportScheduler scheduler = null;
            // an empty detection start date makes the run fail; Locked must be cleared even then,
            // or every later tick would be skipped
            Check(new[] { Quick("Broken", "detection.start_date", "") }, null, s => scheduler = s);
            Assert.False((bool)typeof(ReportScheduler).GetField("Locked", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scheduler));
        }

        [Fact]
        public void OldLogFiles_OlderThan30DaysAreDeleted()
        {
            // both files are written now, so the age must come from the date in the name: the
            // first is past 30 days, the second 10 days old
            string old = Path.Combine(Bin, "logs", "2000-01-01.log"), recent = Path.Combine(Bin, "logs", Day(-10) + ".log");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");
            Check(new[] { Wrong("Logs") });
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            File.Delete(recent);
        }

        [Fact]
        public void ReportPeriod_WithoutQuickSet_IsTheSchedulesOwnDates()
        {
            // "- Quick Set -" means no quick period, so the schedule's own dates are used; nothing
            // was detected in them
            Run run = Check(new[] { Quick("Custom", "detection.quick_set", "- Quick Set -", "detection.start_date", "2020-01-01", "detection.end_date", "2020-01-31") });
            Assert.Contains("<td>Custom (from 2020-01-01 to 2020-01-31)</td>", run.Report);
            Assert.Contains("<td>Detections</td><td>0</td>", run.Report);
        }
    }
}
