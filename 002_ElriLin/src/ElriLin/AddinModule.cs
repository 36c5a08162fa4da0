/*
 * Defines the add-in module class that a COM host finds through the ProgId and Guid attributes,
 * and holds the controls and session state the module works with. The long run of fields is typed
 * as ribbon tabs, groups, buttons, split buttons, menus, separators and labels, plus an image list
 * and a component container. None of those fields has an initializer, so each stays null until
 * something assigns it. The other fields hold connection strings, user-switch flags and helper
 * objects, and these are created with each instance. The constructor's only step is
 * InitializeComponent, which runs after every field initializer below.
 */
using System;
using ObroVik.MSO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ServiceProcess;


namespace ElriLin
{
    // Note: for detailed information about the registration script, see the help topic
    // the \Help\Add-in Express\Trouble shooting add-in registration issues.htm
    [ProgId("SylaRio.AddinModule"), Guid("F48C2A6E-DA8E-4BFF-9A35-6A1D5024C94D")]
    public partial class AddinModule : ObroVik.MSO.OBDELIXAddinModule
    {
        /// <summary>
        /// The control fields from here to the container have no initializer, so reading one before
        /// it is assigned gives null. Renaming any of them means every reference to that name must
        /// change with it, or the class will not compile.
        /// </summary>
        private OBDELIXRibbonButton obdelixRibbonButtonAPI;
        private OBDELIXRibbonButton obdelixRibbonButtonReport;
        private OBDELIXRibbonButton obdelixRibbonButtonApplications;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator4;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator5;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator6;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButton1;
        private OBDELIXRibbonMenu obdelixRibbonMenu1;
        private OBDELIXRibbonButton obdelixRibbonButtonDeleteEndpoints;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator7;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator8;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator9;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator10;
        private OBDELIXRibbonButton obdelixRibbonButtonEvents;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator11;
        /// <summary>
        /// This is a System.Windows.Forms ImageList, and like the ribbon fields it starts as null.
        /// </summary>
        private ImageList imageListDraberia;
        private OBDELIXRibbonButton obdelixRibbonButtonTask;
        private OBDELIXRibbonGroup obdelixRibbonGroup2;
        private OBDELIXRibbonButton obdelixRibbonButtonAgentInfo;
        private OBDELIXRibbonGroup obdelixRibbonGroup3;
        private OBDELIXRibbonButton obdelixRibbonButtonResetWorksheets;
        private OBDELIXRibbonButton obdelixRibbonButtonConfig;
        private OBDELIXRibbonGroup obdelixRibbonGroup4;
        private OBDELIXRibbonButton obdelixRibbonButtonRestoreQuarantine;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButtonQuarantine;
        private OBDELIXRibbonMenu obdelixRibbonMenu2;
        private OBDELIXRibbonButton obdelixRibbonButtonImportQuarantine;
        private OBDELIXRibbonButton obdelixRibbonButtonRestoreQuarantine2;
        private OBDELIXRibbonButton obdelixRibbonButtonDeleteQuarantine;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButtonEndpoints;
        private OBDELIXRibbonMenu obdelixRibbonMenu3;
        private OBDELIXRibbonButton obdelixRibbonButtonEndpoints;
        private OBDELIXRibbonButton obdelixRibbonButtonDeleteEndpoints2;
        private OBDELIXRibbonButton obdelixRibbonButtonStatusActions;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator12;
        private OBDELIXRibbonButton obdelixRibbonButtonScanResults;
        private OBDELIXRibbonButton obdelixRibbonButtonMoveEndpoints;
        private OBDELIXRibbonButton obdelixRibbonButtonMoveEndpoints2;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButtonReport;
        private OBDELIXRibbonMenu obdelixRibbonMenu4;
        private OBDELIXRibbonButton obdelixRibbonButtonSchedules;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButtonSuspiciousActivity;
        private OBDELIXRibbonMenu obdelixRibbonMenu5;
        private OBDELIXRibbonButton obdelixRibbonButtonImportSuspiciousActivity;
        private OBDELIXRibbonButton obdelixRibbonButtonCloseIncidents;
        private OBDELIXRibbonButton obdelixRibbonButtonDelDupEndpoints;
        private OBDELIXRibbonButton obdelixRibbonButtonDelDupEndpoints2;
        private OBDELIXRibbonButton obdelixRibbonButtonAssetInfo;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator5;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator1;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator2;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator3;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator4;
        private OBDELIXRibbonButton ObdelixRibbonButtonChangeGroupPolicies;
        private OBDELIXRibbonSplitButton obdelixRibbonSplitButtonGroups;
        private OBDELIXRibbonMenu obdelixRibbonMenu6;
        private OBDELIXRibbonButton ObdelixRibbonButtonImportGroup;
        private OBDELIXRibbonButton obdelixRibbonButtonChangeGroupPolicy;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator6;
        private OBDELIXRibbonButton obdelixRibbonButtonUpdates;
        private OBDELIXRibbonMenuSeparator obdelixRibbonMenuSeparator7;
        private OBDELIXRibbonButton ObdelixRibbonButtonEditGroupsSchedule;
        private OBDELIXRibbonButton obdelixRibbonButtonDeleteByNames;
        private OBDELIXRibbonButton obdelixRibbonButtonBulkLoadExclusions;
        private OBDELIXRibbonTab obdelixRibbonTab1;
        private OBDELIXRibbonGroup obdelixRibbonGroup1;
        private OBDELIXRibbonButton obdelixRibbonButtonLogin;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator1;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator2;
        private OBDELIXRibbonSeparator obdelixRibbonSeparator3;
        private OBDELIXRibbonButton obdelixRibbonButtonAbout;
        private OBDELIXRibbonButton obdelixRibbonButtonThreats;
        private OBDELIXRibbonLabel obdelixRibbonLabel1;
        private OBDELIXRibbonLabel obdelixRibbonLabel2;
        private OBDELIXRibbonLabel obdelixRibbonLabel3;
        private OBDELIXRibbonButton obdelixRibbonButtonObjects;
        /// <summary>
        /// This System.ComponentModel container has no initializer and is null until it is
        /// assigned.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A field initializer creates this once per module instance, before the constructor body
        /// runs, so it already exists when InitializeComponent executes.
        /// </summary>
        private Crypto crypto = new Crypto();
        /// <summary>
        /// SwitchedUser starts false and PreviousUser starts as an empty string rather than null. A
        /// comparison or string call on PreviousUser before any value is stored therefore does not
        /// throw.
        /// </summary>
        private bool SwitchedUser = false;
        private string PreviousUser = "";
        /// <summary>
        /// Both window objects are built as soon as the module instance is created, not on first
        /// use, so their constructors run when the host creates the module.
        /// </summary>
        private FormAPI formApiWin = new FormAPI();
        private MessageWindow Message = new MessageWindow();
        /// <summary>
        /// The three connection strings start empty, not null. For example, server.Length is 0
        /// rather than throwing before a value is stored.
        /// </summary>
        private string server = "";
        private string username = "";
        private string password = "";
        /// <summary>
        /// Both flags start false, and tokenOnly and displayName start empty, so the module has a
        /// defined state before any values are stored.
        /// </summary>
        private bool useToken = false;
        private bool isOneView = false;
        private string tokenOnly = "";
        private string displayName = "";
        /// <summary>
        /// Because the field is readonly, the reference is fixed after construction, but the object
        /// itself can still change state.
        /// </summary>
        private readonly FormMessages formMsg = new FormMessages();
        /// <summary>
        /// A new Stopwatch is stopped with zero elapsed time, and Elapsed stays zero until Start is
        /// called. To time a second interval from zero it needs Reset or Restart, because Start
        /// alone keeps adding to the earlier total.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        // Required by Add-in Express - do not modify
        // the designer maintains the content of this region

        #region Add-in Express automatic code

        public AddinModule()
        {
            // Field initializers have already run by this point, so crypto, the message windows
            // and the stopwatch exist when InitializeComponent executes. Any code placed before
            // this call that reads a control field would see null.
            InitializeComponent();
        }
        #endregion
    }
}
