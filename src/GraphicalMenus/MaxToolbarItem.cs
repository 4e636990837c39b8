/*
 * Toolbar item that stores a native handle so updaters can match it across refreshes.
 */
using System;
using System.Windows;

namespace MaxWpfContent.GraphicalMenus
{
	class MaxToolbarItem : UiViewModels.ActionContainer.ToolbarItem, INativeReference
	{
		protected IntPtr ptr;

		public MaxToolbarItem()
		{
		}

		public IntPtr NativePointer
		{
			get
			{
				return ptr;
			}
			set
			{
				ptr = value;
			}
		}
	}
}
