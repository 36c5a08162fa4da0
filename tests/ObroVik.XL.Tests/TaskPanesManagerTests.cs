/*
 * Drives the task pane manager of an Excel add-in through the example module: owner assignment,
 * item collection upkeep, initialization against the host's version, pane creation through the
 * before-create event, the close button message, drop-position mapping, registry-persisted
 * positions and sizes, and shutdown. Errors reported through OBDELIXError land in a text buffer so
 * tests can assert the exact messages. Initialize, which sets the host application before raising
 * initialization, must run before anything needing the receiver window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using ObroVik.Extensions;
using TaskPanesExample;
using Xunit;

namespace ObroVik.XL.Tests {
	// each test runs the example's add-in module: a manager with one item for ExamplePane (position Right,
	// drag-drop to Left allowed); the manager and the runtime's singletons are shut down after each test
	public class TaskPanesManagerTests : IDisposable {
		/// <summary>
		/// Also the registry subkey name under HKCU\Software; it is deleted before each test so
		/// positions saved by an earlier test cannot leak in.
		/// </summary>
		const string AddinName = "ObroVikXLTests";
		readonly ExampleAddinModule module;
		readonly OBDELIXExcelTaskPanesManager manager;
		readonly OBDELIXExcelTaskPanesCollectionItem item;
		readonly StringWriter errors = new StringWriter();

		public TaskPanesManagerTests() {
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + AddinName, false);
			module = new ExampleAddinModule(AddinName);
			manager = module.Manager;
			item = module.Item;
			// Each reported error becomes one line of errors and is marked handled.
			manager.OBDELIXError += (s, e) => { errors.WriteLine(e.Exception.Message); e.Handled = true; };
		}

		public void Dispose() {
			// xUnit builds a new instance per test and disposes it afterwards, so every test gets
			// its own module and ends with a shutdown.
			module.RaiseAddinBeginShutdown();
		}

		void Initialize() {
			module.HostApplication = new Microsoft.Office.Interop.Excel.Application();
			module.RaiseAddinInitialize();
		}

		void ClickCloseButton(OBDELIXExcelTaskPane pane) {
			// Sends the close-button message to the manager's receiver window with the pane's
			// handle as first parameter, so Initialize must have created that window.
			SubclassMessages.msgObdelixCloseButtonClick.SendMessage(manager.ReceiverWindowHandle, pane.Handle, IntPtr.Zero);
		}

		[Fact]
		public void SetOwnerTakesOneAddinModule() {
			Assert.Same(module, manager.AddinModule);
			manager.SetOwner(new Component());
			// A component that is not the add-in module is ignored silently, while setting the
			// module again is reported as an error.
			Assert.Same(module, manager.AddinModule);
			Assert.Equal("", errors.ToString());
			manager.SetOwner(module);
			Assert.Equal("Effort set initialized owner", errors.ToString().Trim());
		}

		[Fact]
		public void ItemsAreAddedFoundCopiedAndRemovedWithTheirPanes() {
			OBDELIXExcelTaskPanesCollectionItem extra = new OBDELIXExcelTaskPanesCollectionItem(module.Components);
			extra.TaskPaneClassName = "ExamplePane";
			manager.Items.Add(extra);
			manager.Items.Add(extra);
			// Adding the same item twice keeps one entry, after the module's own item at index 0,
			// so the copy holds two items.
			Assert.Equal(1, manager.Items.IndexOf(extra));
			Assert.Equal(2, manager.Items.Copy().Count);
			Assert.Same(manager.Items, extra.Collection);
			OBDELIXExcelTaskPane pane = extra.CreateTaskPaneInstance();
			Assert.IsType<ExamplePane>(pane);
			manager.Items.Remove(extra);
			Assert.False(manager.Items.Contains(extra));
			// Removing the item disposes the panes it created.
			Assert.True(pane.IsDisposed);
			OBDELIXExcelTaskPanesCollectionItem plain = new OBDELIXExcelTaskPanesCollectionItem();
			plain.TaskPaneClassName = "ExamplePane";
			manager.Items.Add(plain);
			// An item made without a container also creates its pane, and the instance is kept in
			// TaskPaneInstances.
			Assert.Same(plain.CreateTaskPaneInstance(), plain.TaskPaneInstances[0]);
		}

		[Fact]
		public void InitializeReadsExcelsVersionLoadsPositionsAndRaisesOBDELIXInitialize() {
			using (RegistryKey key = item.ItemRegistryKey())
				key.SetValue("Position", (int)OBDELIXExcelTaskPanePosition.Left);
			int initialized = 0;
			manager.OBDELIXInitialize += (s, e) => initialized++;
			Initialize();
			Assert.Equal(OBDELIXExcelVersion.v2016, manager.ExcelVersion);
			Assert.True(manager.IsMDI);
			Assert.Equal(OBDELIXExcelTaskPanePosition.Left, item.Position);
			Assert.Equal(1, initialized);
		}

		[Fact]
		public void InitializeStopsWithoutExcelOrAKnownVersion() {
			int initialized = 0;
			manager.OBDELIXInitialize += (s, e) => initialized++;
			// The first initialization has no host application, the second a version 8.0 that maps
			// to no known version; neither raises OBDELIXInitialize or opens the receiver window.
			module.RaiseAddinInitialize();
			module.HostApplication = new Microsoft.Office.Interop.Excel.Application { Version = "8.0" };
			module.RaiseAddinInitialize();
			Assert.Equal(OBDELIXExcelVersion.vUnknown, manager.ExcelVersion);
			Assert.Equal(0, initialized);
			Assert.Equal(IntPtr.Zero, manager.ReceiverWindowHandle);
		}

		[Fact]
		public void ShowTaskPaneSkipsADisabledItemAndStopsWithoutAnExcelWindow() {
			Initialize();
			StringWriter log = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(log);
			Trace.Listeners.Add(listener);
			item.Enabled = false;
			item.ShowTaskPane();
			item.Enabled = true;
			item.ShowTaskPane();
			Trace.Listeners.Remove(listener);
			listener.Flush();
			// Both calls reach DoShowForm but only the disabled one traces the refusal; the
			// enabled one still creates no pane and reports no error. Counts come from splitting
			// the trace on each marker.
			Assert.Equal(2, log.ToString().Split(new[] { "DoShowForm" }, StringSplitOptions.None).Length - 1);
			Assert.Equal(1, log.ToString().Split(new[] { "!PropertiesIsSetToShowUpForm" }, StringSplitOptions.None).Length - 1);
			Assert.Equal(0, item.TaskPaneInstances.Count);
			Assert.Equal("", errors.ToString());
		}

		[Fact]
		public void PaneCreationCanBeCancelledOrRetypedAndItsFailuresReachOBDELIXError() {
			bool cancel = true;
			Type type = null;
			// The handler can cancel creation or replace the class type; a null type leaves
			// TaskPaneClassName in charge, and cancelling returns null without reporting an error.
			manager.OBDELIXBeforeTaskPaneInstanceCreate += (s, e) => { e.Cancel = cancel; e.TaskPaneClassType = type; };
			Assert.Null(item.CreateTaskPaneInstance());
			cancel = false;
			type = typeof(Component);
			Assert.Null(item.CreateTaskPaneInstance());
			type = null;
			item.TaskPaneClassName = "NoSuchPane";
			Assert.Null(item.CreateTaskPaneInstance());
			item.TaskPaneClassName = "ExamplePane";
			Assert.NotNull(item.CreateTaskPaneInstance());
			// An item keeps one live pane, so a second creation returns null and reports that an
			// instance exists.
			Assert.Null(item.CreateTaskPaneInstance());
			Assert.Equal(new[] { "The form is not OBDELIXExcelTaskPane.", "A NoSuchPane task pane has not been created.", "An instance of OBDELIXExcelTaskPane already exists." },
				errors.ToString().Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
		}

		[Fact]
		public void CloseButtonHidesThePaneAndDisablesTheItemWhenAsked() {
			Initialize();
			bool disable = false;
			OBDELIXExcelTaskPane pane = item.CreateTaskPaneInstance();
			pane.OBDELIXCloseButtonClick += (s, e) => e.DisableItem = disable;
			pane.Visible = true;
			ClickCloseButton(pane);
			// With DisableItem false the pane is only hidden; with true the item is disabled and
			// the pane disposed.
			Assert.False(pane.Visible);
			Assert.True(item.Enabled);
			Assert.False(pane.IsDisposed);
			disable = true;
			ClickCloseButton(pane);
			Assert.False(item.Enabled);
			Assert.True(pane.IsDisposed);
		}

		[Fact]
		public void DropPositionsAndLayoutsConvertIntoEachOther() {
			Assert.Equal(OBDELIXExcelAllowedDropPositions.Left | OBDELIXExcelAllowedDropPositions.Right, item.AllowedDropPositions);
			item.AllowedDropPositions = OBDELIXExcelAllowedDropPositions.Top;
			// Narrowing the allowed positions to Top still keeps Right, the item's current
			// position.
			Assert.Equal(OBDELIXExcelAllowedDropPositions.Top | OBDELIXExcelAllowedDropPositions.Right, item.AllowedDropPositions);
			Assert.Equal(OBDELIXExcelAllowedDropPositions.Bottom, OBDELIXExcelTaskPanesManager.ConvertPositionToAllowedDropPosition(OBDELIXExcelTaskPanePosition.Bottom));
			Assert.True(manager.CheckAllowedDropPosition(item, OBDELIXWindowLayout.Top));
			Assert.False(manager.CheckAllowedDropPosition(item, OBDELIXWindowLayout.Left));
			Assert.Equal(OBDELIXExcelTaskPanePosition.Bottom, manager.GetPosition(ObdelixItemType.XLMain, OBDELIXWindowLayout.Bottom));
			Assert.Equal(OBDELIXWindowLayout.Right, manager.GetObdelixLayout(item, ObdelixItemType.XLMain));
			// XLExcel7 has no mapping for Left and Unknown maps to no layout, so both throw.
			Assert.Throws<Exception>(() => manager.GetPosition(ObdelixItemType.XLExcel7, OBDELIXWindowLayout.Left));
			Assert.Throws<Exception>(() => manager.GetOBDELIXWindowLayout(OBDELIXExcelAllowedDropPositions.Unknown));
		}

		[Fact]
		public void PositionsAreSavedOnlyWhenDraggableAndSizesAreReadFromTheRegistry() {
			Initialize();
			item.Position = OBDELIXExcelTaskPanePosition.Bottom;
			item.IsDragDropAllowed = false;
			item.Position = OBDELIXExcelTaskPanePosition.Top;
			using (RegistryKey key = item.ItemRegistryKey())
				Assert.Equal((int)OBDELIXExcelTaskPanePosition.Bottom, key.GetValue("Position"));
			using (RegistryKey key = OBDELIXExcelTaskPanesManager.ObdelixRegistryKey()) {
				// Sizes live under the manager's shared key, named by position followed by
				// OBDELIXForm.SizeKeyValue; a missing value reads as 0.
				key.SetValue("Bottom" + OBDELIXForm.SizeKeyValue, 180);
				key.DeleteValue("Top" + OBDELIXForm.SizeKeyValue, false);
			}
			Assert.Equal(180, manager.GetPositionSize(OBDELIXExcelTaskPanePosition.Bottom));
			Assert.Equal(0, manager.GetPositionSize(OBDELIXExcelTaskPanePosition.Top));
		}

		[Fact]
		public void ShutdownDeletesPanesDisposesTheManagerAndClearsTheSingletons() {
			Initialize();
			OBDELIXExcelTaskPane pane = item.CreateTaskPaneInstance();
			module.RaiseAddinBeginShutdown();
			// Shutdown disposes live panes, drops the item collection, zeroes the receiver handle
			// and clears all three singletons.
			Assert.True(pane.IsDisposed);
			Assert.Null(manager.Items);
			Assert.Equal(IntPtr.Zero, manager.ReceiverWindowHandle);
			Assert.Null(OBDELIXExcelTaskPanesManager.Singleton);
			Assert.Null(ExceptionManager.Instance);
			Assert.Null(ObdelixAppWindowBehaviour.Singleton);
		}
	}
}
