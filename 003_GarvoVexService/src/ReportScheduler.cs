/*
 * Holds the scheduler's shared state and its entry point for running saved report schedules. The
 * constructor records a timezone label in Globals and builds the login helper from
 * ManagementServer. CheckSchedules locates the user's registry hive and reads each schedule stored
 * there as JSON. It selects the schedules that are due in the current hour, overdue from an
 * earlier day, or marked to run immediately. Each selected schedule then passes through
 * InitializeVariables, Login, the data-gathering calls, UpdateSchedule and Generate. Those calls
 * exchange data through the instance fields declared here rather than through parameters, so
 * schedules are processed one after another, with Locked set during each.
 */
using ElriLin;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Security;
using System.Text;
using System.Timers;
using Common.Logging;
using log4net;
using DraberiaExcelAddin;

namespace GarvoVex.Service {
    partial class ReportScheduler {
        #region Global Vars        
        /// <summary>
        /// Logger supplied to the constructor. It is never null after construction, because the
        /// constructor throws on null.
        /// </summary>
        public Common.Logging.ILog Log { get; private set; }
        /// <summary>
        /// Set to true before each selected schedule is processed in CheckSchedules, and back to
        /// false after it.
        /// </summary>
        private bool Locked = false;
        private System.Timers.Timer workTimer = null;
        /// <summary>
        /// Reset and restarted for every schedule in CheckSchedules, so its elapsed time covers the
        /// current schedule only.
        /// </summary>
        private Stopwatch stopWatch = new Stopwatch();

        private ExcelHelperService eHelper = new ExcelHelperService();
        private ExcelHelper globalEHelper = new ExcelHelper();
        /// <summary>
        /// Reads add-in settings, such as ProcessTrends, in CheckSchedules.
        /// </summary>
        private Crypto crypto = new Crypto();
        /// <summary>
        /// Replaced in the constructor by a helper built for ManagementServer. Login uses it when
        /// OneViewAccount is set.
        /// </summary>
        private OneView.OneViewLogin oneViewLogin = new OneView.OneViewLogin();

        public StringBuilder report;
        public StringBuilder emailFile;
        public string email_file = "";
        public string email_local_file = "";
        /// <summary>
        /// Base address read from the ExcelAddin ConfigCloudServer setting, with a fixed cloud
        /// address used when the setting is null. Login and GetLicenseInfo append paths that begin
        /// with a slash, and the constructor passes it to the login helper factory.
        /// </summary>
        public string ManagementServer = new Crypto().GetSettings("ExcelAddin", "ConfigCloudServer") ?? "https://cloud.draberia.com";
        /// <summary>
        /// Auth token stored by Login and sent with the account request in GetLicenseInfo. It stays
        /// empty until a login succeeds.
        /// </summary>
        public string Token = "";
        public int BatchRecords = 1000;

        //Schedule vars
        public string ScheduleJson = "";
        /// <summary>
        /// Registry user id found by SearchSubKeys. Its hive under HKEY_USERS holds the add-in
        /// settings and the schedules read by CheckSchedules.
        /// </summary>
        public string RegistryUserId = "";
        /// <summary>
        /// Profile path from the ProfileList key with My Documents appended. It stays empty if
        /// building it throws.
        /// </summary>
        public string UserDocumentFolder = "";
        private string EmailFrom = "";
        private string EmailTo = "";
        private string EmailCC = "";
        private string EmailBCC = "";
        private string EmailSMTPHost = "";
        private string EmailSMTPPort = "";
        private string EmailUsername = "";
        private string EmailPassword = "";
        private bool EmailSSL = true;
        private bool SendHTML = true;
        private bool SendPDF = false;
        private bool GroupNoChildren = false;
        private bool GroupZero = false;
        private bool ProcessTrendsPref = true;
        private bool EnableAgentInfo = false;
        private bool EnableSoftwareInstalled = false;
        /// <summary>
        /// Holds the registry value name of the schedule being processed, assigned just before
        /// InitializeVariables.
        /// </summary>
        private string ReportName = "";
        private string ReportDuration = "";
        private string NextRun = "";
        private string Repeat = "";

        //Data vars
        private DateTime StartDate;
        private DateTime EndDate;
        private string AccountName = "";
        private string GroupName = "All";
        private List<string> GroupIds;
        private Dictionary<string, List<string>> Machines;
        private List<string> MachineIds;
        private List<Group> GroupsAll;
        private List<Group> Groups;

        // License
        private string LicensedProduct = "";
        /// <summary>
        /// Filled by GetLicenseInfo from the highest-precedence active license. LicensedProduct,
        /// LicensedSeats, LicenseExpiration and FoundLicenseInfo are reset on every call.
        /// </summary>
        private int LicensedSeats = 0;
        /// <summary>
        /// Machine count from the account reply, kept apart from seats. An account with 180
        /// machines on 200 seats stores 180 here and 200 in LicensedSeats.
        /// </summary>
        private int LicenseUsed = 0;
        private string LicenseExpiration = "";
        private int LicenseExpirationDays = 0;
        private bool FoundLicenseInfo = false;

