using System;
using System.Globalization;
using ObroVik.Extensions;

namespace ObroVik.XL {
	#region Globals
	internal static class Globals {
		// the registry key (under Excel's AddIns key and under the add-in's key) holding the task panes' settings
		internal const string ADXXLForm = "OBDELIXXLForm";

		internal static bool CompareOBDELIXStrings(string a, string b) {
			return String.Compare(a, b, true, CultureInfo.InvariantCulture) == 0;
		}

		internal static int IndexOfOBDELIXString(string s, string value) {
			return CultureInfo.InvariantCulture.CompareInfo.IndexOf(s, value, CompareOptions.IgnoreCase);
		}

		internal static string ProductVersionAndPackage() {
			return "ObroVik.XL " + typeof(Globals).Assembly.GetName().Version;
		}
	}
	#endregion

	#region ADXXXlExceptionManager
	// hands the runtime's errors to the task panes manager
	internal class ADXXXlExceptionManager : ExceptionManager {
		OBDELIXExcelTaskPanesManager manager = null;

		internal ADXXXlExceptionManager(OBDELIXExcelTaskPanesManager manager) {
			this.manager = manager;
		}

		protected override void HandleError(Exception e, object sender, string whereHappened) {
			this.manager.ProcessError(e, sender, whereHappened);
		}
	}
	#endregion

	#region ObdelixExcelAppWindowBehaviour
	internal class ObdelixExcelAppWindowBehaviour : ObdelixAppWindowBehaviour {
	}
	#endregion

	#region OBDELIXEventRaising
	// logs an event of the task panes while its handlers run
	internal sealed class OBDELIXEventRaising : LogIndent {
		internal OBDELIXEventRaising(string eventName, EventOptions options) : base(eventName + " " + options) {
		}
	}
	#endregion

	#region ExcelContextArgs
	// the Excel window a task pane is shown in
	internal class ExcelContextArgs : IDisposable {
		internal IntPtr HostHandle = IntPtr.Zero;

		internal ExcelContextArgs(OBDELIXExcelTaskPanesManager manager) {
			this.HostHandle = manager.HostHandle;
		}

		public void Dispose() {
		}
	}
	#endregion

	#region OBDELIXContainerControlXL
	internal class OBDELIXContainerControlXL : OBDELIXContainerControl {
		internal OBDELIXContainerControlXL(OBDELIXForm form) : base(form) {
		}
	}
	#endregion

	#region AddinEvents
	// receives the add-in module's events (see ConnectionPointConnector) and hands them to the manager
	internal class AddinEvents : IDisposable {
		OBDELIXExcelTaskPanesManager manager = null;

		internal AddinEvents(OBDELIXExcelTaskPanesManager manager) {
			this.manager = manager;
		}

		public void AddinInitialize(object sender, EventArgs e) {
			this.manager.DoAddinInitialize(sender, e);
		}

		public void AddinBeginShutdown(object sender, EventArgs e) {
			this.manager.DoAddinBeginShutdown(sender, e);
		}

		public void Dispose() {
			this.manager = null;
		}
	}
	#endregion

	#region ExcelApplicationEvents
	// receives Excel's application events; the manager has no Do... method for any of them
	internal class ExcelApplicationEvents : IDisposable {
		internal ExcelApplicationEvents(OBDELIXExcelTaskPanesManager manager) {
		}

		public void Dispose() {
		}
	}
	#endregion

	#region Attributes
	// the manager's toolbox item and its icons
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class OBDELIXToolBoxItemAttribute : Attribute {
		internal OBDELIXToolBoxItemAttribute(Type type, string icon, string smallIcon) {
		}
	}

	// a property the visual designer shows
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class SupportedInVisualDesignerAttribute : Attribute {
	}
	#endregion
}
