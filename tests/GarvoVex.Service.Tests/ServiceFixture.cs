/*
 * Sets up what the report scheduler reads on this machine and lets tests see what it did. The
 * constructor starts a Python HTTP server from the solution folder on a free port and stores its
 * address in the add-in's server settings; Dispose kills it. Schedule builds a schedule due in the
 * current hour from schedule.json. Save writes schedules under a fixed user SID and maps that SID
 * to a profile folder. Check saves the schedules, runs CheckSchedules once and returns the new log
 * text and the calls in a Run, and SmtpReceiver takes one SMTP session so a test can read the
 * mail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ElriLin;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace GarvoVex.Service.Tests
{
    // The machine as the service finds it (own home and registry, see .runsettings): the cloud stand-in, the add-in's settings
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Schedules is a path under HKEY_USERS, so the schedules sit in that SID's hive, not the
        /// current user's.
        /// </summary>
        public const string Sid = "S-1-5-21-1000-1001", Schedules = Sid + "\\Software\\Draberia\\ExcelAddin\\Schedules";
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        internal static readonly Log4NetLogger Logger = new Log4NetLogger(Bin);
        public const string AdminToken = "tok-admin-5f1c";
        static string url;
        readonly Process cloud;

        public ServiceFixture()
        {
            string root = Bin;
            while (!File.Exists(root + "/Enterprise.sln")) root = Path.GetDirectoryName(root);
            // Port 0 lets the server choose a free port. Standard output is redirected so its
            // first line can be read back.
            cloud = Process.Start(new ProcessStartInfo("python3", "stubs/DraberiaCloud/server.py --port 0 --data stubs/DraberiaCloud/data.json")
                { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard error is drained asynchronously, so a full pipe cannot stall the server.
            cloud.BeginErrorReadLine();
            // Blocks until the server prints its first line, then takes its last space-separated
            // word as the base URL.
            url = cloud.StandardOutput.ReadLine().Split(' ').Last();
            foreach (string[] setting in new[] { new[] { "ConfigCloudServer", url }, new[] { "ConfigOneViewServer", url }, new[] { "ProcessTrends", "True" } })
                new Crypto().SetSettings("ExcelAddin", setting[0], setting[1]);
        }

        public void Dispose() { cloud.Kill(); }

        // A schedule due this hour as the add-in's FormScheduleView saves it: schedule.json, its dates and passwords filled in
        public static JObject Schedule(string name, int smtpPort = 25)
        {
            // The current hour with minutes dropped: at 14:37 this is today at 14:00.
            DateTime now = DateTime.Today.AddHours(DateTime.Now.Hour);
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(Bin, "schedule.json")));
            JToken schedule = json["schedule"], detection = json["detection"];
            json["name"] = name;
            schedule["start_date"] = detection["end_date"] = Day(0);
            schedule["end_date"] = Day(365);
            schedule["next_run"] = now.ToString("yyyy-MM-dd HH:mm:ss");
            // "hh tt" under the invariant culture gives, for example, "02 PM" for 14:00.
            schedule["start_process_time"] = now.ToString("hh tt", CultureInfo.InvariantCulture);
            // Marks only today's weekday, with Sunday at index 0.
            schedule["day_of_week"] = new JArray(Enumerable.Range(0, 7).Select(d => d == (int)now.DayOfWeek));
            // Capped at 28, so on the 31st the day of the month is 28.
            schedule["day_of_month"] = Math.Min(now.Day, 28);
            detection["start_date"] = Day(-30);
            json["email"]["email_smtp_port"] = smtpPort;
            json["email"]["email_password"] = new Crypto().Encrypt("");
            json["credentials"]["password"] = new Crypto().Encrypt("Passw0rd!");
            return json;
        }

        // Calls the cloud stand-in as the admin: a test changes its data (POST, PUT) and puts it back (PUT, DELETE)
        public static JToken Cloud(HttpVerb method, string path, object body = null)
        {
            // A null body becomes an empty string; otherwise the object is serialized as JSON. The
            // response is parsed whatever its shape.
            return JToken.Parse(new RestClientInterface(url + path, method, body == null ? "" : JToken.FromObject(body).ToString()).MakeRequest(AdminToken));
        }

        public static string Day(int days) { return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd"); }

        // Saves the user's schedules and profile (a new folder unless given)
        public static string Save(JObject[] schedules, string profile = null)
        {
            // Without a given profile, a fresh folder named by a GUID keeps each run's report
            // files apart.
            profile = profile ?? Directory.CreateDirectory(Path.Combine(Bin, "profiles", Guid.NewGuid().ToString())).FullName;
            // Clears the SID's whole subtree first, so schedules from an earlier Save do not
            // remain.
            Registry.Users.DeleteSubKeyTree(Sid, false);
            using (RegistryKey key = Registry.Users.CreateSubKey(Schedules))
                foreach (JObject schedule in schedules) key.SetValue(schedule["name"].ToString(), schedule.ToString());
            // ProfileList records where Windows keeps each SID's profile folder, so the profile
            // path for this SID points to the test folder.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + Sid, "ProfileImagePath", profile);
            return profile;
        }

        // Saves the schedules and checks them once, as a tick of the service does: what it logged, called and wrote
        internal static Run Check(JObject[] schedules, string profile = null, Action<ReportScheduler> configure = null)
        {
            Run run = new Run { Profile = Save(schedules, profile) };
            // The log's length before the check lets the substring below keep only what this check
            // wrote.
            int start = ReadLog().Length;
            lock (RestClientInterface.History) RestClientInterface.History.Clear();
            ReportScheduler scheduler = new ReportScheduler(Logger);
            // Lets a test adjust the scheduler before the single check runs.
            if (configure != null) configure(scheduler);
            scheduler.CheckSchedules();
            run.Log = ReadLog().Substring(start);
            run.Calls = RestClientInterface.History.ToList();
            return run;
        }

        public static string ReadLog()
        {
            // OpenOrCreate makes a missing log read as empty, and FileShare.ReadWrite allows
            // reading while the logger still has the file open.
            using (StreamReader log = new StreamReader(new FileStream(Path.Combine(Bin, "logs", Day(0) + ".log"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite)))
                return log.ReadToEnd();
        }

        public static JToken Saved(string name)
        {
            return JObject.Parse((string)Registry.GetValue("HKEY_USERS\\" + Schedules, name, null))["schedule"];
        }
    }

    internal class Run
    {
        public string Profile, Log;
        public List<string> Calls;
        public string[] Files(string pattern)
        {
            string reports = Profile + "/My Documents/Malwarebytes Reports";
            // A missing reports folder gives no files rather than an exception.
            return Directory.Exists(reports) ? Directory.GetFiles(reports, pattern) : new string[0];
        }
        /// <summary>
        /// Single requires exactly one matching report and throws on none or several.
        /// </summary>
        public string Report { get { return File.ReadAllText(Files("mwb_Contoso*.html").Single()); } }
    }

    // A mail server for one message: keeps the envelope (MAIL FROM, RCPT TO) and the message
    internal class SmtpReceiver
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Envelope = new List<string>();
        public string Message = "";
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public SmtpReceiver()
        {
            listener.Start();
            // A background thread does not keep the test process alive if no client ever connects.
            new Thread(() =>
            {
                TcpClient client = listener.AcceptTcpClient();
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 test");
                // Every command gets 250, and DATA first gets 354. Substring(5) strips the command
                // word: "MAIL FROM:<a>" becomes "FROM:<a>", and "RCPT TO:<b>" becomes "TO:<b>".
                for (string line; (line = reader.ReadLine()) != "QUIT";)
                {
                    if (line.StartsWith("MAIL") || line.StartsWith("RCPT")) Envelope.Add(line.Substring(5));
                    if (line == "DATA") writer.WriteLine("354 go ahead");
                    // Lines up to the lone "." are kept with CRLF endings; the 250 below then
                    // acknowledges the message.
                    if (line == "DATA") for (string data; (data = reader.ReadLine()) != ".";) Message += data + "\r\n";
                    writer.WriteLine("250 ok");
                }
                writer.WriteLine("221 bye");
                client.Close();
                // Stopping the listener after the first session means it never accepts a second
                // connection.
                listener.Stop();
            }) { IsBackground = true }.Start();
        }
    }
}
