// Stand-in for the ObroVik add-in runtime's add-in module (ObroVik.MSO.OBDELIXAddinModule), the base of the
// module that Office loads. Here a host (a test, an example) sets HostApplication and raises the events.
using System;
using System.ComponentModel;

namespace ObroVik.MSO {
	public delegate void OBDELIXEvents_EventHandler(object sender, EventArgs e);

	public class OBDELIXAddinModule : Component {
		public static OBDELIXAddinModule CurrentInstance { get; private set; }

		public OBDELIXAddinModule() {
			CurrentInstance = this;
		}

		public object HostApplication { get; set; }

		// 1: Excel, the one host of this stand-in
		public int HostType {
			get { return 1; }
		}

		public string AddinName { get; set; }

		public OBDELIXOfficeHostApp SupportedApps { get; set; }

		public event OBDELIXEvents_EventHandler AddinInitialize;
		public event OBDELIXEvents_EventHandler AddinBeginShutdown;

		// what the host does when it loads and unloads the add-in
		public void RaiseAddinInitialize() {
			if (AddinInitialize != null)
				AddinInitialize(this, EventArgs.Empty);
		}

		public void RaiseAddinBeginShutdown() {
			if (AddinBeginShutdown != null)
				AddinBeginShutdown(this, EventArgs.Empty);
		}

		// registers the add-in with Office: nothing to do without Office
		public static void OBDELIXRegister(Type t) {
		}

		public virtual IContainer GetContainer() {
			return null;
		}

		public virtual void UninstallControls() {
		}
	}
}
