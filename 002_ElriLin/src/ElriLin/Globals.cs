/*
 * Holds mutable static fields that forms and helpers read and write directly. These cover server
 * addresses and options with defaults, the signed-in account's token and licence figures, the data
 * the imports gather, column type lists for the sheet being written, and chart totals and colours.
 * Only initializers assign values here, so values persist between imports until other code assigns
 * them again.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    /// <summary>
    /// State shared by the add-in's ribbon, forms and helpers: settings read from the registry,
    /// the login and licence of the account, and the figures that the reports collect.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Chooses how MessageWindow.MessageBox presents a message; YesNo is used for the
        /// confirmation before endpoint actions, whose answer is then read from YesNoDialog.
        /// </summary>
        public enum MessageType
        {
            Error,
            Information,
            Warning,
            YesNo
        }

        // settings (HKCU\Software\Draberia\ExcelAddin), with their defaults
        public static string CloudServer = "https://cloud.draberia.com";
        /// <summary>
        /// Suspicious activity requests go to this server instead of CloudServer.
        /// </summary>
        public static string EprServer = "https://epr.draberia.com";
        public static bool UTC = false;
        public static bool ConfigIds = false;
        public static bool NoCombine = false;
        public static bool GroupNoChildren = false;
        public static bool GroupZero = false;
        public static int ApiBatch = 2000;
        /// <summary>
        /// Batch size that GetSuspicious passes to GetList, separate from ApiBatch.
        /// </summary>
        public static int ApiBatchSuspicious = 500;
        public static int MaximumRowsToStripe = 10000;
        public static bool Mask = false;
        public static bool SendAnalytics = false;
        /// <summary>
        /// Created during type initialisation; the helper keeps the tracking id and version given
        /// here and sends nothing while SendAnalytics is false.
        /// </summary>
        public static GoogleAnalyticsHelper Analytics = new GoogleAnalyticsHelper("UA-000000000-0", "");

        // login and licence of the account
        public static string Token = "";
        public static string LoginUser = "";
        /// <summary>
        /// The account fields start empty, zero or false and keep those values until code assigns
        /// them.
        /// </summary>
        public static bool TwoFactorAuthAccount = false;
        public static bool EPREnabled = false;
        public static string AccountId = "";
        public static string LicenseName = "";
        public static string LicensedProduct = "";
        public static int LicensedSeats = 0;
        public static int LicenseUsed = 0;
        public static string LicenseExpiration = "";
        public static int LicenseExpirationDays = 0;
        public static bool FoundLicenseInfo = false;

        public static string ExcelVersion = "";
        public static string ExcelAddinVersion = "";
        public static string Timezone = "";

        // what the imports collected
        public static List<Group> Groups = new List<Group>();
        public static List<Group> GroupsAll = new List<Group>();
        public static Dictionary<string, List<string>> Machines = new Dictionary<string, List<string>>();
        public static JObject ReportDefJson = new JObject();
        public static bool NoDetections = false;

        // columns of the sheet being written, by the type of their values
        public static List<int> dateTimeCol = new List<int>();
        public static List<int> integerCol = new List<int>();
        public static List<int> durationCol = new List<int>();
        public static List<int> referenceCol = new List<int>();
        public static List<int> percentageCol = new List<int>();
        public static Dictionary<int, string> derivedCol = new Dictionary<int, string>();

        // figures that the report charts give to the executive summary
        public static double ActiveAgents = 0;
        public static double ProtectedAgents = 0;
        public static double EndpointScanNeeded = 0;
        public static double EndpointRemediationRequired = 0;
        public static double EndpointRebootRequired = 0;
        public static double EndpointIsolated = 0;
        public static double EndpointSuspiciousActivity = 0;
        public static int ChartBottom = 0;

        // chart labels and colours
        public static string ConfigActiveText = "Active";
        public static string ConfigOfflineText = "Offline";
        public static string ConfigExpiredText = "Expired";
        /// <summary>
        /// By their names these are hours: 72 is three days and 720 is thirty.
        /// </summary>
        public static int ConfigActiveHours = 72;
        public static int ConfigExpiredHours = 720;
        public static Color Green = Color.FromArgb(112, 173, 71);
        public static Color Blue = Color.FromArgb(68, 114, 196);
        public static Color Red = Color.FromArgb(192, 0, 0);
        public static Color Derived = Color.FromArgb(255, 242, 204);
    }
}
