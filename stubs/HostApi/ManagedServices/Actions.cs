// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using UiViewModels.Actions;
using UiViewModels.Actions.DockStates;

namespace ManagedServices
{
    /// <summary>
    /// An icon held in the host's image lists: a small and a large list handle, each with the
    /// index of this icon in it (-1 when the list has none). The stand-in host has no image
    /// lists, so its items have no icons.
    /// </summary>
    public class MaxIcon
    {
        public IntPtr SmallImageList { get; private set; }

        public IntPtr LargeImageList { get; private set; }

        public int GetSmallImageIndex(bool enabled, System.Drawing.Color background)
        {
            return -1;
        }

        public int GetLargeImageIndex(bool enabled, System.Drawing.Color background)
        {
            return -1;
        }
    }

    /// <summary>
    /// Tooltip, icon and metadata values stored on an action item.
    /// </summary>
    public class ActionItemExtensionProperties
    {
        public string TooltipKey { get; set; }
        public string IconPath16 { get; set; }
        public string IconPath24 { get; set; }
        public string IconPath30 { get; set; }
        public string IconPath32 { get; set; }
        public string IconPath36 { get; set; }
        public string IconPath48 { get; set; }
        public string MetaData { get; set; }
    }

    /// <summary>
    /// One of the host's action items: a native action (Id in the action table TableId) or a
    /// macro (MacroName in MacroCategory). Execute, IsChecked, IsEnabled and IsVisible run the
    /// delegates given when the item was created.
    /// </summary>
    public class MaxActionItem
    {
        private readonly Action mExecute;
        private readonly Func<bool> mIsChecked;
        private readonly Func<bool> mIsEnabled;
        private readonly Func<bool> mIsVisible;

        /// <summary>
        /// Stand-in only: a native action item with the given id in action table tableId.
        /// Missing delegates mean: Execute does nothing, IsChecked is false, IsEnabled and
        /// IsVisible are true.
        /// </summary>
        public MaxActionItem(uint id, uint tableId, string descriptionText, string categoryText,
            Action execute = null, Func<bool> isChecked = null, Func<bool> isEnabled = null, Func<bool> isVisible = null)
            : this(descriptionText, categoryText, execute, isChecked, isEnabled, isVisible)
        {
            Id = id;
            TableId = tableId;
            HasActionTable = true;
        }

        /// <summary>
        /// Stand-in only: a macro action item, listed in action table tableId under its macro
        /// category.
        /// </summary>
        public MaxActionItem(string macroName, string macroCategory, uint tableId, string descriptionText,
            Action execute = null, Func<bool> isChecked = null, Func<bool> isEnabled = null, Func<bool> isVisible = null)
            : this(descriptionText, macroCategory, execute, isChecked, isEnabled, isVisible)
        {
            if (macroName == null)
                throw new ArgumentNullException("macroName");
            if (macroCategory == null)
                throw new ArgumentNullException("macroCategory");

            MacroName = macroName;
            MacroCategory = macroCategory;
            IsMacro = true;
            TableId = tableId;
        }

        private MaxActionItem(string descriptionText, string categoryText,
            Action execute, Func<bool> isChecked, Func<bool> isEnabled, Func<bool> isVisible)
        {
            DescriptionText = descriptionText ?? string.Empty;
            CategoryText = categoryText ?? string.Empty;
            mExecute = execute;
            mIsChecked = isChecked;
            mIsEnabled = isEnabled;
            mIsVisible = isVisible;

            TooltipKey = string.Empty;
            IconPath16 = string.Empty;
            IconPath24 = string.Empty;
            IconPath30 = string.Empty;
            IconPath32 = string.Empty;
            IconPath36 = string.Empty;
            IconPath48 = string.Empty;
            MetaData = string.Empty;
            ShortcutString = string.Empty;
        }

        public uint Id { get; private set; }

        public uint TableId { get; private set; }

        /// <summary>True for native items, which live in an action table.</summary>
        public bool HasActionTable { get; private set; }

