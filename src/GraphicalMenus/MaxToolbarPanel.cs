/*
 * Toolbar panel that stores a native handle so updaters can match it across refreshes.
 */
using System;
using System.Windows;

namespace MaxWpfContent.GraphicalMenus
{
	class MaxToolbarPanel : UiViewModels.ActionContainer.ToolbarPanel, INativeReference
	{
		protected IntPtr ptr;

		public MaxToolbarPanel()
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
