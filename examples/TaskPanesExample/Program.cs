// Runs ObroVik.XL's task panes manager through its jobs: a stand-in add-in module owns a manager with one
// item for a small task pane; the host (this program) initializes it on the Excel stand-in and shuts it down.
using System;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;
using ObroVik.Extensions;
using ObroVik.MSO;
using ObroVik.XL;

namespace TaskPanesExample {
	/// <summary>
	/// An empty pane class for the items to create; the module names it by its full name, and the
	/// later steps in Main name it by its short name alone.
	/// </summary>
	public class ExamplePane : OBDELIXExcelTaskPane {
	}

	// the add-in module as its designer writes it: a manager with one item for ExamplePane
	public class ExampleAddinModule : OBDELIXAddinModule {
		/// <summary>
		/// One container for the manager and both items, the module's own and the extra one Main
		/// adds, each of which takes it in its constructor.
		/// </summary>
		public readonly IContainer Components = new Container();
		public readonly OBDELIXExcelTaskPanesManager Manager;
		public readonly OBDELIXExcelTaskPanesCollectionItem Item;

		public ExampleAddinModule(string addinName) {
			AddinName = addinName;
			Manager = new OBDELIXExcelTaskPanesManager(Components);
			Item = new OBDELIXExcelTaskPanesCollectionItem(Components);
			Item.TaskPaneClassName = "TaskPanesExample.ExamplePane";
			Item.Position = OBDELIXExcelTaskPanePosition.Right;
			Item.AllowedDropPositions = OBDELIXExcelAllowedDropPositions.Left;
			Item.IsDragDropAllowed = true;
			Item.CloseButton = true;
			Manager.Items.Add(Item);
			Manager.SetOwner(this);
		}
	}

	static class Program {
		static void Main() {
			// Deletes the program's key under the current user with everything below it, so no
			// value from an earlier run is left there; the false argument keeps a missing key from
			// throwing.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\TaskPanesExample", false);
			ExampleAddinModule module = new ExampleAddinModule("TaskPanesExample");
			OBDELIXExcelTaskPanesManager manager = module.Manager;
			OBDELIXExcelTaskPanesCollectionItem item = module.Item;
			manager.OBDELIXError += (s, e) => { Console.WriteLine("   OBDELIXError: " + e.Exception.Message); e.Handled = true; };
			// The listener is added only around single calls below, so only their trace output
			// reaches the console.
			ConsoleTraceListener log = new ConsoleTraceListener();

			Console.WriteLine("1. owner: " + manager.AddinModule.GetType().Name);
			Trace.Listeners.Add(log);
			// A plain Component is made the owner while the trace is shown, then the module is
			// made the owner again, so the later steps run with the module as owner.
			manager.SetOwner(new Component());
			Trace.Listeners.Remove(log);
			manager.SetOwner(module);

			OBDELIXExcelTaskPanesCollectionItem extra = new OBDELIXExcelTaskPanesCollectionItem(module.Components);
			extra.TaskPaneClassName = "ExamplePane";
			manager.Items.Add(extra);
			// The pane is created before the extra item is removed, so the line after Remove can
			// show whether removing the item disposed the pane.
			OBDELIXExcelTaskPane extraPane = extra.CreateTaskPaneInstance();
			Console.WriteLine("2. items: " + manager.Items.Count + ", extra at " + manager.Items.IndexOf(extra) + ", copy holds " + manager.Items.Copy().Count + ", extra's pane " + extraPane.GetType().Name);
			manager.Items.Remove(extra);
			Console.WriteLine("   extra removed: items " + manager.Items.Count + ", its pane disposed " + extraPane.IsDisposed);

			// Subscribed before RaiseAddinInitialize so the handler is already in place when
			// initialization runs; HostApplication is set before that call for the same reason.
			manager.OBDELIXInitialize += (s, e) => Console.WriteLine("   OBDELIXInitialize");
			module.HostApplication = new Microsoft.Office.Interop.Excel.Application();
			module.RaiseAddinInitialize();
			Console.WriteLine("3. initialized on Excel " + manager.HostVersion + ": " + manager.ExcelVersion + ", position " + item.Position);

			bool cancel = false;
			// The handler reads the local cancel each time it runs, so setting it between calls
			// picks which creation is cancelled; the line after the cancelled call prints whether
			// it gave null.
			manager.OBDELIXBeforeTaskPaneInstanceCreate += (s, e) => e.Cancel = cancel;
			Trace.Listeners.Add(log);
			item.ShowTaskPane();
			Trace.Listeners.Remove(log);
			Console.WriteLine("4. shown: " + item.TaskPaneInstances.Count + " panes (no Excel window to show one in)");
			cancel = true;
			Console.WriteLine("   creation cancelled: " + (item.CreateTaskPaneInstance() == null));
			cancel = false;
			// A class name that matches no type; ExamplePane is restored right after, so the later
			// creations use it again.
			item.TaskPaneClassName = "NoSuchPane";
			item.CreateTaskPaneInstance();
			item.TaskPaneClassName = "ExamplePane";

			OBDELIXExcelTaskPane pane = item.CreateTaskPaneInstance();
			// The handler sets DisableItem; the message then goes to the manager's receiver window
			// with the pane's handle as its first parameter, and the next line prints the item's
			// Enabled and the pane's IsDisposed.
			pane.OBDELIXCloseButtonClick += (s, e) => e.DisableItem = true;
			SubclassMessages.msgObdelixCloseButtonClick.SendMessage(manager.ReceiverWindowHandle, pane.Handle, IntPtr.Zero);
			Console.WriteLine("5. close button: item enabled " + item.Enabled + ", pane disposed " + pane.IsDisposed);
			item.Enabled = true;

			Console.WriteLine("6. position Right allows dropping " + OBDELIXExcelTaskPanesManager.ConvertPositionToAllowedDropPosition(OBDELIXExcelTaskPanePosition.Right)
				+ "; allowed " + item.AllowedDropPositions + ": drop on Left " + manager.CheckAllowedDropPosition(item, OBDELIXWindowLayout.Left)
				+ ", on Top " + manager.CheckAllowedDropPosition(item, OBDELIXWindowLayout.Top) + "; layout Left is position " + manager.GetPosition(ObdelixItemType.XLMain, OBDELIXWindowLayout.Left));
			// The position is changed and a size of 250 is stored for Left under the manager's key
			// before the item's stored Position and GetPositionSize for Left are read back.
			item.Position = OBDELIXExcelTaskPanePosition.Left;
			using (RegistryKey key = OBDELIXExcelTaskPanesManager.ObdelixRegistryKey())
				key.SetValue("Left" + OBDELIXForm.SizeKeyValue, 250);
			using (RegistryKey key = item.ItemRegistryKey())
				Console.WriteLine("   position saved " + (OBDELIXExcelTaskPanePosition)key.GetValue("Position") + ", layout " + manager.GetObdelixLayout(item, ObdelixItemType.XLMain) + ", Left's size " + manager.GetPositionSize(OBDELIXExcelTaskPanePosition.Left));

			// A new pane exists at shutdown, so the line below can show whether shutdown disposed
			// it.
			pane = item.CreateTaskPaneInstance();
			module.RaiseAddinBeginShutdown();
			Console.WriteLine("7. shutdown: pane disposed " + pane.IsDisposed + ", items " + (manager.Items == null ? "gone" : "kept") + ", singletons cleared "
				+ (ExceptionManager.Instance == null && ObdelixAppWindowBehaviour.Singleton == null && OBDELIXExcelTaskPanesManager.Singleton == null));
		}
	}
}
