// Stand-in for the ObroVik runtime's form that is embedded into a region of a host's window
// (ObroVik.Extensions.OBDELIXForm) and its container control. With no host window to embed into,
// it is a plain WinForms form; the runtime's hooks (the virtual members) are only there to be overridden.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObroVik.Extensions {
	public enum OBDELIXWindowLayout { Undocked, Left, Top, Right, Bottom }

	public enum DragWindowLayouts { Left, Top, Right, Bottom }

	public enum ObdelixVisualStyle { Default, Office2007Plus }

	public enum ObdelixInternalRegionState { ssUnknown, ssNormal, ssMinimized, ssHidden }

	public struct WindowPos { public int x, y, cx, cy; }

	public struct WindowColor { public Color Background; }

	public struct ObdelixDragItemParams {
		public bool Disabled;
		public DragWindowLayouts DragLayout;
		public ObdelixItemType ItemType;
		public IntPtr ItemHandle, Reserved;
	}

	public struct ObdelixDragLayoutParams {
		public bool Disabled;
		public ObdelixItemType ItemType;
		public OBDELIXWindowLayout Layout;
		public IntPtr AppHandle;
		public int LayoutSize;
	}

	public class OBDELIXPainter {
		public WindowColor WndColor;
	}

	// the host's window the form is embedded into
	public class OBDELIXAppWindow {
		public IntPtr Handle;
		public WindowPos ScreenPos;
	}

	public class OBDELIXFormRegion {
		public ObdelixInternalRegionState State;
	}

	// the control that holds the form's header, splitter and body in the host's window
	public class OBDELIXContainerControl : Control {
		public readonly OBDELIXPainter Painter = new OBDELIXPainter();

		public OBDELIXContainerControl(OBDELIXForm form) {
		}

		public WindowPos ScreenPos { get; set; }
	}

	public class OBDELIXForm : Form {
		public const string SizeKeyValue = "Size";

		internal AppWindowProperty fAppWindowProperty;
		internal OBDELIXContainerControl fContainerPane;
		internal OBDELIXAppWindow fAppWindow = new OBDELIXAppWindow();
		internal WindowPos ScreenPos;
		internal readonly OBDELIXFormRegion FormRegion = new OBDELIXFormRegion();
		internal Color oldBackColor;
		internal bool LockVisible, Injected, Active;
		internal int HostVersion, DPI = 96;
		internal IntPtr HostHandle, ObdelixHandle;

		internal OBDELIXAppWindow AppWindow { get { return fAppWindow; } }
		internal OBDELIXContainerControl ContainerControl { get { return fContainerPane; } }

		internal void Initialize(int hostVersion) {
			HostVersion = hostVersion;
			oldBackColor = BackColor;
			CreateContainerPane();
		}

		internal void SetHostHandle(IntPtr hostHandle) { HostHandle = hostHandle; }
		internal void SetHostHandle(AppWindowProperty property) { HostHandle = property.HostHandle; }

		internal void InitProperties(AppWindowProperty property) {
			fAppWindowProperty = property;
			fAppWindow.Handle = property.WindowHandle;
		}

		// embeds the form into the host's window
		internal void ShowInternal() {
			Injected = true;
			base.Show();
		}

		internal void PerformDPI(IntPtr hwnd, int dpi) {
			OnOBDELIXBeforeDPIChanged();
			DPI = dpi;
			OnADXDPIChanged(dpi, dpi / 96F);
		}

		internal ObdelixInternalRegionState GetRegionState() { return FormRegion.State; }
		internal void SetRegionState(ObdelixInternalRegionState state) { FormRegion.State = state; }

		protected void OBDELIXPostMessage(IntPtr wParam, IntPtr lParam) { OnOBDELIXPostMessageReceived(wParam, lParam); }

		public new virtual void Show() { base.Show(); }
		public new virtual void Hide() { base.Hide(); }

		internal virtual RegistryKey ObdelixRegistryKey() { return null; }
		internal virtual ObdelixInternalRegionState GetDefaultRegionState() { return ObdelixInternalRegionState.ssNormal; }
		internal virtual ObdelixInternalRegionState DefaultRegionState { get { return ObdelixInternalRegionState.ssNormal; } }
		internal virtual bool IsRegionStateAllowed(ObdelixInternalRegionState state) { return true; }
		internal virtual Color GetBackColor() { return BackColor; }
		internal virtual bool UseOfficeThemeBackColor() { return true; }
		internal virtual ObdelixVisualStyle GetVisualStyle() { return ObdelixVisualStyle.Default; }
		/// <summary>
		/// Win32's LockWindowUpdate stops a window's drawing and returns true on success, but here
		/// nothing is locked and the result is always false.
		/// </summary>
		internal virtual bool ObdelixLockWindowUpdate(IntPtr hwndLock) { return WindowsAPI.APILockWindowUpdate(hwndLock); }
		protected virtual int GetSplitterSize() { return 4; }
		internal virtual bool IsDragDropAllowed() { return false; }
		internal virtual void SetDragItems(ref ArrayList dragItems) { }
		internal virtual void GetDragLayoutParams(ref ObdelixDragLayoutParams layoutParams) { }
		internal virtual void SetDragForm(ObdelixItemType itemType, OBDELIXWindowLayout layout) { }
		protected virtual void OnOBDELIXBeforeDrag() { }
		internal virtual bool IsExpandFromMinimizedState() { return false; }
		internal virtual void CreateContainerPane() { fContainerPane = new OBDELIXContainerControl(this); }
		internal virtual string ObdelixLayoutKey() { return String.Empty; }
		internal virtual void OffsetFormPosition(OBDELIXWindowLayout layout) { }
		internal virtual IntPtr PositionInZOrder { get { return IntPtr.Zero; } }
		internal virtual bool EnableOverDragMinimizeEvent() { return false; }
		internal virtual OBDELIXCustomHostHook CustomHook { get { return null; } }
		internal virtual bool OnOBDELIXSplitterMove(Size newSize) { return true; }
		internal virtual void OnDragOverMinimized(IDataObject dataObject, int keyState, Point pt, ref DragDropEffects effect, ref bool expand) { }
		internal virtual void OnOBDELIXEnter() { }
		internal virtual void OnOBDELIXLeave() { }
		internal virtual void OnOBDELIXPostMessageReceived(IntPtr wParam, IntPtr lParam) { }
		protected virtual void OnADXDPIChanged(int dpi, float dpiFactor) { }
		protected virtual void OnOBDELIXBeforeDPIChanged() { }
	}
}
