// Stand-in for the host's API, written from this project's calls.
using System;
using System.Windows;

namespace Autodesk.Internal.Windows
{
    public enum RibbonAutoHideMode
    {
        None,
        Never,
        AutoHideOff
    }

    public enum RibbonDock
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Host of a ribbon; the ribbon follows the host's moves and size changes.
    /// </summary>
    public interface IRibbonControlHostWindow
    {
        event EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;
        event EventHandler Moved;
    }

    public class RibbonHostWindowSizeEventArgs : EventArgs
    {
        public RibbonHostWindowSizeEventArgs(Size size)
        {
        }
    }

    /// <summary>
    /// Window showing a floating ribbon panel. Dispose releases its content.
    /// </summary>
    public class RibbonPanelFrame : Window, IDisposable
    {
        public void Dispose()
        {
            Content = null;
        }
    }

    /// <summary>
    /// A UI color theme.
    /// </summary>
    public class Theme
    {
        private readonly RibbonTheme mRibbon = new RibbonTheme();

        internal Theme()
        {
        }

        /// <summary>The theme's ribbon styles.</summary>
        public RibbonTheme Ribbon
        {
            get { return mRibbon; }
        }
    }

    /// <summary>
    /// The available themes.
    /// </summary>
    public static class Themes
    {
        private static readonly Theme sLight = new Theme();
        private static readonly Theme sDark = new Theme();

        public static Theme Light
        {
            get { return sLight; }
        }

        public static Theme Dark
        {
            get { return sDark; }
        }
    }

    /// <summary>
    /// Ribbon styles of a theme.
    /// </summary>
    public class RibbonTheme
    {
        private readonly RibbonItemStyle mItemStyle = new RibbonItemStyle();

        internal RibbonTheme()
        {
        }

        public RibbonItemStyle ItemStyle
        {
            get { return mItemStyle; }
        }
    }

    /// <summary>
    /// Item style of a theme. ItemStylePropertiesProperty is the attached property through
    /// which an element takes a theme's item style.
    /// </summary>
    public class RibbonItemStyle
    {
        public static readonly DependencyProperty ItemStylePropertiesProperty =
            DependencyProperty.RegisterAttached("ItemStyleProperties", typeof(RibbonItemStyleProperties), typeof(RibbonItemStyle),
                new PropertyMetadata(null));

        private readonly RibbonItemStyleProperties mItemStyleProperties = new RibbonItemStyleProperties();

        internal RibbonItemStyle()
        {
        }

        public RibbonItemStyleProperties ItemStyleProperties
        {
            get { return mItemStyleProperties; }
        }
    }

    /// <summary>
    /// Item style values of one theme.
    /// </summary>
    public sealed class RibbonItemStyleProperties
    {
        internal RibbonItemStyleProperties()
        {
        }
    }
}
