/*
 * Embeds task-pane forms into Excel windows for a COM add-in. A runtime instance registers itself
 * as the static singleton and installs the global exception manager and window-behaviour
 * singletons. SetOwner then binds the instance to the add-in module and connects to that module's
 * events. When the module raises initialize, DoAddinInitialize detects the Excel version, creates
 * the receiver window and the window hook, and shows forms in each top-level XLMAIN window of this
 * process. After that, receiver-window messages and hook events (cell edit, DPI change, end of
 * size-move, background erase) drive showing, repainting and deleting the form instances held by
 * each item of Items. Begin-shutdown deletes all forms and disposes the component, and
 * FinalizeClass tears down the hook, the connectors, the items and the global singletons.
 */
using System;
using System.ComponentModel;
using ObroVik.Extensions;

namespace ObroVik.XL {
	#region OBDELIXExcelTaskPanesManager
	/// <summary>
	/// The designer and the CodeDom serializer are named by string, so they load from a separate
	/// design assembly. The fixed Guid gives the component a stable identity when it is exposed to
	/// COM.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(true)]
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	[OBDELIXToolBoxItem(typeof(OBDELIXExcelTaskPanesManager),
		"Resources.OBDELIXExcelTaskPanesManager.ico",
		"Resources.OBDELIXExcelTaskPanesManager-11.ico")]
	[System.ComponentModel.Design.Serialization.DesignerSerializer(
		"ObroVik.XL.Design.OBDELIXExcelTaskPanesManagerCodeDomSerializer, ObroVik.XL.2005.Design",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[System.ComponentModel.Designer("ObroVik.XL.Design.OBDELIXExcelTaskPanesManagerDesigner, ObroVik.XL.2005.Design")]
	[System.Runtime.InteropServices.Guid("ADE6F0D5-1005-406d-B1BF-F9879F000001")]
	[DefaultProperty("Items")]
	public sealed class OBDELIXExcelTaskPanesManager : System.ComponentModel.Component {
		/// <summary>
		/// Set by InitializeClass for each instance created outside design mode, and cleared in
		/// FinalizeClass. If several instances are created, the last one wins.
		/// </summary>
		private static OBDELIXExcelTaskPanesManager singleton = null;
		/// <summary>
		/// The add-in module passed to SetOwner. It stays null until then, and SetOwner throws
		/// rather than replace a module that is already set.
		/// </summary>
		private System.Object owner = null;
		private OBDELIXExcelTaskPanesCollection items = null;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The UseExcel7Window setter forwards this flag to the hook. On 2013 and later, a true
		/// value makes GetObdelixItemType choose EXCEL7 over XLMAIN.
		/// </summary>
		private bool useExcel7Window = false;
		private bool useChildActivate = false;
		/// <summary>
		/// Connection to the add-in module's events, created by SetOwner and disposed before
		/// addinModuleEvents in FinalizeClass.
		/// </summary>
		private ConnectionPointConnector addinModuleConnector = null;
		private AddinEvents addinModuleEvents = null;
		/// <summary>
		/// Connection to the Excel application's events, created near the end of DoAddinInitialize
		/// and disposed before its sink object.
		/// </summary>
		private ConnectionPointConnector excelApplicationConnector = null;
		private ExcelApplicationEvents excelApplicationEvents = null;
		/// <summary>
		/// Created once by InitHook during initialization and null before that. This is why the
		/// setters that forward flags to it check for null first.
		/// </summary>
		private ADXXLHook _excelHook = null;

		private bool disposed = false;
		/// <summary>
		/// Cached main window handle. The HostHandle getter fills it lazily, DoAddinInitialize
		/// refreshes it, and receiver messages can overwrite it.
		/// </summary>
		private IntPtr _hostHandle = IntPtr.Zero;
		/// <summary>
		/// Cached Excel application object. ExcelApplication fills it only when the owner reports
		/// host type 1.
		/// </summary>
		private System.Object excelApp = null;
		private bool showInAutomation = false;
		/// <summary>
		/// When false, cell-edit notifications reach only the forms whose HostHandle equals
		/// ceHostHandle.
		/// </summary>
		private bool cellEditForAllInstances = false;
		/// <summary>
		/// The host window captured in the before-edit handler. The after-edit handler reuses it,
		/// so both notifications reach the same forms.
		/// </summary>
		private IntPtr ceHostHandle = IntPtr.Zero;
		private ADXXReceiverWindow _receiverWindow = null;
		private string hostVersion = String.Empty;
		private bool isMDI = false;
		/// <summary>
		/// Stays vUnknown until SetExcelVersion runs. DoAddinInitialize stops early if the version
		/// is still unknown after that.
		/// </summary>
		private OBDELIXExcelVersion _excelVersion = OBDELIXExcelVersion.vUnknown;
		/// <summary>
		/// The assembly that called SetOwner. CreateForm instantiates task-pane classes from it by
		/// name.
		/// </summary>
		private System.Reflection.Assembly callingAssembly = null;

		private OBDELIXExcelVisualStyle visualStyle = OBDELIXExcelVisualStyle.Office2007Plus;

		/// <summary>
		/// Creates the component without a container. InitializeClass sets up the collection and,
		/// outside design mode, the global singletons.
		/// </summary>
		public OBDELIXExcelTaskPanesManager() {
			this.InitializeClass();
		}

		/// <summary>
		/// Adds the component to the container first, so that DesignMode can come from its site
		/// before InitializeClass checks it.
		/// </summary>
		public OBDELIXExcelTaskPanesManager(System.ComponentModel.IContainer container) {
			if (container != null)
				container.Add(this);

			this.InitializeClass();
		}

		/// <summary>
		/// Raises OBDELIXError so subscribers can see the exception. The default exception handling
		/// runs only when no handler sets Handled, and the arguments are disposed afterwards.
		/// </summary>
		internal void ProcessError(System.Exception e, object sender, string whereHappened) {
			Log.AddWarning(String.Format("ProcessError {0}", whereHappened));
			using (OBDELIXErrorEventArgs args = new OBDELIXErrorEventArgs(e)) {
				OnOBDELIXError(args);
				if (!args.Handled)
					OBDELIXExceptionManager.DoError(e, this, whereHappened);
			}
		}

		/// <summary>
		/// Static flags shared by every instance and read through InitializeComplete. They track
		/// where the add-in is in its initialize and shutdown sequence.
		/// </summary>
		internal class State {
			public static bool isShutdown = false;
			public static bool isInitializeComplete = false;
			public static bool isInitialize = false;

			/// <summary>
			/// Clears all three flags. DoAddinInitialize calls it at the start, so a repeated
			/// initialization begins from a clean state.
			/// </summary>
			public static void Restore() {
				isShutdown = false;
				isInitializeComplete = false;
				isInitialize = false;
			}

		}

		internal bool DesignModeInternal {
			get { return this.DesignMode; }
		}
		
		/// <summary>
		/// Becomes true in the finally block of DoAddinInitialize. This happens even when
		/// initialization returns early or fails.
		/// </summary>
		internal bool InitializeComplete {
			get { return OBDELIXExcelTaskPanesManager.State.isInitializeComplete; }
		}

		internal static OBDELIXExcelTaskPanesManager Singleton {
			get { return OBDELIXExcelTaskPanesManager.singleton; }
		}
		
		internal string HostVersion {
			get { return this.hostVersion; }
		}
		
		internal bool IsMDI {
			get { return this.isMDI; }
		}
		
		internal OBDELIXExcelVersion ExcelVersion {
			get { return this._excelVersion; }
		}
		
		/// <summary>
		/// The hook receives the inverse value as Excel2Refresh: using the EXCEL7 window turns that
		/// refresh off. Before the hook exists, only the field changes, and InitHook does not copy
		/// the flag into the new hook.
		/// </summary>
		internal bool UseExcel7Window {
			get {	return this.useExcel7Window;
			}
			set {	this.useExcel7Window = value;
					if(this._excelHook != null) 
						this._excelHook.Excel2Refresh = !this.useExcel7Window;
			}
		}

		/// <summary>
		/// Forwarded to the hook only when the hook already exists. A value set before InitHook is
		/// kept only in this field.
		/// </summary>
		internal bool UseChildActivate {
			get {	return this.useChildActivate;
			}
			set {	this.useChildActivate = value;
					if(this._excelHook != null) 
						this._excelHook.UseChildActivate = this.useChildActivate;
			}
		}
		
		#region Common - Initialize
		/// <summary>
		/// The Items collection is created even at design time. The global registration and event
		/// sinks are created only at runtime.
		/// </summary>
		private void InitializeClass() {
			using (new LogIndent("InitializeClass")) {
				this.items = new OBDELIXExcelTaskPanesCollection(this);

				if (!this.DesignMode) {
					OBDELIXExcelTaskPanesManager.singleton = this;
					// An exception manager or window-behaviour singleton that already exists is
					// kept as it is, and a warning is logged instead of replacing it.
					if (ExceptionManager.Instance == null)
						ExceptionManager.Instance = new ADXXXlExceptionManager(this);
					else
						Log.AddWarning("ExceptionManager.Instance != null");

					if (ObroVik.Extensions.ObdelixAppWindowBehaviour.Singleton == null)
						ObroVik.Extensions.ObdelixAppWindowBehaviour.Singleton = new ObdelixExcelAppWindowBehaviour();
					else
						Log.AddWarning("ObdelixAppWindowBehaviour.Singleton != null");

					// The sink objects must exist before SetOwner, which connects
					// addinModuleEvents to the module, and before DoAddinInitialize, which
					// connects excelApplicationEvents.
					this.addinModuleEvents = new AddinEvents(this);
					this.excelApplicationEvents = new ExcelApplicationEvents(this);
				}
			}
		}
		#endregion

		#region Common - Dispose
		/// <summary>
		/// Releases resources in dependency order. The receiver window goes first, then the hook,
		/// and only after that the owner that the hook unsubscribes from. Connectors are disposed
		/// before their sink objects.
		/// </summary>
		private void FinalizeClass() {
			try {
				if (!this.DesignMode) {
					if (this._receiverWindow != null) {
						this._receiverWindow.Dispose();
						this._receiverWindow = null;
					}

					// UnsubscribeFromUnmanaged needs the owner, so it runs before owner is set to
					// null below.
					if (this._excelHook != null) {
						this._excelHook.UnsubscribeFromUnmanaged(this.owner);
						this._excelHook.BeforeCellEdit -= new Extensions.ObdelixXLCellEventHandler(this.OnHookBeforeCellEdit);
						this._excelHook.AfterCellEdit -= new Extensions.ObdelixXLCellEventHandler(this.OnHookAfterCellEdit);
						this._excelHook.DPIChanged -= new ObroVik.Extensions.DPIChangedEventHandler(OnHookDPIChanged);
						this._excelHook.Dispose();
						this._excelHook = null;
					}

					this.owner = null;

					if (this.excelApplicationConnector != null) {
						Log.AddMessage("excelApplicationConnector.Dispose();");
						this.excelApplicationConnector.Dispose();
						this.excelApplicationConnector = null;
					}

					if (this.excelApplicationEvents != null) {
						Log.AddMessage("excelApplicationEvents.Dispose();");
						this.excelApplicationEvents.Dispose();
						this.excelApplicationEvents = null;
					}

					if (this.addinModuleConnector != null) {
						Log.AddMessage("addinModuleConnector.Dispose();");
						this.addinModuleConnector.Dispose();
						this.addinModuleConnector = null;
					}

					if (this.addinModuleEvents != null) {
						this.addinModuleEvents.Dispose();
						this.addinModuleEvents = null;
					}

					this.callingAssembly = null;
				}

				// Items and the global singletons are released even in design mode, because the
				// items collection exists there as well.
				if (this.items != null) {
					this.items.Dispose();
					this.items = null;
				}

				// The parking window was initialized once for each XLMAIN window in
				// ProcessExcelWindows and is released here.
				ParkingWindow.Dispose();

				if (ExceptionManager.Instance != null) {
					ExceptionManager.Instance.Dispose();
					ExceptionManager.Instance = null;
				}

				Extensions.ObdelixAppWindowBehaviour.DisposeSingleton();

				// Clearing the static reference lets a later instance become the singleton.
				OBDELIXExcelTaskPanesManager.singleton = null;
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion

		#region Windows handles

		#region HostHandle
		/// <summary>
		/// Lazily looks up the main Excel window starting from the desktop. Once it is non-zero the
		/// value is cached until OnCustomCommand or DoHostVisibleChanged replaces it.
		/// </summary>
		internal IntPtr HostHandle {
			get {
				if (this._hostHandle == IntPtr.Zero)
					this._hostHandle = Utils.GetAppWindowHandle((int)this.ExcelVersion, ObdelixItemType.XLMain, WindowsAPI.GetDesktopWindow());
					return this._hostHandle;
			}
		}
		#endregion

		#region ExcelHook
		internal ADXXLHook ExcelHook {
			get { return this._excelHook; }
		}
		#endregion

		#region ExcelApplication
		/// <summary>
		/// Reads HostType and HostApplication from the owner by reflection, so no compile-time
		/// reference to the module type is needed. The result is cached only when it is non-null,
		/// so later calls try again until the owner reports host type 1.
		/// </summary>
		internal System.Object ExcelApplication {
			get {
				if (this.excelApp == null) {
					if (this.AddinModule != null) {
						int hostType = Convert.ToInt32(this.owner.GetType().InvokeMember("HostType", System.Reflection.BindingFlags.GetProperty, null, this.owner, new System.Object[]{}));
						if(hostType == 1)
							this.excelApp = this.owner.GetType().InvokeMember("HostApplication", System.Reflection.BindingFlags.GetProperty, null, this.owner, new System.Object[]{});
					}
				}
				return this.excelApp;
			}
		}
		#endregion

		#region ShowInAutomation
		internal bool ShowInAutomation {
			get {	return this.showInAutomation;
			}
			set {	this.showInAutomation = value;
			}
		}
		#endregion

		#region AutomationMode
		/// <summary>
		/// True only when ShowInAutomation is false and Excel reports UserControl as false. For
		/// example, an Excel started by automation with UserControl false gives true, unless
		/// ShowInAutomation is set. Without an application object the result is false.
		/// </summary>
		internal bool AutomationMode {
			get {
				bool result = false;

				if (!this.ShowInAutomation) {
					if (this.ExcelApplication != null) {
						result = !(Boolean)this.excelApp.GetType().InvokeMember("UserControl", 
							System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, 
							null, this.ExcelApplication, (object[])null);
					}
				}

				return result;
			}
		}
		#endregion

		#region CreateTaskPaneInstance
		/// <summary>
		/// Raises the before-create event, whose handler can cancel creation or supply a different
		/// TaskPaneClassType. A cancel returns null. A null result from the item, when creation was
		/// not cancelled, is logged and thrown as an exception.
		/// </summary>
		internal OBDELIXExcelTaskPane CreateTaskPaneInstance(OBDELIXExcelTaskPanesCollectionItem Item) {
			
			OBDELIXExcelTaskPane taskPane = null;

			using (OBDELIXBeforeTaskPaneInstanceCreateEventArgs beforeInstanceCreateArgs = new OBDELIXBeforeTaskPaneInstanceCreateEventArgs(Item)) {
				this.OnOBDELIXBeforeFormInstanceCreate(beforeInstanceCreateArgs);
				
				if (!beforeInstanceCreateArgs.Cancel) {
					taskPane = Item.CreateTaskPane(beforeInstanceCreateArgs.TaskPaneClassType);

					if (taskPane == null) {
						Log.AddWarning(String.Format("A {0} task pane has not been created.", Item.AssemblyTaskPaneClassName));
						throw new System.Exception(String.Format("A {0} task pane has not been created.", Item.TaskPaneClassName)); 
					}
				}
			}

			return taskPane;
		}
		#endregion

		#region DoShowForm
		/// <summary>
		/// Returns at once unless the item has a known position, a non-empty class name and is
		/// enabled. For example, an item with Position Unknown is skipped even when it is enabled.
		/// </summary>
		internal void DoShowForm(OBDELIXExcelTaskPanesCollectionItem Item, ExcelContextArgs ContextArgs) {
			Log.AddMessage("DoShowForm");
			bool PropertiesIsSetToShowUpForm = (Item.Position != OBDELIXExcelTaskPanePosition.Unknown) && (Item.TaskPaneClassName.Length > 0) && Item.Enabled;
			if (!PropertiesIsSetToShowUpForm) {
				Log.AddMessage("!PropertiesIsSetToShowUpForm");
				return;
			}

			// The item fills in the window properties for this context. The receiver handle is
			// added so the pane can send messages back to this manager.
			AppWindowProperty appWindowProperty = new AppWindowProperty();
			Item.SetAppWindowProperty(ContextArgs, ref appWindowProperty);
			appWindowProperty.ReceiverHandle = this.ReceiverWindowHandle;

			// A zero window handle means the item has no window to embed into in this context, so
			// nothing is found, created or shown.
			if (appWindowProperty.WindowHandle != IntPtr.Zero) {
                // The thread DPI context is set to the host before any pane is looked up or
                // created.
                DPIAwareAPI.SetThreadDPIContext(appWindowProperty.HostHandle);

                // Reuses the instance the item already has for this context. A new instance is
                // created only when none exists.
                OBDELIXExcelTaskPane taskPane = Item.FindForm(ContextArgs);

				if (taskPane == null) 
					taskPane = CreateTaskPaneInstance(Item);
				
				// A pane is shown only when the sheet window is visible and the pane is neither
				// visible nor already injected. A pane that was just created can therefore stay
				// hidden until a later call.
				if(CheckSheetWindow(appWindowProperty.WindowHandle)) {
					if ((taskPane != null) && (!taskPane.Visible) && (!taskPane.Injected)) {
						taskPane.InitializeForm(ContextArgs, appWindowProperty);
						taskPane.ObdelixXlShow(appWindowProperty, true);
					}
				}
			}
		}

		/// <summary>
		/// Before 2013 this always returns true. On 2013 and later it finds the EXCEL7 window,
		/// either the given window itself or a child of it, and returns that window's visibility.
		/// If no EXCEL7 window is found, it still returns true.
		/// </summary>
		bool CheckSheetWindow(IntPtr appWindow) {
			if (this.ExcelVersion >= OBDELIXExcelVersion.v2013) {
				IntPtr excelWindow = IntPtr.Zero;

				if (WindowsAPI.GetClassName(appWindow) == "EXCEL7")
					excelWindow = appWindow;
				else
					excelWindow = Utils.FindChildWindow(appWindow, String.Empty, "EXCEL7", string.Empty, false);

				if (excelWindow != IntPtr.Zero)
					return WindowsAPI.IsWindowVisible(excelWindow);
			}

			return true;
		}
		#endregion

		#region TryShow
		/// <summary>
		/// Does nothing for a form that is already visible. It prefers the form's own host window
		/// when that handle is still a valid window, and otherwise keeps the host chosen by
		/// ExcelContextArgs.
		/// </summary>
		internal void TryShow(OBDELIXExcelTaskPane form) {
			if (!form.Visible) {
				using (ExcelContextArgs contextArgs = new ExcelContextArgs(this)) {
					if (WindowsAPI.IsWindow(form.HostHandle))
						contextArgs.HostHandle = form.HostHandle;

					// The unlock in the finally block runs even if showing throws, so the host
					// window is not left with its updates locked.
					ObdelixLockWindowUpdate(contextArgs.HostHandle);
					try {
						DoShowForm(form.Item, contextArgs);
					}
					finally {
						ObdelixLockWindowUpdate(IntPtr.Zero);
					}
				}
			}
		}
		#endregion
		#endregion

		#region FindFormByHandle
		/// <summary>
		/// A linear search over every instance of every item, comparing window handles. It returns
		/// null when no form matches.
		/// </summary>
		internal OBDELIXExcelTaskPane FindFormByHandle(IntPtr formHandle) {
			for (int i = 0; i < this.Items.Count; i++) {
				if (this.Items[i].taskPaneInstances != null) {
					foreach (OBDELIXExcelTaskPane form in this.Items[i].taskPaneInstances) {
						if (form.Handle == formHandle) {
							return form;
						}
					}
				}
			}	
			return null;
		}
		#endregion

		#region OnRegionCloseButtonClick
		/// <summary>
		/// Receiver-window handler for the close-button message. It always returns zero.
		/// </summary>
		internal IntPtr OnRegionCloseButtonClick(IntPtr formHandle, IntPtr param) {
			OBDELIXExcelTaskPane form = FindFormByHandle(formHandle);
			DoRegionCloseButtonClick(form);
			return IntPtr.Zero;
		}
		#endregion

		#region DoRegionCloseButtonClick
		/// <summary>
		/// The pane's own close-button handler decides what happens. CloseForm hides the pane,
		/// DisableItem disables its item, and both can apply. Any failure, including a form that
		/// was not found, is reported and not thrown.
		/// </summary>
		internal void DoRegionCloseButtonClick(OBDELIXExcelTaskPane form) {
			try {
				using (OBDELIXCloseButtonClickEventArgs args = new OBDELIXCloseButtonClickEventArgs()) {
					form.OnOBDELIXCloseButtonClick(args);
					if (args.CloseForm)
						form.Hide();
					if (args.DisableItem) {
						OBDELIXExcelTaskPanesCollectionItem item = form.Item;
						item.Enabled = false;
					}				
				}
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion

		#region SetExcelVersion
		/// <summary>
		/// Fallback version detection from the CurVer ProgID in HKEY_CLASSES_ROOT. The comparisons
		/// are exact, so a ProgID not listed here leaves the version as vUnknown.
		/// </summary>
		private void SetExcelVersionFromRegistry() {
			Log.AddMessage("SetExcelVersionFromRegistry");

			Microsoft.Win32.RegistryKey ExcelCurrVersionKey = null;
			try {
				ExcelCurrVersionKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CurVer", false);
			}
			catch (System.Exception ex) {
				Log.AddException("Could not open the ClassesRoot.[Excel.Application].CurrVer key" + ex.Message, ex.StackTrace);
			}
			if (ExcelCurrVersionKey != null) {
				// An empty value name reads the key's default value. For example,
				// "Excel.Application.16" maps to v2016.
				hostVersion = Convert.ToString(ExcelCurrVersionKey.GetValue("")); 
				if (hostVersion.Length > 0) {
					if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.9"))
						this._excelVersion = OBDELIXExcelVersion.v2000;
					else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.10"))
						this._excelVersion = OBDELIXExcelVersion.v2002;
					else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.11"))
						this._excelVersion = OBDELIXExcelVersion.v2003;
					else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.12"))
						this._excelVersion = OBDELIXExcelVersion.v2007;
					else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.14"))
						this._excelVersion = OBDELIXExcelVersion.v2010;
					else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.15"))
						this._excelVersion = OBDELIXExcelVersion.v2013;
                    else if (Globals.CompareOBDELIXStrings(hostVersion, "Excel.Application.16"))
                        this._excelVersion = OBDELIXExcelVersion.v2016;
                }
				ExcelCurrVersionKey.Close();
			} else {
				Log.AddWarning("ClassesRoot.[Excel.Application].CurrVer is null");
			}
		}
		
		/// <summary>
		/// First asks the running application for its Version string. The registry is used only if
		/// the version is still unknown. The detected string is logged in every case through the
		/// finally block.
		/// </summary>
		private void SetExcelVersion() {
			Log.AddMessage("SetExcelVersion");

			try {
				if (this.ExcelApplication != null) {
					try {
						// GetModuleFileName with a zero handle gives the path of the host process
						// executable. Only its file name is kept.
						String moduleName =
							System.IO.Path.GetFileName(WindowsAPI.GetModuleFileName(IntPtr.Zero));
						// The checks below test whether the string contains each version in turn,
						// and the first match wins. For example, a Version of "16.0" falls through
						// the earlier checks and gives v2016.
						hostVersion = Convert.ToString(this.ExcelApplication.GetType().InvokeMember("Version", System.Reflection.BindingFlags.GetProperty, null, this.ExcelApplication, new System.Object[]{}, System.Globalization.CultureInfo.CurrentUICulture));
						if (hostVersion.Length > 0) {
							if (Globals.IndexOfOBDELIXString(hostVersion, "9.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2000;
							else if (Globals.IndexOfOBDELIXString(hostVersion, "10.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2002;
							else if (Globals.IndexOfOBDELIXString(hostVersion, "11.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2003;
							else if (Globals.IndexOfOBDELIXString(hostVersion, "12.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2007;
							else if (Globals.IndexOfOBDELIXString(hostVersion, "14.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2010;
							else if (Globals.IndexOfOBDELIXString(hostVersion, "15.0") >= 0)
								this._excelVersion = OBDELIXExcelVersion.v2013;
                            else if (Globals.IndexOfOBDELIXString(hostVersion, "16.0") >= 0)
                                this._excelVersion = OBDELIXExcelVersion.v2016;
                        }
						// When the host executable is et.exe, this overrides whatever the Version
						// string gave.
						if (moduleName == "et.exe")
							this._excelVersion = OBDELIXExcelVersion.v2007WPS;
					}
					catch (System.Exception) {
					}
				}

				if (this._excelVersion == OBDELIXExcelVersion.vUnknown)
					SetExcelVersionFromRegistry();
			}
			finally {
				Log.AddSystemInfo("Excel version: " + hostVersion);
			}
		}

		/// <summary>
		/// Reads Hwnd from the active window object and releases that COM object. If no handle is
		/// obtained, it falls back to the thread's active window. An exception returns whatever
		/// value was reached so far, which can be zero.
		/// </summary>
		internal IntPtr GetExcelActiveWindowHandle() {
			IntPtr excelActiveWindowHandle = System.IntPtr.Zero;
			try {
				object oWin = this.ExcelAppObj.GetType().InvokeMember("ActiveWindow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, this.ExcelAppObj, null);
				if( oWin != null ) {
					int nHWnd = (int) oWin.GetType().InvokeMember("Hwnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, oWin, null);
					excelActiveWindowHandle = (IntPtr) nHWnd;
					System.Runtime.InteropServices.Marshal.ReleaseComObject(oWin);
				}
				if (excelActiveWindowHandle == System.IntPtr.Zero)
					excelActiveWindowHandle = WindowsAPI.GetActiveWindow();
			}
			catch (System.Exception) {
			}

			return excelActiveWindowHandle;
		}

		#endregion

		#region DockingAndDraggingRules
		/// <summary>
		/// The result depends only on the UseExcel7Window flag and the version. For example, the
		/// flag set on v2016 gives XLExcel7, while the same flag on v2010 gives XLMain.
		/// </summary>
		internal ObdelixItemType GetObdelixItemType(OBDELIXExcelTaskPanesCollectionItem Item) {
            return (this.useExcel7Window && (this.ExcelVersion >= OBDELIXExcelVersion.v2013))? ObdelixItemType.XLExcel7 : ObdelixItemType.XLMain;
        }

		#region ConvertPositionToAllowedDropPosition
		/// <summary>
		/// A one-to-one mapping between the two enumerations. Unknown and any unlisted value both
		/// map to Unknown.
		/// </summary>
		internal static OBDELIXExcelAllowedDropPositions ConvertPositionToAllowedDropPosition(OBDELIXExcelTaskPanePosition Position) {
			switch (Position) {
				case OBDELIXExcelTaskPanePosition.Bottom:
					return OBDELIXExcelAllowedDropPositions.Bottom;
				case OBDELIXExcelTaskPanePosition.Left:
					return OBDELIXExcelAllowedDropPositions.Left;
				case OBDELIXExcelTaskPanePosition.Right:
					return OBDELIXExcelAllowedDropPositions.Right;
				case OBDELIXExcelTaskPanePosition.Top:
					return OBDELIXExcelAllowedDropPositions.Top;
				case OBDELIXExcelTaskPanePosition.Unknown:
					return OBDELIXExcelAllowedDropPositions.Unknown;
				default:
					return OBDELIXExcelAllowedDropPositions.Unknown;
			}
		}
		#endregion
		
		#region LoadPositionsFromRegistry
		/// <summary>
		/// Only items that allow drag-and-drop restore a saved position. Other items keep their
		/// configured Position.
		/// </summary>
		internal void LoadPositionsFromRegistry() {
			foreach (OBDELIXExcelTaskPanesCollectionItem aItem in this.Items) {
				if (aItem.IsDragDropAllowed) {
					aItem.LoadPositionFromRegistry();
				}
			}
		}
		#endregion

		#region CheckAllowedDropPosition
		/// <summary>
		/// True if any single side allowed on the item has a layout equal to WindowLayout. For
		/// example, with Left|Right allowed and WindowLayout Right: the Bottom check fails on the
		/// flag, Left has the flag but its layout differs, and Right matches, so the result is
		/// true.
		/// </summary>
		internal bool CheckAllowedDropPosition(OBDELIXExcelTaskPanesCollectionItem Item, OBDELIXWindowLayout WindowLayout) {
			if (CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, OBDELIXExcelAllowedDropPositions.Bottom))
				return true;
			else if (CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, OBDELIXExcelAllowedDropPositions.Left))
				return true;
			else if (CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, OBDELIXExcelAllowedDropPositions.Right))
				return true;
			else if (CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, OBDELIXExcelAllowedDropPositions.Top))
				return true;
			else
				return false;
		}
		#endregion

		#region CompareAllowedDropPositionsAndWindowLayout
		internal bool CompareAllowedDropPositionsAndWindowLayout(OBDELIXExcelTaskPanesCollectionItem Item, OBDELIXWindowLayout WindowLayout, OBDELIXExcelAllowedDropPositions AllowedDropPosition) {
			// A bitwise test that requires every bit of AllowedDropPosition to be set on the item.
			if ((Item.AllowedDropPositions & AllowedDropPosition) == AllowedDropPosition) {
				if (GetOBDELIXWindowLayout(AllowedDropPosition) == WindowLayout)
					return true;
			}
			
			return false;
		}
		#endregion

		#region GetOBDELIXWindowLayout
		/// <summary>
		/// Only the four single-side values have a layout. Unknown or a combined flag value throws.
		/// </summary>
		internal OBDELIXWindowLayout GetOBDELIXWindowLayout(OBDELIXExcelAllowedDropPositions AllowedDropPosition) {
			switch (AllowedDropPosition) {
				case OBDELIXExcelAllowedDropPositions.Top:
					return OBDELIXWindowLayout.Top;
				case OBDELIXExcelAllowedDropPositions.Bottom:
					return OBDELIXWindowLayout.Bottom; 
				case OBDELIXExcelAllowedDropPositions.Right:
					return OBDELIXWindowLayout.Right;
				case OBDELIXExcelAllowedDropPositions.Left:
					return OBDELIXWindowLayout.Left;
				default:
					throw new System.Exception("GetObdelixLayout: The OBDELIXWindowLayout is not found.");
			}
		}
		#endregion

		#region GetPosition
		/// <summary>
		/// Only XLMain item types are mapped, and any other item type throws. A layout with no
		/// matching case gives Unknown.
		/// </summary>
		internal OBDELIXExcelTaskPanePosition GetPosition(ObdelixItemType ItemType, OBDELIXWindowLayout WindowLayout) {
			switch (ItemType) {
				case ObdelixItemType.XLMain: 
					switch (WindowLayout) {
						case OBDELIXWindowLayout.Bottom:
							return OBDELIXExcelTaskPanePosition.Bottom;
						case OBDELIXWindowLayout.Left:
							return OBDELIXExcelTaskPanePosition.Left;
						case OBDELIXWindowLayout.Right:
							return OBDELIXExcelTaskPanePosition.Right;
						case OBDELIXWindowLayout.Top:
							return OBDELIXExcelTaskPanePosition.Top;
						default:
							return OBDELIXExcelTaskPanePosition.Unknown;
					}
				default:
					throw new System.Exception("GetPosition: The OBDELIXExcelTaskPanePosition is not found.");
			}
		}
		#endregion

		#region GetPositionSize
		/// <summary>
		/// Reads the value named after the position plus SizeKeyValue, for example "Left" followed
		/// by that suffix. A missing value gives the default 0, and a non-integer value also
		/// returns 0. The key is closed before returning.
		/// </summary>
		internal int GetPositionSize(OBDELIXExcelTaskPanePosition Position) {
			Object result = null;
			Microsoft.Win32.RegistryKey PositionSubKey = ObdelixRegistryKey();
			if (PositionSubKey != null) {
				result = PositionSubKey.GetValue(Position.ToString() + OBDELIXForm.SizeKeyValue, 0);
				PositionSubKey.Close();
				if ((result != null) && (result is int))
					return (int)result;
			}
			return 0;
		}
		#endregion

		#region ObdelixRegistryKey
		/// <summary>
		/// CreateSubKey opens the key under HKEY_CURRENT_USER, creating it if it is missing. The
		/// caller must close the returned key.
		/// </summary>
		internal static Microsoft.Win32.RegistryKey ObdelixRegistryKey() {
			return Microsoft.Win32.Registry.CurrentUser
				.CreateSubKey(@"Software\Microsoft\Office\Excel\AddIns\" + ObroVik.XL.Globals.ADXXLForm);
		}

		/// <summary>
		/// Opens or creates the subkey under the add-in module's own registry key. It returns null
		/// when there is no module or the module has no key.
		/// </summary>
		internal Microsoft.Win32.RegistryKey ObdelixLocalRegistryKey() {
			if (this.AddinModule != null) {
				Microsoft.Win32.RegistryKey moduleRegistryKey = ObroVik.Extensions.AddinModuleWrapper.GetRegistryKey(this.AddinModule);
				if (moduleRegistryKey != null) {
					return moduleRegistryKey.CreateSubKey(ObroVik.XL.Globals.ADXXLForm);
				}
			}
			return null;
		}
		#endregion
		
		#region GetObdelixLayout
		/// <summary>
		/// The layout follows only Item.Position. A Position of Unknown throws.
		/// </summary>
		internal OBDELIXWindowLayout GetObdelixLayout(OBDELIXExcelTaskPanesCollectionItem Item, ObdelixItemType ItemType) {
			switch (Item.Position) {
				case OBDELIXExcelTaskPanePosition.Top:
					return OBDELIXWindowLayout.Top;
				case OBDELIXExcelTaskPanePosition.Bottom:
					return OBDELIXWindowLayout.Bottom;
				case OBDELIXExcelTaskPanePosition.Right:
					return OBDELIXWindowLayout.Right;
				case OBDELIXExcelTaskPanePosition.Left:
					return OBDELIXWindowLayout.Left;
				default:
					throw new System.Exception("GetObdelixLayout: The accordance not found.");
			}
		}
		#endregion
		#endregion

		#region Events

		#region OnHostExitSizeMove
		/// <summary>
		/// Runs only for the tracked host window. Each injected form, and its container if it has
		/// one, is invalidated with its children, so everything is repainted after the host stops
		/// moving or resizing.
		/// </summary>
		private void OnHostExitSizeMove(IntPtr mainHandle, IntPtr hrgn) {
			if (this.HostHandle == mainHandle) {
				for (int i = 0; i < this.Items.Count; i++) {
					if (this.Items[i].taskPaneInstances != null) {
						foreach (OBDELIXExcelTaskPane form in this.Items[i].taskPaneInstances) {
							if ((form != null) && (form.Injected)) {
								if (form.ContainerControl != null)
									form.ContainerControl.Invalidate();
								form.Invalidate(true);
							}
						}
					}
				}
			}
		}
		#endregion

		#region OnHookBeforeCellEdit
		/// <summary>
		/// Records the current host as ceHostHandle. Each matching form then receives the editor
		/// type reported by the hook, with fresh arguments disposed after each call.
		/// </summary>
		private void OnHookBeforeCellEdit(int editorType) {
			for (int i = 0; i < this.Items.Count; i++) {
				this.ceHostHandle = this.HostHandle;
				if (this.Items[i].taskPaneInstances != null) {
					foreach (OBDELIXExcelTaskPane form in this.Items[i].taskPaneInstances) {
						if ((form != null) && (this.cellEditForAllInstances || (form.HostHandle == this.ceHostHandle))) {
							using (OBDELIXBeforeCellEditEventArgs args = new OBDELIXBeforeCellEditEventArgs(editorType)) {
								form.OnOBDELIXBeforeCellEdit(args);
							}
						}
					}
				}
			}
		}
		#endregion

		#region OnHookAfterCellEdit
		/// <summary>
		/// Matches forms against the ceHostHandle recorded at the start of the edit, not the
		/// current host.
		/// </summary>
		private void OnHookAfterCellEdit(int editorType) {
			for (int i = 0; i < this.Items.Count; i++) {
				if (this.Items[i].taskPaneInstances != null) {
					foreach (OBDELIXExcelTaskPane form in this.Items[i].taskPaneInstances) {
						if ((form != null) && (this.cellEditForAllInstances || (form.HostHandle == this.ceHostHandle))) {
							using (OBDELIXAfterCellEditEventArgs args = new OBDELIXAfterCellEditEventArgs()) {
								form.OnOBDELIXAfterCellEdit(args);
							}
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Every instance is notified whatever its host. Each pane receives the window and the new
		/// DPI and applies them itself.
		/// </summary>
		private void OnHookDPIChanged(IntPtr hwnd, int dpi) {
			foreach (OBDELIXExcelTaskPanesCollectionItem Item in this.Items) {
				if (Item.TaskPaneInstances != null) {
					foreach (OBDELIXExcelTaskPane f in Item.TaskPaneInstances) {
						if(f != null)
							f.PerformDPI(hwnd, dpi);
					}
				}
			}
		}

		#endregion

		#region ReceiverWindow
		/// <summary>
		/// Zero until DoAddinInitialize creates the receiver window, and zero again after
		/// FinalizeClass disposes it.
		/// </summary>
		internal IntPtr ReceiverWindowHandle {
			get {
				if (this._receiverWindow == null) {
					return IntPtr.Zero;
				}
				else {
					return this._receiverWindow.Handle;
				}
			}
		}
		#endregion
		
		#region Common - Events
		/// <summary>
		/// Same filter and effect as LoadPositionsFromRegistry.
		/// </summary>
		internal void LoadPositionFromRegistry() {
			foreach (OBDELIXExcelTaskPanesCollectionItem aItem in Items) {
				if (aItem.IsDragDropAllowed)
					aItem.LoadPositionFromRegistry();
			}
		}
		
		#region DoShowAllForms
		/// <summary>
		/// Shows each item's form in the given Excel window, but only if that window is visible.
		/// Each item is tried once, with window updates locked around the whole pass where locking
		/// applies.
		/// </summary>
		internal void DoShowAllForms(IntPtr excelHandle) {
			using (ExcelContextArgs contextArgs = new ExcelContextArgs(this)) {
				contextArgs.HostHandle = excelHandle;

				if (WindowsAPI.IsWindowVisible(contextArgs.HostHandle)) {
					try {
						ObdelixLockWindowUpdate(contextArgs.HostHandle);

						for(int i = 0; i < Items.Count; i++)
							DoShowForm(this.Items[i], contextArgs);
					}
					finally {
						ObdelixLockWindowUpdate(IntPtr.Zero);
					}
				}
			}
		}
		#endregion

		#region ProcessExcelWindows
		/// <summary>
		/// Walks the top-level windows, starting from the desktop's first child and moving to each
		/// next sibling. It acts only on XLMAIN windows owned by the current process, initializing
		/// the parking window and showing all forms in each one.
		/// </summary>
		internal void ProcessExcelWindows() {
			uint lpdwProcessId = 0;
			uint processId = WindowsAPI.GetCurrentProcessId();
			IntPtr ChildWindowHandle = WindowsAPI.GetWindow(WindowsAPI.GetDesktopWindow(), (int)WindowsAPI.GetWindowCmd.GW_CHILD);
			while (ChildWindowHandle != IntPtr.Zero) {
				WindowsAPI.GetWindowThreadProcessId(ChildWindowHandle, out lpdwProcessId);
				if (WindowsAPI.GetClassName(ChildWindowHandle) == "XLMAIN" && processId == lpdwProcessId) {
					ParkingWindow.Initialize(ChildWindowHandle);
					DoShowAllForms(ChildWindowHandle);
				}
				ChildWindowHandle = WindowsAPI.GetWindow(ChildWindowHandle, (int)WindowsAPI.GetWindowCmd.GW_HWNDNEXT);
			}
		}
		#endregion

		#region DoAddinInitialize
		/// <summary>
		/// Runs when the add-in module is initialized. Any early return or exception still reaches
		/// the finally block, which always marks initialization as complete.
		/// </summary>
		internal void DoAddinInitialize(object sender, EventArgs ea) {
			Log.AddMessage("DoAddinInitialize");
			try {
				try {
					ObroVik.Extensions.Log.AddinName = AddinModuleWrapper.GetAddinName(this.AddinModule);
					OBDELIXExcelTaskPanesManager.State.Restore();
					OBDELIXExcelTaskPanesManager.State.isInitialize = true;
					
					if (this.ExcelApplication == null) {
						Log.AddMessage("DoAddinInitialize.ExcelApplication == null");
						return;
					}

					// Stops when no version can be detected, so nothing below runs for an
					// unrecognized host.
					SetExcelVersion();
					if (this._excelVersion == OBDELIXExcelVersion.vUnknown)
						return;

					// The receiver window must exist before InitHook, because the hook is built
					// with its handle.
					this._receiverWindow = new ADXXReceiverWindow("OBDELIXXlReceiverWindowCaption");
					this._hostHandle = Utils.GetAppWindowHandle((int)this.ExcelVersion, ObdelixItemType.XLMain, WindowsAPI.GetDesktopWindow());

					InitHook();
					// Saved positions are loaded before the initialize event and before any form
					// is shown, so first placement uses them.
					LoadPositionsFromRegistry();

					using (OBDELIXInitializeEventArgs args = new OBDELIXInitializeEventArgs()) {
						OnOBDELIXInitialize(args);
					}

					// Depends on the enumeration order. It is true from v2013 up to, but not
					// including, v2007WPS, so for example v2016 gives true and v2007WPS gives
					// false.
					this.isMDI = (this._excelVersion >= OBDELIXExcelVersion.v2013) && (this._excelVersion < OBDELIXExcelVersion.v2007WPS);

					// From this point the receiver window sends close-button, host-visibility,
					// custom-command and backstage messages to the handlers below.
					this._receiverWindow.AddMessage(SubclassMessages.msgObdelixCloseButtonClick.GetReceiver(new MessageHandler(this.OnRegionCloseButtonClick)));
					this._receiverWindow.AddMessage(SubclassMessages.msgHostVisibleChanging.GetReceiver(new MessageHandler(this.OnHostVisibleChanged)));
					this._receiverWindow.AddMessage(SubclassMessages.msgObdelixCommand.GetReceiver(new MessageHandler(this.OnCustomCommand)));
					this._receiverWindow.AddMessage(SubclassMessages.msgBackStageShow.GetReceiver(new MessageHandler(this.OnBackStageShow)));

					RegistrySettings.Load(Extensions.AddinModuleWrapper.GetRegistryKeyName(this.AddinModule));

					// Subscribes excelApplicationEvents to the application's connection point for
					// the given interface Guid.
					excelApplicationConnector = new ConnectionPointConnector(this.excelApplicationEvents, this.ExcelApplication, new System.Guid("00024413-0000-0000-C000-000000000046"));

					// Runs last, once the hook, handlers and settings are in place, and shows
					// forms in existing Excel windows.
					ProcessExcelWindows();
				}
				catch (System.Exception e) {
					ExceptionManager.ProcessError(e, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
				}
			}
			finally {
				OBDELIXExcelTaskPanesManager.State.isInitialize = false;
				OBDELIXExcelTaskPanesManager.State.isInitializeComplete = true;
			}
		}

		/// <summary>
		/// Builds the hook only once. Whether unmanaged listeners are installed is decided from the
		/// owner. ExitSizeMove is assigned as a single delegate, while the other handlers are added
		/// as events.
		/// </summary>
		private void InitHook() {
			if (this._excelHook == null) {
				bool installUnmanagedListeners = Utils.EnableUnmanagedHooks(this.owner);

				this._excelHook = new ADXXLHook((int)ExcelVersion, this.HostHandle, this._receiverWindow.Handle, installUnmanagedListeners);

				this._excelHook.BeforeCellEdit += new Extensions.ObdelixXLCellEventHandler(this.OnHookBeforeCellEdit);
				this._excelHook.AfterCellEdit += new Extensions.ObdelixXLCellEventHandler(this.OnHookAfterCellEdit);
				this._excelHook.ExitSizeMove = new ExitSizeMoveHandler(this.OnHostExitSizeMove);
				this._excelHook.DPIChanged += new ObroVik.Extensions.DPIChangedEventHandler(this.OnHookDPIChanged);

                // The background-erase handler is attached only on 2013 and later.
                if (this.ExcelVersion >= OBDELIXExcelVersion.v2013)
					this._excelHook.HostEraseBackground += OnHookHostEraseBackground;

				// A failure to subscribe unmanaged listeners is logged and does not abort
				// initialization.
				if (installUnmanagedListeners) {
					try {
						this._excelHook.SubscribeToUnmanaged(this.owner);
					}
					catch (Exception ex) {
						Log.AddException(ex.Message, "InitHook");
					}
				}
			}
		}

		/// <summary>
		/// For each injected form on the given host, fills the container's screen rectangle with
		/// the container's back color on the supplied device context. The brush and graphics are
		/// disposed after each fill.
		/// </summary>
		private void OnHookHostEraseBackground(IntPtr hwndHost, IntPtr hdc) {
			if (this.Items == null)
				return;

			foreach (OBDELIXExcelTaskPanesCollectionItem Item in this.Items) {
				if (Item.TaskPaneInstances != null) {
					foreach (OBDELIXExcelTaskPane form in Item.TaskPaneInstances) {
						if (form.Injected && form.HostHandle == hwndHost) {
							OBDELIXContainerControl cc = form.ContainerControl;
							if (cc != null) {
								var graph = System.Drawing.Graphics.FromHdc(hdc);
								var brush = new System.Drawing.SolidBrush(cc.BackColor);

								var bounds = cc.ScreenPos;
								graph.FillRectangle(brush, bounds.x, bounds.y, bounds.cx, bounds.cy);
								brush.Dispose();
								graph.Dispose();
							}
						}
					}
				}
			}
		}
		#endregion

		#region DoAddinStartupComplete
		internal void DoAddinStartupComplete(object sender, EventArgs ea) {
			Log.AddMessage("DoAddinStartupComplete");
		}
		#endregion

		#region DoAddinBeginShutdown
		/// <summary>
		/// isShutdown is true only while DeleteAllForms runs. The finally block clears it and
		/// disposes the component even if the deletion throws.
		/// </summary>
		internal void DoAddinBeginShutdown(object sender, EventArgs e) {
			Log.AddMessage("DoAddinBeginShutdown");
			try {
				OBDELIXExcelTaskPanesManager.State.isShutdown = true;
				DeleteAllForms();		
			}
			finally {
				OBDELIXExcelTaskPanesManager.State.isShutdown = false;
				Dispose();
			}
		}
		#endregion

		#region DoAddinFinalize
		internal void DoAddinFinalize(object sender, EventArgs e) {
			Log.AddMessage("DoAddinFinalize");
		}
		#endregion

		#endregion

		#region "Dispose" "Finalize" methods

		#region Dispose
		/// <summary>
		/// The disposed flag makes teardown run at most once. FinalizeClass runs only at runtime,
		/// and the base class is always disposed with true.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( !this.disposed ) {
				this.disposed = true;
				if( !DesignMode ) {
					FinalizeClass();
				}
				if( disposing ) {
					if( components != null) {
						components.Dispose();
					}
				}
				base.Dispose( true );
			}
		}
		#endregion

		#endregion
		
		#region Supporting Add-in Express infrastructure methods

		#region SetOwner
		/// <summary>
		/// Binds this manager to the add-in module. The module's base type name must be one of four
		/// accepted names; otherwise a warning is logged and the call returns.
		/// </summary>
		[Description("This member supports the Add-in Express infrastructure and is not intended to be used directly from your code.")]
		public void SetOwner(Object AddinModule) {
			try {
				if (!this.DesignMode) {
					Log.AddSystemInfo("Start Time: " + DateTime.Now.ToString());
					Log.AddSystemInfo(Globals.ProductVersionAndPackage());
					Log.AddMessage("SetOwner");
							
					String AddinModuleType = String.Empty;
					try {
						// If reading the base type fails, the name stays empty. It then fails the
						// name check below, and the method returns with a warning.
						AddinModuleType = AddinModule.GetType().BaseType.Name;
					}
					catch {
						AddinModuleType = String.Empty;
					}

					if (!Globals.CompareOBDELIXStrings(AddinModuleType, "OBDELIXAddinModule")
						&& !Globals.CompareOBDELIXStrings(AddinModuleType, "OBDELIXExcelModule")
						&& !Globals.CompareOBDELIXStrings(AddinModuleType, "OBDELIXExcelAddin") 
						&& !Globals.CompareOBDELIXStrings(AddinModuleType, "OBDELIXAddin")) {
							Log.AddWarning("Unknown AddinModuleType : " + AddinModuleType);
							return;
					}

					// GetCallingAssembly returns the assembly of the method that called SetOwner.
					// CreateForm later resolves task-pane classes from that assembly.
					this.callingAssembly = System.Reflection.Assembly.GetCallingAssembly();

					// The owner can be set only once. A second call throws, and the exception is
					// reported through ExceptionManager.
					if (this.owner == null) {
						this.owner = AddinModule;
						if (this.owner == null) {
							throw new System.Exception("Can not initialize owner to null");
						}

						// Connects addinModuleEvents to the module's connection point identified
						// by this Guid.
						this.addinModuleConnector = 
							new ConnectionPointConnector(this.addinModuleEvents, this.owner, new System.Guid("441D6D15-71C6-43f7-89AF-B56EA1516DAE"));
					} else {
						throw new System.Exception("Effort set initialized owner");
					}
				}
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion

		#endregion
		
		#region Component Designer generated code
		
		#region Public Properties
		#region AddinModule
		[Browsable(false)]
        [Description("Returns the add-in module the component is located on.")]
		public Object AddinModule {
			get {	return this.owner;
			}
		}
		#endregion

		#region ExcelAppObj
		[Browsable(false)]
		[Description("Returns a reference to Excel.Application (a COM object).")]
		public object ExcelAppObj {
			get { return this.ExcelApplication; }
		}
		#endregion
		#endregion

		#region Design-Time Properties
		#region Items
		/// <summary>
		/// Serialized as content, so the designer writes out each item's settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A collection of items that manage form embedding. Every item (of the OBDELIXExcelTaskPanesCollectionItem type) specifies the form to be embedded as well as the position and other aspects of form embedding.")]
		[SupportedInVisualDesigner()]
		public OBDELIXExcelTaskPanesCollection Items {
			get { return this.items; }
			set {
				this.items = value;
			}
		}
		#endregion

		#region VisualStyle
		[Category("Add-in Express")]
		[Description("Gets or sets the visual style of Excel task panes.")]
		[DefaultValue(OBDELIXExcelVisualStyle.Office2007Plus)]
		public OBDELIXExcelVisualStyle VisualStyle {
			get { return this.visualStyle; }
			set { this.visualStyle = value; }
		}
		#endregion
		#endregion

		#region CallingAssembly
		internal System.Reflection.Assembly CallingAssembly {
			get { return this.callingAssembly; }
			set { this.callingAssembly = value; }
		}
		#endregion

		#region CreateForm
		/// <summary>
		/// Creates a task pane by its assembly-qualified class name from CallingAssembly. It
		/// returns null when the item or the assembly is missing, when the type is not found, or
		/// when the created object is not an OBDELIXExcelTaskPane.
		/// </summary>
		private OBDELIXExcelTaskPane CreateForm(OBDELIXExcelTaskPanesCollectionItem Item) {
			if (Item == null || this.CallingAssembly == null)
				return null;

			Object created = this.CallingAssembly.CreateInstance(Item.AssemblyTaskPaneClassName);
			if (created == null) 
				return null;
	            	
			if (created is OBDELIXExcelTaskPane)
				return created as OBDELIXExcelTaskPane;
			else
				return null;
		}
		#endregion

		#region Receiver window messages
		/// <summary>
		/// Handles two command codes passed in wParam. The first stores lParam as the host handle.
		/// The second checks whether the window in lParam needs a refresh. Both return 77, and any
		/// other code returns zero.
		/// </summary>
		internal IntPtr OnCustomCommand(IntPtr wParam, IntPtr lParam){
			IntPtr result = IntPtr.Zero;

			if(wParam == new IntPtr(355)) {
				this._hostHandle = lParam;
				result = new IntPtr(77);
			}
			else if (wParam == new IntPtr(377)) {
				// The hook is told which window is being refreshed for the length of this check,
				// and the value is cleared again below.
				this.ExcelHook.RefreshingWindow = lParam;

				IntPtr pWindow = WindowsAPI.GetParent(lParam);

				System.Drawing.Size rcSizeP = System.Drawing.Size.Empty;

				WindowsAPI.RECT rect;
				
				// The width comes only from the lParam window, while the heights of all sibling
				// windows are added up. For example, a parent 800 wide and 600 high with children
				// 400 and 200 high, and lParam 800 wide, matches exactly and no refresh happens.
				for (IntPtr childWindow = WindowsAPI.GetWindow(pWindow, (int)WindowsAPI.GetWindowCmd.GW_CHILD); childWindow != IntPtr.Zero; childWindow = WindowsAPI.GetWindow(childWindow, (int)WindowsAPI.GetWindowCmd.GW_HWNDNEXT)) {
					WindowsAPI.GetWindowRect(childWindow, out rect);
					if (childWindow == lParam)
						rcSizeP.Width = rect.Right - rect.Left;
					rcSizeP.Height += rect.Bottom - rect.Top;
				}

				System.Drawing.Rectangle rcSizeW = WindowsAPI.GetWindowRect(pWindow);

				if (rcSizeW.Width != rcSizeP.Width || rcSizeW.Height != rcSizeP.Height) {
					// When the sizes differ, a refresh is forced only if the window is visible,
					// the parent has a positive size and no mouse button is held.
					if (WindowsAPI.IsWindowVisible(lParam) && rcSizeW.Width > 0 && rcSizeW.Height > 0) {
						if(System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.None)
							WindowsAPI.RefreshWindowThroughDistortion(WindowsAPI.GetMainHandle(lParam));
					}
				}

				result = new IntPtr(77);

				ExcelHook.RefreshingWindow = IntPtr.Zero;
			}

			return result;
		}

		/// <summary>
		/// A non-zero param means the backstage view has been shown, and zero means it has been
		/// hidden.
		/// </summary>
		internal IntPtr OnBackStageShow(IntPtr hostHandle, IntPtr param) {
			bool backStageIsVisible = param != IntPtr.Zero;

			if (backStageIsVisible)
				DoBackStageShow(hostHandle);
			else
				DoBackStageHide(hostHandle);

			return IntPtr.Zero;
		}

		/// <summary>
		/// lParam carries the host window, and a non-zero wParam means it became visible.
		/// </summary>
		internal IntPtr OnHostVisibleChanged(IntPtr wParam, IntPtr lParam) {
			DoHostVisibleChanged(lParam, wParam != IntPtr.Zero);
			return IntPtr.Zero;
		}

		internal void DoBackStageShow(IntPtr excelHandle) {
		}

		/// <summary>
		/// When the backstage view closes, forms are shown again in that Excel window. A zero
		/// handle is ignored.
		/// </summary>
		internal void DoBackStageHide(IntPtr excelHandle) {
			if(excelHandle != IntPtr.Zero) {
				DoShowAllForms(excelHandle);
			}
		}

		/// <summary>
		/// When the window becomes visible, it is recorded as the host. The method then returns if
		/// the window has the style bit tested here, and shows the items only when an EXCEL7 window
		/// exists beneath it. When the window is hidden, its forms are deleted.
		/// </summary>
		internal void DoHostVisibleChanged(IntPtr handle, bool visible) {
			if(visible) {
				_hostHandle = handle;

				if ((WindowsAPI.GetWindowStyles(_hostHandle) & 0x20000000L) > 0)
					return;

				if(Utils.FindAnyChildWindow(_hostHandle, string.Empty, "EXCEL7", true) != IntPtr.Zero) {
					// This context keeps the host chosen by ExcelContextArgs. Unlike
					// DoShowAllForms, it does not assign the given handle to it.
					using (ExcelContextArgs contextArgs = new ExcelContextArgs(this)) {
						try {
							ObdelixLockWindowUpdate(contextArgs.HostHandle);

							for(int i = 0; i < Items.Count; i++)
								DoShowForm(Items[i], contextArgs);
						}
						finally {
							ObdelixLockWindowUpdate(IntPtr.Zero);
						}
					}
				}
			}
			else
				DeleteAllForms(handle);
		}
		#endregion

		#region ObdelixLockWindowUpdate
		/// <summary>
		/// Locks window updates only on versions before 2010; later versions return true without
		/// locking. Passing zero unlocks, which is how callers end a locked section.
		/// </summary>
		private bool ObdelixLockWindowUpdate(IntPtr handle) {
			if (_excelVersion < OBDELIXExcelVersion.v2010)
				return WindowsAPI.APILockWindowUpdate(handle);
			else
				return true;
		}
		#endregion

		#region HideAllForms(IntPtr excelHandle) 
		/// <summary>
		/// Sends the hide-all message with wParam 1 to the XLDESK child window, and then to the
		/// EXCEL7 window under it when one exists.
		/// </summary>
		private void HideAllForms(IntPtr excelHandle) {
			IntPtr hDeskWindow = Utils.FindAnyChildWindow(excelHandle, string.Empty, "XLDESK", false);

			if (hDeskWindow != IntPtr.Zero) {
				Extensions.SubclassMessages.msgHideAllRegionForms.SendMessage(hDeskWindow, new IntPtr(1), IntPtr.Zero);
				
				IntPtr excel7Window = Utils.FindAnyChildWindow(hDeskWindow, string.Empty, "EXCEL7", false);

				if (excel7Window != IntPtr.Zero)
					Extensions.SubclassMessages.msgHideAllRegionForms.SendMessage(excel7Window, new IntPtr(1), IntPtr.Zero);
			}
		}
		#endregion

        #region EnumTaskPaneInstances
		internal delegate void GetTaskPaneInstanceAction(OBDELIXExcelTaskPanesCollectionItem item, OBDELIXExcelTaskPane form);

		/// <summary>
		/// Calls the action for each non-null instance of each item, in collection order. A null
		/// action does nothing.
		/// </summary>
		internal void EnumTaskPaneInstances(GetTaskPaneInstanceAction action) {
			if (action == null)
				return;

			foreach (OBDELIXExcelTaskPanesCollectionItem item in Items) {
				for (int j = 0; j < item.TaskPaneInstances.Count; j++) {
					OBDELIXExcelTaskPane form = item.TaskPaneInstances[j];

					if (form != null)
						action(item, form);
				}
			}
		}
        #endregion

		#region HideAllForms()
		/// <summary>
		/// Two passes over all items: first each item hides its non-active forms, then each item
		/// hides every form.
		/// </summary>
		private void HideAllForms() {
			for (int i = 0; i < this.Items.Count; i++)
				this.Items[i].HideAllNotActiveForms();

			for (int i = 0; i < this.Items.Count; i++)
				this.Items[i].HideAllForms();
		}
		#endregion

		#region DeleteFormInstances
		/// <summary>
		/// Forms are hidden before their instances are deleted.
		/// </summary>
		private void DeleteAllForms() {
			HideAllForms();

			for (int i = 0; i < this.Items.Count; i++)
				this.Items[i].DeleteAllForms();
		}

		/// <summary>
		/// The same hide-then-delete sequence, limited to the given Excel window.
		/// </summary>
		private void DeleteAllForms(IntPtr excelHandle) {
			HideAllForms(excelHandle);

			for (int i = 0; i < this.Items.Count; i++)
				this.Items[i].DeleteAllForms(excelHandle);
		}
		#endregion

		#endregion

		#region Events
		#region "normal" events
		#region OBDELIXInitialize
		[Category("Add-in Express")]
		[Description("Occurs before the Excel Forms Manager is initialized.")]
		public event OBDELIXInitializeEventHandler OBDELIXInitialize;
		/// <summary>
		/// Copies the delegate to a local, so a handler removed at the same moment does not cause a
		/// null call. Handlers run inside an OBDELIXEventRaising scope with LockRegionState, and
		/// their exceptions are reported, not thrown.
		/// </summary>
		private void OnOBDELIXInitialize(OBDELIXInitializeEventArgs e) {
			OBDELIXInitializeEventHandler OBDELIXInitializeEvent = OBDELIXInitialize;
			if (OBDELIXInitializeEvent == null)
				return;
			try {
				using (new OBDELIXEventRaising("OBDELIXInitialize", EventOptions.LockRegionState)) {
					OBDELIXInitializeEvent(this, e);
				}
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion

		#region OBDELIXBeforeTaskPaneInstanceCreate
		[Category("Add-in Express")]
		[Description("Occurs before a form instance (of the OBDELIXExcelTaskPane Type) is created. Allows preventing the creation of the instance. ")]
		public event OBDELIXBeforeTaskPaneInstanceCreateEventHandler OBDELIXBeforeTaskPaneInstanceCreate;
		/// <summary>
		/// Same raising pattern. If a handler throws, Cancel and TaskPaneClassType keep whatever
		/// values were set before the exception.
		/// </summary>
		private void OnOBDELIXBeforeFormInstanceCreate(OBDELIXBeforeTaskPaneInstanceCreateEventArgs e) {
			OBDELIXBeforeTaskPaneInstanceCreateEventHandler OBDELIXBeforeTaskPaneInstanceCreateEvent = OBDELIXBeforeTaskPaneInstanceCreate;
			if (OBDELIXBeforeTaskPaneInstanceCreateEvent == null)
				return;
			try {
				using (new OBDELIXEventRaising("OBDELIXBeforeTaskPaneInstanceCreate", EventOptions.LockRegionState)) {
					OBDELIXBeforeTaskPaneInstanceCreateEvent(this, e);
				}
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion

		#region OBDELIXError
		#region Event
		[Category("Add-in Express")]
		[Description("Occurs when the OBDELIXExcelTaskPanesManager generates an exception.")]
		public event OBDELIXErrorEventHandler OBDELIXError;
		#endregion

		#region FireOnOBDELIXError
		/// <summary>
		/// A handler exception is sent to ExceptionManager. ProcessError then checks Handled as it
		/// stands.
		/// </summary>
		private void OnOBDELIXError(OBDELIXErrorEventArgs e) {
			OBDELIXErrorEventHandler OBDELIXErrorEvent = OBDELIXError;
			if (OBDELIXErrorEvent == null)
				return;
			try {
				using (new OBDELIXEventRaising("OBDELIXError", EventOptions.LockRegionState)) {
					OBDELIXErrorEvent(this, e);
				}
			}
			catch (System.Exception ex) {
				ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
			}
		}
		#endregion
		#endregion
		#endregion
		#endregion
	}
	#endregion	

}