        // Auth
        private string UserName = "";
        /// <summary>
        /// Credentials used by Login on either path, as the email and password fields or passed to
        /// the helper.
        /// </summary>
        private string Password = "";
        /// <summary>
        /// Chooses which path Login takes. When false, the direct login endpoint is used.
        /// </summary>
        private bool OneViewAccount = false;
        private string OneViewSiteId = "";

        // HTML Attachment vars
        private string HTMLAttachment = "";
        private string PDFAttachment = "";
        private string TitleImage = "";
        private bool ShowUser = true;
        private string DetectionQuery = "";
        private string StartDateString = "None";
        private string EndDateString = "None";
        private string QuickSet = "";
        private bool NoLimit = true;
        private string ReportPeriod = "";
        private bool NoCombine = false;
        private int TotalThreats = 0;
        private int TotalEndpoints = 0;
        private string EndpointQuery = "";

        private double ActiveAgents = 0.0;
        private int ActiveAgentsCount = 0;
        private double ProtectedAgents = 0.0;
        private int ProtectedAgentsCount = 0;

        private string ActiveThreats = "";
        private string ColorFlatGreen = "#27ae60"; // flat UI color picker
        private string ColorFlatBlue = "#2980b9";  // flat UI color picker
        private string ColorFlatRed = "#c0392b";   // flat UI color picker
        private string Health1 = "";
        private string Health2 = "";
        private string Health3 = "";
        private string Protected1 = "";
        private string Protected2 = "";
        private string Protected3 = "";
        private string Online1 = "";
        private string Online2 = "";

        //KPIs
        private string ConfigActiveText = "Active";
        private string ConfigOfflineText = "Offline";
        private string ConfigExpiredText = "Expired";
        /// <summary>
        /// Hour thresholds: 72 hours is three days and 720 hours is thirty days.
        /// </summary>
        private int ConfigActiveHours = 72;
        private int ConfigExpiredHours = 720;
        /// <summary>
        /// Yellow and red thresholds in pairs. In the KPIAA, KPIPA and KPILE pairs the red value is
        /// below the yellow one. In every other pair the red value is above the yellow one.
        /// </summary>
        private int KPIAAYellow = 80;
        private int KPIAARed = 50;
        private int KPIPAYellow = 80;
        private int KPIPARed = 50;
        private int KPISNYellow = 20;
        private int KPISNRed = 50;
        private int KPIRRYellow = 20;
        private int KPIRRRed = 50;
        private int KPIBRYellow = 20;
        private int KPIBRRed = 50;
        private int KPISAYellow = 20;
        private int KPISARed = 50;
        private int KPIIQYellow = 20;
        private int KPIIQRed = 50;
        private int KPILUYellow = 90;
        private int KPILURed = 95;
        private int KPILEYellow = 30;
        private int KPILERed = 15;

        private string MostAtRiskGroup = "None";
        private string MostAtRiskUser = "None";
        private string MostAtRiskEndpoint = "None";
        /// <summary>
        /// Login sets this from the feature flags. GetLicenseInfo then sets it from the chosen
        /// license, and that value stands when a license is found.
        /// </summary>
        private bool EPREnabled = false;

        private double EndpointScanNeeded = 0.0;
        private double EndpointRemediationRequired = 0.0;
        private double EndpointRebootRequired = 0.0;
        private double EndpointSuspiciousActivity = 0.0;
        private double EndpointIsolated = 0.0;

        private int EndpointScanNeededCount = 0;
        private int EndpointRemediationRequiredCount = 0;
        private int EndpointRebootRequiredCount = 0;
        private int EndpointSuspiciousActivityCount = 0;
        private int EndpointIsolatedCount = 0;

        private string ActionStatusLabel = "";
        private string ActionStatusValue = "";

        private bool MacEndpoints = false;
        private bool WindowsEndpoints = false;

        /// <summary>
        /// Set from each scanned schedule's detection.save_to_disk property while CheckSchedules
        /// selects schedules. It defaults to false when that property is absent.
        /// </summary>
        private bool SaveDetectionsToDisk = false;

