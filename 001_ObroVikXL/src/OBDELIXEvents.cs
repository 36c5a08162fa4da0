/*
 * Declares the task panes' event handler delegates, a key record, and three of the event argument
 * classes. Each argument class has an internal constructor, so only this assembly creates one, and
 * each implements IDisposable explicitly with an empty body, so the code that raises an event can
 * wrap the arguments in a using block. Handlers report back through settable properties such as
 * Handled or Cancel, which the raising code reads once the handlers return.
 */
using System;
using System.Windows.Forms;

namespace ObroVik.XL {
	#region Event handlers
	/// <summary>
	/// Each delegate takes the sender and one matching argument class, in the shape of the standard
	/// EventHandler pattern.
	/// </summary>
	public delegate void OBDELIXInitializeEventHandler(object sender, OBDELIXInitializeEventArgs e);
	public delegate void OBDELIXErrorEventHandler(object sender, OBDELIXErrorEventArgs e);
	public delegate void OBDELIXBeforeTaskPaneInstanceCreateEventHandler(object sender, OBDELIXBeforeTaskPaneInstanceCreateEventArgs e);
	public delegate void OBDELIXBeforeTaskPaneShowEventHandler(object sender, OBDELIXBeforeTaskPaneShowEventArgs e);
	public delegate void OBDELIXAfterTaskPaneShowEventHandler(object sender, OBDELIXAfterTaskPaneShowEventArgs e);
	public delegate void OBDELIXAfterTaskPaneHideEventHandler(object sender, OBDELIXAfterTaskPaneHideEventArgs e);
	public delegate void OBDELIXBeforeCellEditEventHandler(object sender, OBDELIXBeforeCellEditEventArgs e);
	public delegate void OBDELIXAfterCellEditEventHandler(object sender, OBDELIXAfterCellEditEventArgs e);
	public delegate void OBDELIXKeyFilterEventHandler(object sender, OBDELIXKeyFilterEventArgs e);
	public delegate void OBDELIXEnterEventHandler(object sender, OBDELIXEnterEventArgs e);
	public delegate void OBDELIXLeaveEventHandler(object sender, OBDELIXLeaveEventArgs e);
	public delegate void OBDELIXPostMessageReceivedEventHandler(object sender, OBDELIXPostMessageReceivedEventArgs e);
	public delegate void OBDELIXCloseButtonClickEventHandler(object sender, OBDELIXCloseButtonClickEventArgs e);
	public delegate void ADXDPIChangedEventHandler(object sender, ADXDPIChangedEventArgs e);
	#endregion

	#region OBDELIXKeyInfo
	/// <summary>
	/// Tells whether an OBDELIXKeyInfo records a key going down or coming up, so the pane can react
	/// to each separately.
	/// </summary>
	public enum AuditKeyState {
		KeyDown, KeyUp
	}

	// a key pressed in a task pane, as the Excel hook sends it to the pane
	internal struct OBDELIXKeyInfo {
		/// <summary>
		/// Alt, Control and Shift record which modifier keys were held while the key in KeyCode was
		/// pressed.
		/// </summary>
		public bool Alt;
		public bool Control;
		public bool Shift;
		public Keys KeyCode;
		/// <summary>
		/// KeyValue is an int kept next to the Keys value in KeyCode; the two fields are set
		/// independently.
		/// </summary>
		public int KeyValue;
		public AuditKeyState State;
	}
	#endregion

	#region OBDELIXInitializeEventArgs
	public class OBDELIXInitializeEventArgs : EventArgs, IDisposable {
		internal OBDELIXInitializeEventArgs() {
		}

		/// <summary>
		/// Releases nothing, because the arguments hold no resources; being explicit, it can be
		/// called only through an IDisposable reference.
		/// </summary>
		void IDisposable.Dispose() {
		}
	}
	#endregion

	#region OBDELIXErrorEventArgs
	public class OBDELIXErrorEventArgs : EventArgs, IDisposable {
		internal OBDELIXErrorEventArgs(Exception e) {
			// The exception is set once here, and the property's private setter keeps handlers
			// from replacing it.
			this.Exception = e;
		}

		public Exception Exception { get; private set; }

		// true when the handler has dealt with the error
		public bool Handled { get; set; }

		void IDisposable.Dispose() {
		}
	}
	#endregion

	#region OBDELIXBeforeTaskPaneInstanceCreateEventArgs
	public class OBDELIXBeforeTaskPaneInstanceCreateEventArgs : EventArgs, IDisposable {
		internal OBDELIXBeforeTaskPaneInstanceCreateEventArgs(OBDELIXExcelTaskPanesCollectionItem item) {
		}

		// true: no instance is created
		public bool Cancel { get; set; }

		// the class to create; if null, the item's TaskPaneClassName is created
		public Type TaskPaneClassType { get; set; }

		/// <summary>
		/// As with the other argument classes, disposal does nothing; Cancel and TaskPaneClassType
		/// stay readable after the using block ends.
		/// </summary>
		void IDisposable.Dispose() {
		}
	}
	#endregion
}
