/*
 * Hosts a borderless Windows Forms form as a task pane attached to an Excel window, with layout
 * settings taken from a manager and a collection item that Initialize binds. The public Show
 * defers to the manager's TryShow unless visibility is locked. The internal ObdelixXlShow locks
 * visibility, raises the before-show event and then reads Visible back, so a handler that hides
 * the pane cancels the real show. Hide always goes through ObdelixXlHide. The many internal
 * overrides answer the docking base class from the item's settings: drop positions, region states,
 * splitter size, back colour and per-version pixel offsets. Every public event is raised through a
 * small wrapper that skips it when nobody subscribed and mostly keeps handler exceptions from
 * escaping.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using ObroVik.Extensions;
namespace ObroVik.XL {
	/// <summary>
	/// Represents a form displayed in the Excel task pane.
	/// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [CLSCompliant(true)]
    public class OBDELIXExcelTaskPane : OBDELIXForm {
        /// <summary>
        /// Holds the text of Item.Position as it was at the last show, and ObdelixLayoutKey returns
        /// it. It stays "Unknown" until UpdateObdelixLayoutKey runs with a non-null Item.
        /// </summary>
        internal string obdelixLayoutKey = "Unknown";
        /// <summary>
        /// Guards OnLoad so base.OnLoad runs at most once. It is set in a finally block, so a load
        /// that throws still counts as done.
        /// </summary>
        private bool wasLoad = false;

        /// <summary>
        /// Win32 message a window gets when the user clicks inside it while it is inactive. WndProc
        /// rewrites the answer to it.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        /// <summary>
        /// Standard WM_MOUSEACTIVATE return codes. WndProc turns codes 2 and 3 into 1, which
        /// activates the window and lets the click through.
        /// </summary>
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;
        private const int MA_NOACTIVATE = 3;

        /// <summary>
        /// Applies the designer settings from InitializeComponent and nothing else. The pane stays
        /// unbound until Initialize is called.
        /// </summary>
        public OBDELIXExcelTaskPane() {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the pane to its manager and its item, then passes the manager's Excel version,
        /// cast to int, to the base initializer. Code that reads Item or ExcelTaskPanesManager
        /// finds null until this has run.
        /// </summary>
        internal void Initialize(OBDELIXExcelTaskPanesManager formsManager, OBDELIXExcelTaskPanesCollectionItem item) {
            this.manager = formsManager;
            this.item = item;
            this.Initialize((int)formsManager.ExcelVersion);
        }

        private void DisposeExcelObjects() {
        }

        #region Excel
        /// <summary>
        /// Builds the Excel window object for this pane from the host window handle. If the handle
        /// is the XLDESK desktop window, it goes down to its first EXCEL7 child. If that window
        /// holds a child of the previewer parent class, the EXCEL7 window inside that child is used
        /// instead. The result is null when no window is found.
        /// </summary>
        private object GetWindowObj() {
            object result = null;
            IntPtr hWnd = this.AppWindow.Handle;
            // The class name decides whether the handle already is a workbook window or the
            // desktop window that contains it.
            string cName = WindowsAPI.GetClassName(hWnd);
            if (cName == "XLDESK")
                hWnd = Utils.
                    FindAnyChildWindow(hWnd, String.Empty, "EXCEL7", false);
            // Only a workbook window is searched for a preview host; when none is found the handle
            // stays as it was.
            if (hWnd != IntPtr.Zero) {
                IntPtr hPreview = Utils.
                    FindAnyChildWindow(hWnd, String.Empty,
                    "OPH Previewer Parent Window", false);
                if (hPreview != IntPtr.Zero)
                    hWnd = Utils.FindAnyChildWindow(hPreview, String.Empty,
                        "EXCEL7", true);
            }
            // Asks for the native object model of the final window through accessibility, which
            // for an EXCEL7 window gives the COM Window object.
            if (hWnd != IntPtr.Zero)
                result = WindowsAPI.GetAccessibleObjectFromHandle(hWnd,
                    (uint)(ObjID.OBJID_NATIVEOM));
            return result;
        }
        #endregion

        #region Internal
        /// <summary>
        /// Copies the given window property into fAppWindowProperty. SetDragItems later reads the
        /// host window handle from that copy, so this must run before drag items are built.
        /// </summary>
        internal void InitializeForm(ExcelContextArgs contextArgs, 
            AppWindowProperty appWindowProperty) {
            Utils.CopyAppWindowProperty(ref this.fAppWindowProperty, appWindowProperty);
        }

        /// <summary>
        /// Runs right after the before-show event, so changes a handler made to the item's splitter
        /// or to the form's Text go back to the caller through the ref parameter.
        /// </summary>
        internal void UpdateAppWindowPropertyAfterBeforeFormShowEvent(
            ref AppWindowProperty appWindowProperty) {
            //writing the right horizontal\vertical splitter position
            appWindowProperty.Splitter = (int)this.Item.Splitter;
            //add-in can change the caption
            appWindowProperty.Caption = this.Text;
        }

        /// <summary>
        /// Hides the pane and, when raiseEvents is true, raises the after-hide event. An already
        /// hidden pane only logs a warning and raises nothing.
        /// </summary>
        internal void ObdelixXlHide(bool raiseEvents) {
            try {
                Log.AddMessage("OBDELIXExcelTaskPane.ObdelixXlHide");
                Log.AddIndent();
                // Returns before the indent is touched by anything else; the finally block still
                // removes the indent added above.
                if (!this.Visible) {
                    Log.AddWarning("form is hidden");
                    return;
                }
                // Logs the position only when an item is bound, because Dispose clears the item
                // after hiding.
                if (this.Item != null) {
                    Log.AddMessage(this.Item.Position.ToString());
                }
                // While ObdelixXlShow holds the lock, hiding only clears Visible. ObdelixXlShow
                // then reads false back, so a before-show handler that calls Hide stops the pane
                // from showing.
                if (this.LockVisible) {
                    this.Visible = false;
                }
                else {
                    // Captured before base.Hide, because Visible is false afterwards. The
                    // after-hide event therefore fires only if the pane really was visible and
                    // Injected.
                    bool doEvent = this.Visible && this.Injected;
                    base.Hide();
                    this.DisposeExcelObjects();

                    if (raiseEvents && doEvent) {
                        using (OBDELIXAfterTaskPaneHideEventArgs args = new OBDELIXAfterTaskPaneHideEventArgs()) {
                            this.OnOBDELIXAfterFormHide(args);
                        }
                    }
                }
            }
            catch (Exception e) {
                // The label becomes "ClassName.ObdelixXlHide"; the finally block still runs after
                // the error is handled.
                ExceptionManager.ProcessError(e, this, this.GetType().Name + "." +
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally {
                Log.RemoveIndent();
            }
        }

        /// <summary>
        /// Runs the show sequence: guards, caption and host handle, locked before-show event,
        /// read-back of Visible, then the real paint and the after-show event. Any failed guard
        /// returns without showing.
        /// </summary>
        internal void ObdelixXlShow(AppWindowProperty appWindowProperty, bool raiseEvents) {
            try {
                Log.AddMessage("OBDELIXExcelTaskPane.ObdelixXlShow");
                Log.AddIndent();
                // The three guards stop the show when the pane is unbound, when the manager
                // reports automation mode, or when no item is bound.
                if (this.ExcelTaskPanesManager == null) {
                    Log.AddWarning("ExcelTaskPanesManager == null");
                    return;
                }
                // Reads the field directly; the check above has already proved that the manager is
                // not null.
                if (this.manager.AutomationMode) {
                    Log.AddWarning("Excel in automation mode.");
                    return;
                }
                if (this.Item == null) {
                    Log.AddWarning("Item == null");
                    return;
                }
                // Refreshes the layout key from Item.Position before the base class uses it for
                // this show.
                this.UpdateObdelixLayoutKey((ObdelixItemType)appWindowProperty.ItemType);
                bool bShow = true;
                
                // The current caption is written into the property before the host handle and
                // properties are applied, so the host starts with the form's text.
                appWindowProperty.Caption = this.Text;
                this.SetHostHandle(appWindowProperty);
                this.InitProperties(appWindowProperty);

                // lock the visibility of the task pane form
                this.LockVisible = true;
                // Sets Visible while locked, so Show only sets Visible and does not re-enter the
                // manager, and Hide only clears the flag.
                this.Visible = true;

                if (raiseEvents) {
                    using (OBDELIXBeforeTaskPaneShowEventArgs args = new OBDELIXBeforeTaskPaneShowEventArgs()) {
                        this.OnOBDELIXBeforeFormShow(args);
                    }
                }
                //update property values
                this.UpdateAppWindowPropertyAfterBeforeFormShowEvent(
                    ref appWindowProperty);
                // False here means a before-show handler hid the pane, through Hide or by clearing
                // Visible, while the lock was held.
                bShow = this.Visible;
                // unlock the visibility of the task pane form to allow showing\hiding
                this.LockVisible = false;
                // Only a pane still visible after the before-show event is painted and gets the
                // after-show event; otherwise the Excel objects are released instead.
                if (bShow) {
                    // to paint the body of the task pane control
                    this.ShowInternal();
                    if (raiseEvents) {
                        using (OBDELIXAfterTaskPaneShowEventArgs args = new OBDELIXAfterTaskPaneShowEventArgs()) {
                            this.OnOBDELIXAfterFormShow(args);
                        }
                    }
                }
                else
                    this.DisposeExcelObjects();
            }
            catch (Exception e) {
                // Same error routing as in ObdelixXlHide. The lock is not reset in this handler,
                // so an exception raised between locking and unlocking leaves LockVisible as it
                // was.
                ExceptionManager.ProcessError(e, this, this.GetType().Name + "." +
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            finally {
                Log.RemoveIndent();
            }
        }

        internal string RegistryKey() {
            return string.Empty;
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Outside design mode, hides a visible pane first. That runs ObdelixXlHide with events
        /// while the manager and item are still bound. The references are cleared only afterwards.
        /// In design mode only the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            Log.AddMessage(String.Format("OBDELIXExcelTaskPane.Dispose({0})", disposing));
            if (!this.DesignMode) {
                if (this.Visible)
                    this.Hide();


                this.manager = null;
                this.item = null;
                this.DisposeExcelObjects();
            
                // The designer component container is released only on an explicit dispose, not on
                // finalization.
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                        components = null;
                    }
                }
                base.Dispose( disposing );
            }
            else {
                base.Dispose( disposing );
            }
        }

        #endregion

        #region Protected methods

            #region Initialization
        /// <summary>
        /// Uses the manager's static registry key, so all panes of this type share one key.
        /// </summary>
        internal override Microsoft.Win32.RegistryKey ObdelixRegistryKey() {
            return OBDELIXExcelTaskPanesManager.ObdelixRegistryKey();
        }
            #endregion

            #region Docking\undocking provider
        /// <summary>
        /// Casts the item's public default region state to the internal enum by numeric value.
        /// </summary>
        internal override ObdelixInternalRegionState GetDefaultRegionState() {
            return (ObdelixInternalRegionState)this.Item.DefaultRegionState;
        }

        /// <summary>
        /// For Excel 2010 and earlier the painter's background is darkened by 5 through
        /// Utils.DarkerColor; newer versions use the colour unchanged. It reads fContainerPane,
        /// which CreateContainerPane fills.
        /// </summary>
        internal override Color GetBackColor() {
            WindowColor c = fContainerPane.Painter.WndColor;
            if (HostVersion <= (int)OBDELIXExcelVersion.v2010)
                return Utils.DarkerColor(c.Background, 5);
            return c.Background;
        }
        /// <summary>
        /// Maps the manager's Excel visual style to the internal one. Any other value, or a missing
        /// manager, falls back to the base class choice.
        /// </summary>
        internal override ObdelixVisualStyle GetVisualStyle() {
            if (manager != null) {
                switch (manager.VisualStyle) {
                    case OBDELIXExcelVisualStyle.Default:
                        return ObdelixVisualStyle.Default;
                    case OBDELIXExcelVisualStyle.Office2007Plus:
                        return ObdelixVisualStyle.Office2007Plus;
                    default:
                        return base.GetVisualStyle();
                }
            }
            return base.GetVisualStyle();
        }

        /// <summary>
        /// Locks window painting only for versions older than 2010. Newer versions report success
        /// without locking anything.
        /// </summary>
        internal override bool ObdelixLockWindowUpdate(IntPtr HwndLock) {
            if (this.HostVersion < (int)OBDELIXExcelVersion.v2010)
                return WindowsAPI.APILockWindowUpdate(HwndLock);
            return true;
        }

        /// <summary>
        /// Adds one drag target for the given side, but only if every bit of that side is set in
        /// the item's allowed positions. For example, with Left and Right allowed, asking for Top
        /// gives (Left|Right)&amp;Top = 0, which is not Top, so nothing is added.
        /// </summary>
        private void SetDragItems(ref ArrayList ADragItems,
            DragWindowLayouts dragWindowLayouts,
            OBDELIXExcelAllowedDropPositions AllowedDropPosition) {
            if ((this.Item.AllowedDropPositions & AllowedDropPosition) != AllowedDropPosition)
                return;

            ObdelixItemType itemType = ObdelixItemType.XLMain;
            // The target is the host window saved by InitializeForm; a zero handle adds no entry.
            IntPtr hwnd = this.fAppWindowProperty.WindowHandle;
            if (hwnd != IntPtr.Zero) {
                ObdelixDragItemParams ADragItemParams = new ObdelixDragItemParams();
                ADragItemParams.Disabled = false;
                ADragItemParams.DragLayout = dragWindowLayouts;
                ADragItemParams.ItemType = itemType;
                ADragItemParams.ItemHandle = hwnd;
                ADragItemParams.Reserved = IntPtr.Zero;
                ADragItems.Add(ADragItemParams);
            }
        }
        /// <summary>
        /// Sends the host command message to ObdelixHandle with a fixed command code in wParam and
        /// the new size in lParam.
        /// </summary>
        internal void SetSplitterSize(int size) {
            WindowsAPI.SendMessage(ObdelixHandle, (int)SubclassMessages.msgObdelixCommand, (IntPtr)322, (IntPtr)size);
        }

        /// <summary>
        /// Uses the item's splitter size and falls back to 4 when no item is bound.
        /// </summary>
        protected override int GetSplitterSize() {
            if (Item != null)
                return Item.SplitterSize;
            return 4;
        }

        /// <summary>
        /// Builds the drop targets only for a visible pane whose item allows drag and drop. The
        /// sides are tried in the order Bottom, Top, Left, Right, and that order is the order of
        /// the list.
        /// </summary>
        internal override void SetDragItems(ref ArrayList ADragItems) {
            if (!Visible)
                return;
            if (!Item.IsDragDropAllowed)
                return;
            using (new ExcelContextArgs(ExcelTaskPanesManager)) {
            }
            this.SetDragItems(ref ADragItems, DragWindowLayouts.Bottom, OBDELIXExcelAllowedDropPositions.Bottom);
            this.SetDragItems(ref ADragItems, DragWindowLayouts.Top, OBDELIXExcelAllowedDropPositions.Top);
            this.SetDragItems(ref ADragItems, DragWindowLayouts.Left, OBDELIXExcelAllowedDropPositions.Left);
            this.SetDragItems(ref ADragItems, DragWindowLayouts.Right, OBDELIXExcelAllowedDropPositions.Right);
        }

        /// <summary>
        /// Fills the layout parameters for one candidate side. The side is disabled when the
        /// manager rejects the drop. The size is the host's current size on that side if it is
        /// positive; otherwise it is the manager's stored size for the position, converted to
        /// pixels at the pane's DPI and divided by 100. For example, a converted value of 25000
        /// gives 250.
        /// </summary>
        internal override void GetDragLayoutParams(ref ObdelixDragLayoutParams lParams) {
            if (!Visible)
                return;
            if (!this.Item.IsDragDropAllowed)
                return;
            lParams.Disabled = !this.ExcelTaskPanesManager.CheckAllowedDropPosition(
                this.Item, lParams.Layout);
            OBDELIXExcelTaskPanePosition position =
                this.ExcelTaskPanesManager.GetPosition(lParams.ItemType, lParams.Layout);
            int sz = Utils.GetSize(lParams.AppHandle, lParams.Layout);
            if (sz > 0)
                lParams.LayoutSize = sz;
            else
                lParams.LayoutSize =
                    Utils.ToPixels(this.ExcelTaskPanesManager.GetPositionSize(position), this.DPI) / 
                    100;
        }
        #region Events

        /// <summary>
        /// Runs the base handling first, then the public event with null arguments.
        /// </summary>
        protected override void OnOBDELIXBeforeDrag() {
            base.OnOBDELIXBeforeDrag();
            if (OBDELIXBeforeDrag != null)
                OBDELIXBeforeDrag(this, null);
        }
        
        /// <summary>
        /// Acts only on a drop the manager allows. It raises before-drag, freezes painting of the
        /// host window, moves the item to the new position and activates the pane. If the position
        /// is unchanged, nothing moves but the event has still fired.
        /// </summary>
        internal override void SetDragForm(ObdelixItemType AItemType, OBDELIXWindowLayout ALayout) {
            if (this.ExcelTaskPanesManager.CheckAllowedDropPosition(this.Item, ALayout)) {
                this.OnOBDELIXBeforeDrag();
                WindowsAPI.APILockWindowUpdate(this.ExcelTaskPanesManager.HostHandle);
                try {
                    OBDELIXExcelTaskPanePosition position = this.ExcelTaskPanesManager.GetPosition(AItemType, ALayout);
                    if (this.Item.Position != position) {
                        this.Item.Position = position;
                        this.Activate();
                    }
                } finally {
                    // Passing a zero handle to LockWindowUpdate unlocks painting; the finally
                    // block makes sure this happens even if the move throws.
                    WindowsAPI.APILockWindowUpdate(IntPtr.Zero);
                }
            }
        }
        #endregion
        #endregion

        #region Internal - overridden

        /// <summary>
        /// Reads the item directly, so it needs a bound item.
        /// </summary>
        internal override bool IsDragDropAllowed() {
            return this.Item.IsDragDropAllowed;
        }

        /// <summary>
        /// Falls back to the base default while no item is bound, for example before Initialize or
        /// after Dispose.
        /// </summary>
        internal override ObdelixInternalRegionState DefaultRegionState {
            get {
                if (Item != null) {
                    return (ObdelixInternalRegionState)Item.DefaultRegionState;
                }
                else
                    return base.DefaultRegionState;
            }
        }

        /// <summary>
        /// Normal, minimized and hidden states are allowed according to the item's flags; any other
        /// state is always allowed. Without an item, the base class decides.
        /// </summary>
        internal override bool IsRegionStateAllowed(ObdelixInternalRegionState state) {
            if (this.Item != null) {
                switch (state) {
                    case ObdelixInternalRegionState.ssNormal:
                        return this.Item.IsNormalStateAllowed;
                    case ObdelixInternalRegionState.ssMinimized:
                        return this.Item.IsMinimizedStateAllowed;
                    case ObdelixInternalRegionState.ssHidden:
                        return this.Item.IsHiddenStateAllowed;
                    default:
                        return true;
                }
            } else
                return base.IsRegionStateAllowed(state);
        }

        /// <summary>
        /// Uses the item's flag that decides whether the Office theme supplies the background
        /// colour.
        /// </summary>
        internal override bool UseOfficeThemeBackColor() {
            return Item.UseOfficeThemeForBackground;
        }

        /// <summary>
        /// Uses the item's flag that decides whether the pane expands out of the minimized state.
        /// </summary>
        internal override bool IsExpandFromMinimizedState() {
            return this.Item.RestoreFromMinimizedState;
        }

            #region ObdelixLayoutKey
        /// <summary>
        /// Stores the item's position name as the layout key. The key is left unchanged when no
        /// item is bound.
        /// </summary>
        internal void UpdateObdelixLayoutKey(ObdelixItemType ItemType) {
            if (Item != null) {
                this.obdelixLayoutKey = Item.Position.ToString();
            }
        }

        /// <summary>
        /// Creates the Excel-specific container. GetBackColor reads this container's painter.
        /// </summary>
        internal override void CreateContainerPane()
        {
            fContainerPane = new OBDELIXContainerControlXL(this);
        }

        /// <summary>
        /// Returns the key stored by the last UpdateObdelixLayoutKey, or "Unknown".
        /// </summary>
        internal override String ObdelixLayoutKey() {
            return this.obdelixLayoutKey;
        }
            #endregion

            #region FormRegion, RegionState (behaviors)
        /// <summary>
        /// Nudges the form rectangle (ScreenPos) and the host rectangle (fAppWindow.ScreenPos) by
        /// single pixels, chosen by Excel version and docking side.
        /// </summary>
        internal override void OffsetFormPosition(OBDELIXWindowLayout layout) {
            if (HostVersion == (int)OBDELIXExcelVersion.v2007) {
                switch (layout) {
                    // In 2007 both rectangles move right by 1 and the host gets 1 narrower, so the
                    // host's right edge stays where it was.
                    case OBDELIXWindowLayout.Left:
                        ScreenPos.x += 1;
                        fAppWindow.ScreenPos.x += 1;
                        fAppWindow.ScreenPos.cx -= 1;
                        break;
                    case OBDELIXWindowLayout.Right:
                        // In 2007 the right and top nudges apply only while the region is hidden.
                        if (this.FormRegion.State == ObdelixInternalRegionState.ssHidden) {
                            ScreenPos.x -= 1;
                            fAppWindow.ScreenPos.cx -= 1;
                        }
                        break;
                    case OBDELIXWindowLayout.Top:
                        if (this.FormRegion.State == ObdelixInternalRegionState.ssHidden) {
                            ScreenPos.y++;
                            fAppWindow.ScreenPos.y++;
                            fAppWindow.ScreenPos.cy--;
                        }
                        break;
                    case OBDELIXWindowLayout.Bottom:
                        break;
                }
            }
            else if (HostVersion == (int)OBDELIXExcelVersion.v2010) {
                // In 2010 every docked side is pushed 1 pixel outward. The host grows by 1 on the
                // matching side, and for Left and Right the form also grows 1 above and 1 below,
                // because y drops by 1 and cy rises by 2.
                switch (layout) {
                    case OBDELIXWindowLayout.Left:
                        ScreenPos.x -= 1;
                        fAppWindow.ScreenPos.x -= 1;
                        fAppWindow.ScreenPos.cx += 1;
                        ScreenPos.y -= 1;
                        ScreenPos.cy += 2;
                        break;
                    case OBDELIXWindowLayout.Right:
                        ScreenPos.x += 1;
                        fAppWindow.ScreenPos.cx += 1;
                        ScreenPos.y -= 1;
                        ScreenPos.cy += 2;
                        break;
                    case OBDELIXWindowLayout.Top:
                        ScreenPos.y -= 1;
                        fAppWindow.ScreenPos.y -= 1;
                        fAppWindow.ScreenPos.cy += 1;
                        break;
                    case OBDELIXWindowLayout.Bottom:
                        ScreenPos.y += 1;
                        fAppWindow.ScreenPos.cy += 1;
                        break;
                    case OBDELIXWindowLayout.Undocked:
                        break;
                }
            }
            else {
                // For other versions the form is moved 1 pixel inward and made 1 smaller. Only the
                // Right case also makes the host 1 narrower.
                switch (layout) {
                    case OBDELIXWindowLayout.Undocked:
                        break;
                    case OBDELIXWindowLayout.Left:
                        ScreenPos.x += 1;
                        ScreenPos.y += 1;
                        ScreenPos.cy -= 1;
                        break;
                    case OBDELIXWindowLayout.Right:
                        ScreenPos.x -= 1;
                        fAppWindow.ScreenPos.cx--;
                        ScreenPos.y += 1;
                        ScreenPos.cy -= 1;
                        break;
                    case OBDELIXWindowLayout.Top:
                        ScreenPos.x += 1;
                        ScreenPos.cx -= 1;
                        ScreenPos.y += 1;
                        break;
                    // For example, a bottom form at x=100, cx=300 becomes x=101, cx=299, so its
                    // right edge stays at 400.
                    case OBDELIXWindowLayout.Bottom:
                        ScreenPos.x++;
                        ScreenPos.cx -= 1;
                        break;
                }
            }
        }
        #endregion

        #endregion

        #region Internal - DockingProvider (generic)
        /// <summary>
        /// A value of 1 is the Win32 HWND_BOTTOM insert-after handle, so the pane is placed at the
        /// bottom of the Z order.
        /// </summary>
        internal override IntPtr PositionInZOrder {
            get {
                return new IntPtr(1);//HWND_BOTTOM
            }
        }
        #endregion
        #region Internal - Module\Injected provider
        /// <summary>
        /// Drag-over handling for a minimized pane is turned on only when the public event has a
        /// subscriber.
        /// </summary>
        internal override bool EnableOverDragMinimizeEvent() {
            return (this.OBDELIXDragOverMinimized != null);
        }
        #endregion

        /// <summary>
        /// Runs the default processing first, so the mouse-activate result already exists to be
        /// rewritten. After that, a key-filter command reads an OBDELIXKeyInfo structure from the
        /// pointer in LParam, raises OBDELIXKeyFilter and returns the handler's Action as the
        /// message result.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            if (m.Msg == WM_MOUSEACTIVATE) {
                int activateResult = (int)m.Result;
                // Turning "no activate" and "activate and eat" into plain activate makes a click
                // on an inactive pane both activate it and reach the control.
                if (activateResult == MA_NOACTIVATE || activateResult == MA_ACTIVATEANDEAT)
                    m.Result = (IntPtr)MA_ACTIVATE;
            }
            if (m.Msg == (int)SubclassMessages.msgObdelixCommand) {
                ObdelixCommand command = (ObdelixCommand)(int)m.WParam;
                if (command == ObdelixCommand.obdelixKeyFilter) {
                    OBDELIXKeyInfo keyInfo = (OBDELIXKeyInfo)Marshal.PtrToStructure(m.LParam, typeof(OBDELIXKeyInfo));
                    using (OBDELIXKeyFilterEventArgs args = new OBDELIXKeyFilterEventArgs(keyInfo)) {
                        this.OnOBDELIXKeyFilterEvent(args);
                        // Read even when a handler threw, because OnOBDELIXKeyFilterEvent catches
                        // and logs the error; Action then keeps the value it had at that point.
                        m.Result = (IntPtr)(int)args.Action;
                    }
                }
            }
        }
        #endregion

        #region Internal - Excel

		/// <summary>
		/// The delegate that summarizes all the OBDELIXExcelTaskPane class events.
		/// </summary>
        public delegate void OBDELIXSplitterMoveEventHandler(object sender, OBDELIXSplitterMoveEventArgs e);

        /// <summary>
        /// Carries the proposed region size to OBDELIXSplitterMove handlers. Setting Cancel rejects
        /// the resize.
        /// </summary>
        public class OBDELIXSplitterMoveEventArgs : IDisposable {
			/// <summary>
			/// Gets the task pane new size.
			/// </summary>
			public Size NewRegionSize {
                get {
                    return this.newRegionSize;
                }
            }

			/// <summary>
			/// Gets or sets whether the task pane can be resized.
			/// </summary>
			public bool Cancel {
                get {
                    return this.cancel;
                }
                set {
                    this.cancel = value;
                }
            }

            private Size newRegionSize = new Size();
            private bool cancel = false;
            /// <summary>
            /// Only OnOBDELIXSplitterMove creates it, and that method always passes false for
            /// cancel.
            /// </summary>
            internal OBDELIXSplitterMoveEventArgs(Size ARegionSize, bool ACancel) : base() {
                this.newRegionSize = ARegionSize;
                this.cancel = ACancel;
            }

            /// <summary>
            /// Holds nothing to release; it exists so the raiser can wrap the arguments in a using
            /// block.
            /// </summary>
            void IDisposable.Dispose() {
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Designer setup: no border, no taskbar button, and scrolling when the content is larger
        /// than the pane.
        /// </summary>
        private void InitializeComponent() {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "OBDELIXExcelTaskPane";
            this.ShowInTaskbar = false;
            this.Text = "OBDELIXExcelTaskPane";
        }
        #endregion

        #region Obdelix events

		/// <summary>
		/// Occurs when the host window has handled a new DPI.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the host window has handled a new DPI. Use this event to change the size, location and fonts of controls on the task pane.")]
        public event ADXDPIChangedEventHandler ADXDPIChanged;

		/// <summary>
		/// Occurs before the task pane is dropped onto another region.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs before the task pane is dropped onto another region.")]
        public event EventHandler OBDELIXBeforeDrag;

		/// <summary>
		/// Occurs when the host window gets the WM_DPICHANGED message.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the host window gets the WM_DPICHANGED message.")]
        public event EventHandler OBDELIXBeforeDPIChanged;

		/// <summary>
		/// Occurs before the OBDELIXExcelTaskPane is displayed.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs before the OBDELIXExcelTaskPane is displayed.")]
        public event OBDELIXBeforeTaskPaneShowEventHandler OBDELIXBeforeTaskPaneShow;
		/// <summary>
		/// Occurs after the OBDELIXExcelTaskPane is displayed.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs after the OBDELIXExcelTaskPane is displayed.")]
        public event OBDELIXAfterTaskPaneShowEventHandler OBDELIXAfterTaskPaneShow;
		/// <summary>
		/// Occurs just after the OBDELIXExcelTaskPane is hidded.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs just after the OBDELIXExcelTaskPane is hidded.")]
        public event OBDELIXAfterTaskPaneHideEventHandler OBDELIXAfterTaskPaneHide;

		/// <summary>
		/// Occurs when the user starts editing an Excel cell.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the user starts editing an Excel cell.")]
        public event OBDELIXBeforeCellEditEventHandler OBDELIXBeforeCellEdit;

		/// <summary>
		/// Occurs when the user finishes editing an Excel cell.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the user finishes editing an Excel cell.")]
        public event OBDELIXAfterCellEditEventHandler OBDELIXAfterCellEdit;

		/// <summary>
		/// If the focus is on the OBDELIXExcelTaskPane, occurs whenever the user presses a keyboard button. Allows to determine whether the button press should be dispatched to the OBDELIXExcelTaskPane or to Excel.
		/// </summary>
		[Category("Add-in Express"), Description("If the focus is on the OBDELIXExcelTaskPane, occurs whenever the user presses a keyboard button. Allows to determine whether the button press should be dispatched to the OBDELIXExcelTaskPane or to Excel.")]
        public event OBDELIXKeyFilterEventHandler OBDELIXKeyFilter;

		/// <summary>
		/// Occurs when the task pane is entered.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the task pane is entered.")]
        public event OBDELIXEnterEventHandler OBDELIXEnter;

		/// <summary>
		/// Occurs when the input focus leaves the task pane.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the input focus leaves the task pane.")]
        public event OBDELIXLeaveEventHandler OBDELIXLeave;

		/// <summary>
		/// Occurs after the OBDELIXPostMessage method is called.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs after the OBDELIXPostMessage method is called.")]
        public event OBDELIXPostMessageReceivedEventHandler OBDELIXPostMessageReceived;

		/// <summary>
		/// Occurs when the user clicks on the Close button.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the user clicks on the Close button.")]
        public event OBDELIXCloseButtonClickEventHandler OBDELIXCloseButtonClick;

		/// <summary>
		/// Occurs when the user drags the splitter.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when the user drags the splitter.")]
        public event OBDELIXSplitterMoveEventHandler OBDELIXSplitterMove;

        ///<summary>The delegate that summarizes all the OBDELIXExcelTaskPane class events.</summary>
        ///<param name="sender">The event sender.</param>
        ///<param name="e">The event data.</param>
        [ComVisible(false)]
        public delegate void DragOverMinimized_EventHandler(object sender, OBDELIXDragOverMinimizedEventArgs e);
		/// <summary>
		/// Occurs when an object is dragged over the OBDELIXExcelTaskPane and the OBDELIXExcelTaskPane is minimised.
		/// </summary>
		[Category("Add-in Express"), Description("Occurs when an object is dragged over the OBDELIXExcelTaskPane and the OBDELIXExcelTaskPane is minimised.")]
        public event DragOverMinimized_EventHandler OBDELIXDragOverMinimized;

        ///<summary>Represents the data passed to the OBDELIXDragOverMinimized event</summary>
        public class OBDELIXDragOverMinimizedEventArgs : DragEventArgs, IDisposable {
			/// <summary>
			/// Indicates whether the region is expanded during the drag operation.
			/// </summary>
			public bool Expand {
                get { return _expand; }
                set { this._expand = value; }
            }
			private bool _expand = false;

            /// <summary>
            /// OnDragOverMinimized always passes Move as the allowed effect; expand starts from the
            /// caller's value.
            /// </summary>
            internal OBDELIXDragOverMinimizedEventArgs(IDataObject data, int keyState, int x, int y,
                DragDropEffects allowedEffect, DragDropEffects effect, bool expand)
                    : base(data, keyState, x, y, allowedEffect, effect) {
                this._expand = expand;
            }

            /// <summary>
            /// Holds nothing to release; it exists so the raiser can use a using block.
            /// </summary>
            void IDisposable.Dispose() {
            }
        }
        #endregion

        #region Exposure
        #region Internal add-in properties
		/// <summary>
		/// Returns a reference to the Excel.Application in the context of which the add-in works.
		/// </summary>
		[Browsable(false),Description("Returns a reference to the Excel.Application in the context of which the add-in works.")]
        public object ExcelAppObj
        {
            // Returns null until the pane is bound to a manager.
            get 
            {
                if(manager != null)
                {
                    return manager.ExcelAppObj;
                }
                else
                    return null;
            }
        }
		/// <summary>
		/// Returns a reference to the Excel Forms Manager
		/// </summary>
		[Browsable(false),Description("Returns a reference to the Excel Forms Manager")]
        public OBDELIXExcelTaskPanesManager ExcelTaskPanesManager {
            get {
                return this.manager;
            }
        }

		/// <summary>
		/// Returns the add-in module.
		/// </summary>
		[Browsable(false),Description("Returns the add-in module.")]
        public object AddinModule {
            // Returns null when no manager is bound.
            get{
                if (this.manager == null) return null; else return this.manager.AddinModule; 
            }
        }
        #endregion
        #region Customization properties
		/// <summary>
		/// Returns a reference to the item of the OBDELIXExcelTaskPanesManager.Items collection that controls the form.
		/// </summary>
		[Browsable(false),Description("Returns a reference to the item of the OBDELIXExcelTaskPanesManager.Items collection that controls the form.")]
        public OBDELIXExcelTaskPanesCollectionItem Item {
            // Null before Initialize and after Dispose; several overrides read it without a check.
            get {
                return this.item;
            }
        }
        #endregion
        #region Form properties
		/// <summary>
		/// Returns or sets the state of a region for a visible OBDELIXExcelTaskPane.
		/// </summary>
		[Description("Returns or sets the state of a region for a visible OBDELIXExcelTaskPane."),Browsable(false)]
		public OBDELIXRegionState RegionState {
            // When the base class reports an unknown state, the item's default state is returned.
            // Otherwise the internal value is cast to the public enum by number.
            get {
                ObdelixInternalRegionState state = this.GetRegionState();
                if (state == ObdelixInternalRegionState.ssUnknown) {
                    return this.Item.DefaultRegionState;
                }
                else {
                    return (OBDELIXRegionState)state;
                }
            }
            // The public value is cast by number to the internal state and handed to the base
            // class.
            set {
                this.SetRegionState((ObdelixInternalRegionState)value);
            }
        }
		/// <summary>
		/// Returns an Excel.Window object (a COM object) representing the window in which the specified pane instance is shown. You must release this object after use (via Marshal.ReleaseComObject).
		/// </summary>
		[Description("Returns an Excel.Window object (a COM object) representing the window in which the specified pane instance is shown. You must release this object after use (via Marshal.ReleaseComObject).")]
        [Browsable(false)]
        public object WindowObj {
            // Builds a new lookup each time it is read, using GetWindowObj.
            get {
                return this.GetWindowObj();
            }
        }
        #endregion
        #region Methods
		/// <summary>
		/// Shows the form.
		/// </summary>
		public override void Show() {
            // While ObdelixXlShow holds the lock this only sets Visible. Otherwise it asks the
            // manager to show the pane, and without a manager nothing happens.
            Log.AddMessage("OBDELIXExcelTaskPane.Show");
            if (this.LockVisible) {
                this.Visible = true; //it is the main show method
                return;
            }
            if (manager != null)
                manager.TryShow(this);
        }

		/// <summary>
		/// Hides the form.
		/// </summary>
		public override void Hide() {
            // Public hiding always raises the after-hide event when the pane was visible and
            // injected.
            this.ObdelixXlHide(true);
        }
        #region Posting messages
		/// <summary>
		/// Sends a user message to be processed by the pane at some unspecified time in the future.
		/// </summary>
		/// <param name="wParam">Specifies an additional message-dependent value.</param>
		/// <param name="lParam">Specifies an additional message-dependent value.</param>
		public void OBDELIXPostMessage(IntPtr wParam, IntPtr lParam) {
            // Passes through to the base post. The OBDELIXPostMessageReceived event is raised when
            // the message arrives.
            base.OBDELIXPostMessage(wParam, lParam);
        }
        #endregion
        #endregion
        #region Private

        /// <summary>
        /// Set by Initialize and cleared by Dispose; Item exposes it.
        /// </summary>
        private OBDELIXExcelTaskPanesCollectionItem item = null;
        /// <summary>
        /// Set by Initialize and cleared by Dispose. Show, the style, hook and Excel properties
        /// read it, and each of them checks it for null.
        /// </summary>
        private OBDELIXExcelTaskPanesManager manager = null;

        #region Events

        #region OBDELIXBeforeFormShow
        /// <summary>
        /// Raisers follow one pattern. They skip the event when there is no subscriber and raise it
        /// inside an OBDELIXEventRaising scope named after the event. They send handler exceptions
        /// to ExceptionManager, so a failing handler does not stop the show sequence.
        /// </summary>
        private void OnOBDELIXBeforeFormShow(OBDELIXBeforeTaskPaneShowEventArgs e) {
            if (this.OBDELIXBeforeTaskPaneShow != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXBeforeTaskPaneShow", EventOptions.AvailableRegionState)) {
                        this.OBDELIXBeforeTaskPaneShow(this, e);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXAfterFormShow
        /// <summary>
        /// Uses the same AvailableRegionState option as the before-show raiser.
        /// </summary>
        private void OnOBDELIXAfterFormShow(OBDELIXAfterTaskPaneShowEventArgs e) {
            if (this.OBDELIXAfterTaskPaneShow != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXAfterTaskPaneShow", EventOptions.AvailableRegionState)) {
                        this.OBDELIXAfterTaskPaneShow(this, e);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXAfterFormHide
        /// <summary>
        /// Uses the LockRegionState option, unlike the two show events.
        /// </summary>
        private void OnOBDELIXAfterFormHide(OBDELIXAfterTaskPaneHideEventArgs e) {
            if (this.OBDELIXAfterTaskPaneHide != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXAfterTaskPaneHide", EventOptions.LockRegionState)) {
                        this.OBDELIXAfterTaskPaneHide(this, e);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXBeforeCellEdit
        /// <summary>
        /// Internal so that callers outside this class can raise it; the option passed is Unknown.
        /// </summary>
        internal void OnOBDELIXBeforeCellEdit(OBDELIXBeforeCellEditEventArgs e) {
            if (this.OBDELIXBeforeCellEdit != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXBeforeCellEdit", EventOptions.Unknown)) {
                        this.OBDELIXBeforeCellEdit(this, e);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXAfterCellEdit
        /// <summary>
        /// Same pattern and option as the before-cell-edit raiser.
        /// </summary>
        internal void OnOBDELIXAfterCellEdit(OBDELIXAfterCellEditEventArgs e) {
            if (this.OBDELIXAfterCellEdit != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXAfterCellEdit", EventOptions.Unknown)) {
                        this.OBDELIXAfterCellEdit(this, e);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXKeyFilter
        /// <summary>
        /// Handler errors are only logged, with message, stack trace and source, instead of going
        /// to ExceptionManager.
        /// </summary>
        private void OnOBDELIXKeyFilterEvent(OBDELIXKeyFilterEventArgs e) {
            if (this.OBDELIXKeyFilter != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXKeyFilter", EventOptions.LockRegionState)) {
                        this.OBDELIXKeyFilter(this, e);
                    }
                }
                catch (Exception ex) {
                    Log.AddException("OnOBDELIXKeyFilterEvent: " + ex.Message, ex.StackTrace + " " +
                        ex.Source);
                }
            }
        }
        #endregion
        #region Host hook provider
        /// <summary>
        /// Returns the manager's Excel hook, or null when no manager is bound.
        /// </summary>
        internal override OBDELIXCustomHostHook CustomHook {
            get {
                if (manager != null)
                    return manager.ExcelHook;
                return null;
            }
        }
        #endregion
        #region Form's events
        /// <summary>
        /// Released only by Dispose(true).
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// An error from base.OnLoad is sent to ExceptionManager after wasLoad is set, so a later
        /// load does not retry it.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            try {
                if (!wasLoad) {
                    try {
                        base.OnLoad(e);
                    } finally {
                        wasLoad = true;
                    }
                }
            }
            catch (Exception ex) {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
        #region CloseButtonClick
        /// <summary>
        /// Same pattern as the other raisers, with the LockRegionState option.
        /// </summary>
        internal void OnOBDELIXCloseButtonClick(OBDELIXCloseButtonClickEventArgs args) {
            if (this.OBDELIXCloseButtonClick != null) {
                try {
                    using (new OBDELIXEventRaising("OBDELIXCloseButtonClick", EventOptions.LockRegionState)) {
                        this.OBDELIXCloseButtonClick(this, args);
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OBDELIXSplitterMove
        /// <summary>
        /// With a subscriber, the result is the inverse of Cancel. If the handler throws, result
        /// keeps its initial true and the resize goes ahead. Without a subscriber the base class
        /// decides.
        /// </summary>
        internal override bool OnOBDELIXSplitterMove(Size newSize) {
            if (this.OBDELIXSplitterMove != null) {
                bool result = true;
                try {
                    using (OBDELIXSplitterMoveEventArgs args = new OBDELIXSplitterMoveEventArgs(newSize, false)) {
                        using (new OBDELIXEventRaising("OBDELIXSplitterMove", EventOptions.LockRegionState)) {
                            this.OBDELIXSplitterMove(this, args);
                        }
                        result = !args.Cancel;
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                return result;
            }
            else
                return base.OnOBDELIXSplitterMove(newSize);            
        }
        #endregion
        #region OBDELIXDragOverMinimized
        /// <summary>
        /// Copies the handler's Effect and Expand back through the ref parameters. If the handler
        /// throws, the caller's values stay unchanged and the error goes to
        /// OBDELIXExceptionManager.DoError.
        /// </summary>
        internal override void OnDragOverMinimized(IDataObject dataObject, Int32 keyState, Point pt, ref DragDropEffects effect, ref bool expand) {
            if (this.OBDELIXDragOverMinimized != null) {
                try {
                    using (OBDELIXDragOverMinimizedEventArgs args = new OBDELIXDragOverMinimizedEventArgs(dataObject, keyState, pt.X, pt.Y, DragDropEffects.Move, effect, expand)) {
                        using (new OBDELIXEventRaising("OBDELIXDragOverMinimized", EventOptions.LockRegionState)) {
                            this.OBDELIXDragOverMinimized(this, args);
                        }
                        effect = args.Effect;
                        expand = args.Expand;
                    }
                }
                catch (Exception ex) {
                    OBDELIXExceptionManager.DoError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion
        #region OnOBDELIXEnter
        /// <summary>
        /// Errors in the enter handler are only logged, as for leave and post-message.
        /// </summary>
        internal override void OnOBDELIXEnter() {
            if (this.OBDELIXEnter != null) {
                try {
                    using (OBDELIXEnterEventArgs args = new OBDELIXEnterEventArgs()) {
                        using (new OBDELIXEventRaising("OBDELIXEnter", EventOptions.LockRegionState)) {
                            this.OBDELIXEnter(this, args);
                        }
                    }
                }
                catch (Exception ex) {
                    Log.AddException("OnOBDELIXEnter: " + ex.Message, ex.StackTrace + " " +
                        ex.Source);
                }
            }
        }
        #endregion
        #region OnOBDELIXLeave
        /// <summary>
        /// Same logging-only error handling as the enter raiser.
        /// </summary>
        internal override void OnOBDELIXLeave() {
            if (this.OBDELIXLeave != null) {
                try {
                    using (OBDELIXLeaveEventArgs args = new OBDELIXLeaveEventArgs()) {
                        using (new OBDELIXEventRaising("OBDELIXLeave", EventOptions.LockRegionState)) {
                            this.OBDELIXLeave(this, args);
                        }
                    }
                }
                catch (Exception ex) {
                    Log.AddException("OnOBDELIXLeave: " + ex.Message, ex.StackTrace + " " +
                        ex.Source);
                }
            }
        }
        #endregion
        #region OnOBDELIXPostMessageReceived
        /// <summary>
        /// The wParam and lParam passed to OBDELIXPostMessage reach the handler unchanged through
        /// the arguments object.
        /// </summary>
        internal override void OnOBDELIXPostMessageReceived(IntPtr wParam, IntPtr lParam) {
            if (this.OBDELIXPostMessageReceived != null) {
                try {
                    using (OBDELIXPostMessageReceivedEventArgs args = new OBDELIXPostMessageReceivedEventArgs(wParam, lParam)) {
                        using (new OBDELIXEventRaising("OBDELIXPostMessageReceived", EventOptions.LockRegionState)) {
                            this.OBDELIXPostMessageReceived(this, args);
                        }
                    }
                }
                catch (Exception ex) {
                    Log.AddException("OnOBDELIXPostMessageEvent: " + ex.Message, ex.StackTrace + " " +
                        ex.Source);
                }
            }
        }
        #endregion
        #region DPI
        /// <summary>
        /// Raised directly, with no error handling, so an exception from a handler goes back to the
        /// base class caller.
        /// </summary>
        protected override void OnADXDPIChanged(int dpi, float dpiFactor) {
            if (this.ADXDPIChanged != null)
                this.ADXDPIChanged(this, new ADXDPIChangedEventArgs(dpi, dpiFactor));
        }

        /// <summary>
        /// Raised directly with new empty EventArgs; handler exceptions are not caught here.
        /// </summary>
        protected override void OnOBDELIXBeforeDPIChanged() {
            if (this.OBDELIXBeforeDPIChanged != null)
                this.OBDELIXBeforeDPIChanged(this, new EventArgs());
        }
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