        // Logo
        private string EmailLogo = "iVBORw0KGgoAAAANSUhEUgAAAKwAAAAcCAYAAAD8+1StAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAABOQSURBVHhe7VsNnFTVdR+Miuy89wbwqzS01NSYiPlogsrHzntvZxcMP2ubNpaaNGlCqyXVtNXEX7EYFCVqGmMaa9Qq0agx8QNEg1GrJQJFPnbmvjczwC7gQoIsH4H6AQELguD0/z/3vtn52p3dlRBT9vx+9zcz555777nn/u+559z3JvbbQ4VBscnPDR7WGPy+5YVnx6bMfZ+pOCbJ9tT3LVe9Ybnh7YZ1bJKVzPowxJdjsVnHGVavKZFcPcx2g3+2vewHDeuI0MkTltmWpx6wkmqT5Qa7UTKJ5EvDTPUxSbafX+s0dxRg63sM69gjxw8nw3u9AWMUANrrDLtXRFABrI84qfUF2w/zRxK0DX76dyw/t9FuaivYTWsKGGetM27FcFN9TJLtqrVOah0AGxxVwA5282fQodlu5qphE4OEYR99SiTDMbYX7rT9Vdy1LO/AKDfIUVyHBKxe8JiAyQsAqraC5WVXWsmlpxqRd0Xx5pWnw0gbuJGkeEH7AGB/M4B1vOy1zsRXsA6rtifc1jMM++jSsIkLE5YfLi8CTgpA6+fqgvZUv82y3fDx8rYatPCE9xqxd0UDgK2m3xxgg2ud5pcxrto2NBWOMuyjSxj8artpdRfYouL3DNrTJ+Xjth/MFXDWautl98c9lTLi1TSrcFxsSqFu8vSeAWxR3/qnTn9o9JS2E5FDnDqkecX7G1w1Yvj5rY6pqqIuwGb/w7AiGiR6/poIucQ1AlhXbWUCbNh1CPbqc5KMHKoWNpgoIW5db4BQXQS02XccLzML4sWF0p5VVXvW0iJ14TzTJBab3DGYmwPgu59e2fKDBTDAT+GJ59pe5nuOm/48eKcY6SL1CNjRbSc6yeAKKxneiqTstrif+azwSwhHVzPr7KT6Jj6/bXmZz5iqImHhL2Sd3Rh8y2pU1/BGQvjJ8AuI1+ZAx0eh+1No+4ztpudD/zkIe65I+Cv/QDooo8Ig8h1XXQBdr7RTmQ+RO8zN/B76ugl9TRUxQ0wgxWm4wUKULbDrm5jvLnyuRpnT4GU+YUSLBL4GrKvuPQn9Wn72srgb3o1+nqBNkZg+gnWdxnBN5FvSJ6PPmZab+Q5s9BHppBuyk/mzML+bYa9buB5si3FuJAbwuVScmxu8ibHuxO8bbLf1JqzfbDuZPst0EYtdFDRYbngx6u+C7Hzo9Axs8VjcDW5K1JgP6RR37QiM+VXo+JDlpjU2vMw8K5l5EGPdYjepsXTxf6m9YdgFtMoioA0B2uB6dixg9ZSJWXtux6zenqAXbOS4FUOcVNsa2aFsKwWTx6dDLy3yaoPjhpdQPqIeAYuda6faFjrNGwtO8wbUr142yl98ktSRUG/5+QWsc5raISOZ9arY6LknGgkhjP28yKR43OXbYmOebjD8x6VNUVetr5wq1MVVrzpuZgY3jnQEGjIh/F0sUpvYAPKw2ywY/krYbBvnbrm5HxvR2NDx4SjULSv27+dKCvIJyQeC13GSXWSaCGHctSLvBltFh1RbwWnpgP7rTEHyi/o4NteZcBQx2B6Ja0di4uYC7NHjVRjW+oZEyy8w/prN1pjFp8Rb1n3UwW9tQ+jpKdSF+L1e7Gnsdtjx85PZnqECZF7kHKQ+1Q5dsMbUC22Aib2ov1oGM2SnVn0I/PXsnzZyUmsLWFf55O/ExE72cQcmHtwrxqoEW1URUB8G6m/VYIWxegKrFNRjUeH9phm9aOhFNpWRBeFG4CcWvonJHuSl39z+hB9MMU3qhgRxV90tc2BfntpOj2OqYkP81pEwxGsyFnXipvDCvfB+5xuRWIyhjRuu0wBBP64qAiru5Wbb9GRFfY3OomfJ96SabZrEeFTCrlt0Aos5uWo/9D4Uycb9cKkRJTjm2lxQsRf7k01wAO0PddlkDZPYl2kH00wDVvSlTPYQ5hSg3MnTAd7pOnxf2VUf/i3bIE+5jYBB23X0gNJRJQHYkF+mgZV5iCxuQHy/w0qmv4t1yOg+g334/kPwbocH/B7q/41yPF0w9jNiMzd8C5vtQchdivqLER7+E8aGh+ZaZQ9io/6JjAnCHOawDWTfgswcOIGv4PtlsMNVcdiWuiSS2b9gTJLTC10KtO4KjRcZoVZ9deHOx9Hw70avGCbnx5vCS3jfazflx2JCru2np1q+ehr9H5Z2WFTLy+ei46weYJ2kulzPAfqhOO6KIhidptznNVhZZ3Sid8TRY0Ri8cbcOdqLwSMAPI6nvm6qsMjBh7EJvhhPhi3wcuNsNzsBizQFxr4PC7NP+uXYbnZ3vDF9DtvI0e8FnV121XoVAYRQinINXv4T6OPN4kaAp+QiccyEqz6JBZ6D9u9IW26KklACsggJ2mnbAPJJbjpTJTTcXzUSc3qZXg22/BF5cV81GcdzMJ5Mt4hgBQ1NZT+O+R6gnaFbVegEvJTEsG1VMSxzFoxxmHN1kplrDbtIEoIC9LJx/GC+5hYGQafAbKYnNa8bQuNd2qBdICszchW/u9KNvPbeT9RNVBBgwxM+ZzwC28AjBeNYVQ+wdio7ATyAHe3Eq2XEo5AQcz5gdDBtIcMNkVTPRw9HYOALBVwC7AB16aJ374kwzjcESDLPPD3nP5JfBVgcnzKmq3JxN3MJvRjl4OW/3KUTvKifnUF+kRBmwCbao/F49LLfNTUGsEy61N2GVUUYe54B16KYXzherh/9sF14vrrZiJURAPl1nUSHm+Pj86cZdpGQL/R4SwCQT9fAC3Y4E9QfGnYZwWldT6eBuW1K+Lmhktu4AUJFhBi+Kjq3moTJHBKjlhUBzAF8vq13ZGV9RdEeAvL0BhV14i0BjjHBCWbIbgkTmKEBwPFDLGBOgFMPsMyoi8e+BtAd5DNhAL/DtCGgkdTgyAGQKB8ZHPyv8SRge3is3fASHyW/Hlleq9sFWCxAUt1KfjlgMQ8kUQDnzMqLdvCuk/gO7SUG9UOJAUuJR6GMIZtOPWrYJYDt/loLdY8awL7E/EF4CJ+01w1DAkUEI0JcD0AvYhvHCx8w3DKqd62Fud4u/buqY4TJAyoJjmgq1wQye/lQSPOyoczHDet6WGR7AtCuAkMzbkBs+A8A7MGip6hVZOAQGW16KjLgJ6vCBQLWDRZUXGsM4pUNlWXcI0nKechEJROMPCxKMvPXFK4H2NMnvRDHpjAxGxbXVT8jP+7ncASiH+rvqp0Nfu6P2FbGkE2m+4d+GhTs21WbeF1HfimNHNc5JD4pf1qpvjwyo/nq41lJMlMGWOgEuZUjLtpWtXhYnBsluRA7wcMi1pP4F9k2Cy/moY+2qWwMhZNKE/h9AezSCLCO23qBtiHCGYRkImgIep6NMGIfbRNHMm7YZVQPsBhLbwjY0W7Jn9XwqbUjhjTn3h8VuXVoUldrWwdv6biX7bLzmdug3Vv0sgjZxpo1Lj+ZoeD6MkDKd9XZhXz1VYD2bVngSKYoKxPfw5sGyuoYKdxf6pUlhjUej9QgMVJwD8oqTO5VAO0NXYLXoSzasl0E2PALbFMPsCS0fzDK3DknLhDm8c3IOwGUz4qcG/xQ83jsBffptiqMwI4Q4gXyIhoOI0PPm+FxVkJ+R4W+yHajefYEWAXAVic56LcLsCjok4nM3tICGX0CHiHA8p4X4yC2FXDMFEFDcT+4iqEHHM/W+PjlVeEAqTeANSEYE/Q9KL8qL8FutMUpx3XM7uedM9vFGwU7O+UmBwVgfhv6bRBnghCPeusBvPARM4AuenF/IJWGMNB0ZO6IKUtAK14L2baXK+7E0Yi5oPBqAyoU49388G9Yj9/jocgvBSxSqByOQlPK2vUVsFE4wWPdC37FWwD0sUTzBDTTKYfd+znNQ1iAhZOkildD1BM6wMvIsU4SsHpKySLSRvJZoq+ASNvjSABWbxqMU1YwBoskKTkmKeJx+gtYEvS8X+JML1hSGhYg/PgvuYbC5jesKuoTYF0A1s3srlF2sUB2a+QYSQzFaEP03Y7PA+xHxkJ+ANl1tpceH0t4mWliKAGJNjy9qumjSA0Mxv2szlhlIbJ7Ku9LSQDOo8WFpJwX7Dxpos4mLS/7giw6wQIAIuS4C8fyt7CgvCq7hYbVbfoD2Oyn0V4nXiyN6l7osls2GSYfXb4jTjwTG+1VMw6y/OA+9I2wCHJiaPVF6RDEi3NuKq1v8BpiVL4xdmukLz4fM3N894CVeaE/hGIybkWRByMlV31o22/AYt5/auy4D55rtPCS+bOwgd+gzvFk9cOXiHoXEsB7e+qVuJ//yNBU+6iEmz+jVpEnZTWegDERa2jkSZy5Ev38DPoelqs/P/uivuSl1zOGN16meG9aSjgur2c8ZXm5PU6NJ0okGtDsMO2RvIwYlE9+AIodBDMWdlfp1VNE6H+WBnslYFfXBaztrfwgQLVXAMqx9fWNyGPS4an+YsuIYpxgYXFTReELPTPiJ7kiIvGBgxsoLSeg/5LwSwiGbYrm2h/AQn6mnDRsT6+drE66uqPeAVY9ZsD136P8TcWHKfGx4gA2a93Dr5GH35fqzaO20d4iWIPqAtZTd0oMi9OrdMx+06zCcZjjTwxu3hQevtymwWUM74XXSEUVzTrOcdP/goTsc4ZRRQjWn5BFFq+d3cYjl3wmPOh3N42E8TpKd7yQv/h4eJIXawHWGdc2HLq1a8ByY6ltvBmQdoaYKLFfA2jTB4GAY8XNfMeICQGIM2w/Aqwp0i7sPNkkAbzVwDi/0IYK9g6ZkD5X+CUEIH5b69tfwIYl11o8ecof2fZE9QHLC3z1PMGFcZ6lfU2FEI7kh3Rd8Jz+rRbwt+Oph0WgG+oCbLC1NmDD2Qw3ANjOnoDfF8KYxpEFBWGcxMzUCzfKIrLCVYiV+v6Cx8kT1tkwwM/1zs29bbvpolciwDDgNpNV73MamajplzQkc+TRF12SVwCWBJ0WFT03vaivbrSSraMtf/mH9ZVZYRBknoompouAlve5ZY81eSkPWSQzUq8L9EKIoowISJ7YLJb+ADwswPVYdO0x5D2KYCqBHHn0/gAW4cm50ME8OJCTIIgnw49VXQFOaTux8ujsAmzte1jHy5wHfXaZ5KrqbhPe/LMyL4Q6iB0nWX7Yyblic1eFeaUE+Rkm/t1Z656Vtwva+SnEsOHFhv2uCGPeoR1d5n8NC0xe0Xi5/XLkM14znrEvRAW1x0CCVvGsmATD/UDHhJIYIW4MlqDNT8HHZqH3NMdzTcAigxXAGpAhnsYCH0DbLdD9bC2DbJ6xTgRC8cZBp3NBW1n4wCs1tNE3A5EsFgv9ld09Wr66XMbU/RyCDgq2WYBx8oiDD+u56vb9AazeZMF8/WgW8xLQIu52gyWw3xP4nIc+nwZvOYprGglpwMpcl/Ex9lA39Bx/9bkJL5fC3KZDzw5jr5pvzDHZwRjbZS18nkxi+63RNVN3VLQJ9LWSmWuZEzBZGn5+h7xZxocNjheukysqL9tJXeCMxlrNraO5GZEMX4Dk6Wro9zDyDJMvwDkgPJJHsE3ZTze4Kz5JZxRPrvyY5ab5eBaJOuzrZ1doeUN8ixzH+CGzQ+YYdq/I8hefYnl5hYn8EsfKXxl2Gck9nJtplQmjyGU5jS7HYf4dTAIbhl5e12NRuuJGHvl8U0rqtNfTIMvvamhs/ThFKC/vKbA/yiHjtXz9WLKSoOedNo+2aCx5wWXVlaZaaMSYoMGJ7mghE+kb3RBgMfYJaPHdadnAsQSwQ8cvHwXeFnmensLx6K9K17rbJTH5gN4vRWPQYRTHwVzoRRMTX8HnmstNEyHIrZWbA7aRjRedFllpq5/lB/th0/KnZyVke/kfFd+TQD8AWPHBRHdEIGGsHToJ4prBacij3K5TDDpciLEhg7WgHE/O6P0I2EvmNXFTwfFXybsK8jZYqn2D07IRfcIOctJmDoo87cJ+vOx+x2+tDkUdX/09FmKPHJF+Wh419oaQpV+Kidw9OJn5gGHVpPik5ac5bjiTngE7dDs2xv/gezuU+1eM+xl6MF3UgmICZIiv4SFbno7JLwV4t0PudXi6IGHG5KmAuh+jzEef8E7BAsdP10xk5CkV4216MsjCQD+p+drb5I7B6PfvIPc8ymYszmsoG9H3Qxjnj/H9YeMF/xNzkBiUCaHth3ehPIk2T6HMLn2bq5KYFWNjfIWy6Gc99NmJvl/F9058b0P4syjhpf/ciAvJyyEevBRDJbnyUTvwG/ZQ2+AwWnE035MQz9p9aCehgKsCATs3ih92eztQShjrQsz7BY7FNUBZQy9qqoWGpXLnoO/bIPsS5tAJGdgt2Aq5EHaax9cMHS97nggj5EFfX4L8/ZBdArmfo/41fAc2FLChHq8M68rIagySHMjycwc5aGVGXpMkC+/9i8PMIHk5zaNp2Bg+sowMyz6i0g0hlmRbBvX6z4h9/8Nkn2lacAJjberLFzi69KPedfTtNc19H8HLeXEcXpbL49weHmufOfm5wdIGjiBqUzv8qE1Y38vMTcUWhjKGXZ+mFU7gX6Bk/eSRc+2NMXLc40OsMdpu1I2vpva0XnwVkiEcrzJZdN+9WV9MmjsOE1oIxC+2/PR1cnE7QP+faBAc01P6tqDrlcrfbuJbVDhq+Sa/JcfSUfBmA3RUKNGy+gMMIxzG437wZ4Y9QAP03iSA9QqGA0i2Nh6pO9MBGqBfD/mLj3fc3LP6TlV933AHaIDem2T+xiPvWjQ0BZ8y7Pc4xWL/B5JB9soGFFa6AAAAAElFTkSuQmCC";

