/*
 * Toolbar tab that stores a native handle so updaters can match it across refreshes.
 */
using System;
using System.Windows;

namespace MaxWpfContent.GraphicalMenus
{
	class MaxToolbarTab:UiViewModels.ActionContainer.ToolbarTab , INativeReference
	{
		protected IntPtr ptr;

		public MaxToolbarTab()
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
