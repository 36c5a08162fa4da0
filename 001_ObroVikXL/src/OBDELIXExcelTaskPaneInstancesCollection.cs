/*
 * Keeps the task panes an item has created and exposes them to callers as a read-only list. The
 * internal collection disposes each pane as it is removed, and the public view reads whatever
 * ArrayList it is given.
 */
using System;
using System.Collections;

namespace ObroVik.XL {
	#region OBDELIXExcelCachedTaskPanesCollection
	// the task panes an item has created; a pane removed from it is deleted
	internal sealed class OBDELIXExcelCachedTaskPanesCollection : CollectionBase, IDisposable {
		/// <summary>
		/// Returns the live inner list itself, so anyone holding it sees later additions and
		/// removals.
		/// </summary>
		internal ArrayList Instances {
			get { return this.InnerList; }
		}

		internal OBDELIXExcelTaskPane this[int index] {
			get { return (OBDELIXExcelTaskPane)this.InnerList[index]; }
		}

		internal void Add(OBDELIXExcelTaskPane taskPane) {
			this.List.Add(taskPane);
		}

		/// <summary>
		/// CollectionBase calls this after Remove and RemoveAt, so every pane taken out is
		/// disposed; Clear does not pass through this hook.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value) {
			(value as OBDELIXExcelTaskPane).Dispose();
		}

		public void Dispose() {
			// Removes from index 0 until the list is empty, so each pane goes through
			// OnRemoveComplete and is disposed.
			while (this.Count > 0)
				this.RemoveAt(0);
		}
	}
	#endregion

	#region OBDELIXExcelTaskPaneInstancesCollection
	// a read-only view of the task panes an item has created
	public sealed class OBDELIXExcelTaskPaneInstancesCollection : IEnumerable, IDisposable {
		ArrayList instances = null;

		internal OBDELIXExcelTaskPaneInstancesCollection(ArrayList instances) {
			// Keeps the list it is given, not a copy, so Count and the indexer follow later
			// changes to that list.
			this.instances = instances;
		}

		public int Count {
			get { return this.instances.Count; }
		}

		public OBDELIXExcelTaskPane this[int index] {
			get { return (OBDELIXExcelTaskPane)this.instances[index]; }
		}

		public IEnumerator GetEnumerator() {
			return this.instances.GetEnumerator();
		}

		public void Dispose() {
			// Swaps in an empty list, so Count then returns 0; the panes themselves are not
			// disposed here.
			this.instances = new ArrayList();
		}
	}
	#endregion
}
