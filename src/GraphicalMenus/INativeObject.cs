using System;

namespace MaxWpfContent.GraphicalMenus
{
	/// <summary>
	/// Public interface used by the panels to discover the handle of the corresponding item.
	/// Public so that all our derived controls can use this property
	/// </summary>
	public interface INativeObject
	{
		IntPtr NativePointer { get; }
	}
}
