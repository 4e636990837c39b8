// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ManagedServices
{
    /// <summary>
    /// The host's menu system: the menu file in use and its main menu.
    /// </summary>
    public class MenuManager
    {
        private readonly Menu mMainMenu;

        /// <summary>
        /// Stand-in only: a menu system whose main menu was loaded from menuFile.
        /// </summary>
        public MenuManager(Menu mainMenu, string menuFile)
        {
            mMainMenu = mainMenu;
            MenuFile = menuFile;
        }

        /// <summary>
        /// The host's menu system; null until the host has one. Settable by the stand-in only.
        /// </summary>
        public static MenuManager Instance { get; set; }

        /// <summary>Path of the menu file in use; may be null or empty.</summary>
        public string MenuFile { get; private set; }

        public Menu GetMainMenu()
        {
            return mMainMenu;
        }
    }

    /// <summary>
    /// A host menu: an ordered list of items. NativePointer identifies it for its lifetime.
    /// </summary>
    public class Menu
    {
        private readonly List<MenuItem> mItems = new List<MenuItem>();

        /// <summary>Stand-in only: an empty menu with a new handle.</summary>
        public Menu()
        {
            NativePointer = NativeHandles.Next();
        }

        public IntPtr NativePointer { get; private set; }

        public int NumItems
        {
            get { return mItems.Count; }
        }

        /// <summary>The item at index, or null when there is none.</summary>
        public MenuItem GetItem(int index)
        {
            if (index < 0 || index >= mItems.Count)
                return null;
            return mItems[index];
        }

        /// <summary>Stand-in only: appends an item.</summary>
        public void AddItem(MenuItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            mItems.Add(item);
        }
    }

    /// <summary>
    /// An item of a host menu: a separator, a submenu, or an entry running an action item.
    /// NativePointer identifies it for its lifetime.
    /// </summary>
    public class MenuItem
    {
        /// <summary>Stand-in only: an empty item with a new handle.</summary>
        public MenuItem()
        {
            NativePointer = NativeHandles.Next();
        }

        public IntPtr NativePointer { get; private set; }

        public string Title { get; set; }

        /// <summary>Whether Title is shown instead of the action's description.</summary>
        public bool UseCustomTitle { get; private set; }

        public bool IsSeparator { get; set; }

        /// <summary>The submenu this item opens, or null.</summary>
        public Menu SubMenu { get; set; }

        /// <summary>The action the item runs, or null.</summary>
        public MaxActionItem ActionItem { get; set; }

        /// <summary>The item's own icon; the stand-in's items have none.</summary>
        public MaxIcon Icon { get; private set; }
    }

    /// <summary>
    /// Lookups on menu items by their native handle.
    /// </summary>
    public static class MenuItemExtensions
    {
        /// <summary>
        /// The icon path of the menu item with this handle (relative to the UI theme folder), or
        /// null when it has none, as the stand-in's items do.
        /// </summary>
        public static string GetIconPath(IntPtr menuItem)
        {
            return null;
        }
    }

    internal static class NativeHandles
    {
        private static long sLast;

        public static IntPtr Next()
        {
            return new IntPtr(Interlocked.Increment(ref sLast));
        }
    }
}
