// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CoreManagedUiControls.MaxControls.ViewportTabs
{
    /// <summary>
    /// Vertical strip of viewport layout tabs. Its properties are bound to the
    /// UiViewModels.ViewportTabs.Viewports view model.
    /// </summary>
    public class ViewportTabsControlVerticalMono : UserControl
    {
        public static readonly DependencyProperty ViewsProperty =
            DependencyProperty.Register("Views", typeof(IEnumerable), typeof(ViewportTabsControlVerticalMono),
                new PropertyMetadata(null, HandleViewsChanged));

        public static readonly DependencyProperty CanCreateMoreViewsProperty =
            DependencyProperty.Register("CanCreateMoreViews", typeof(bool), typeof(ViewportTabsControlVerticalMono));

        public static readonly DependencyProperty IsInAddingProperty =
            DependencyProperty.Register("IsInAdding", typeof(bool), typeof(ViewportTabsControlVerticalMono),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsEditingPresetsProperty =
            DependencyProperty.Register("IsEditingPresets", typeof(bool), typeof(ViewportTabsControlVerticalMono),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CreateCommandProperty =
            DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(ViewportTabsControlVerticalMono));

        public static readonly DependencyProperty PresetsProperty =
            DependencyProperty.Register("Presets", typeof(IEnumerable), typeof(ViewportTabsControlVerticalMono));

        public static readonly DependencyProperty ContainingWindowHandleProperty =
            DependencyProperty.Register("ContainingWindowHandle", typeof(IntPtr), typeof(ViewportTabsControlVerticalMono),
                new PropertyMetadata(IntPtr.Zero));

        private readonly ItemsControl mTabs = new ItemsControl();

        public ViewportTabsControlVerticalMono()
        {
            Content = mTabs;
        }

        private static void HandleViewsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ViewportTabsControlVerticalMono)d).mTabs.ItemsSource = (IEnumerable)e.NewValue;
        }
    }
}