        public bool IsMacro { get; private set; }

        /// <summary>Null for a native item.</summary>
        public string MacroName { get; private set; }

        /// <summary>Null for a native item.</summary>
        public string MacroCategory { get; private set; }

        /// <summary>Whether the macro's script has been compiled; the stand-in compiles none.</summary>
        public bool IsMacroCompiled { get; private set; }

        public string DescriptionText { get; private set; }

        public string CategoryText { get; private set; }

        /// <summary>The keyboard shortcut shown for the item; the stand-in's items have none.</summary>
        public string ShortcutString { get; private set; }

        /// <summary>The icon from the host's image lists; null in the stand-in.</summary>
        public MaxIcon Icon { get; private set; }

        // The values below start empty and are replaced by StoreActionItemProperties.
        public string TooltipKey { get; internal set; }
        public string IconPath16 { get; internal set; }
        public string IconPath24 { get; internal set; }
        public string IconPath30 { get; internal set; }
        public string IconPath32 { get; internal set; }
        public string IconPath36 { get; internal set; }
        public string IconPath48 { get; internal set; }
        public string MetaData { get; internal set; }

        public void Execute()
        {
            if (mExecute != null)
                mExecute();
        }

        public bool IsChecked()
        {
            return mIsChecked != null && mIsChecked();
        }

        public bool IsEnabled()
        {
            return mIsEnabled == null || mIsEnabled();
        }

        public bool IsVisible()
        {
            return mIsVisible == null || mIsVisible();
        }

        internal void StoreProperties(ActionItemExtensionProperties properties)
        {
            TooltipKey = properties.TooltipKey ?? string.Empty;
            IconPath16 = properties.IconPath16 ?? string.Empty;
            IconPath24 = properties.IconPath24 ?? string.Empty;
            IconPath30 = properties.IconPath30 ?? string.Empty;
            IconPath32 = properties.IconPath32 ?? string.Empty;
            IconPath36 = properties.IconPath36 ?? string.Empty;
            IconPath48 = properties.IconPath48 ?? string.Empty;
            MetaData = properties.MetaData ?? string.Empty;
        }

        /// <summary>The stored icon path for a size, or empty for a size without one.</summary>
        internal string GetIconPath(int size)
        {
            switch (size)
            {
                case 16: return IconPath16;
                case 24: return IconPath24;
                case 30: return IconPath30;
                case 32: return IconPath32;
                case 36: return IconPath36;
                case 48: return IconPath48;
                default: return string.Empty;
            }
        }
    }

    /// <summary>
    /// The host's action tables: named contexts, each holding action items grouped by category.
    /// What a run registers through the stand-in registration calls is what the queries return.
    /// </summary>
    public static class MaxActionItemResolver
    {
        private const string AllCommandsCategoryName = "All Commands";

        private class Context
        {
            public string Name;
            public uint Id;
            public readonly List<MaxActionItem> Items = new List<MaxActionItem>();
            // Internal category, internal text and action text of each action registered by RegisterCuiAction.
            public readonly HashSet<Tuple<string, string, string>> ActionIdentities = new HashSet<Tuple<string, string, string>>();
        }

        private static readonly object sLock = new object();
        private static readonly List<Context> sContexts = new List<Context>();

        #region Stand-in registration

        /// <summary>
        /// Stand-in only: registers an action table (context) under a name and id.
        /// </summary>
        public static void RegisterContext(uint contextId, string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            lock (sLock)
            {
                if (sContexts.Any(c => c.Id == contextId || c.Name == name))
                    throw new ArgumentException("A context with this id or name is already registered.");
                sContexts.Add(new Context { Name = name, Id = contextId });
            }
        }

        /// <summary>
        /// Stand-in only: adds an action item to the context whose id is the item's TableId
        /// (registered before). Its category is its CategoryText.
        /// </summary>
        public static void RegisterActionItem(MaxActionItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            lock (sLock)
            {
                FindContext(item.TableId).Items.Add(item);
            }
        }

