// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Application-wide ribbon state: the main ribbon, tooltip settings and the current theme.
    /// </summary>
    public static class ComponentManager
    {
        public const string RibbonPropertyName = "Ribbon";
        private const string CurrentThemePropertyName = "CurrentTheme";

        // Kept as object so the class loads where the WPF control types are absent.
        private static object sRibbon;
        private static readonly ToolTipSettings sToolTipSettings = new ToolTipSettings();
        private static Theme sCurrentTheme = Themes.Light;

        /// <summary>Raised with the name of the property that changed.</summary>
        public static event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// The main ribbon of the application, null while there is none. Set by whoever makes a
        /// ribbon the main one.
        /// </summary>
        public static RibbonControl Ribbon
        {
            get { return (RibbonControl)sRibbon; }
            set
            {
                if (sRibbon == value)
                    return;
                sRibbon = value;
                RaisePropertyChanged(RibbonPropertyName);
            }
        }

        public static ToolTipSettings ToolTipSettings
        {
            get { return sToolTipSettings; }
        }

        public static Theme CurrentTheme
        {
            get { return sCurrentTheme; }
            set
            {
                if (sCurrentTheme == value)
                    return;
                sCurrentTheme = value;
                RaisePropertyChanged(CurrentThemePropertyName);
            }
        }

        /// <summary>
        /// Shows the help of the element under the keyboard focus; a host effect, nothing here.
        /// </summary>
        public static void ProcessHelp()
        {
        }

        private static void RaisePropertyChanged(string propertyName)
        {
            EventHandler<PropertyChangedEventArgs> handler = PropertyChanged;
            if (handler != null)
                handler(null, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Tooltip options of the ribbon.
    /// </summary>
    public class ToolTipSettings
    {
        public ToolTipSettings()
        {
            IsEnabled = true;
            IsHelpEnabled = true;
        }

        public bool IsEnabled { get; set; }

        /// <summary>True when F1 on a tooltip shows help.</summary>
        public bool IsHelpEnabled { get; set; }
    }

    /// <summary>
    /// A ribbon: its tabs, the side it is docked to and its auto-hide state.
    /// </summary>
    [ContentProperty("Tabs")]
    public class RibbonControl : Control
    {
        private readonly ObservableCollection<RibbonTab> mTabs = new ObservableCollection<RibbonTab>();
        private RibbonAutoHideMode mAutoHideMode;

        public RibbonControl()
        {
            Dock = RibbonDock.Top;
        }

        /// <summary>Raised when AutoHideMode changes.</summary>
        public event EventHandler AutoHideModeChanged;

        // Marked so that XamlWriter writes this getter-only collection.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<RibbonTab> Tabs
        {
            get { return mTabs; }
        }

        /// <summary>One of Tabs; not written to the saved ribbon.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RibbonTab ActiveTab { get; set; }

        public RibbonDock Dock { get; set; }

        /// <summary>Vertical when docked left or right, horizontal otherwise.</summary>
        public Orientation RibbonOrientation
        {
            get { return Dock == RibbonDock.Left || Dock == RibbonDock.Right ? Orientation.Vertical : Orientation.Horizontal; }
        }

        public RibbonAutoHideMode AutoHideMode
        {
            get { return mAutoHideMode; }
            set
            {
                if (mAutoHideMode == value)
                    return;
                mAutoHideMode = value;
                EventHandler handler = AutoHideModeChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public bool IsAutoHideEnabledInVerticalOrientation { get; set; }

        /// <summary>Auto-hide mode the user chose for the horizontal orientation.</summary>
        public RibbonAutoHideMode UserHorizontalAutoHideMode { get; set; }

        /// <summary>Auto-hide mode the user chose for the vertical orientation.</summary>
        public RibbonAutoHideMode UserVerticalAutoHideMode { get; set; }

        /// <summary>True while a panel of this ribbon is being dragged.</summary>
        public bool IsDragging { get; protected set; }

        /// <summary>The window or control hosting this ribbon; not written to the saved ribbon.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRibbonControlHostWindow HostWindow { get; set; }
    }

    /// <summary>
    /// A ribbon tab and its panels.
    /// </summary>
    [ContentProperty("Panels")]
    public class RibbonTab
    {
        private readonly ObservableCollection<RibbonPanel> mPanels = new ObservableCollection<RibbonPanel>();

        /// <summary>Unique identifier of the tab.</summary>
        public string UID { get; set; }

        // Marked so that XamlWriter writes this getter-only collection.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<RibbonPanel> Panels
        {
            get { return mPanels; }
        }
    }

    /// <summary>
    /// A panel of a ribbon tab, showing the content of its source.
    /// </summary>
    [ContentProperty("Source")]
    public class RibbonPanel
    {
        public RibbonPanel()
        {
            IsVisible = true;
        }

        public RibbonPanelSource Source { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>True while the panel floats outside the ribbon; not saved with the ribbon.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFloating { get; set; }
    }

    /// <summary>
    /// Content of a ribbon panel.
    /// </summary>
    public class RibbonPanelSource
    {
    }

    /// <summary>
    /// An item of a ribbon panel.
    /// </summary>
    public class RibbonItem
    {
    }

    /// <summary>
    /// A break item inside a ribbon panel.
    /// </summary>
    public class RibbonPanelBreak : RibbonItem
    {
    }

    /// <summary>
    /// Tooltip of a ribbon or menu item.
    /// </summary>
    public class RibbonToolTip
    {
        /// <summary>Keyboard shortcut shown in the tooltip.</summary>
        public string Shortcut { get; set; }
    }
}