        // KPI Table Message
        private string KPITableTemplate = "<table class=\"TableKPIMessage\"><thead><tr><th class=\"$KPITableMsgColor$\"></th><th class=\"$KPIBackgroundColor$\"></th><th class=\"$KPITableMsgColor$\">$KPIItem$</th></tr></thead><tbody><tr><td class=\"$KPITableMsgColor$\" colspan = \"3\" >$KPIItemMessage$</td></tr></tbody></table>";
        /// <summary>
        /// Buffer for KPI message tables built from KPITableTemplate. Tokens between dollar signs,
        /// such as $KPIItem$ and $KPITableMsgColor$, mark the parts that vary per item.
        /// </summary>
        private StringBuilder KPITableMessage = new StringBuilder();

        //KPI Messages
        private string MsgAllOK1 = "Everything is running smoothly and all performance indicators are within the thresholds set.";
        private string MsgAllOK2 = "Aye Captain, all instrumentations are running within specifications.";
        /// <summary>
        /// Like the other messages, this one carries tokens between dollar signs, here $XDays$, for
        /// the numbers that vary per report.
        /// </summary>
        private string MsgActiveEndpoints = "Active endpoints are those that have connected to the Draberia Cloud within the last <span style=\"font-weight:bold\">$XDays$ hours</span>. The current percentage of active endpoints is low and should be investigated. <br><br> Consider removing old endpoints that might have been decommissed or no longer valid.";
        private string MsgProtectedEndpoints = "Endpoints are fully protected with the real-time protection module. These endpoints do not have the real-time protection module installed or enabled.";
        private string MsgLicensesUsed = "<span style=\"font-weight:bold\">$PcLicenseUsed$%</span> of the license has been allocated. Consider removing endpoints that have not checked in for an extended period of time.";
        private string MsgLicenseExpire = "The $licensedProduct$ product is expiring in <span style=\"font-weight:bold\">$ExpireInDays$</span> days. Please contact Draberia for renewal.";
        private string MsgScanNeeded = "<span style=\"font-weight:bold\">$ScanNeeded$%</span> of the endpoints have not performed a scan in more than 7 days. This is possible for different reasons. For example, they are not in a policy with a regular scan schedule. Another reason is that the endpoints are offline when a scheduled scan is due. The Excel Addin has a feature to initiate bulk scan under Endpoints Computers &#8594; Take Status Actions.";
        private string MsgRemediationRequired = "There are <span style=\"font-weight:bold\">$RemediationRequired$%</span> of the endpoints with threats that were detected during scans that have not been remediated. This happens because a \"Scan+Report\" was specified rather than \"Scan+Remediate\". Initiating a Remedation command is equivalent to running the \"Scan+Remediate\" action. The Excel Addin has a feature to initiate bulk remediate under Endpoints Computers &#8594; Take Status Actions.";
        private string MsgRebootRequired = "There are currently <span style=\"font-weight:bold\">$RebootRequired$%</span> of the endpoints that should be restarted to completely quarantine items found during scans, or to complete Draberia software installations and updates, or to install Draberia software updates.";
        private string MsgSuspiciousActivities = "Suspicious activities were detected on these endpoints. Note that this is only available if there is a subscription to the Endpoint Protection and Response (EPR) module.";
        private string MsgIsolated = "These endpoints are currently isolated (quarantined). Note that this is only available if there is a subscription to the Endpoint Protection and Response (EPR) module.";
        private int NumberOfKPIWarnings = 0;

