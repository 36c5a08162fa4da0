// Stand-in for the ObroVik runtime's links to the add-in module and to Excel (ObroVik.Extensions:
// ConnectionPointConnector, AddinModuleWrapper, ADXXLHook, ObdelixAppWindowBehaviour). Events raised
// by a host reach the sink's methods of the same names; the Excel hook has no Excel window to hook.
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Win32;
using ObroVik.MSO;

namespace ObroVik.Extensions {
	// connects each event of the source to the sink's public method of the same name and signature
	public class ConnectionPointConnector : IDisposable {
		readonly object source;
		readonly Hashtable connected = new Hashtable();

		public ConnectionPointConnector(object sink, object source, Guid eventsInterface) {
			this.source = source;
			foreach (EventInfo ev in source.GetType().GetEvents()) {
				MethodInfo method = sink.GetType().GetMethod(ev.Name);
				Delegate handler = method == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, sink, method, false);
				if (handler != null) {
					ev.AddEventHandler(source, handler);
					connected[ev] = handler;
				}
			}
		}

		public void Dispose() {
			foreach (DictionaryEntry entry in connected)
				((EventInfo)entry.Key).RemoveEventHandler(source, (Delegate)entry.Value);
			connected.Clear();
		}
	}

	public static class AddinModuleWrapper {
		public static string GetAddinName(object addinModule) {
			return ((OBDELIXAddinModule)addinModule).AddinName;
		}

		public static string GetRegistryKeyName(object addinModule) {
			return @"Software\" + GetAddinName(addinModule);
		}

		// HKCU\Software\<AddinName>
		public static RegistryKey GetRegistryKey(object addinModule) {
			return Registry.CurrentUser.CreateSubKey(GetRegistryKeyName(addinModule));
		}
	}

	public delegate void ObdelixXLCellEventHandler(int editorType);
	public delegate void ExitSizeMoveHandler(IntPtr mainHandle, IntPtr hrgn);
	public delegate void DPIChangedEventHandler(IntPtr hwnd, int dpi);
	public delegate void HostEraseBackgroundEventHandler(IntPtr hwndHost, IntPtr hdc);

	public class OBDELIXCustomHostHook {
	}

	// hooks Excel's windows; raises its events when they get their messages
	public class ADXXLHook : OBDELIXCustomHostHook, IDisposable {
		public bool Excel2Refresh;
		public bool UseChildActivate;
		public IntPtr RefreshingWindow;
		public ExitSizeMoveHandler ExitSizeMove;
#pragma warning disable 67
		public event ObdelixXLCellEventHandler BeforeCellEdit;
		public event ObdelixXLCellEventHandler AfterCellEdit;
		public event DPIChangedEventHandler DPIChanged;
		public event HostEraseBackgroundEventHandler HostEraseBackground;
#pragma warning restore 67

		public ADXXLHook(int hostVersion, IntPtr hostHandle, IntPtr receiverHandle, bool installUnmanagedListeners) {
		}

		public void SubscribeToUnmanaged(object addinModule) {
		}

		public void UnsubscribeFromUnmanaged(object addinModule) {
		}

		public void Dispose() {
		}
	}

	// how the host's windows behave towards task panes; one for the process
	public class ObdelixAppWindowBehaviour {
		public static ObdelixAppWindowBehaviour Singleton;

		public static void DisposeSingleton() {
			Singleton = null;
		}
	}
}
