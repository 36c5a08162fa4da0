using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using ObroVik.MSO;
using Xunit;

namespace ElriLin.Tests
{
    /// <summary>
    /// Does Excel's part for the add-in, as examples/AddinHost does: the Excel stand-in with a workbook,
    /// the add-in module initialized on it, and the cloud stand-in on a free port of 127.0.0.1 with a fresh store.
    /// </summary>
    public class AddinFixture : IDisposable
    {
        /// <summary>
        /// User, further down, reads RepoRoot in its initializer. Static initializers run in text
        /// order, so this field must stay above it.
        /// </summary>
        public static readonly string RepoRoot = FindRepoRoot();
        public readonly Process Server;
        public readonly string ServerUrl;
        public readonly Microsoft.Office.Interop.Excel.Application Excel;
        public readonly AddinModule Addin;

        /// <summary>
        /// A user of the cloud stand-in's data, with its password.
        /// </summary>
        public static readonly Newtonsoft.Json.Linq.JObject User = Newtonsoft.Json.Linq.JToken.Parse(File.ReadAllText(Path.Combine(RepoRoot, "stubs", "DraberiaCloud", "data.json")))
            .SelectTokens("$..*").OfType<Newtonsoft.Json.Linq.JObject>().First(o => o["email"] != null && o["password"] != null);

        public AddinFixture()
        {
            // Starts from no key at all, so nothing from an earlier run is left. The false
            // argument makes a missing key no error.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\Draberia", false);
            // Port 0 lets the system pick a free port. The server's first line of output carries
            // the URL it took.
            Server = Process.Start(new ProcessStartInfo("python3", "stubs/DraberiaCloud/server.py --port 0 --data stubs/DraberiaCloud/data.json")
            {
                WorkingDirectory = RepoRoot, UseShellExecute = false, RedirectStandardOutput = true
            });
            string first = Server.StandardOutput.ReadLine();
            ServerUrl = first.Substring(first.IndexOf("http://"));
            new Crypto().SetSettings("ExcelAddin", "ConfigCloudServer", ServerUrl);
            new Crypto().SetSettings("ExcelAddin", "ConfigEprServer", ServerUrl);
            Excel = new Microsoft.Office.Interop.Excel.Application();
            Excel.Workbooks.Add();
            // Set before raising, since the initialize handlers run inside RaiseAddinInitialize.
            Addin = new AddinModule { HostApplication = Excel };
            Addin.RaiseAddinInitialize();
        }

        static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Enterprise.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// Stores a login as FormLogin does, with the token the cloud gives for these credentials.
        /// </summary>
        public void Login(string email, string password)
        {
            var crypto = new Crypto();
            // The credentials go in the query, escaped, with an empty body. A reply without
            // tokens.auth_token.token throws on the null in the chain.
            string json = new RestClientInterface(ServerUrl + "/api/v1/auth/login?Email=" + Uri.EscapeDataString(email) + "&Password=" + Uri.EscapeDataString(password), HttpVerb.POST, "").MakeRequest();
            crypto.SetSettings("ExcelAddin", "Username", email);
            crypto.SetSettings("ExcelAddin", "Password", crypto.Encrypt(password));
            Globals.Token = (string)Newtonsoft.Json.Linq.JObject.Parse(json)["tokens"]["auth_token"]["token"];
            crypto.SetSettings("ExcelAddin", "Token", crypto.Encrypt(Globals.Token));
            crypto.SetSettings("ExcelAddin", "UseToken", "False");
        }

        /// <summary>
        /// Clicks a ribbon control of the add-in, named by its field in AddinModule.
        /// </summary>
        public void Click(string controlField)
        {
            ((OBDELIXRibbonControl)typeof(AddinModule).GetField(controlField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Addin)).Click();
        }

        public Worksheet Sheet(string name)
        {
            // Null when the active workbook has no sheet of that name.
            return Excel.ActiveWorkbook.Worksheets.Cast<Worksheet>().FirstOrDefault(s => s.Name == name);
        }

        /// <summary>
        /// Runs an action while a timer hands each window that it opens (a dialog, a form) to the user's part, once;
        /// the user's part runs after the tick, so that a dialog it opens is handed on too.
        /// </summary>
        public static void WithUser(Action<Form> user, Action action)
        {
            // The timer ticks every 50 ms while a form stays open. This set hands each form on
            // only once.
            var seen = new HashSet<Form>();
            // A WinForms timer ticks through the message loop, so only while action pumps
            // messages, as a modal dialog does. Disposing it at the end stops the ticks.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Iterates a snapshot of OpenForms. A form not yet visible is not added to
                    // seen, so a later tick picks it up.
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
                        if (form.Visible && seen.Add(form))
                            form.BeginInvoke((Action)(() => user(form)));
                };
                timer.Start();
                action();
            }
        }

        /// <summary>
        /// Clicks a ribbon control; the window it opens goes to the user's part, each message is read and closed.
        /// Returns the messages shown.
        /// </summary>
        public List<string> Run(string control, Action<Form> user = null)
        {
            List<string> messages = new List<string>();
            WithUser(form =>
            {
                // A form with a RichTextBox counts as a message: its text is kept and it is closed
                // unanswered. Every other form goes to user.
                RichTextBox text = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                if (text != null)
                {
                    messages.Add(text.Text);
                    form.Close();
                }
                else if (user != null)
                {
                    // Deferred once more, so user runs after the current work on this form
                    // returns.
                    form.BeginInvoke(user, form);
                }
            }, () => Click(control));
            // Holds only the messages read while the click ran. Forms opened after it returned are
            // never handed on.
            return messages;
        }

        /// <summary>
        /// Finds a control of a form by its name.
        /// </summary>
        public static T Control<T>(Form form, string name) where T : System.Windows.Forms.Control
        {
            // Searches nested controls too. Single throws for no match or several, and the cast
            // throws for a control of another type.
            return (T)form.Controls.Find(name, true).Single();
        }

        public void Dispose()
        {
            // Kill is not called for a process that has already exited.
            if (!Server.HasExited) Server.Kill();
            Server.Dispose();
        }
    }

    /// <summary>
    /// One AddinFixture, and one Excel and server, is shared by every class in the "Addin"
    /// collection. xUnit runs the tests of one collection one at a time.
    /// </summary>
    [CollectionDefinition("Addin")]
    public class AddinCollection : ICollectionFixture<AddinFixture>
    {
    }
}