        private string HealthStatus = "";
        private string HealthStatusLabel = "";
        private string HealthStatusValue = "";
        private string HealthStatusLabelValue = "";
        private string ThreatCategories = "";
        private string ThreatCategoriesLabel = "";
        private string ThreatCategoriesValue = "";
        private string InfectedFiles = "";
        private string InfectedFilesLabel = "";
        private string InfectedFilesValue = "";

        private string MostAtRiskGroups = "";
        private string MostAtRiskGroupsLabel = "";
        private string MostAtRiskGroupsValue = "";
        private string MostAtRiskEndpoints = "";
        private string MostAtRiskEndpointsLabel = "";
        private string MostAtRiskEndpointsValue = "";

        private string EndpointOnline = "";
        private string EndpointOnlineLabel = "";
        private string EndpointOnlineValue = "";
        private string EndpointOnlineLabelValue = "";
        private string EndpointOS = "";
        private string EndpointOSLabel = "";
        private string EndpointOSValue = "";
        private string EndpointPolicies = "";
        private string EndpointPoliciesLabel = "";
        private string EndpointPoliciesValue = "";
        private string ThreatData = "";
        private string ThreatDataLabel = "";
        private string ThreatDataValue = "";
        private string ProtectionStatus = "";
        private string ProtectionStatusLabel = "";
        private string ProtectionStatusValue = "";
        private string ProtectionStatusLabelValue = "";

