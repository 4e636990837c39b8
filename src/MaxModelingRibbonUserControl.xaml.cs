namespace MaxWpfContent
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using Autodesk.Internal.Windows;
    using CSharpUtilities;
    using ManagedServices;
    using UiViewModels.Actions.DockStates;
    using Autodesk.Windows;
    using WPFCustomControls;

    public partial class MaxModelingRibbonUserControl : System.Windows.Controls.UserControl, IRibbonControlHostWindow
    {
        // Default place holder names
        public static readonly string InternalRibbonCategoryName = "Ribbon Tools";
        public static readonly string InternalActionsCategoryName = "Ribbon Tools - Internal";
        private const string QuickAccessToolBarLocationPropertyName = "QuickAccessToolBarLocation";
        private MaxRibbonControl mRibbonControl;
        private const string ToolkitCurrentAutoHideModePropertyName = "CurrentAutoHideMode";

        // Usually we set the MaxWidth state the same way as our height state.
        // That is, we set the MaxWidth to a small fixed value when the tool pallete
        // is collapsed, and to Infinity when it's expanded.  But we can't do that here
        // because our current architecture sets the MaxWidth right after we
        // initialize the RibbonControl.  For some reason Ribbon.Initialize
        // resets the Parent.MaxWidth (but not Parent.MaxHeight), so we can't set
        // Parent.MaxWidth until after Initialize
        private double mLastMaximizedWidth = 222;
        private Point mLastScreenPosition = new Point(0, 0);

        /// <summary>
        /// Construction order matters: the ribbon is read and installed before the load handlers
        /// are hooked and before the orientation flags get their horizontal default.
        /// </summary>
        public MaxModelingRibbonUserControl()
        {
            MeasureResult = Size.Empty;

            RecoveringFromLoadError = false;

            InitializeComponent();
            InitializeRibbon();

            Loaded += HandleLoaded;
            Unloaded += HandleUnloaded;

            IsHorizontal = true;
            IsVertical = false;
            IsFloating = false;

            SizeChanged += RaiseHostSizeChanged;
            SizeChanged += HandleSizeChanged;
        }

        protected double LastMaximizedWidth
        {
            get { return mLastMaximizedWidth; }
            set { mLastMaximizedWidth = value; }
        }

        /// <summary>
        /// Updates the orientation flags from the dock mode. Sizing is adjusted only when a flag
        /// actually changes, and the ribbon's own dock is set last.
        /// </summary>
        public void SetRibbonDock(Dock dockMode)
        {
            bool wasHorizontal = IsHorizontal;
            bool wasVertical = IsVertical;
            bool wasFloating = IsFloating;
            IsHorizontal = (dockMode == Dock.Bottom || dockMode == Dock.Top);
            IsVertical = (dockMode == Dock.Left || dockMode == Dock.Right);
            IsFloating = (dockMode == Dock.Float);

            // With no ribbon loaded, only the flags are updated; the flags are kept so the ribbon
            // can use them once it exists.
            if (null == mRibbonControl)
            {
                return;
            }

            // A floating host has no edge of its own, so the orientation is taken from the
            // ribbon's previous dock. For example, a ribbon docked Left that floats stays
            // vertical.
            if (IsFloating)
            {
                IsHorizontal = (mRibbonControl.Dock == RibbonDock.Top || mRibbonControl.Dock == RibbonDock.Bottom);
                IsVertical = !IsHorizontal;
            }

            if ((wasFloating != IsFloating) || (wasHorizontal != IsHorizontal) || (wasVertical != IsVertical))
            {
                AdjustSizeForAutoHideMode();
            }

            // Dock.Float leaves the ribbon's dock unchanged, which keeps the orientation read
            // above valid.
            switch (dockMode)
            {
                case Dock.Right:
                    mRibbonControl.Dock = RibbonDock.Right;
                    break;
                case Dock.Left:
                    mRibbonControl.Dock = RibbonDock.Left;
                    break;
                case Dock.Top:
                    mRibbonControl.Dock = RibbonDock.Top;
                    break;
                case Dock.Bottom:
                    mRibbonControl.Dock = RibbonDock.Bottom;
                    break;
                default:
                    break;
            }
        }

        protected bool IsHorizontal { get; set; }

        protected bool IsVertical { get; set; }

        public bool IsFloating { get; set; }

        public void ReloadRibbon()
        {
            ClearRibbonReferences();
            InitializeRibbon();
        }

        /// <summary>
        /// On first run the per-user layout file does not exist yet, so the default layout is
        /// copied in as a writable file before it is read.
        /// </summary>
        public void InitializeRibbon()
        {
            if (!File.Exists(GetRibbonConfigFullPath()))
            {
                FileUtilities.CopyAndMakeWriteable(GetDefaultRibbonConfigFullPath(), GetRibbonConfigFullPath());
            }

            InitializeRibbon(GetRibbonConfigFullPath());
        }

        /// <summary>
        /// Loads the ribbon from the given path. A missing file is not an error: the Content is
        /// still reset, to null on first load or to the existing ribbon on reload.
        /// </summary>
        public void InitializeRibbon(string aPath)
        {
            try
            {
                if (File.Exists(aPath))
                {
                    mRibbonControl = null;

                    // Macro entry compiles are held off while the XAML is read and always
                    // re-enabled afterwards, even when parsing throws.
                    MaxscriptSDK.DisableMacroEntryCompiles();
                    try
                    {
                        mRibbonControl = WPFCustomControls.XamlBuilder.ReadXamlFile(aPath) as MaxRibbonControl;
                    }
                    finally
                    {
                        MaxscriptSDK.EnableMacroEntryCompiles();
                        MaxscriptSDK.CompileUsedMacroEntries();
                    }
                    // If the file does not yield a MaxRibbonControl, this throws and falls into
                    // the recovery path below.
                    mRibbonControl.HostWindow = this;
                    mRibbonControl.HostUserControl = this;
                    LocalInitialize();
                }
            }
            catch (Exception)
            {
                // The flag stops a failure during ResetRibbon, which calls back into this method,
                // from prompting again or recursing without end.
                if (!RecoveringFromLoadError)
                {
                    RecoveringFromLoadError = true;
                    // In quiet mode there is no user to ask, so the reset happens without a
                    // prompt.
                    bool autoRecover = AppSDK.IsQuietMode();
                    if (!autoRecover)
                    {
                        autoRecover = MessageBoxResult.Yes ==
                            MessageBox.Show(MaxWpfContentResources.Resources["ErrorLoadingRibbonResetToDefaultsMessage"].ToString(),
                                MaxWpfContentResources.Resources["ErrorLoadingRibbonResetToDefaultsTitle"].ToString(), MessageBoxButton.YesNo,
                                MessageBoxImage.Error);
                    }

                    if (autoRecover)
                    {
                        // The broken file is kept beside the original with an ".error" suffix,
                        // overwriting any earlier copy, before it is deleted and replaced.
                        File.Copy(GetRibbonConfigFullPath(), GetRibbonConfigFullPath() + ".error", true);
                        ResetRibbon();
                    }
                }
            }
            finally
            {
                // Content is always reassigned, which may be null if loading failed and no reset
                // was made.
                Content = mRibbonControl;
                RecoveringFromLoadError = false;
            }
        }

        private bool RecoveringFromLoadError { get; set; }

        /// <summary>
        /// Detaches the ribbon from this host and drops every subscriber to Moved and
        /// HostSizeChanged. Nothing is cleared when no ribbon is loaded.
        /// </summary>
        protected virtual void ClearRibbonReferences()
        {
            if (null != mRibbonControl)
            {
                mRibbonControl.HostWindow = null;
                mRibbonControl.HostUserControl = null;
                Moved = null;
                HostSizeChanged = null;
            }
        }

        public void ResetRibbon()
        {
            ResetRibbonConfigurationFile();
            ReloadRibbon();
        }

        /// <summary>
        /// Deleting the file makes the next InitializeRibbon copy the default layout back in.
        /// </summary>
        public static void ResetRibbonConfigurationFile()
        {
            File.Delete(GetRibbonConfigFullPath());
        }

        public static string GetRibbonConfigFullPath()
        {
            string fileName = "MaxManaged.xaml";

            return Path.Combine(PathSDK.GetUiWritePath(), fileName);
        }

        public static string GetDefaultRibbonConfigFullPath()
        {
            return Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.eUiLibrary),
                MaxRibbonControl.DefaultModelingRibbonFilename);
        }

        /// <summary>
        /// The layout is saved before the host references are cleared, because saving goes through
        /// mRibbonControl.
        /// </summary>
        private void HandleUnloaded(object sender, EventArgs e)
        {
            if (null != mRibbonControl)
            {
                if (mRibbonControl.SaveOnUnload)
                {
                    SaveConfiguration();
                }

                ClearRibbonReferences();
            }

            // Handle the PreAppThemeChanged events
            PreAppThemeChange.NotificationRaised -= PreAppThemeChange_NotificationRaised;
            // The listeners are created in HandleLoaded, so this assumes each Unloaded follows a
            // Loaded.
            PreAppThemeChange.Dispose();
            PreAppThemeChange = null;
            AppThemeChange.NotificationRaised -= AppThemeChange_NotificationRaised;
            AppThemeChange.Dispose();
            AppThemeChange = null;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (null != mRibbonControl)
            {
                // Host references are set again on every load because HandleUnloaded clears them.
                mRibbonControl.HostWindow = this;              // assigning this here does not work after OnDetachedFromScene is called followed by OnAttachedToScene
                mRibbonControl.HostUserControl = this;
            }

            // Handle the PreAppThemeChanged events
            PreAppThemeChange =
                new MaxNotificationListener(MaxNotificationCodes.PreAppThemeChanged);
            PreAppThemeChange.NotificationRaised += PreAppThemeChange_NotificationRaised;
            AppThemeChange =
                new MaxNotificationListener(MaxNotificationCodes.AppThemeChanged);
            AppThemeChange.NotificationRaised += AppThemeChange_NotificationRaised;
        }

        private void PreAppThemeChange_NotificationRaised(object sender, ManagedServices.MaxNotificationEventArgs e)
        {
        }

        private void AppThemeChange_NotificationRaised(object sender, ManagedServices.MaxNotificationEventArgs e)
        {
        }

        private MaxNotificationListener PreAppThemeChange { get; set; }
        private MaxNotificationListener AppThemeChange { get; set; }

        public void SaveConfiguration()
        {
            mRibbonControl.Save(GetRibbonConfigFullPath());
        }

        private void RaiseHostSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RaiseHostSizeChanged();
        }

        protected Size MeasureResult { get; set; }

        /// <summary>
        /// Render will get called when the user is resizing the ribbon, so we need to
        /// recalculate the parent window position each time.  Unfortunately, there's no
        /// event for the case when the user drags the floating ribbon around, so we must
        /// also recalculate the position for the RibbonControl.Moved event below.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Moved is raised only when the screen position has changed since the last render, not
            // on every render.
            var position = PointToScreen(new Point(0, 0));

            if (position != mLastScreenPosition)
            {
                mLastScreenPosition = position;
                RaiseHostMoved();
            }

            if (null != RibbonControlReference)
            {
                // Each render refreshes command states and action item buttons.
                CommandManager.InvalidateRequerySuggested();
                RibbonControlReference.RaiseActionItemButtonRefreshEvent();
            }
            base.OnRender(drawingContext);
        }

        internal MaxRibbonControl RibbonControlReference
        {
            get { return mRibbonControl; }
        }

        /// <summary>
        /// Enables auto-hide in vertical orientation and applies the current auto-hide sizing.
        /// RibbonControlReference must be non-null here.
        /// </summary>
        protected virtual void LocalInitialize()
        {
            RibbonControlReference.IsAutoHideEnabledInVerticalOrientation = true;
            RibbonControlReference.AutoHideModeChanged += HandleAutoHideModeChanged;

            AdjustSizeForAutoHideMode();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The axis the ribbon stretches along is left unbounded. For a vertical ribbon that
            // can auto-hide, this also applies to the width.
            if (IsVertical)
            {
                if (null == RibbonControlReference ||
                    RibbonControlReference.AutoHideMode != RibbonAutoHideMode.Never)
                {
                    constraint.Width = Double.PositiveInfinity;
                }
            }
            else
            {
                constraint.Height = Double.PositiveInfinity;
            }

            var userSize = base.MeasureOverride(constraint);

            // The Max ribbon in standalone mode does not allow enabling control visibility;
            // it stays visible at all times, but when there is not visible ribbon controls,
            // userSize equals 0 and should not be used as measure result or else it clamps
            // TB's VP to a tiny sliver.

            bool hasVisibleRibbons = true;

            // Only perform this check if we have a ribbon control reference
            if ((null != RibbonControlReference) && (null != RibbonControlReference.ActiveTab))
            {
                // With an active tab, the ribbon counts as visible only if some panel is shown and
                // docked; floating panels do not count.
                hasVisibleRibbons = false;

                // Check if any of our RibbonPanels are visible
                foreach (RibbonPanel panel in RibbonControlReference.ActiveTab.Panels)
                {
                    if (panel.IsVisible && !panel.IsFloating)
                    {
                        hasVisibleRibbons = true;
                        break;
                    }
                }
            }

            // When nothing is visible, the previous MeasureResult is kept, which starts out as
            // Size.Empty.
            if (hasVisibleRibbons)
            {
                MeasureResult = userSize;
            }

            return MeasureResult;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (IsHorizontal)
            {
                var result = base.ArrangeOverride(arrangeBounds);

                // Use the height value saved during the MeasureOverride pass; during the
                // Arrange pass, RibbonControlReference.ActualHeight can be 0.
                result.Height = MeasureResult.Height;

                return result;
            }
            else
            {
                var result = base.ArrangeOverride(arrangeBounds);

                if (null == RibbonControlReference ||
                    RibbonControlReference.AutoHideMode != RibbonAutoHideMode.Never)
                {
                    // In vertical orientation, and an auto-hideable mode, we want to use our
                    // previously saved width.
                    result.Width = MeasureResult.Width;
                }

                return result;
            }
        }

        /// <summary>
        /// Horizontal hosts lock their height to the current height. Vertical hosts either remember
        /// the width (Never mode, docked) or lock it (auto-hide).
        /// </summary>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsHorizontal)
            {
                MaxHeight = ActualHeight;
                MinHeight = ActualHeight;

                // Setting the minimum and max of width to zero and infinity
                // in order to hide the resize bar on the parent UserControl.
                MinWidth = 0;
                MaxWidth = Double.PositiveInfinity;
            }
            else
            {
                if (null != RibbonControlReference &&
                    RibbonControlReference.AutoHideMode == RibbonAutoHideMode.Never)
                {
                    // Use a non-zero actual width if we're not floating
                    if (!IsFloating)
                    {
                        // This is the width restored by AdjustSizeForAutoHideMode when switching
                        // back to Never mode.
                        LastMaximizedWidth = ActualWidth;
                    }
                }
                else
                {
                    MinWidth = ActualWidth;
                    MaxWidth = ActualWidth;
                }
                MinHeight = 0;
                MaxHeight = Double.PositiveInfinity;
            }
        }

        private void HandleAutoHideModeChanged(object sender, EventArgs e)
        {
            AdjustSizeForAutoHideMode();
        }

        /// <summary>
        /// Only vertical orientation is handled. In Never mode the width becomes free again and is
        /// restored to the last remembered width, 222 by default.
        /// </summary>
        private void AdjustSizeForAutoHideMode()
        {
            if (IsVertical)
            {
                if (null != RibbonControlReference && RibbonControlReference.AutoHideMode == RibbonAutoHideMode.Never)
                {
                    MinWidth = 0;
                    MaxWidth = Double.PositiveInfinity;
                    Width = LastMaximizedWidth;
                }
                MinHeight = 0;
                MaxHeight = Double.PositiveInfinity;
            }   
        }

        /// <summary>
        /// Occurs when the ribbon documents or tooltips have a size-change event. You can 
        /// use this event to center user interface elements in the ribbon. 
        /// </summary>
        public event EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;

        public void RaiseHostSizeChanged()
        {
            RibbonHostWindowSizeEventArgs args = new RibbonHostWindowSizeEventArgs(new Size(ActualWidth, ActualHeight));
            OnHostSizeChanged(args);
        }

        protected virtual void OnHostSizeChanged(RibbonHostWindowSizeEventArgs args)
        {
            // Call is used so that raising the event with no subscribers (after
            // ClearRibbonReferences) is allowed.
            HostSizeChanged.Call( this, args);
        }

        public event EventHandler Moved;

        public void RaiseHostMoved()
        {
            OnHostMoved(EventArgs.Empty);
        }

        protected virtual void OnHostMoved(EventArgs args)
        {
            Moved.Call(this, args);
        }

    }
}
