// Stand-in for the ObroVik runtime's log and error plumbing (ObroVik.Extensions: Log, LogIndent,
// ExceptionManager, OBDELIXExceptionManager). The log goes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace ObroVik.Extensions {
	public static class Log {
		public static string AddinName;

		public static void AddMessage(string message) {
			Trace.WriteLine(message, AddinName);
		}

		public static void AddWarning(string message) {
			AddMessage("Warning: " + message);
		}

		public static void AddSystemInfo(string message) {
			AddMessage(message);
		}

		public static void AddException(string message, string where) {
			AddMessage("Exception: " + message + " " + where);
		}

		public static void AddIndent() {
			Trace.Indent();
		}

		public static void RemoveIndent() {
			Trace.Unindent();
		}
	}

	// logs a name and indents the log until disposed
	public class LogIndent : IDisposable {
		public LogIndent(string name) {
			Log.AddMessage(name);
			Log.AddIndent();
		}

		public void Dispose() {
			Log.RemoveIndent();
		}
	}

	// hands an error to the installed exception manager, else to OBDELIXExceptionManager
	public abstract class ExceptionManager : IDisposable {
		public static ExceptionManager Instance;

		public static void ProcessError(Exception e, object sender, string whereHappened) {
			if (Instance != null)
				Instance.HandleError(e, sender, whereHappened);
			else
				OBDELIXExceptionManager.DoError(e, sender, whereHappened);
		}

		protected abstract void HandleError(Exception e, object sender, string whereHappened);

		public virtual void Dispose() {
		}
	}

	// the last stop of an error: the log
	public static class OBDELIXExceptionManager {
		public static void DoError(Exception e, object sender, string whereHappened) {
			Log.AddException(e.Message, whereHappened);
		}
	}
}