        private string LatestWindowsEngine = "None found";
        private string LatestWindowsUpdatePackageVersion = "None found";
        private string LatestWindowsComponentPackageVersion = "None found";
        private string LatestMacOsEngine = "None found";
        private string LatestMacOsUpdatePackageVersion = "None found";
        private string LatestMacOsComponentPackageVersion = "None found";

        private string EndpointVersionWindows = "";
        private string EndpointVersionWindowsLabel = "";
        private string EndpointVersionWindowsColorLabel = "";
        private string EndpointVersionWindowsValue = "";
        private string EndpointVersionMac = "";
        private string EndpointVersionMacLabel = "";
        private string EndpointVersionMacColorLabel = "";
        private string EndpointVersionMacValue = "";

        private string UpdatePackageVersionWindows = "";
        private string UpdatePackageVersionWindowsLabel = "";
        private string UpdatePackageVersionWindowsColorLabel = "";
        private string UpdatePackageVersionWindowsValue = "";
        private string ComponentPackageVersionWindows = "";
        private string ComponentPackageVersionWindowsLabel = "";
        private string ComponentPackageVersionWindowsColorLabel = "";
        private string ComponentPackageVersionWindowsValue = "";

        private string UpdatePackageVersionMac = "";
        private string UpdatePackageVersionMacLabel = "";
        private string UpdatePackageVersionMacColorLabel = "";
        private string UpdatePackageVersionMacValue = "";
        private string ComponentPackageVersionMac = "";
        private string ComponentPackageVersionMacLabel = "";
        private string ComponentPackageVersionMacColorLabel = "";
        private string ComponentPackageVersionMacValue = "";

