// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using UiViewModels;
using UiViewModels.ActionContainer;
using UiViewModels.Actions;

namespace CoreManagedUiControls.MaxControls.Toolbar
{
    /// <summary>
    /// Carries the window created for a panel torn off a MaxToolbar.
    /// </summary>
    public class MaxToolbarFloatEventArgs : EventArgs
    {
        public MaxToolbarFloatEventArgs(Window floatingPanelWindow)
        {
            FloatingPanelWindow = floatingPanelWindow;
        }

        public Window FloatingPanelWindow { get; private set; }
    }

    /// <summary>
    /// Menu bar control showing the tabs of a UiViewModels.ActionContainer.Toolbar.
    /// The saved layout is an XML document of the element and attribute names given by the
    /// MaxMenu* constants and the view models' property names.
    /// </summary>
    public class MaxToolbar : ItemsControl
    {
        public const string MaxMenuRootName = "MaxMenus";
        public const string MaxMenuMainMenuName = "MainMenu";
        public const string MaxMenuTabName = "Tab";
        public const string MaxMenuPanelName = "Panel";
        public const string MaxMenuFloatingMenusName = "FloatingMenus";
        public const string MaxMenuFloatingMenuName = "FloatingMenu";
        public const string MaxMenuFloatingMenuLeftName = "Left";
        public const string MaxMenuFloatingMenuTopName = "Top";

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MaxToolbar));

        public static readonly DependencyProperty TabsProperty =
            DependencyProperty.Register("Tabs", typeof(ObservableCollection<ToolbarTab>), typeof(MaxToolbar),
                new PropertyMetadata(null, HandleTabsChanged));

        public static readonly DependencyProperty IsMenuOpenProperty =
            DependencyProperty.Register("IsMenuOpen", typeof(bool), typeof(MaxToolbar));

        private static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(MaxToolbar),
                new PropertyMetadata(Orientation.Vertical));

        public MaxToolbar()
        {
            DisplayMemberPath = ToolbarTab.NamePropertyName;
            Focusable = true;
        }

        /// <summary>Raised with the window of each panel that becomes floating.</summary>
        public event EventHandler<MaxToolbarFloatEventArgs> CreateFloatingPanelEvent;

        public ObservableCollection<ToolbarTab> Tabs
        {
            get { return (ObservableCollection<ToolbarTab>)GetValue(TabsProperty); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>Tooltips of the items, keyed by the actions' tooltip keys.</summary>
        public ResourceDictionary ToolTipDictionary { get; set; }

        private static void HandleTabsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MaxToolbar)d).ItemsSource = (ObservableCollection<ToolbarTab>)e.NewValue;
        }

        /// <summary>
        /// Sets the tooltip of the item from the dictionary entry of its action's tooltip key,
        /// when there is one.
        /// </summary>
        public static void UpdateToolbarItemToolTip(ToolbarItem item, ResourceDictionary toolTipDictionary)
        {
            if (item == null || toolTipDictionary == null)
                return;
            MaxCuiCommand command = item.Action as MaxCuiCommand;
            if (command == null || command.Item == null)
                return;
            string key = command.TooltipKey;
            if (!string.IsNullOrEmpty(key) && toolTipDictionary.Contains(key))
                item.ToolTip = toolTipDictionary[key];
        }

        /// <summary>
        /// Applies a saved layout to this bar: the icon and text options of the toolbar view model
        /// (the DataContext), and the options of each tab's panels, matched by name.
        /// </summary>
        public void LoadMenuSettingsFromXML(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != MaxMenuRootName)
                return;
            XmlElement mainMenu = root[MaxMenuMainMenuName];
            if (mainMenu == null)
                return;

            UiViewModels.ActionContainer.Toolbar toolbar = DataContext as UiViewModels.ActionContainer.Toolbar;
            if (toolbar != null)
            {
                bool value;
                if (bool.TryParse(mainMenu.GetAttribute(UiViewModels.ActionContainer.Toolbar.ShowIconPropertyName), out value))
                    toolbar.ShowIcon = value;
                if (bool.TryParse(mainMenu.GetAttribute(UiViewModels.ActionContainer.Toolbar.ShowTextPropertyName), out value))
                    toolbar.ShowText = value;
            }

            ObservableCollection<ToolbarTab> tabs = Tabs;
            if (tabs == null)
                return;
            foreach (XmlElement tabElement in mainMenu.ChildNodes.OfType<XmlElement>().Where(e => e.Name == MaxMenuTabName))
            {
                string tabName = tabElement.GetAttribute(ToolbarTab.NamePropertyName);
                ToolbarTab tab = tabs.FirstOrDefault(t => t.Name == tabName);
                if (tab == null)
                    continue;
                List<ToolbarPanel> unmatched = new List<ToolbarPanel>(tab.Panels);
                foreach (XmlElement panelElement in tabElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == MaxMenuPanelName))
                {
                    string panelName = panelElement.GetAttribute(ToolbarPanel.NamePropertyName);
                    ToolbarPanel panel = unmatched.FirstOrDefault(p => p.Name == panelName);
                    if (panel == null)
                        continue;
                    unmatched.Remove(panel);
                    ApplyPanelSettings(panel, panelElement);
                }
            }
        }

        internal void ShowFloatingToolbar(MaxFloatingToolbar floating)
        {
            EventHandler<MaxToolbarFloatEventArgs> handler = CreateFloatingPanelEvent;
            if (handler != null)
                handler(this, new MaxToolbarFloatEventArgs(floating));
            floating.Show();
        }

        internal static void ApplyPanelSettings(ToolbarPanel panel, XmlElement panelElement)
        {
            bool value;
            if (bool.TryParse(panelElement.GetAttribute(ToolbarPanel.StripIconPropertyName), out value))
                panel.StripIcon = value;
            if (bool.TryParse(panelElement.GetAttribute(ToolbarPanel.StripTextPropertyName), out value))
                panel.StripText = value;
            if (bool.TryParse(panelElement.GetAttribute(ToolbarPanel.IsFlyoutModePropertyName), out value))
                panel.IsFlyoutMode = value;
        }
    }

    /// <summary>
    /// Window holding panels torn off the menu bar. Every open one is listed in
    /// FloatingToolbarList until it is closed.
    /// </summary>
    public class MaxFloatingToolbar : Window
    {
        private static readonly List<MaxFloatingToolbar> sFloatingToolbarList = new List<MaxFloatingToolbar>();
        private readonly ObservableCollection<ToolbarPanel> mPanels = new ObservableCollection<ToolbarPanel>();

        public MaxFloatingToolbar()
        {
            WindowStyle = WindowStyle.ToolWindow;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Content = new ItemsControl { ItemsSource = mPanels, DisplayMemberPath = ToolbarPanel.NamePropertyName };
            sFloatingToolbarList.Add(this);
        }

        public static List<MaxFloatingToolbar> FloatingToolbarList
        {
            get { return sFloatingToolbarList; }
        }

        public ObservableCollection<ToolbarPanel> Panels
        {
            get { return mPanels; }
        }

        protected override void OnClosed(EventArgs e)
        {
            sFloatingToolbarList.Remove(this);
            base.OnClosed(e);
        }

        /// <summary>
        /// Replaces the open floating toolbars with those of a saved layout. Each saved panel is
        /// matched by name against the panels of the main bar's tabs, and a copy of it floats.
        /// </summary>
        public static void LoadMenuSettingsFromXML(XmlDocument doc, MaxToolbar mainToolbar)
        {
            foreach (MaxFloatingToolbar open in sFloatingToolbarList.ToArray())
                open.Close();

            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != MaxToolbar.MaxMenuRootName || mainToolbar == null || mainToolbar.Tabs == null)
                return;
            XmlElement floatingMenus = root[MaxToolbar.MaxMenuFloatingMenusName];
            if (floatingMenus == null)
                return;

            List<ToolbarPanel> allPanels = mainToolbar.Tabs.SelectMany(t => t.Panels).ToList();
            foreach (XmlElement menuElement in floatingMenus.ChildNodes.OfType<XmlElement>().Where(e => e.Name == MaxToolbar.MaxMenuFloatingMenuName))
            {
                List<ToolbarPanel> panels = new List<ToolbarPanel>();
                foreach (XmlElement panelElement in menuElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == MaxToolbar.MaxMenuPanelName))
                {
                    string panelName = panelElement.GetAttribute(ToolbarPanel.NamePropertyName);
                    ToolbarPanel source = allPanels.FirstOrDefault(p => p.Name == panelName);
                    if (source == null)
                        continue;
                    ToolbarPanel copy = (ToolbarPanel)source.Clone();
                    MaxToolbar.ApplyPanelSettings(copy, panelElement);
                    panels.Add(copy);
                }
                if (panels.Count == 0)
                    continue;

                MaxFloatingToolbar floating = new MaxFloatingToolbar();
                foreach (ToolbarPanel panel in panels)
                    floating.Panels.Add(panel);
                double position;
                if (double.TryParse(menuElement.GetAttribute(MaxToolbar.MaxMenuFloatingMenuLeftName), NumberStyles.Float, CultureInfo.CurrentCulture, out position))
                    floating.Left = position;
                if (double.TryParse(menuElement.GetAttribute(MaxToolbar.MaxMenuFloatingMenuTopName), NumberStyles.Float, CultureInfo.CurrentCulture, out position))
                    floating.Top = position;
                mainToolbar.ShowFloatingToolbar(floating);
            }
        }
    }

    /// <summary>
    /// Coordinate helpers of the menu bar.
    /// </summary>
    public static class MaxToolbarCommonFunctions
    {
        /// <summary>
        /// Scales a point given in device pixels to device-independent (96 DPI) units.
        /// </summary>
        public static Point ScreenToDesktop(Point point)
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return new Point(point.X * 96.0 / graphics.DpiX, point.Y * 96.0 / graphics.DpiY);
            }
        }
    }

    /// <summary>
    /// Popup in which the user types a filter and picks one of the matching actions. Enter or a
    /// double click runs the selected (or highlighted) result and closes the popup.
    /// </summary>
    public class GlobalSearchPopupWindow : Window
    {
        private readonly ListBox mResults;
        private GlobalSearchViewModel mViewModel;

        public GlobalSearchPopupWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Width = 320;
            SizeToContent = SizeToContent.Height;

            TextBox filter = new TextBox();
            filter.SetBinding(TextBox.TextProperty, new Binding(GlobalSearchViewModel.SearchFilterPropertyName) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            mResults = new ListBox { DisplayMemberPath = "Action.ActionText", MaxHeight = 480 };
            mResults.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ResultItems"));
            mResults.MouseDoubleClick += (sender, e) => RunSelected();

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(filter, Dock.Top);
            panel.Children.Add(filter);
            panel.Children.Add(mResults);
            Content = panel;

            Loaded += (sender, e) => Keyboard.Focus(filter);
            PreviewKeyDown += HandlePreviewKeyDown;
        }

        public GlobalSearchViewModel ViewModel
        {
            get { return mViewModel; }
            set
            {
                mViewModel = value;
                DataContext = value;
            }
        }

        /// <summary>True once closing has started.</summary>
        public bool AlreadyClosing { get; private set; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            AlreadyClosing = true;
            base.OnClosing(e);
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RunSelected();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        private void RunSelected()
        {
            ToolbarItem item = mResults.SelectedItem as ToolbarItem;
            if (item == null && mViewModel != null && mViewModel.HighlightedIndex >= 0 && mViewModel.HighlightedIndex < mViewModel.ResultItems.Count)
                item = mViewModel.ResultItems[mViewModel.HighlightedIndex];
            if (item == null || item.Action == null)
                return;
            Close();
            if (item.Action.CanExecute(null))
                item.Action.Execute(null);
        }
    }
}