        /// <summary>
        /// Stand-in only: registers one of the plug-in's actions in a context, as the host does
        /// for the actions the plug-in hands over. The item has the action's ActionText and
        /// Category as DescriptionText and CategoryText (the texts ResolveNativeItem(string,
        /// string) matches) and the next free id of the table. A command action runs its
        /// Execute(null) when enabled, is enabled by CanExecute(null) and checked by IsChecked
        /// (for CuiActionCommandAdapter). A dockable content action toggles whether the host
        /// shows it (see DockedContentWindows), and IsChecked reports the shown state.
        /// As a host's action table, a context holds one action per internal category,
        /// internal text and action text: a second one is refused with an ArgumentException.
        /// </summary>
        public static MaxActionItem RegisterCuiAction(uint contextId, ICuiAction action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            Action execute = null;
            Func<bool> isChecked = null;
            Func<bool> isEnabled = null;
            Func<bool> isVisible = null;

            ICommand command = action as ICommand;
            ICuiDockableContent dockable = action as ICuiDockableContent;
            if (command != null)
            {
                execute = () =>
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                };
                isEnabled = () => command.CanExecute(null);
                CuiActionCommandAdapter adapter = action as CuiActionCommandAdapter;
                if (adapter != null)
                    isChecked = () => adapter.IsChecked;
                ICuiActionCommand actionCommand = action as ICuiActionCommand;
                if (actionCommand != null)
                    isVisible = () => actionCommand.IsVisible;
            }
            else if (dockable != null)
            {
                execute = () => DockedContentWindows.Toggle(dockable);
                isChecked = () => DockedContentWindows.IsShown(dockable);
            }

            lock (sLock)
            {
                Context context = FindContext(contextId);
                if (!context.ActionIdentities.Add(Tuple.Create(action.InternalCategory, action.InternalActionText, action.ActionText)))
                    throw new ArgumentException("An action with this internal category, internal text and action text is already registered.", "action");
                uint id = context.Items.Where(i => !i.IsMacro).Select(i => i.Id + 1).DefaultIfEmpty(1u).Max();
                MaxActionItem item = new MaxActionItem(id, contextId, action.ActionText, action.Category,
                    execute, isChecked, isEnabled, isVisible);
                context.Items.Add(item);
                return item;
            }
        }

        /// <summary>
        /// Stand-in only: forgets every registered context and item.
        /// </summary>
        public static void Clear()
        {
            lock (sLock)
            {
                sContexts.Clear();
            }
        }

        #endregion

        /// <summary>Names of the registered contexts, in registration order.</summary>
        public static List<string> GetContexts()
        {
            lock (sLock)
            {
                return sContexts.Select(c => c.Name).ToList();
            }
        }

        public static uint GetContextId(string contextName)
        {
            lock (sLock)
            {
                Context context = sContexts.FirstOrDefault(c => c.Name == contextName);
                if (context == null)
                    throw new ArgumentException("No context is registered under this name.", "contextName");
                return context.Id;
            }
        }

        /// <summary>
        /// The categories of the context's items, each once, in the order first registered. The
        /// all-commands category is not among them.
        /// </summary>
        public static List<string> GenerateCategoryList(uint contextId)
        {
            lock (sLock)
            {
                Context context = sContexts.FirstOrDefault(c => c.Id == contextId);
                if (context == null)
                    return new List<string>();
                return context.Items.Select(i => i.CategoryText).Distinct().ToList();
            }
        }

        /// <summary>Name of the category that lists every action of a context.</summary>
        public static string GetAllCommandsCategoryName()
        {
            return AllCommandsCategoryName;
        }

        /// <summary>
        /// The context's items of a category, or all of them for the all-commands category.
        /// </summary>
        public static List<MaxActionItem> GetActionList(uint contextId, string category)
        {
            lock (sLock)
            {
                Context context = sContexts.FirstOrDefault(c => c.Id == contextId);
                if (context == null)
                    return new List<MaxActionItem>();
                if (category == AllCommandsCategoryName)
                    return context.Items.ToList();
                return context.Items.Where(i => i.CategoryText == category).ToList();
            }
        }