        private string TopApplications = "";
        private string TopApplicationsLabel = "";
        private string TopApplicationsValue = "";
        private string TopApplicationsMac = "";
        private string TopApplicationsMacLabel = "";
        private string TopApplicationsMacValue = "";
        #endregion

        #region Initialize
        /// <summary>
        /// Builds the timezone label used in reports. It then replaces the field-initialized login
        /// helper with one created for ManagementServer. A null logger throws ArgumentNullException
        /// before anything else runs.
        /// </summary>
        public ReportScheduler(Common.Logging.ILog logger) {
            Log = logger ?? throw new ArgumentNullException("logger");
            System.TimeZone currentTimeZone = System.TimeZone.CurrentTimeZone;
            string standardName = currentTimeZone.StandardName;
            string daylightName = currentTimeZone.DaylightName;

            DateTime now = DateTime.Now;
            TimeSpan utcOffset = currentTimeZone.GetUtcOffset(now);
            // The daylight name is chosen only when the current moment falls in daylight time for
            // the local zone. Otherwise the standard name is used.
            bool isDst = TimeZoneInfo.Local.IsDaylightSavingTime(now);
            string timezone = "";
            if (isDst) {
                timezone = daylightName;
            }
            else {
                timezone = standardName;
            }
            // Drops the seconds from the offset text. -05:00:00 becomes -05:00, and 05:30:00
            // becomes 05:30, which the next line prefixes to give +05:30. A zero offset gives
            // +00:00.
            string UTCOffset = utcOffset.ToString().Substring(0, utcOffset.ToString().LastIndexOf(":"));
            UTCOffset = UTCOffset.StartsWith("-") ? UTCOffset : "+" + UTCOffset;

            // Example label: two spaces followed by (Eastern Standard Time UTC-05:00).
            Globals.Timezone = "  (" + timezone + " UTC" + UTCOffset + ")";

            string nowDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // When Globals.UTC is set, the local label is replaced by the fixed UTC text.
            if (Globals.UTC) {
                nowDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                Globals.Timezone = "  Coordinated Universal Time (UTC)";
            }

            // OneView's portal as configured for the add-in, its SSO login on the cloud server
            oneViewLogin = FormLogin.NewOneViewLogin(ManagementServer);

        }
        #endregion

        //Begin === schedule

