// Stand-in for the ObroVik runtime's Win32 window plumbing (ObroVik.Extensions: WindowsAPI, Utils, DPIAwareAPI,
// SubclassMessages, ADXXReceiverWindow, ParkingWindow, AppWindowProperty, ...). It answers as a desktop
// that has no Excel windows: IntPtr.Zero, false, empty. Messages sent to a receiver window reach its handlers.
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObroVik.Extensions {
	public enum ObdelixItemType { ACTPN_Unknown, XLMain, XLExcel7 }

	public enum ObjID : uint { OBJID_NATIVEOM = 0xFFFFFFF0 }

	public enum ObdelixCommand { obdelixKeyFilter = 1 }

	public enum OBDELIXInternalRegionBorderStyle { None, FixedSingle }

	// where and how a task pane is embedded into the host's window
	public struct AppWindowProperty {
		public IntPtr HostHandle, WindowHandle, ReceiverHandle;
		public int ItemType, Offset, Layout, ContainerType, HostVersion, Splitter;
		public bool AlwaysShowHeader, CloseButton, SplitterButton;
		public OBDELIXInternalRegionBorderStyle RegionBorder;
		public string Caption;
	}

	public static class WindowsAPI {
		public enum GetWindowCmd { GW_HWNDNEXT = 2, GW_CHILD = 5 }

		public struct RECT { public int Left, Top, Right, Bottom; }

		/// <summary>
		/// Win32's GetDesktopWindow always returns a handle, but here it gives IntPtr.Zero, like
		/// the other lookups of this class, so no window is ever found.
		/// </summary>
		public static IntPtr GetDesktopWindow() { return IntPtr.Zero; }
		public static IntPtr GetWindow(IntPtr hWnd, int cmd) { return IntPtr.Zero; }
		public static IntPtr GetParent(IntPtr hWnd) { return IntPtr.Zero; }
		public static IntPtr GetActiveWindow() { return IntPtr.Zero; }
		public static IntPtr GetMainHandle(IntPtr hWnd) { return IntPtr.Zero; }
		public static string GetClassName(IntPtr hWnd) { return String.Empty; }
		public static string GetModuleFileName(IntPtr hModule) { return String.Empty; }
		/// <summary>
		/// This is false even for a live handle such as a form's own, unlike Win32's IsWindow.
		/// </summary>
		public static bool IsWindow(IntPtr hWnd) { return false; }
		public static bool IsWindowVisible(IntPtr hWnd) { return false; }
		public static bool APILockWindowUpdate(IntPtr hWnd) { return false; }
		public static long GetWindowStyles(IntPtr hWnd) { return 0; }
		public static void GetWindowRect(IntPtr hWnd, out RECT rect) { rect = new RECT(); }
		public static Rectangle GetWindowRect(IntPtr hWnd) { return Rectangle.Empty; }
		public static void RefreshWindowThroughDistortion(IntPtr hWnd) { }
		public static object GetAccessibleObjectFromHandle(IntPtr hWnd, uint objId) { return null; }
		public static uint GetCurrentProcessId() { return (uint)Process.GetCurrentProcess().Id; }
		/// <summary>
		/// Win32 gives the ids of the thread and process that created the window, but here both are
		/// 0, so they never match GetCurrentProcessId.
		/// </summary>
		public static uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId) { processId = 0; return 0; }

		/// <summary>
		/// Win32's SendMessage reaches any window's procedure, but here only an ADXXReceiverWindow
		/// of this process is reached, directly through its table; any other handle, or an
		/// unregistered message, gives IntPtr.Zero.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam) {
			ADXXReceiverWindow receiver = Control.FromHandle(hWnd) as ADXXReceiverWindow;
			return receiver == null ? IntPtr.Zero : receiver.Receive(msg, wParam, lParam);
		}
	}

	public static class Utils {
		public static IntPtr GetAppWindowHandle(int hostVersion, ObdelixItemType itemType, IntPtr parent) { return IntPtr.Zero; }
		public static IntPtr FindChildWindow(IntPtr parent, string caption, string className, string childCaption, bool visibleOnly) { return IntPtr.Zero; }
		public static IntPtr FindAnyChildWindow(IntPtr parent, string caption, string className, bool visibleOnly) { return IntPtr.Zero; }
		public static bool EnableUnmanagedHooks(object addinModule) { return false; }
		public static int GetSize(IntPtr appHandle, OBDELIXWindowLayout layout) { return 0; }
		public static int ToPixels(int value, int dpi) { return value * dpi / 96; }

		public static int RegGetValue(RegistryKey key, string name, int defaultValue) {
			return (int)key.GetValue(name, defaultValue);
		}

		public static void CopyAppWindowProperty(ref AppWindowProperty destination, AppWindowProperty source) {
			destination = source;
		}

		public static Color DarkerColor(Color color, int percent) {
			return Color.FromArgb(color.A, color.R * (100 - percent) / 100, color.G * (100 - percent) / 100, color.B * (100 - percent) / 100);
		}
	}

	public static class DPIAwareAPI {
		public static void SetThreadDPIContext(IntPtr hWnd) { }
	}

	// the runtime's settings under the add-in's registry key: none are read here
	public static class RegistrySettings {
		public static void Load(string registryKeyName) { }
	}

	// the hidden window that keeps task panes while Excel has no window: there is none to keep here
	public static class ParkingWindow {
		public static void Initialize(IntPtr excelWindow) { }
		public static void Dispose() { }
	}

	public delegate IntPtr MessageHandler(IntPtr wParam, IntPtr lParam);

	public class MessageReceiver {
		internal int Msg;
		internal MessageHandler Handler;
	}

	// a window message of the runtime
	public sealed class SubclassMessages {
		public static readonly SubclassMessages msgObdelixCloseButtonClick = new SubclassMessages(0x0401);
		public static readonly SubclassMessages msgHostVisibleChanging = new SubclassMessages(0x0402);
		public static readonly SubclassMessages msgObdelixCommand = new SubclassMessages(0x0403);
		public static readonly SubclassMessages msgBackStageShow = new SubclassMessages(0x0404);
		public static readonly SubclassMessages msgHideAllRegionForms = new SubclassMessages(0x0405);

		readonly int msg;

		SubclassMessages(int msg) { this.msg = msg; }

		public static explicit operator int(SubclassMessages message) { return message.msg; }

		public MessageReceiver GetReceiver(MessageHandler handler) {
			return new MessageReceiver { Msg = msg, Handler = handler };
		}

		public IntPtr SendMessage(IntPtr hWnd, IntPtr wParam, IntPtr lParam) {
			return WindowsAPI.SendMessage(hWnd, msg, wParam, lParam);
		}
	}

	// a hidden window that hands the messages sent to it to their handlers
	public class ADXXReceiverWindow : Control {
		readonly Hashtable handlers = new Hashtable();

		public ADXXReceiverWindow(string caption) {
			Text = caption;
			CreateHandle();
		}

		public void AddMessage(MessageReceiver receiver) {
			handlers[receiver.Msg] = receiver.Handler;
		}

		internal IntPtr Receive(int msg, IntPtr wParam, IntPtr lParam) {
			MessageHandler handler = (MessageHandler)handlers[msg];
			return handler == null ? IntPtr.Zero : handler(wParam, lParam);
		}
	}
}
