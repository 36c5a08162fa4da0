/*
 * Configures one kind of Excel task pane (its class name, region, header, splitter, region states
 * and drag-and-drop) and tracks the pane instances created for it. The item reaches its manager
 * through the Owner of its parent collection. Creation goes through CreateTaskPane, which builds
 * the pane by type or by name from the calling assembly, records it and initializes it. Property
 * setters keep related settings consistent: several conditions force the header on, and the last
 * allowed region state cannot be switched off. Position changes re-show visible panes and store
 * the position in a registry subkey for this item.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ObroVik.XL;
using ObroVik.Extensions;

namespace ObroVik.XL {
  /// <summary>
  /// Represents an item of the <see cref="ObroVik.XL.OBDELIXExcelTaskPanesCollection"/> 
  /// which manages creation and shows instances of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>.
  /// </summary>
  [ToolboxItem(false)]
  [DesignTimeVisible(false)]
  [ComVisible(false)]
  [Designer("ObroVik.XL.Design.OBDELIXExcelTaskPanesItemDesigner, ObroVik.XL.2005.Design")]
  [System.ComponentModel.Design.Serialization.DesignerSerializer("ObroVik.XL.Design.OBDELIXExcelTaskPanesCollectionItemCodeDomSerializer, ObroVik.XL.2005.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxBitmap(typeof(OBDELIXExcelTaskPanesCollectionItem), "OBDELIXExcelTaskPanesCollectionItem.bmp")]
  public sealed class OBDELIXExcelTaskPanesCollectionItem : System.ComponentModel.Component {
    /// <summary>
    /// Parent collection, set by SetCollection and cleared in Dispose; FormsManager resolves
    /// through its Owner, so while this is null the item has no manager.
    /// </summary>
    private OBDELIXExcelTaskPanesCollection collection = null;
    
    #region Internal methods

    ///<exclude/>
    internal void HideAllForms() {
      // Hides each non-null instance that is currently visible; hidden and null entries are
      // skipped and stay in the list.
      if (taskPaneInstances != null) {
        for (int i = 0; i < taskPaneInstances.Count; i++) {
          if (taskPaneInstances[i] != null) {
            if(taskPaneInstances[i].Visible) {
              taskPaneInstances[i].ObdelixXlHide(true);
            }
          }
        }
      }
    }

    ///<exclude/>
    internal void HideAllNotActiveForms() {
      if (taskPaneInstances != null) {
        for (int i = 0; i < taskPaneInstances.Count; i++) {
          if (taskPaneInstances[i] != null) {
            // Only panes that are visible and not Active are hidden, so the active pane stays on
            // screen.
            if (taskPaneInstances[i].Visible && !taskPaneInstances[i].Active) {
              taskPaneInstances[i].ObdelixXlHide(true);
            }
          }
        }
      }
    }

    ///<exclude/>
    internal RegistryKey ItemRegistryKey() {
      // The subkey name is the type name plus this item's index in the parent collection, e.g.
      // "OBDELIXExcelTaskPanesCollectionItem0" for the first item, so moving the item to another
      // index makes it read a different key. CreateSubKey opens the key or creates it. The caller
      // owns the returned key and must dispose it, as the using blocks below do; null is returned
      // when the manager gives no root key.
      RegistryKey root = FormsManager.ObdelixLocalRegistryKey();
      if (root != null) {
        return root.CreateSubKey(this.GetType().Name + Collection.IndexOf(this).ToString());
      }
      return null;
    }

    ///<exclude/>
    internal void LoadPositionFromRegistry() {
      // A stored position is read only while drag-and-drop is allowed, and the current Position is
      // the default when none is stored. Assigning Position runs its setter, so a stored value
      // that differs from the current one also adds a drop flag, re-shows visible panes and may
      // save itself back.
      if (IsDragDropAllowed) {
        using (RegistryKey rk = ItemRegistryKey()) {
          if (rk != null) {
            this.Position = (OBDELIXExcelTaskPanePosition)ObroVik.Extensions.Utils.RegGetValue(rk, "Position", (int)this.Position);
          }
        }
      }
    }

    ///<exclude/>
    internal void SavePositionToRegistry() {
      if (IsDragDropAllowed) {
        using (RegistryKey rk = ItemRegistryKey()) {
          if (rk != null) {
            // The position is written as its integer value, which matches the int read back in
            // LoadPositionFromRegistry.
            rk.SetValue("Position", (int)this.Position);
          }
        }
      }
    }

    ///<exclude/>
    internal void AddCurrentPositionToAllowedDropPositions() {
      if (IsDragDropAllowed) {
        // ORs the drop flag for the current Position into the allowed set, so while drag-and-drop
        // is on the pane's own region stays a valid drop target; this method only adds bits and
        // never removes them.
        allowedDropPositions |= OBDELIXExcelTaskPanesManager.ConvertPositionToAllowedDropPosition(Position);
      }
    }

    ///<exclude/>
    internal void DeleteNotVisibleForms() {
      try {
        // Index walk that removes hidden panes; null entries are kept and skipped.
        int j = 0;
        if (taskPaneInstances != null) 
          while (j < taskPaneInstances.Count) {
            if (taskPaneInstances[j] != null) {
              if (!taskPaneInstances[j].Visible) {
                taskPaneInstances.RemoveAt(j);
                // After RemoveAt the next pane shifts into slot j, so j-- followed by the j++
                // below checks that slot again instead of skipping it.
                j--;
              }
            }
            j++;
          }
      }
      catch (Exception ex) {
        // Errors are passed to ExceptionManager and not rethrown to the caller.
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Fills the caller's struct through ref with the host and window handles, item type, layout
    /// and this item's header, splitter and border settings; when the item type is Unknown the
    /// struct is left untouched.
    /// </summary>
    internal void SetAppWindowProperty(ExcelContextArgs ContextArguments, ref AppWindowProperty appWindowProperty) {
      ObdelixItemType itemType = FormsManager.GetObdelixItemType(this);
      if (itemType != ObdelixItemType.ACTPN_Unknown) {
        appWindowProperty.HostHandle = ContextArguments.HostHandle;
        appWindowProperty.ItemType = (int)itemType;
        // The window handle is looked up from the Excel version, the item type and the host handle
        // given in the context arguments.
        appWindowProperty.WindowHandle = Utils.GetAppWindowHandle((int)FormsManager.ExcelVersion, itemType, ContextArguments.HostHandle);
        appWindowProperty.Offset = 0;
        // The layout is computed from the item type stored two lines above, so ItemType must be
        // set first.
        appWindowProperty.Layout = (int)FormsManager.GetObdelixLayout(this, (ObdelixItemType)appWindowProperty.ItemType);
        appWindowProperty.ContainerType = 0;
        appWindowProperty.HostVersion = (int)FormsManager.ExcelVersion;
        appWindowProperty.Splitter = (int)this.Splitter;
        appWindowProperty.AlwaysShowHeader = this.AlwaysShowHeader;
        appWindowProperty.CloseButton = this.CloseButton;
        // The splitter button is driven by IsHiddenStateAllowed rather than by a separate setting.
        appWindowProperty.SplitterButton = this.IsHiddenStateAllowed;
        appWindowProperty.RegionBorder = (OBDELIXInternalRegionBorderStyle)this.RegionBorder;
      }
    }


    /// <summary>
    /// Used by the Position setter: each visible pane that is not LockVisible is hidden and then
    /// shown again through the manager, so it reappears under the new Position.
    /// </summary>
    private void FormsHideShow() {
      try {
        if (taskPaneInstances != null) {
          for (int i = 0; i < taskPaneInstances.Count; i++) {
            if (taskPaneInstances[i] != null && taskPaneInstances[i].Visible) {
              if (!taskPaneInstances[i].LockVisible) {
                taskPaneInstances[i].ObdelixXlHide(true);
                FormsManager.TryShow(taskPaneInstances[i]);
              }
            }
          }
        }
      }
      catch (Exception ex) {
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    
    /// <summary>
    /// Not intended for direct use in your code.
    /// </summary>
    internal void DeleteAllForms() {
      try {
        // Removes every non-null instance, using the same index adjustment as
        // DeleteNotVisibleForms; null entries stay in the list.
        int j = 0;
        if (taskPaneInstances != null) 
          while (j < taskPaneInstances.Count) {
            if (taskPaneInstances[j] != null) {
              taskPaneInstances.RemoveAt(j);
              j--;
            }
            j++;
          }

 
      }
      catch (Exception ex) {
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }


    /// <summary>
    /// Not intended for direct use in your code.
    /// </summary>
    internal void DeleteAllForms(IntPtr excelHandle) {
      // Removes only the panes whose HostHandle equals the given window handle, so panes belonging
      // to other Excel windows remain.
      try {
        int j = 0;
        if (taskPaneInstances != null) 
          while (j < taskPaneInstances.Count) {
            OBDELIXExcelTaskPane form = taskPaneInstances[j];
            if (form != null && form.HostHandle == excelHandle) {
              taskPaneInstances.RemoveAt(j);
              j--;
            }
            j++;
          }
      }
      catch (Exception ex) {
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Null while the item belongs to no collection.
    /// </summary>
    private OBDELIXExcelTaskPanesManager FormsManager {
      get {
        if (this.collection == null)
          return null;
        else
          return this.collection.Owner;
      }
    }
    
    /// <summary>
    /// Not intended for direct use in your code.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // The disposed flag makes repeated calls do nothing. The item first removes itself from its
      // parent collection and then drops the reference.
      if (!this.disposed) {
        this.disposed = true;
        if (this.collection != null)
          this.collection.Remove(this);
        this.collection = null;
        if (this.taskPaneInstancesCollection != null) {
          // The public instances wrapper is disposed and cleared; the cached list below is
          // disposed but its field is left set.
          taskPaneInstancesCollection.Dispose();
          taskPaneInstancesCollection = null;
        }
        if (this.taskPaneInstances != null) {
          taskPaneInstances.Dispose();
        }
        base.Dispose(disposing);
      }
    }
    
    /// <summary>
    /// Not intended for direct use in your code.
    /// </summary>
    internal void SetCollection(OBDELIXExcelTaskPanesCollection collection) {
      this.collection = collection;
    }

    #endregion

    #region Properties

    ///<exclude/>
    internal String AssemblyTaskPaneClassName {
      get {
        // Returns "unknown" when there is no collection, owner or calling assembly to resolve
        // against.
        if (this.Collection == null) return "unknown";
        if (this.Collection.Owner == null) return "unknown";
        if (this.Collection.Owner.CallingAssembly == null) return "unknown";
        // A name with a dot after its first character is treated as already qualified; otherwise
        // the calling assembly's name is prefixed, e.g. "MyAddin" and "MyPane" give
        // "MyAddin.MyPane".
        if (this.TaskPaneClassName.IndexOf(".") > 0) return this.TaskPaneClassName;
        return (Collection.Owner.CallingAssembly.GetName().Name + "." + this.TaskPaneClassName);
      }
    }

    ///<exclude/>
    internal OBDELIXExcelTaskPane FindForm(ExcelContextArgs args) {
      // Returns the first instance whose HostHandle matches the context's host window, or null if
      // none matches or the list is empty.
      if (taskPaneInstances != null && taskPaneInstances.Count > 0)
        foreach (OBDELIXExcelTaskPane form in taskPaneInstances) {
          if (form.HostHandle == args.HostHandle) return form;
        }
      return null;
    }

    ///<exclude/>
    internal OBDELIXExcelTaskPane CreateTaskPane(Type TaskPaneClassType) {
      // Without a calling assembly no pane can be created and null is returned.
      if (this.FormsManager.CallingAssembly == null) return null;

      object objForm;
      // A given type is built with Activator; otherwise the class is looked up by its qualified
      // name in the calling assembly, which yields null when the name is not found.
      if (TaskPaneClassType != null)
        objForm = System.Activator.CreateInstance(TaskPaneClassType);
      else
        objForm = this.FormsManager.CallingAssembly.CreateInstance(AssemblyTaskPaneClassName);
      if (objForm == null) {
        return null;
      }
      else if (objForm is OBDELIXExcelTaskPane) {
        (objForm as OBDELIXExcelTaskPane).SetHostHandle(this.FormsManager.HostHandle);
        this.taskPaneInstances.Add((OBDELIXExcelTaskPane)objForm);
        (objForm as OBDELIXExcelTaskPane).Initialize(FormsManager, this);
        return objForm as OBDELIXExcelTaskPane;
      }
      else {
        // An object that is not a task pane is not added to the list; the exception propagates to
        // the caller.
        throw (new Exception("The form is not OBDELIXExcelTaskPane."));
      }
    }

    #endregion

    #region Members

    /// <summary>
    /// Starts Unknown; the Position setter changes it and LoadPositionFromRegistry may replace it
    /// with a stored value.
    /// </summary>
    private OBDELIXExcelTaskPanePosition _position = OBDELIXExcelTaskPanePosition.Unknown;
    private bool enabled = true;
    private bool alwaysShowHeader = false;
    private bool closeButtonOnHeader = false;
    private OBDELIXExcelSplitter splitter = OBDELIXExcelSplitter.Standard;
    private string tag = String.Empty;
    private String taskPaneClassName = "";

    /// <summary>
    /// Panes created by CreateTaskPane; searched by host window and pruned by the Delete methods.
    /// </summary>
    internal OBDELIXExcelCachedTaskPanesCollection taskPaneInstances = null;
    /// <summary>
    /// Public view built over taskPaneInstances.Instances and exposed through TaskPaneInstances.
    /// </summary>
    internal OBDELIXExcelTaskPaneInstancesCollection taskPaneInstancesCollection = null;
    internal bool disposed = false;

    private bool isHiddenStateAllowed = true;
    private bool isNormalStateAllowed = true;
    private bool isMinimizedStateAllowed = true;
    private int splitterSize = 4;
    private OBDELIXRegionState defaultRegionState = OBDELIXRegionState.Normal;
    private bool isDragDropAllowed = false;
    private bool useOfficeThemeForBackground = true;
    private bool restoreFromMinimizedState = false;
    /// <summary>
    /// Grows through AddCurrentPositionToAllowedDropPositions in addition to direct assignment.
    /// </summary>
    private OBDELIXExcelAllowedDropPositions allowedDropPositions = OBDELIXExcelAllowedDropPositions.Unknown;
    private OBDELIXRegionBorderStyle _regionBorder = OBDELIXRegionBorderStyle.FixedSingle;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="OBDELIXExcelTaskPanesCollectionItem"/> class.
    /// </summary>
    public OBDELIXExcelTaskPanesCollectionItem() {
      // The wrapper is built over the cached list's Instances, so TaskPaneInstances reflects panes
      // added to or removed from the list.
      taskPaneInstances = new OBDELIXExcelCachedTaskPanesCollection();
      taskPaneInstancesCollection = new OBDELIXExcelTaskPaneInstancesCollection(taskPaneInstances.Instances);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="OBDELIXExcelTaskPanesCollectionItem"/> class.
    /// </summary>
    public OBDELIXExcelTaskPanesCollectionItem(System.ComponentModel.IContainer container) {
      // Registers the item with the container, which can then dispose it along with its other
      // components.
      container.Add(this);
      taskPaneInstances = new OBDELIXExcelCachedTaskPanesCollection();
      taskPaneInstancesCollection = new OBDELIXExcelTaskPaneInstancesCollection(taskPaneInstances.Instances);
    }
    /// <summary>
    /// Shows the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>.
    /// </summary>
    [Browsable(false)]
    [Description("Creates an instance of the OBDELIXExcelTaskPane or finds existing an instance and shows it.")]
    public void ShowTaskPane() {
      Log.AddMessage("OBDELIXExcelTaskPane.ShowTaskPane");
      try {
        // The context arguments are disposed once DoShowForm returns; the manager decides whether
        // to reuse an existing pane or create one.
        using(ExcelContextArgs ea = new ExcelContextArgs(this.FormsManager)) {
          this.FormsManager.DoShowForm(this, ea);
        }
      }
      catch(Exception ex) {
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Creates an instance of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>. 
    /// </summary>
    /// <returns>Returns an instance of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>.
    /// </returns>
    [Browsable(false)]
    [Description("Creates an instance of the OBDELIXExcelTaskPane. If the instance exists, fires an exception.")]
    public OBDELIXExcelTaskPane CreateTaskPaneInstance() { 
      Log.AddMessage("OBDELIXExcelTaskPane.CreateTaskPaneInstance");
      try {
        // Outside MDI mode only one instance may exist; this exception and any failure from the
        // manager are caught below, passed to ExceptionManager, and null is returned.
        if(!this.FormsManager.IsMDI && taskPaneInstances.Count > 0)
          throw(new Exception("An instance of OBDELIXExcelTaskPane already exists."));
        return this.FormsManager.CreateTaskPaneInstance(this);
      }
      catch(Exception ex) {
        ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
        return null;
      }
    }

    #region Properties

    /// <summary>
    /// Returns the <see cref="OBDELIXExcelTaskPanesCollection"/> which is the parent of the
    /// <see cref="OBDELIXExcelTaskPanesCollectionItem"/>.
    /// </summary>
    [Browsable(false)]
    [Description("Returns the OBDELIXExcelTaskPanesCollection which is the parent of the OBDELIXExcelTaskPanesCollectionItem.")]
    public OBDELIXExcelTaskPanesCollection Collection {
      get {
        return collection;
      }
    }
    /// <summary>
    /// Gets or sets the region in which the advanced task pane is shown.
    /// </summary>
    /// <value>Returns or sets a value of the <see cref="ObroVik.XL.OBDELIXExcelTaskPanePosition"/> type. 
    /// </value>
    [Description("Specifies the region in which an instance of the advanced task pane will be shown. The pane is defined in the TaskPaneClassName property.")]
    [DefaultValue(OBDELIXExcelTaskPanePosition.Unknown)]
    [Browsable(true)]
    [SupportedInVisualDesigner]
    public OBDELIXExcelTaskPanePosition Position {
      get {
        return _position;
      }
      set {
        // Acts only on a change. The drop flag for the new position is added even in design mode,
        // while hide/show and saving happen only at run time.
        if (this._position != value) {
          _position = value;
          AddCurrentPositionToAllowedDropPositions();
          if(!this.DesignMode) {
            FormsHideShow();
            // Saving waits until the manager reports InitializeComplete, so a position assigned
            // during start-up, including one loaded from the registry, is not written back.
            if( this.FormsManager != null && this.FormsManager.InitializeComplete ) {
              SavePositionToRegistry();
            }
          }
        }
      }
    }

    /// <summary>
    /// If false and an only instance of the task pane is shown in the region, the header isn't shown.
    /// </summary>
    [Description("If False and an only instance of an OBDELIXExcelTaskPane is shown in Position, the header isn't shown.")]
    [DefaultValue(false)]
    [Browsable(true)]
    [SupportedInVisualDesigner]
    public bool AlwaysShowHeader {
      get {
        return alwaysShowHeader;
      }
      set {
        // After the assignment the value is forced back to true when drag-and-drop is on, the
        // default state is Minimized or the close button is shown, so setting false has no effect
        // in those cases.
        if (this.alwaysShowHeader != value) {
          this.alwaysShowHeader = value;
          if (IsDragDropAllowed) {
            alwaysShowHeader = true;
          }
          if (defaultRegionState == OBDELIXRegionState.Minimized) {
            alwaysShowHeader = true;
          }
          if (this.closeButtonOnHeader) {
            alwaysShowHeader = true;
          }
        }
      }
    }
    /// <summary>
    /// If true, the close button will be displayed for every instance of <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/> 
    /// which class name is specified in the <see cref="ObroVik.XL.OBDELIXExcelTaskPanesCollectionItem.TaskPaneClassName"/> property.  When the user clicks the button, the corresponding OBDELIXExcelTaskPane fires
    /// the <see cref="ObroVik.XL.OBDELIXExcelTaskPane.OBDELIXCloseButtonClick"/> event.
    /// </summary>
    [Description("If true, the close button will be displayed for every instance of OBDELIXExcelTaskPane which class name is specified in the TaskPaneClassName property. When the user clicks the button, the corresponding OBDELIXExcelTaskPane fires the OBDELIXCloseButtonClick event.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool CloseButton {
      get {
        return closeButtonOnHeader;
      }
      set {
        if ( this.closeButtonOnHeader != value ) {
          // Turning the close button on also turns the header on through AlwaysShowHeader; turning
          // it off leaves the header setting as it is.
          this.closeButtonOnHeader = value;
          if (closeButtonOnHeader) {
            AlwaysShowHeader = true;
          }
        }
      }
    }

    /// <summary>
    /// If False, the Hidden state will be unavailable through the user interface for the region
    /// that shows an instance of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/> which class name is specified in
    /// the <see cref="ObroVik.XL.OBDELIXExcelTaskPanesCollectionItem.TaskPaneClassName"/> property.
    /// </summary>
    [Description("If false, the hidden state will be unavailable through the user interface for the region showing an instance of OBDELIXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool IsHiddenStateAllowed {
      get {
        return isHiddenStateAllowed;
      }
      set {
        if (isHiddenStateAllowed != value) {
          // Switching off the last allowed state is ignored without error, so at least one of
          // Hidden, Normal and Minimized remains allowed.
          if (!value &&!IsNormalStateAllowed && !IsMinimizedStateAllowed) {
            return;
          }
          isHiddenStateAllowed = value;
          // A default state of Hidden moves to Minimized when Hidden is disallowed; the field is
          // assigned directly, without going through the DefaultRegionState setter.
          if (!isHiddenStateAllowed && defaultRegionState == OBDELIXRegionState.Hidden) {
            defaultRegionState = OBDELIXRegionState.Minimized;
          }
        }
      }
    }

    /// <summary>
    /// If False, the Normal state will be unavailable through the user interface for the region
    /// that shows an instance of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/> which class name is specified in
    /// the <see cref="ObroVik.XL.OBDELIXExcelTaskPanesCollectionItem.TaskPaneClassName"/> property.
    /// </summary>
    [Description("If false, the normal state is unavailable through the user interface in the minimized mode, and this property is set to false for other taskpanes in the same region too.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool IsNormalStateAllowed {
      get {
        return isNormalStateAllowed;
      }
      set {
        if (isNormalStateAllowed != value) {
          // Same guard as IsHiddenStateAllowed: the last allowed state cannot be switched off.
          if (!value && !IsHiddenStateAllowed && !IsMinimizedStateAllowed) {
            return;
          }
          isNormalStateAllowed = value;
          // A default state of Normal moves to Minimized when Normal is disallowed.
          if (!isNormalStateAllowed && defaultRegionState == OBDELIXRegionState.Normal) {
            defaultRegionState = OBDELIXRegionState.Minimized;
          }
        }
      }
    }

    /// <summary>
    /// If False, the Minimized state will be unavailable through the user interface for the region
    /// that shows an instance of the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/> which class name is specified in
    /// the <see cref="ObroVik.XL.OBDELIXExcelTaskPanesCollectionItem.TaskPaneClassName"/> property.
    /// </summary>
    [Description("If false, the Minimized state will be unavailable through the user interface for the region showing an instance of OBDELIXExcelTaskPane whose class name is specified in the FormClassName property.")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool IsMinimizedStateAllowed {
      get {
        return isMinimizedStateAllowed;
      }
      set {
        if (isMinimizedStateAllowed != value) {
          // Same guard as the other state flags: the last allowed state cannot be switched off.
          if (!value && !IsHiddenStateAllowed && !IsNormalStateAllowed) {
            return;
          }
          isMinimizedStateAllowed = value;
          // A default state of Minimized moves to Normal when Minimized is disallowed.
          if (!isMinimizedStateAllowed && defaultRegionState == OBDELIXRegionState.Minimized) {
            defaultRegionState = OBDELIXRegionState.Normal;
          }
        }
      }
    }
    /// <summary>
    /// Specifies the class that derives from the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>.
    /// </summary>
    /// <remarks>If the specified class doesn't derive from the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/>, 
    /// the method doesn't create the taskpane instance.
    /// After changing the value of this property all taskpane instances created will be deleted.
    /// </remarks>
    [Browsable(true)]
    [DefaultValue("")]
    [TypeConverter("ObroVik.XL.Design.OBDELIXForCheckingPurposesConverter, ObroVik.XL.2005.Design")]
    [Editor("ObroVik.XL.Design.OBDELIXXlProgIdEditor, ObroVik.XL.2005.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Returns or sets the class name of an OBDELIXExcelTaskPane instances of which will be created and shown by the OBDELIXExcelTaskPanesCollectionItem.")]
    [SupportedInVisualDesigner]
    public string TaskPaneClassName {
      get {
        return taskPaneClassName;
      }
      set {
        // The names are compared with Globals.CompareOBDELIXStrings; on a run-time change all
        // instances are removed from the list, so the next show creates the new class.
        if (!Globals.CompareOBDELIXStrings(taskPaneClassName, value)) {
          Log.AddMessage("OBDELIXExcelTaskPanesCollectionItem.SetFormClassName");
          taskPaneClassName = value;
          if (!DesignMode) {
            DeleteAllForms();
          }
        }
      }
    }
 
    /// <summary>
    /// Determines whether this advanced taskpane item is enabled.
    /// </summary>
    [Description("If false, no OBDELIXExcelTaskPane instances will be created and shown.")]
    [DefaultValue(true)]
    [Browsable(true)]
    [SupportedInVisualDesigner]
    public bool Enabled {
      get {
        return enabled;
      }
      set {
        // A change in either direction clears the instances at run time.
        if (this.enabled != value) {
          Log.AddMessage("OBDELIXExcelTaskPanesCollectionItem.SetEnabled");
          this.enabled = value;
          if (!DesignMode) {
            this.DeleteAllForms();
          }
        }
      }
    }
    /// <summary>
    /// Specifies the advanced taskpane splitter.
    /// </summary>
    [Description("Specifies the splitter. If this property is set to None, the corresponding OBDELIXExcelTaskPane can be resized programmatically.")]
    [DefaultValue(OBDELIXExcelSplitter.Standard)]
    [Browsable(true)]
    public OBDELIXExcelSplitter Splitter {
      get {
        return splitter;
      }
      set {
        Log.AddMessage("OBDELIXExcelTaskPanesCollectionItem.SetSplitter");
        // Assigned without a change check and not pushed to existing panes; SetAppWindowProperty
        // reads it when window properties are built.
        splitter = value;
      }
    }
    /// <summary>
    /// Returns or sets a width of the advanced taskpane splitter.
    /// </summary>
    [Description("Returns or sets the splitter size for instances of an OBDELIXExcelTaskPane specified in the TaskPaneClassName property.")]
    [DefaultValue(4)]
    [Browsable(true)]
    public int SplitterSize {
      get {
        return splitterSize;
      }
      set {
        if (splitterSize != value) {
          splitterSize = value;
          // The size is clamped to the range 4 to 20, e.g. 25 becomes 20 and 1 becomes 4. The
          // clamp runs after the change check, so setting 25 when the size is already 20 still
          // pushes 20 to every pane.
          if (splitterSize > 20) splitterSize = 20;
          if (splitterSize < 4) splitterSize = 4;
          Log.AddMessage("OBDELIXExcelTaskPanesCollectionItem.SetSplitterSize");
          if (taskPaneInstances != null) {
            for (int i = 0; i < taskPaneInstances.Count; i++) {
              OBDELIXExcelTaskPane frm = taskPaneInstances[i];
              // Null entries are skipped; each existing pane gets the clamped size.
              if (frm != null)
                frm.SetSplitterSize(splitterSize);
            }
          }
        }
      }
    }
    /// <summary>
    /// Specifies the display state of the region in which the form will be shown.
    /// </summary>
    [DefaultValue(OBDELIXRegionState.Normal)]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Browsable(true)]
    [Description("Returns or sets a value of the OBDELIXRegionState type that specify the default state of the region to which the forms created by the current OBDELIXExcelTaskPanesCollectionItem will be embedded. The value specified by this property is applied only once - if no Add-in Express forms were ever embedded in the regions specified by the current OBDELIXExcelTaskPanesCollectionItem when your add-in is run on a given PC for the very first time. In all other circumstances, the state of the region is controlled by the user.")]
    public OBDELIXRegionState DefaultRegionState {
      get {
        return defaultRegionState;
      }
      set {
        // Fix-ups run in order: Hidden becomes Minimized if Hidden is disallowed, Minimized
        // becomes Normal if Minimized is disallowed, and Normal becomes Minimized if Normal is
        // disallowed. For example, with Hidden and Minimized disallowed, setting Hidden ends at
        // Normal; with Hidden and Normal disallowed, setting Normal ends at Minimized.
        if (defaultRegionState != value) {
          defaultRegionState = value;
          if (!isHiddenStateAllowed && defaultRegionState == OBDELIXRegionState.Hidden) {
            defaultRegionState = OBDELIXRegionState.Minimized;
          }
          if (!isMinimizedStateAllowed && defaultRegionState == OBDELIXRegionState.Minimized) {
            defaultRegionState = OBDELIXRegionState.Normal;
          }
          if (!isNormalStateAllowed && defaultRegionState == OBDELIXRegionState.Normal) {
            defaultRegionState = OBDELIXRegionState.Minimized;
          }
          // A final Minimized state turns the header on through AlwaysShowHeader.
          if (defaultRegionState == OBDELIXRegionState.Minimized) {
            AlwaysShowHeader = true;
          }
        }
      }
    }
    /// <summary>
    /// Returns or sets a tag value of the collection item.
    /// </summary>
    [Description("Returns or sets a string value that can be used to store data associated with the OBDELIXExcelTaskPanesCollectionItem.")]
    [DefaultValue("")]
    [Browsable(true)]
    public string Tag {
      get {
        return tag;
      }
      set {
        tag = value;
      }
    }
    /// <summary>
    /// Returns the <see cref="ObroVik.XL.OBDELIXExcelTaskPane"/> instance of the current host window.
    /// </summary>
    [Browsable(false)]
    [Description("Returns the OBDELIXExcelTaskPane instance which is currently shown (or hidden).")]
    public OBDELIXExcelTaskPane TaskPaneInstance {
      get {
        // Returns null when no instance exists. In MDI mode the pane for Excel's active window is
        // wanted; otherwise the pane for the manager's host window.
        if (taskPaneInstances ==  null || taskPaneInstances.Count == 0) return null;
        IntPtr windowHandle = IntPtr.Zero;
        if (this.FormsManager.IsMDI)
          windowHandle = this.FormsManager.GetExcelActiveWindowHandle();
        else
          windowHandle = this.FormsManager.HostHandle;
        // Returns the first pane whose HostHandle matches, or null if none does.
        foreach (OBDELIXExcelTaskPane taskPane in taskPaneInstances) {
          if (taskPane.HostHandle == windowHandle)
            return taskPane;
        }
        return null;
      }
    }
    /// <summary>
    /// Returns a collection of created task pane forms.
    /// </summary>
    [Browsable(false)]
    [Description("Returns the collection of created TaskPane instances.")]
    public OBDELIXExcelTaskPaneInstancesCollection TaskPaneInstances {
      get {
        return taskPaneInstancesCollection;
      }
    }
    /// <summary>
    /// Specifies if the user can drag-and-drop the advanced task pane.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Returns or sets a Boolean value specifying if the user can drag-and-drop forms created by the current OBDELIXExcelTaskPanesCollectionItem to the regions specified by the AllowedDropRegions property of the same OBDELIXExcelTaskPanesCollectionItem.")]
    [SupportedInVisualDesigner]
    public bool IsDragDropAllowed {
      get {
        return isDragDropAllowed;
      }
      set {
        // Assigned without a change check. Turning it on sets the header field directly and adds
        // the current region to the allowed drops; turning it off leaves both as they are.
        isDragDropAllowed = value;
        if (isDragDropAllowed) {
          alwaysShowHeader = true;
          AddCurrentPositionToAllowedDropPositions();
        }
      }
    }
    
    /// <summary>
    /// Specifies if the task pane background should register Office theme color.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("If set to true, the color of the current Office theme is used to paint the background of OBDELIXExcelTaskPane. Otherwise, the color set at design-time is used.")]
    public bool UseOfficeThemeForBackground {
      get {
        return useOfficeThemeForBackground;
      }
      set {
        if (this.useOfficeThemeForBackground != value) {
          this.useOfficeThemeForBackground = value;
          // True applies GetBackColor to each pane; false restores the pane's oldBackColor.
          foreach (OBDELIXExcelTaskPane taskPaneInstance in this.taskPaneInstances) {
            if(taskPaneInstance != null) {
              if (this.useOfficeThemeForBackground) taskPaneInstance.BackColor = taskPaneInstance.GetBackColor();
              else taskPaneInstance.BackColor = taskPaneInstance.oldBackColor;
            }
          }
        }
      }
    }
    /// <summary>
    /// If true, clicking the caption of the minimized region restores the region to the normal state;
    /// otherwise, the taskpane pops up as an overlay window.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("Returns or sets a Boolean value specifying the display of the pane created by the current OBDELIXExcelTaskPanesCollectionItem when the region is reduced to the size of the form caption (i.e. when it is in the minimized state) and the user clicks on the form caption. If the value is true, the region will be restored to the normal state. If the value is false, the form will pop-up overlaying the adjoining part of the Excel window, in which the form is embedded.")]
    public bool RestoreFromMinimizedState {
      get {
        return restoreFromMinimizedState;
      }
      set {
        if (this.restoreFromMinimizedState != value) {
          Log.AddMessage("SetExpandFromMinimizedState");
          restoreFromMinimizedState = value;
        }
      }
    }
    /// <summary>
    /// Specifies the regions to which the user will be able to dock a given advanced task pane.
    /// </summary>
    /// <remarks>Use ObroVik.XL.Design.OBDELIXExcelAllowedDropPositionsEditor type editor to get access
    /// to the list of available positions.</remarks>
    [TypeConverter("ObroVik.XL.Design.OBDELIXExcelAllowedDropPositionsConvertor, ObroVik.XL.2005.Design")]
    [Editor("ObroVik.XL.Design.OBDELIXExcelAllowedDropPositionsEditor, ObroVik.XL.2005.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Returns or sets a value (or a combination of values) of the OBDELIXExcelAllowedDropPositions type, specifying the regions to which and from which the user can drag-and-drop the forms created by the current OBDELIXExcelTaskPanesCollectionItem.")]
    [DefaultValue(OBDELIXExcelAllowedDropPositions.Unknown)]
    [Browsable(true)]
    public OBDELIXExcelAllowedDropPositions AllowedDropPositions {
      get {
        return this.allowedDropPositions;
      }
      set {
        if (this.allowedDropPositions != value) {
          Log.AddMessage("OBDELIXExcelTaskPaneCollectionItem.SetAllowedDropRegions");
          // The current Position's flag is ORed back in after the assignment, so with
          // drag-and-drop on the value read back can contain more than the value that was set.
          this.allowedDropPositions = value;
          AddCurrentPositionToAllowedDropPositions();
        }
      }
    }

    /// <summary>
    /// Displays a frame arround TaskPane.
    /// </summary>
    [Description("Determines whether to show a frame arround the region or not to show.")]
    [DefaultValue(OBDELIXRegionBorderStyle.FixedSingle)]
    [Browsable(true)]
    public OBDELIXRegionBorderStyle RegionBorder {
      get {
        return _regionBorder;
      }
      set {
        // Cast to the internal border style when SetAppWindowProperty fills the window properties.
        _regionBorder = value;
      }
    }

    #endregion
  }
}
