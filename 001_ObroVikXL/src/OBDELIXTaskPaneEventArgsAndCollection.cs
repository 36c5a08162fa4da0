/*
 * These classes are event arguments for task-pane show and hide, cell editing, pane enter and
 * leave, posted messages, close-button clicks, key filtering and DPI changes, plus a typed
 * collection of task-pane items that belongs to a manager. All their constructors are internal,
 * and their explicit Dispose bodies are empty. Several argument objects expose settable properties
 * (CloseForm, DisableItem, Action) so a handler can pass a decision back. The collection links
 * each item inserted through List back to itself with SetCollection. Its Clear, Remove, RemoveAt
 * and Dispose call into the items before dropping them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.XL
{
	#region OBDELIXBeforeTaskPaneShowEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXBeforeTaskPaneShowEventArgs : EventArgs, IDisposable
	{
		internal OBDELIXBeforeTaskPaneShowEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}
	#endregion OBDELIXBeforeTaskPaneShowEventArgs

	#region OBDELIXAfterTaskPaneShowEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXAfterTaskPaneShowEventArgs : EventArgs, IDisposable
	{
		internal OBDELIXAfterTaskPaneShowEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}
	#endregion OBDELIXAfterTaskPaneShowEventArgs

	//-----------------------------------------------------------------------------
	public class OBDELIXAfterTaskPaneHideEventArgs : EventArgs, IDisposable
	{
		internal OBDELIXAfterTaskPaneHideEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}

	public class OBDELIXBeforeCellEditEventArgs : EventArgs, IDisposable
	{
		/// <summary>
		/// Starts as Unknown, so the parameterless constructor leaves EditorType at Unknown.
		/// </summary>
		ExcelEditorType editorType = ExcelEditorType.Unknown;
		internal OBDELIXBeforeCellEditEventArgs()
		{
		}

		internal OBDELIXBeforeCellEditEventArgs(int editorType)
		{
			// Maps the raw number to an editor kind: 1 is the cell, 2 the formula bar and 3 the
			// sheet name. Any other value, such as 0 or 4, falls to Unknown.
			switch (editorType)
			{
				case 1:
					this.editorType = ExcelEditorType.Cell;
					break;
				case 2:
					this.editorType = ExcelEditorType.FormulaBar;
					break;
				case 3:
					this.editorType = ExcelEditorType.SheetName;
					break;
				default:
					this.editorType = ExcelEditorType.Unknown;
					break;
			}
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}
		#endregion

		public ExcelEditorType EditorType
		{
			get
			{
				return editorType;
			}
		}
	}

	public class OBDELIXAfterCellEditEventArgs : EventArgs, IDisposable
	{
		internal OBDELIXAfterCellEditEventArgs()
		{
		}


		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}

	#region OBDELIXEnterEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXEnterEventArgs : IDisposable
	{
		internal OBDELIXEnterEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}
	#endregion OBDELIXEnterEventArgs

	#region OBDELIXLeaveEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXLeaveEventArgs : IDisposable
	{
		internal OBDELIXLeaveEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion
	}
	#endregion OBDELIXLeaveEventArgs

	#region OBDELIXPostMessageReceivedEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXPostMessageReceivedEventArgs : IDisposable
	{
		IntPtr _wParam = IntPtr.Zero;
		IntPtr _lParam = IntPtr.Zero;

		/// <summary>
		/// The two message parameters are stored unchanged, so the zero initializers above never
		/// survive construction.
		/// </summary>
		internal OBDELIXPostMessageReceivedEventArgs(IntPtr wParam, IntPtr lParam)
		{
			_wParam = wParam;
			_lParam = lParam;
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}
		#endregion

		public IntPtr WParam
		{
			get
			{
				return _wParam;
			}
		}

		public IntPtr LParam
		{
			get
			{
				return _lParam;
			}
		}
	}
	#endregion OBDELIXPostMessageReceivedEventArgs

	#region OBDELIXCloseButtonClickEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXCloseButtonClickEventArgs : IDisposable
	{
		/// <summary>
		/// A handler that sets nothing leaves the request as close the form and keep the item
		/// enabled.
		/// </summary>
		bool _closeForm = true;
		bool _disableItem = false;

		public bool CloseForm
		{
			get
			{
				return _closeForm;
			}
			set
			{
				// The inequality test only skips writing an equal value, so the result is the same
				// as a plain assignment.
				if (value != _closeForm)
					_closeForm = value;
			}
		}

		public bool DisableItem
		{
			get
			{
				return _disableItem;
			}
			set
			{
				if (value != _disableItem)
					_disableItem = value;
			}
		}

		internal OBDELIXCloseButtonClickEventArgs()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}
		#endregion
	}
	#endregion OBDELIXCloseButtonClickEventArgs

	#region OBDELIXKeyFilterEventArgs
	//-----------------------------------------------------------------------------
	public class OBDELIXKeyFilterEventArgs : EventArgs, IDisposable
	{
		/// <summary>
		/// Alt, Control, Shift, KeyCode, KeyValue and State all read straight from this value given
		/// to the constructor, and none of them can be set through these arguments.
		/// </summary>
		OBDELIXKeyInfo fKeyParam;

		public bool Alt
		{
			get
			{
				return fKeyParam.Alt;
			}
		}

		public bool Control
		{
			get
			{
				return fKeyParam.Control;
			}
		}

		public bool Shift
		{
			get
			{
				return fKeyParam.Shift;
			}
		}

		public Keys KeyCode
		{
			get
			{
				return fKeyParam.KeyCode;
			}
		}

		public int KeyValue
		{
			get
			{
				return fKeyParam.KeyValue;
			}
		}

		public AuditKeyState State
		{
			get
			{
				return fKeyParam.State;
			}
		}

		/// <summary>
		/// Defaults to SendToTaskPane, and the constructor sets it again. Action is the only
		/// settable member here, so a handler chooses the key's route by assigning it.
		/// </summary>
		OBDELIXKeyFilterAction fAction = OBDELIXKeyFilterAction.SendToTaskPane;

		public OBDELIXKeyFilterAction Action
		{
			get
			{
				return fAction;
			}
			set
			{
				fAction = value;
			}
		}

		internal OBDELIXKeyFilterEventArgs(OBDELIXKeyInfo keyEventArgs)
		{
			fKeyParam = keyEventArgs;
			fAction = OBDELIXKeyFilterAction.SendToTaskPane;
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}
		#endregion
	}
	#endregion OBDELIXKeyFilterEventArgs

	#region ADXDPIChangedEventArgs
	//-----------------------------------------------------------------------------
	public class ADXDPIChangedEventArgs : EventArgs, IDisposable
	{
		int dpi = 96;
		float dpiFactor = 1F;

		public int DPI
		{
			get
			{
				return dpi;
			}
		}

		public float DPIFactor
		{
			get
			{
				return dpiFactor;
			}
		}

		/// <summary>
		/// Both values replace the 96 and 1.0 defaults, so the defaults never survive construction.
		/// </summary>
		internal ADXDPIChangedEventArgs(int dpi, float dpiFactor)
		{
			this.dpi = dpi;
			this.dpiFactor = dpiFactor;
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}
		#endregion
	}
	#endregion ADXDPIChangedEventArgs

	#region OBDELIXExcelTaskPanesCollection
	//-----------------------------------------------------------------------------
	[ComVisible(false)]
	[TypeConverter("ObroVik.XL.Design.OBDELIXExcelTaskPanesCollectionConverter, ObroVik.XL.2005.Design")]
	[Editor("ObroVik.XL.Design.OBDELIXExcelTaskPanesCollectionEditor, ObroVik.XL.2005.Design", typeof(UITypeEditor))]
	public sealed class OBDELIXExcelTaskPanesCollection : CollectionBase
	{
		#region internal members
		/// <summary>
		/// Makes Dispose run its body once. A repeated call, or the finalizer after an explicit
		/// Dispose, does nothing.
		/// </summary>
		bool disposed = false;
		OBDELIXExcelTaskPanesManager owner = null;

		internal OBDELIXExcelTaskPanesCollection()
		{
			owner = null;
		}

		internal OBDELIXExcelTaskPanesCollection(OBDELIXExcelTaskPanesManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// The finalizer goes through the same Dispose path. After an explicit Dispose,
		/// SuppressFinalize stops it from running.
		/// </summary>
		~OBDELIXExcelTaskPanesCollection()
		{
			Dispose();
		}
		#endregion internal members

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;

				if (this.Count > 0)
				{
					this.Clear();
				}
				owner = null;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// The copy has no owner. Items go into InnerList directly, which skips the CollectionBase
		/// insert hooks, so OnInsertComplete does not run and each item keeps its SetCollection
		/// link to this collection. Both collections then share the same item objects.
		/// </summary>
		public OBDELIXExcelTaskPanesCollection Copy()
		{
			OBDELIXExcelTaskPanesCollection dstCollection = new OBDELIXExcelTaskPanesCollection();
			foreach (OBDELIXExcelTaskPanesCollectionItem formsItem in this.List)
				dstCollection.InnerList.Add(formsItem);
			return dstCollection;
		}

		/// <summary>
		/// With an owner that is not in design mode, the loop disposes item 0 again and again. It
		/// ends only when each item's Dispose takes it out of this list, because otherwise Count
		/// never falls. Without an owner, or in design mode, base.Clear just drops the items
		/// without disposing them.
		/// </summary>
		public new void Clear()
		{
			if (this.Owner != null && !this.Owner.DesignModeInternal)
				while (this.List.Count > 0)
					this[0].Dispose();

			base.Clear();
		}

		public OBDELIXExcelTaskPanesManager Owner
		{
			get
			{
				return owner;
			}
		}
		
		public OBDELIXExcelTaskPanesCollectionItem this[int index]
		{
			get
			{
				return (OBDELIXExcelTaskPanesCollectionItem)this.List[index];
			}
		}
		
		/// <summary>
		/// An item already present is not added twice, and the same reference is returned. A
		/// successful List.Add gives an index of 0 or more and returns the item; otherwise the
		/// result is null.
		/// </summary>
		public OBDELIXExcelTaskPanesCollectionItem Add(OBDELIXExcelTaskPanesCollectionItem formsItem)
		{
			if (List.Contains(formsItem))
				return formsItem;
			else if (List.Add(formsItem) >= 0)
				return formsItem;
			else
				return null;
		}

		protected override void OnClear()
		{
			base.OnClear();
		}

		/// <summary>
		/// The indexer runs first, so a bad index throws before any forms are deleted. For a valid
		/// index, the item's forms are deleted and then the item is removed.
		/// </summary>
		public void RemoveAt(int index)
		{
			this[index].DeleteAllForms();
			List.RemoveAt(index);
		}

		public int IndexOf(OBDELIXExcelTaskPanesCollectionItem formsItem)
		{
			return List.IndexOf(formsItem);
		}

		public bool Contains(OBDELIXExcelTaskPanesCollectionItem formsItem)
		{
			return List.Contains(formsItem);
		}

		/// <summary>
		/// Runs after any insert through List, including Add, and points the new item at this
		/// collection. Values of other types are left alone.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			if (value is OBDELIXExcelTaskPanesCollectionItem)
				(value as OBDELIXExcelTaskPanesCollectionItem).SetCollection(this);
		}
		/// <summary>
		/// An item that is not in the list is ignored, so DeleteAllForms is called only for
		/// members.
		/// </summary>
		public void Remove(OBDELIXExcelTaskPanesCollectionItem formsItem)
		{
			if (List.IndexOf(formsItem) != -1)
			{
				formsItem.DeleteAllForms();
				List.Remove(formsItem);
			}
		}
	}
	#endregion OBDELIXExcelTaskPanesCollection
}