        /// <summary>
        /// The icon file name stored on the action for a size (16, 24, 30, 32, 36 or 48), or
        /// empty when it has none.
        /// </summary>
        public static string GetActionIconFilename(MaxActionItem action, int size)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            return action.GetIconPath(size);
        }

        /// <summary>The native item with this id in table tableId, or null.</summary>
        public static MaxActionItem ResolveNativeItem(uint id, uint tableId)
        {
            lock (sLock)
            {
                return AllItems().FirstOrDefault(i => !i.IsMacro && i.Id == id && i.TableId == tableId);
            }
        }

        /// <summary>The first native item with this description and category text, or null.</summary>
        public static MaxActionItem ResolveNativeItem(string actionText, string category)
        {
            lock (sLock)
            {
                return AllItems().FirstOrDefault(i => !i.IsMacro && i.DescriptionText == actionText && i.CategoryText == category);
            }
        }

        /// <summary>The macro item with this name and category, or null.</summary>
        public static MaxActionItem ResolveMacroItem(string macroName, string macroCategory)
        {
            lock (sLock)
            {
                return AllItems().FirstOrDefault(i => i.IsMacro && i.MacroName == macroName && i.MacroCategory == macroCategory);
            }
        }

        /// <summary>
        /// Replaces the tooltip key, icon paths and metadata of the native item with this id in
        /// table tableId. Nothing happens when no such item is registered.
        /// </summary>
        public static void StoreActionItemProperties(uint id, uint tableId, ActionItemExtensionProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            MaxActionItem item = ResolveNativeItem(id, tableId);
            if (item != null)
                item.StoreProperties(properties);
        }

        /// <summary>
        /// Replaces the tooltip key, icon paths and metadata of the macro item with this name
        /// and category. Nothing happens when no such item is registered.
        /// </summary>
        public static void StoreActionItemProperties(string macroName, string macroCategory, ActionItemExtensionProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            MaxActionItem item = ResolveMacroItem(macroName, macroCategory);
            if (item != null)
                item.StoreProperties(properties);
        }

        /// <summary>
        /// Loads an image from the host's embedded resources (paths starting with ":/"). The
        /// stand-in embeds no resources, so the result is always null.
        /// </summary>
        public static BitmapSource LoadImageFromQtResource(string resourcePath)
        {
            return null;
        }

        private static IEnumerable<MaxActionItem> AllItems()
        {
            return sContexts.SelectMany(c => c.Items);
        }

        private static Context FindContext(uint contextId)
        {
            Context context = sContexts.FirstOrDefault(c => c.Id == contextId);
            if (context == null)
                throw new ArgumentException("No context is registered with this id.", "contextId");
            return context;
        }
    }

    /// <summary>
    /// The host's docked contents: showing one creates it, tells it its side (the first one its
    /// DockingModes allows) and shows it in a window titled with its WindowTitle; hiding it, or
    /// closing that window, ends its shown state.
    /// </summary>
    internal static class DockedContentWindows
    {
        private static readonly Dictionary<ICuiDockableContent, Window> sWindows = new Dictionary<ICuiDockableContent, Window>();

        public static bool IsShown(ICuiDockableContent dockable)
        {
            return sWindows.ContainsKey(dockable);
        }

        public static void Toggle(ICuiDockableContent dockable)
        {
            Window window;
            if (sWindows.TryGetValue(dockable, out window))
            {
                window.Close();
                return;
            }

            object content = dockable.CreateDockableContent();
            dockable.SetContentDockMode(content, new[] { Dock.Top, Dock.Left, Dock.Right, Dock.Bottom }.First(d => dockable.DockingModes.HasFlag(d)));
            window = new Window { Title = dockable.WindowTitle, Content = content };
            window.Closed += (sender, e) => sWindows.Remove(dockable);
            sWindows.Add(dockable, window);
            window.Show();
        }
    }
}
