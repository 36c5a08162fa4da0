/*
 * Computes a report schedule's next run time, writes the run's metadata back to the registry, and
 * prunes dated log files. UpdateSchedule stops the shared stopwatch and parses ScheduleJson. It
 * then records when the run happened and how long it took, asks CalculateNextRun for the next run,
 * and stores the whole JSON under the user's schedules key, named after the report.
 * CalculateNextRun also sets Repeat as a side effect, and it signals an expired schedule with a
 * year-3000 sentinel that UpdateSchedule turns into the text Expired. DeleteOldLogFiles works
 * apart from the scheduling pair.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Net.Security;
using System.Globalization;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Linq;
using DraberiaExcelAddin;
using NReco.PivotData;

namespace GarvoVex.Service
{
    partial class ReportScheduler
    {
        /// <summary>
        /// The base date is the later of start_date and today, and the hour comes from
        /// start_process_time. If repeat is none of Daily, Weekly or Monthly, or a weekly schedule
        /// has no day set, the result stays today at midnight with no hour added.
        /// </summary>
        private DateTime CalculateNextRun(JObject reportJson)
        {
            var date = DateTime.ParseExact(reportJson["schedule"]["start_date"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateTime currentDate = DateTime.Today;
            date = date > currentDate ? date : currentDate;

            var endDate = DateTime.ParseExact(reportJson["schedule"]["end_date"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Expiry is checked against today only, so a schedule ending today still gets a next
            // run.
            if (currentDate > endDate)
            {
                //Is expired
                return new DateTime(3000, 1, 1);
            }

            var runDate = DateTime.Today;
            var time = reportJson["schedule"]["start_process_time"].ToString();
            var isPM = time.Contains("PM");
            var hours = Convert.ToInt32(time.Substring(0, 2));
            // Converts a 12-hour clock to 24-hour: "07 PM" gives 7 % 12 + 12 = 19, "12 AM" gives 0
            // and "12 PM" gives 12. Only the first two characters are read, so the hour must be
            // two digits and any minutes are dropped.
            hours = isPM ? hours % 12 + 12 : hours % 12;
            var ts = new TimeSpan(hours, 0 ,0);

            var repeat = reportJson["schedule"]["repeat"].ToString();
            Repeat = repeat;
            var every = reportJson["schedule"]["every"].ToString();
            var runDays = reportJson["schedule"]["day_of_week"].ToObject<bool[]>();
            // day_of_month is converted for every repeat type, so it must be present and numeric
            // even for daily or weekly schedules.
            var monthDay = Convert.ToInt32(reportJson["schedule"]["day_of_month"].ToString());

            if (repeat == "Daily")
            {
                // Adds every days to the base date, so a start date already past yields today plus
                // the interval.
                runDate = date.AddDays(Convert.ToInt32(every));
                runDate = runDate.Add(ts);
            }
            else if (repeat == "Weekly")
            {
                List<Boolean> runDaysList = new List<Boolean>(runDays);
                // day_of_week is indexed like DayOfWeek, with Sunday at 0 through Saturday at 6.
                var tempDayOfWeek = (int) date.DayOfWeek;
                // Scans the seven days starting tomorrow and wraps Saturday (6) to Sunday (0).
                // From a Wednesday base, i = 1 checks Thursday and i = 7 checks the next
                // Wednesday, so today never matches.
                for(var i = 1; i < 8; i++)
                {
                    tempDayOfWeek++;
                    if (tempDayOfWeek > 6)
                        tempDayOfWeek = 0;

                    if (runDaysList[tempDayOfWeek])
                    {
                        runDate = date.AddDays(i);
                        runDate = runDate.Add(ts);
                        break;
                    }
                }
            }
            else if (repeat == "Monthly")
            {
                // Clamps the wanted day to the month length, so day_of_month 31 in a 30-day month
                // gives 30.
                int tempDay = Math.Min(monthDay, DateTime.DaysInMonth(date.Year, date.Month));
                int day = date.Day;
                runDate = date;
                // Being on or past the target day moves to next month. For example, a base on the
                // 31st with day_of_month 31 followed by a 30-day month gives the 30th.
                if(day >= tempDay)
                {
                    var nextMonth = runDate.AddMonths(1);
                    runDate = new DateTime(nextMonth.Year, nextMonth.Month, Math.Min(monthDay, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month)));
                    runDate = runDate.Add(ts);
                }
                else
                {
                    runDate = new DateTime(runDate.Year, runDate.Month, tempDay);
                    runDate = runDate.Add(ts);
                }
            }
            return runDate;
        }

        public void UpdateSchedule()
        {
            try
            {
                // Stopped first so the elapsed time recorded below is fixed.
                stopWatch.Stop();
                var reportJson = JObject.Parse(ScheduleJson);
                reportJson["schedule"]["run_immediately"] = false;
                
                var now = DateTime.Now;
                // Overwrites last_run when present and adds it otherwise; both store local time as
                // yyyy-MM-dd HH:mm:ss.
                if(reportJson["schedule"]["last_run"] != null)
                {
                    reportJson["schedule"]["last_run"] = now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    JObject schedule = reportJson["schedule"] as JObject;
                    schedule.Add(new JProperty("last_run", now.ToString("yyyy-MM-dd HH:mm:ss")));
                }

                var ts = stopWatch.Elapsed;
                // The JSON gets a fixed hh:mm:ss string, while ReportDuration gets eHelper's
                // readable form of the same elapsed time.
                var etTotal = ts.ToString(@"hh\:mm\:ss");
                this.ReportDuration = eHelper.ToReadableStringUpToSec(stopWatch.Elapsed);
                if (reportJson["schedule"]["last_run_duration"] != null)
                {
                    reportJson["schedule"]["last_run_duration"] = etTotal;
                }
                else
                {
                    JObject schedule = reportJson["schedule"] as JObject;
                    schedule.Add(new JProperty("last_run_duration", etTotal));
                }

                var nextRun = this.CalculateNextRun(reportJson);
                var expDate = new DateTime(3000, 1, 1);
                // Matches the sentinel that CalculateNextRun returns for an expired schedule.
                if (nextRun == expDate)
                {
                    this.NextRun = "Expired";
                    reportJson["schedule"]["next_run"] = this.NextRun;
                }
                else
                {
                    // The display text uses a 12-hour clock with weekday and month names in the
                    // current culture, while the JSON keeps a sortable 24-hour form.
                    this.NextRun = nextRun.ToString("dddd, MMMM d yyyy (hh:mm tt)");
                    reportJson["schedule"]["next_run"] = nextRun.ToString("yyyy-MM-dd HH:mm:ss");
                }

                var name = reportJson["name"].ToString();
                // Opens or creates the key under HKEY_USERS for RegistryUserId. Because the value
                // name is the report name, a later save replaces an earlier one with the same
                // name.
                var rk = Registry.Users.CreateSubKey(RegistryUserId + "\\Software\\Draberia\\ExcelAddin\\Schedules");
                rk.SetValue(name, reportJson.ToString());
                rk.Close();

            }
            catch (Exception err)
            {
                // Any failure, such as bad JSON, a missing field or registry access, is logged and
                // nothing is saved.
                Log.Error("Error updating JSON to registry: " + err.Message);
            }
        }

        void DeleteOldLogFiles()
        {
            try
            {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                string codebase = thisExe.CodeBase;
                // CodeBase is a file URI; cutting at the last slash leaves its folder, and
                // Uri.LocalPath turns the logs folder back into a file system path.
                codebase = (codebase.Substring(0, codebase.LastIndexOf('/')));
                var path = (codebase + "/logs");
                var localPath = new Uri(path).LocalPath;
                var logFiles = Directory.GetFiles(localPath, "*.log");
                var currDate = DateTime.Today;
                var tempDate = DateTime.Today;

                foreach (String file in logFiles)
                {
                    // Removes the folder, the separator and the extension, leaving the bare name
                    // to parse as a date.
                    var str = Path.GetFileNameWithoutExtension((file).Substring(localPath.Length + 1));
                    try
                    {
                        tempDate = DateTime.ParseExact(str, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        // A file dated 31 days ago is deleted, while one dated exactly 30 days ago
                        // is kept.
                        if ((DateTime.Today.Subtract(tempDate)).TotalDays > 30)
                        {
                            File.Delete(file);
                        }
                    }
                    catch(Exception)
                    {
                    }
                }

            }
            catch (Exception err)
            {
                // Reached when the logs folder cannot be listed, for example when it does not
                // exist.
                Log.Error("Error deleting old logs: " + err.Message);
            }
        }
    }
}