        #region Check the schedules
        public void CheckSchedules() {
            // Selected schedules keyed by registry value name. Value names are unique within one
            // key, so Add never meets a duplicate.
            Dictionary<string, string> schedules = new Dictionary<string, string>();

            // SearchSubKeys returns the text Not Found when no suitable user hive is located. The
            // method then returns without selecting or running anything.
            string UserId = SearchSubKeys();
            RegistryUserId = UserId;

            if (UserId == "Not Found") return;

            DateTime from;
            DateTime to;

            // Truncates the current time to the start of the hour. At 14:37, today becomes 14:00
            // and the window runs from 14:00 up to but not including 15:00.
            DateTime today = DateTime.Today.AddHours(Convert.ToUInt32(DateTime.Now.ToString("HH")));
            from = today;
            to = from.AddHours(1.0);
            try
            {
                // ProfileImagePath is read with Not Found as its default, so a missing value
                // yields Not Found\My Documents. A missing key returns null, which makes
                // Path.Combine throw, and that is only logged.
                UserDocumentFolder = System.IO.Path.Combine((string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + RegistryUserId, "ProfileImagePath", "Not Found"), "My Documents");
            } catch (Exception e) { Log.Error(e.Message); }

            // Check for Analytics
            RegistryKey rkUserSoftware = Microsoft.Win32.Registry.Users.CreateSubKey(UserId + "\\Software\\Draberia\\ExcelAddin");
            // CreateSubKey opens the key or creates it when absent. The Analytics value is stored
            // as a string, and a missing value converts to false.
            Globals.SendAnalytics = Convert.ToBoolean((string)rkUserSoftware.GetValue("Analytics"));
            rkUserSoftware.Close();

            // Check for any ready to run schedules
            using (RegistryKey rkUserSchedules = Microsoft.Win32.Registry.Users.OpenSubKey(UserId + "\\Software\\Draberia\\ExcelAddin\\Schedules"))
            {
                // Each value under Schedules is one schedule: its name identifies the report and
                // its data is the schedule JSON.
                foreach (String schedule in rkUserSchedules.GetValueNames())
                {
                    RegistryKey rk = Microsoft.Win32.Registry.Users.CreateSubKey(UserId + "\\Software\\Draberia\\ExcelAddin\\Schedules");
                    string scheduleValue = (string)rk.GetValue(schedule);
                    rk.Close();
                    JObject results = JObject.Parse(scheduleValue);
                    bool enabled = (bool)results["enabled"];
                    if (!enabled)
                    {
                        continue;
                    }
                    string next_run = results["schedule"]["next_run"].ToString();
                    bool run_immediately = (bool)results["schedule"]["run_immediately"];
                    // Disabled schedules and schedules whose next_run is the text Expired are
                    // never selected.
                    if (next_run == "Expired")
                    {
                        continue;
                    }
                    //Auto check the SaveDetectionsToDisk preference
                    SaveDetectionsToDisk = results["detection"]["save_to_disk"] == null ? false : (bool)results["detection"]["save_to_disk"];

                    DateTime next;
                    // If parsing fails, next keeps DateTime.MinValue, which is earlier than today,
                    // so the overdue test below selects the schedule.
                    DateTime.TryParseExact(next_run, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out next);
                    // A schedule is selected when run_immediately is true, when next falls in the
                    // current hour window, or when next is before midnight today. At 14:37, a next
                    // run of 14:30 today is selected, 15:00 today waits, and any time yesterday is
                    // selected.
                    if ((run_immediately || ((next >= from) && (next < to))) || next < DateTime.Today){
                        schedules.Add(schedule, scheduleValue);
                        Log.Trace(" ");
                        Log.Trace("Run this =================> " + schedule);
                    }
                }
            }

            // Read once for all selected schedules. A null or missing setting converts to false.
            ProcessTrendsPref = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "ProcessTrends"));

            // Run all ready scheules
            foreach (var schedule in schedules)
            {
                // Locked covers one schedule at a time. It is cleared again when
                // InitializeVariables fails, so the next schedule starts unlocked.
                Locked = true;
                DeleteOldLogFiles();

                stopWatch.Reset();
                stopWatch.Start();

                // Process the schedule
                ScheduleJson = schedule.Value;
                // Both fields are assigned before InitializeVariables, which takes no arguments. A
                // false result skips the schedule without logging in.
                ReportName = schedule.Key;
                if (!InitializeVariables()){
                    Locked = false;
                    continue;
                }

                // Start processing the report
                if (Login())
                {
                    // These stages run only after Login returns true, in this order. GetAgentInfo
                    // and GetSoftwareInstalled are skipped unless their flags are set. A failed
                    // Login skips everything, including UpdateSchedule and Generate.
                    GetEndpoints();

                    if (EnableAgentInfo) GetAgentInfo();
                    System.GC.Collect();

                    if (EnableSoftwareInstalled) GetSoftwareInstalled();
                    System.GC.Collect();

                    GetDetections();
                    System.GC.Collect();

                    UpdateSchedule();
                    
                    // Generate report spreadsheet, HTML, and PDF
                    Generate();
                }

                // Cleared after every schedule, so Locked is false between runs and once the loop
                // ends.
                Locked = false;
            }
        }
        #endregion
        //End === schedule
    }
}
