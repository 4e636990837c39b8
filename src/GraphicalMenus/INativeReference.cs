/*
 * Lets the handle behind a wrapped toolbar object be assigned later.
 */
using System;

namespace MaxWpfContent.GraphicalMenus
{
	interface INativeReference : INativeObject
	{
		new IntPtr NativePointer
		{
			get;
			set;
		}
	}
}
