/*
 * Brings observable collections of toolbar tabs, panels and items in line with native handles
 * reported in order. Each list keeps a cursor: Add looks for the handle from the cursor onward,
 * moves a match to the cursor or inserts a new or cloned wrapper there, then advances. Remove and
 * RemoveAt keep the cursor aligned with the shifted entries. Dispose drops everything past each
 * cursor, so every surviving entry must be added, in order, before disposing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MaxWpfContent.GraphicalMenus;
using System.Xml.Schema;
using System.Xml.Serialization;
using UiViewModels.ActionContainer;
using System.Windows;
using UiViewModels;

namespace MaxWpfContent.GraphicalMenus
{
	class MenuUpdater : IDisposable
	{
		/// <summary>
		/// Cursor for one list; entries before index are already placed this pass.
		/// </summary>
		internal class Status
		{
			public int index;
		}
		/// <summary>
		/// Keyed by list instance; a list gets an entry on first use.
		/// </summary>
		private Dictionary<IList, Status> statuses = new Dictionary<IList, Status>();
		IList<ToolbarPanel> floatingPanels;

		public MenuUpdater(IList<ToolbarPanel> floatingPanels)
		{
			this.floatingPanels = floatingPanels;
		}

		/// <summary>
		/// Returns the list's cursor, creating one at zero if the list is new.
		/// </summary>
		private Status findStatus(IList o)
		{
			if (!statuses.ContainsKey(o))
			{
				// Create a new status
				Status s = new Status();
				statuses.Add(o, s);
				return s;
			}
			return statuses[o];
		}

		public T Add<T, U>(ObservableCollection<T> tab, IntPtr itemHandle) where U : T, INativeReference, new()
			where T : class
		{
			bool created;
			return Add<T, U>(tab, itemHandle, null, out created);
		}

		public T Add<T, U>(ObservableCollection<T> tab, IntPtr itemHandle, out bool created) where U : T, INativeReference, new()
			where T : class
		{
			return Add<T, U>(tab, itemHandle, null, out created);
		}

		/// <summary>
		/// Example: list [A,B,C], cursor 0, Add with C's handle finds C at 2, moves it to give
		/// [C,A,B], and sets the cursor to 1.
		/// </summary>
		public T Add<T, U>(ObservableCollection<T> tab, IntPtr itemHandle, T cloneObject, out bool created) where U : T, INativeReference, new()
			where T : class
		{
			var status = findStatus(tab);
			var n = tab.Count;
			int i;
			// Search for the item in the collection (that has been maybe moved)
			for (i = status.index; i < n; i++)
			{
				var item = tab[i];
				// Entries without a native handle are never matched, so Dispose later removes
				// them.
				if (item is INativeObject && ((INativeObject)item).NativePointer == itemHandle)
				{
					// Found
					if (i != status.index)
					{
						tab.Move(i, status.index);
					}
					// Update the status
					status.index++;
					created = false;
					return item;
				}
			}
			// Not found, let's create a new one
			U u;
			if (cloneObject!=null)
			{
				// cloneObject must implement ICloneable and clone to a U, or the casts throw.
				u =(U)((ICloneable)cloneObject).Clone();
			}
			else
			{
				u = new U();
			}
			u.NativePointer = itemHandle;
			// New wrappers go at the cursor, so entries already placed keep their order.
			tab.Insert(status.index++, u);
			created = true;
			return u;
		}

		public void RemoveAt(IList list,int index)
		{
			// Remove passes -1 when the object is absent, which makes the call a no-op.
			if (index < 0)
			{
				return;
			}
			var status = findStatus(list);
			// Removing before the cursor shifts placed entries left, so the cursor moves with
			// them; the entry at the cursor is not placed yet.
			if (status.index > index)
			{
				status.index--;
			}
			list.RemoveAt(index);
		}

		public void Remove(IList list, object o)
		{
			RemoveAt(list, list.IndexOf(o));
		}

		private void PropagateChangesToFloatingPanel(ToolbarPanel panel,ToolbarPanel floatingPanel)
		{
			// Registers the floating list so Dispose trims it even when the panel has no items.
			var status = findStatus(floatingPanel.Items);
			foreach (var item in panel.Items)
			{
				if (item is INativeObject)
				{
					bool created;
					// The source item is the clone template, so a missing floating item copies its
					// state.
					Add<ToolbarItem, MaxToolbarItem>(floatingPanel.Items, ((INativeObject)item).NativePointer, item, out created);
				}
			}
		}

		public void PropagateChangesToFloatingPanels(ToolbarPanel panel)
		{
			// Search for the corresponding floating panel
			var nativeReference = panel as INativeObject;
			if (nativeReference == null)
			{
				return;
			}
			foreach (var floatingPanel in floatingPanels)
			{
				var nativeFloatingReference = floatingPanel as INativeObject;
				// Every floating panel sharing the handle is updated, not only the first.
				if (nativeFloatingReference != null && nativeFloatingReference.NativePointer == nativeReference.NativePointer)
				{
					// We found it, propagate the modifications
					PropagateChangesToFloatingPanel(panel, floatingPanel);
				}
			}
		}

		public void Dispose()
		{
			// Remove all the items that have not updated
			foreach (var status in statuses)
			{
				// Trims from the end, leaving only entries placed before the cursor.
				while (status.Value.index < status.Key.Count)
				{
					status.Key.RemoveAt(status.Key.Count - 1);
				}
			}
			// The updater cannot be used again after disposal.
			statuses = null;
			floatingPanels = null;
		}

	}
}
