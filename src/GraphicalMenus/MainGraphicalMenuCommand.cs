/*
 * Builds and maintains a dockable menu toolbar whose tabs, panels and items mirror the host's
 * native main menu, and keeps the toolbar's layout in an XML settings file beside the menu file. A
 * private singleton constructor subscribes to host notifications: menu updates and workspace
 * switches rebuild the view model through FinishCreatingMenu and reload settings, while menu saves
 * and shutdown write settings back. Building walks the native menu recursively through a
 * MenuUpdater, turning top-level items into tabs, submenus into panels and leaf entries into items
 * whose actions and icons are resolved from the host. Until the action overlay post-process
 * finishes, building is postponed and saves are remembered in DelayedSaveFilepath, then replayed
 * by ContinueAfterPostProcessIsComplete. Keyboard focus, the Alt key and browse mode switch the
 * host's accelerators and mouse capture so the menu and the host do not handle the same
 * keystrokes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Autodesk.Windows;
using ActionContainer = UiViewModels.ActionContainer;
using CSharpUtilities;
using ManagedServices;
using MaxIcon = ManagedServices.MaxIcon;
using CoreManagedUiControls.MaxControls.Toolbar;
using WPFCustomControls;
using UiViewModels.Actions;
using UiViewModels.Actions.DockStates;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// Dockable adapter whose content is a single MaxToolbar held in MainToolbarControl; every
    /// handler checks that property for null because notifications can arrive before
    /// CreateDockableContent has run.
    /// </summary>
    public class MainGraphicalMenuCommand : CuiDockableContentAdapter
    {
        /// <summary>
        /// The visible action and category text come from localized resources, so they change with
        /// the UI language, unlike the Internal* values below, which stay fixed.
        /// </summary>
        public override string ActionText { get { return MaxWpfContentResources.Resources["MainGraphicalMenuCommandActionText"].ToString(); } }
        public override string Category { get { return MaxWpfContentResources.Resources["MainGraphicalMenuCommandCategoryText"].ToString(); } }

        /// <summary>
        /// Fixed, non-localized identifiers for the action, independent of the display language;
        /// the internal category is the shared UserInterfaceCategory constant.
        /// </summary>
        public override string InternalActionText { get { return "Main Graphical Menu"; } }
        public override string InternalCategory { get { return UserInterfaceCategory; } }

        /// <summary>   Name of the user interface category.</summary>
        public static readonly string UserInterfaceCategory = "3ds Max User Interface";

        /// <summary>
        /// Suffix appended to a menu file's full name to form its settings file, so "A.mnux" pairs
        /// with "A.mnux.config".
        /// </summary>
        private static readonly string ConfigurationExtension = ".config";
        /// <summary>
        /// Shipped defaults, read from the UI directory and copied into place when the user's file
        /// does not exist yet.
        /// </summary>
        private static readonly string DefaultConfigFilename = "DefaultUI.mnux" + ConfigurationExtension;
        /// <summary>
        /// Per-user settings file in the writable UI path; it is the fallback for loading and the
        /// target for saving at shutdown.
        /// </summary>
        private static readonly string UserConfigFilename = "MaxStartUI.mnux" + ConfigurationExtension;

        /// <summary>
        /// Created when the class is first used; the constructor's notification subscriptions
        /// therefore exist once, for this one instance.
        /// </summary>
        private static readonly MainGraphicalMenuCommand sInstance = new MainGraphicalMenuCommand();

        /// <summary>
        /// Nesting depth of workspace switches: raised on each pre-switch notification, lowered on
        /// each post-switch one, and menu building is skipped while it is above zero.
        /// </summary>
        private int _workSpaceChangeLevel;

        /// <summary>
        /// Private so only sInstance exists; it registers one listener per host notification and
        /// wires each to its handler.
        /// </summary>
        private MainGraphicalMenuCommand()
        {
            // The listeners are locals; only their event subscriptions to this instance's handlers
            // are kept here.
            var deactivateListener = new MaxNotificationListener(MaxNotificationCodes.MaxDeactivated);
            var shutdownListener = new MaxNotificationListener(MaxNotificationCodes.MaxShutdown);
            var menusUpdatedListener = new MaxNotificationListener(MaxNotificationCodes.MenusUpdated);
            var menusSavedListener = new MaxNotificationListener(MaxNotificationCodes.PostMenusSaved);
            var altHitListener = new MaxNotificationListener(MaxInternalNotificationCodes.AltKeyUp);
            var postWorkspaceChanged = new MaxNotificationListener(MaxNotificationCodes.PostWorkspaceChanged);
            var preWorkspaceChanged = new MaxNotificationListener(MaxNotificationCodes.PreWorkspaceChanged);

            deactivateListener.NotificationRaised += HandleMaxDeactivated;
            shutdownListener.NotificationRaised += HandleMaxShutdown;
            menusUpdatedListener.NotificationRaised += HandleMenuUpdated;
            menusSavedListener.NotificationRaised += HandleMenusSaved;
            altHitListener.NotificationRaised += HandleAltKeyHit;
            postWorkspaceChanged.NotificationRaised += OnPostWorkspaceChanged;
            preWorkspaceChanged.NotificationRaised += OnPreWorkspaceChanged;
        }

        /// <summary>
        /// Only the outermost pre-switch starts the builder's switch mode, so nested switches
        /// produce one Begin/End pair; for example pre, pre calls BeginWorkspaceSwitch once and
        /// leaves the level at 2.
        /// </summary>
        private void OnPreWorkspaceChanged(object sender, MaxNotificationEventArgs e)
        {
            //Disable post process overlay from running post process when the menu is not visible
            //This helps to prevent a potential crash when the menu might have changed between scene modes. 
            if (_workSpaceChangeLevel == 0)
                GraphicalMenuBuilder.BeginWorkspaceSwitch();
            // Incremented after the zero check so the first switch sees level 0 and calls
            // BeginWorkspaceSwitch.
            _workSpaceChangeLevel++;
        }

        /// <summary>
        /// Counterpart of OnPreWorkspaceChanged; the decrement comes first so the outermost
        /// post-switch sees zero. For pre, pre, post, post the first post leaves 1 and does
        /// nothing, the second reaches 0, rebuilds if visible, then ends the switch.
        /// </summary>
        private void OnPostWorkspaceChanged(object sender, MaxNotificationEventArgs e)
        {
            // Must precede the checks below, otherwise FinishCreatingMenu would still see a
            // positive level and skip building.
            _workSpaceChangeLevel--;
            // The menu is rebuilt and its layout reloaded only when the last nested switch ends
            // and the bar is showing. The switch ends with the last nested one either way.
            if (_workSpaceChangeLevel == 0 && MainToolbarControl != null && MainToolbarControl.IsVisible)
            {
                // The overlay post-process is forced to finish before rebuilding, so the menu is
                // not built from an incomplete action set.
                if (!ProcessActionsOverlay.Instance.IsPostProcessComplete)
                    ProcessActionsOverlay.Instance.PostActionsOverlay();

                // Runs with the level already at zero, so it is not skipped by
                // FinishCreatingMenu's guard.
                FinishCreatingMenu();
                // Prefers the settings file that belongs to the currently loaded menu file, e.g.
                // "X.mnux" loads "X.mnux.config"; if there is no menu file or that settings file
                // is absent, the per-user file is loaded, created from the default first if
                // needed.
                if (MenuManager.Instance != null && !String.IsNullOrEmpty(MenuManager.Instance.MenuFile))
                {
                    // Plain concatenation, matching the name ExtractConfigurationFilepath builds
                    // for the same menu file.
                    string loadConfigFile = MenuManager.Instance.MenuFile + ConfigurationExtension;
                    if (File.Exists(loadConfigFile))
                        LoadMenuSettingsFromXML(loadConfigFile);
                    else
                        LoadMenuSettingsFromXML();
                }
                else
                {
                    LoadMenuSettingsFromXML();
                }
            }
            // Ends the builder's switch mode only when the outermost switch ends, whether or not
            // the menu was rebuilt.
            if (_workSpaceChangeLevel == 0)
                GraphicalMenuBuilder.EndWorkspaceSwitch();
        }
        
        /// <summary>
        /// Alt toggles keyboard browsing: the first press focuses the toolbar and shows shortcut
        /// keys, the next hides them, leaves browse mode and drops keyboard focus.
        /// </summary>
        private void HandleAltKeyHit(object sender, MaxNotificationEventArgs e)
        {
            if (MainToolbarControl == null)
                return;
            // The view model is assigned only after CreateDynamicMenu has run, so before that the
            // key press is ignored.
            ActionContainer.Toolbar toolbarViewModel = MainToolbarControl.DataContext as ActionContainer.Toolbar;
            if (toolbarViewModel == null)
                return;
            // Hiding path: browse mode is reset and cleared before focus is dropped; losing focus
            // then also runs HandleLostKeyboardFocus, which restores the host's accelerators.
            if (toolbarViewModel.ShowShortcutKeys)
            {
                toolbarViewModel.ShowShortcutKeys = false;
                toolbarViewModel.ResetBrowseMode();
                toolbarViewModel.IsBrowseMode = false;
                Keyboard.ClearFocus();
            }
            else
            {
                // With no tabs there is nothing to browse, so focus is not taken; taking focus
                // triggers HandleGotKeyboardFocus, which disables the host's accelerators.
                if (toolbarViewModel.Tabs.Count > 0)
                {
                    Keyboard.Focus(MainToolbarControl);
                    toolbarViewModel.ShowShortcutKeys = true;
                }
            }
        }

        /// <summary>
        /// At shutdown settings always go to the per-user file; SaveMenuSettingsToXML still skips
        /// writing if the bar is hidden or the host is in quiet mode.
        /// </summary>
        private void HandleMaxShutdown(object sender, MaxNotificationEventArgs e)
        {
            SaveMenuSettingsToXML();
        }

        /// <summary>
        /// Turns the menu file path carried in the notification text into its settings path by
        /// appending ".config" to the full file name, e.g. "menus\\A.mnux" becomes
        /// "menus\\A.mnux.config". Returns null when the notification has no text.
        /// </summary>
        private static string ExtractConfigurationFilepath(MaxNotificationEventArgs e)
        {
            string sourceFilepath = e.TextData;
            // A null text means the notification names no menu file; callers then skip the save or
            // load.
            if(sourceFilepath == null)
                return null;
            string directory = Path.GetDirectoryName(sourceFilepath);
            string filename = Path.GetFileNameWithoutExtension(sourceFilepath);
            string extension = Path.GetExtension(sourceFilepath);
            // The original extension is kept and the suffix added after it, so settings for
            // different menu files with the same base name do not collide.
            return Path.Combine(directory, filename + extension + ConfigurationExtension);
        }

        /// <summary>
        /// After the host saves menus, the toolbar layout is written beside that menu file, so each
        /// menu file keeps its own settings.
        /// </summary>
        private void HandleMenusSaved(object sender, MaxNotificationEventArgs e)
        {
            string configFilepath = ExtractConfigurationFilepath(e);
            if (configFilepath != null)
                SaveMenuSettingsToXML(configFilepath);
        }

        /// <summary>
        /// Rebuilds the view model from the updated native menu, then applies the settings stored
        /// beside the menu file, if the notification names one and that file exists.
        /// </summary>
        private void HandleMenuUpdated(object sender, MaxNotificationEventArgs e)
        {
            // During a workspace switch this does nothing, but the settings load below still runs.
            FinishCreatingMenu();
            string configFilepath = ExtractConfigurationFilepath(e);
            if (configFilepath != null)
                LoadMenuSettingsFromXML(configFilepath);
        }

        /// <summary>
        /// Saving is only meaningful while the toolbar exists and is visible; hidden bars are not
        /// written.
        /// </summary>
        private bool CheckMenusOpen()
        {
            return MainToolbarControl != null && MainToolbarControl.IsVisible;
        }

        /// <summary>
        /// When the host loses activation, any keyboard browsing in the menu is cancelled so it
        /// does not linger when the user returns.
        /// </summary>
        private void HandleMaxDeactivated(object sender, MaxNotificationEventArgs e)
        {
            if (MainToolbarControl == null)
                return;

            ActionContainer.Toolbar toolbarViewModel = MainToolbarControl.DataContext as ActionContainer.Toolbar;
            if (toolbarViewModel == null)
                return;

            // ResetBrowseMode clears browse mode, which makes HandleToolbarVmPropertyChanged
            // release mouse capture and restore accelerators.
            toolbarViewModel.ResetBrowseMode();
        }

        /// <summary>
        /// Backing field for MainToolbarControl; assign through the property so focus handlers move
        /// with the control.
        /// </summary>
        private MaxToolbar mMainToolbarControl;

        public override string ObjectName { get { return "Enhanced Menus"; } }
        public override string WindowTitle { get { return ActionText; } }
        /// <summary>
        /// Offered docking sides; SetContentDockMode still maps top and bottom docking to a
        /// horizontal layout.
        /// </summary>
        public override Dock DockingModes { get { return Dock.Left | Dock.Right; } }
        public override bool IsMainContent { get { return false; } }

        public override System.Type ContentType
        {
            get { return typeof(MaxToolbar); }
        }

        /// <summary>
        /// Picks the toolbar layout from the dock side: Dock.Top or Dock.Bottom gives horizontal,
        /// anything else, such as Dock.Left, gives vertical. Content that is not a MaxToolbar is
        /// ignored.
        /// </summary>
        public override void SetContentDockMode(object dockableContent, Dock dockMode)
        {
            MaxToolbar control = dockableContent as MaxToolbar;
            if (control == null)
                return;

            // Only the dock side that was passed is compared, so a combined flag value falls
            // through to vertical.
            control.Orientation = dockMode == Dock.Top || dockMode == Dock.Bottom ?
                System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
        }
        /// <summary>
        /// Creates the toolbar and makes it current through the property setter, which hooks focus
        /// handlers. If the actions post-process is done the menu is built and settings loaded at
        /// once; otherwise that work waits for PostProcessOnActionsComplete.
        /// </summary>
        public override object CreateDockableContent()
        {
            //The menu itself will adjust itself to the control's size
            MainToolbarControl = new MaxToolbar();
            // Building earlier would resolve actions before the post-process has finished; the
            // deferred path also replays a save that was requested in the meantime.
            if (ProcessActionsOverlay.Instance.IsPostProcessComplete)
            {
                FinishCreatingMenu();
                LoadMenuSettingsFromXML();
            }
            else
                ProcessActionsOverlay.Instance.PostProcessOnActionsComplete += new System.EventHandler<System.EventArgs>(ContinueAfterPostProcessIsComplete);

            // Theme resources are merged so the docked bar uses the current UI colors; floating
            // panels receive the same dictionary in CreateFloatingPanelEventHandler.
            MainToolbarControl.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
            MainToolbarControl.CreateFloatingPanelEvent += CreateFloatingPanelEventHandler;
            return MainToolbarControl;
        }

        /// <summary>
        /// Prepares each panel window torn off the toolbar: it is owned by the host's main window,
        /// registered with the host's window framework and given the theme resources.
        /// </summary>
        void CreateFloatingPanelEventHandler(object sender, CoreManagedUiControls.MaxControls.Toolbar.MaxToolbarFloatEventArgs args)
        {
            if (args.FloatingPanelWindow == null)
                return;

            // Setting the owner to the host's main window handle keeps the floating window above
            // it and tied to its minimize and close behaviour.
            WindowInteropHelper Helper = new WindowInteropHelper(args.FloatingPanelWindow);
            Helper.Owner = AppSDK.GetMaxHWND();

            // Register the window with the max framework
            AppSDK.ConfigureWindowForMax(args.FloatingPanelWindow, true);

            // Add the standard theme resources to the window
            args.FloatingPanelWindow.Resources.MergedDictionaries.Add(
                MaxColorManager.Instance.UiThemeManager.Resources);
        }

        /// <summary>
        /// Runs once when the post-process completes: unsubscribes, builds the menu, loads the
        /// per-user settings and then performs a save that was postponed while the post-process
        /// ran.
        /// </summary>
        void ContinueAfterPostProcessIsComplete(object sender, EventArgs e)
        {
            // Removed first so a later completion event cannot build the menu a second time.
            ProcessActionsOverlay.Instance.PostProcessOnActionsComplete -= ContinueAfterPostProcessIsComplete;
            FinishCreatingMenu();
            LoadMenuSettingsFromXML();
            // Only the last postponed path is kept; it is cleared after use so the save is not
            // repeated.
            if (!String.IsNullOrEmpty(DelayedSaveFilepath))
            {
                SaveMenuSettingsToXML(DelayedSaveFilepath);
                DelayedSaveFilepath = null;
            }
        }

        /// <summary>
        /// Rebuilds the view model and refreshes tooltips; the order matters because tooltip
        /// shortcuts are written to entries of the dictionary just fetched.
        /// </summary>
        private void FinishCreatingMenu()
        {
            if (_workSpaceChangeLevel > 0)
                return;//Don't build a menu if we are still switching workspaces
            // CreateDynamicMenu itself returns without changes when the control, the menu manager
            // or the main menu is missing.
            CreateDynamicMenu();
            if (MainToolbarControl != null)
            {
                // The dictionary is rebuilt first and then given to the control, so shortcuts
                // below land on the tooltips the control displays.
                GraphicalMenuBuilder.UpdateToolTipDictionary();
                MainToolbarControl.ToolTipDictionary = GraphicalMenuBuilder.ToolTipDictionary;
                SetTooltipShortcutValues();
            }
        }

        /// <summary>
        /// Set tooltip shortcut values
        /// </summary>
        private void SetTooltipShortcutValues()
        {
            foreach (MaxCuiCommand maxAction in GetAllCuiCommands())
            {
                SetToolTipShortcut(maxAction);
            }
        }

        /// <summary>
        /// Lazily walks every item of every panel of every tab in the docked toolbar; yields
        /// nothing when there is no toolbar. Floating panels are not included.
        /// </summary>
        private IEnumerable<ActionContainer.ToolbarItem> GetAllItems()
        {
            if (MainToolbarControl != null)
            {
                foreach (ActionContainer.ToolbarTab tab in MainToolbarControl.Tabs)
                {
                    foreach (ActionContainer.ToolbarPanel panel in tab.Panels)
                    {
                        foreach (ActionContainer.ToolbarItem item in panel.Items)
                            yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only items whose action resolved to a host command; design stubs and separators
        /// are skipped.
        /// </summary>
        private IEnumerable<MaxCuiCommand> GetAllCuiCommands()
        {
            foreach (ActionContainer.ToolbarItem item in GetAllItems())
            {
                MaxCuiCommand maxAction = item.Action as MaxCuiCommand;
                if(maxAction != null)
                    yield return maxAction;
            }
        }
        
        /// <summary>
        /// Copies the command's current shortcut text onto its tooltip; entries that are not
        /// RibbonToolTip become null through the cast and are left unchanged.
        /// </summary>
        private void SetToolTipShortcut(MaxCuiCommand maxAction)
        {
            string tooltipKey = maxAction.TooltipKey;
            // The lookup key comes from the command, matching the keys GraphicalMenuBuilder placed
            // in the dictionary.
            RibbonToolTip rtt = MainToolbarControl.ToolTipDictionary[tooltipKey] as RibbonToolTip;
            if (rtt != null)
                rtt.Shortcut = maxAction.ShortcutString;
            return;
        }

        /// <summary>
        /// Current toolbar control. Setting it moves the keyboard focus handlers from the old
        /// control to the new one, so only the active control switches accelerators; assigning the
        /// same instance again does nothing.
        /// </summary>
        public MaxToolbar MainToolbarControl
        {
            get
            {
                return mMainToolbarControl;
            }
            set
            {
                // Don't save the same value unnecessarily
                if (mMainToolbarControl == value)
                {
                    return;
                }

                // Unhook the focus handlers of the prior control
                if (mMainToolbarControl != null)
                {
                    mMainToolbarControl.GotKeyboardFocus -= HandleGotKeyboardFocus;
                    mMainToolbarControl.LostKeyboardFocus -= HandleLostKeyboardFocus;
                }

                mMainToolbarControl = value;

                // Hook the focus handlers of the new control
                if (mMainToolbarControl != null)
                {
                    mMainToolbarControl.GotKeyboardFocus += HandleGotKeyboardFocus;
                    mMainToolbarControl.LostKeyboardFocus += HandleLostKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// When the toolbar loses focus the host's accelerators come back and shortcut key hints
        /// are hidden, undoing HandleGotKeyboardFocus and the Alt toggle.
        /// </summary>
        private void HandleLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            RestoreAppAccelerators();
            if (MainToolbarControl != null)
            {
                ActionContainer.Toolbar toolbar = MainToolbarControl.DataContext as ActionContainer.Toolbar;
                if (toolbar != null)
                {
                    toolbar.ShowShortcutKeys = false;
                }
            }
        }

        /// <summary>
        /// While the toolbar has focus, the host's accelerators are disabled so keystrokes reach
        /// the menu instead.
        /// </summary>
        private void HandleGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            DisableAppAccelarators();
        }

        void RestoreAppAccelerators()
        {
            AppSDK.EnableAccelerators();
        }

        void DisableAppAccelarators()
        {
            AppSDK.DisableAccelerators();
        }

        bool PreviousAcceleratorValue { get; set; }

        /// <summary>
        /// Chains the preconditions for building: a toolbar control, a menu manager and a main menu
        /// must all exist, otherwise the existing view model is left as it is.
        /// </summary>
        private void CreateDynamicMenu()
        {
            if (MainToolbarControl == null)
                return;

            if (MenuManager.Instance == null)
                return;

            Menu mainMenu = MenuManager.Instance.GetMainMenu();
            if (mainMenu == null)
                return;

            AssignViewModel(mainMenu);
        }

        /// <summary>Assigns a view model for the main graphical menu.</summary>
        /// <param name="mainMenu">The main menu.</param>
        private void AssignViewModel(Menu mainMenu)
        {
            // The view model is created only on the first build; later rebuilds update the same
            // instance in place through CreateMenuViewModel.
            ActionContainer.Toolbar toolbarViewModel = MainToolbarControl.DataContext as ActionContainer.Toolbar;
            // Records the first build so bindings and the property-changed handler are attached
            // once, not on every rebuild.
            bool needBindings = false;
            if (toolbarViewModel == null)
            {
                toolbarViewModel = new ActionContainer.Toolbar();
                toolbarViewModel.Tabs = new System.Collections.ObjectModel.ObservableCollection<ActionContainer.ToolbarTab>();
                MainToolbarControl.DataContext = toolbarViewModel;
                needBindings = true;
            }

            CreateMenuViewModel(toolbarViewModel, mainMenu);
            // Bindings are set after the view model is filled, so the control first binds to a
            // populated tab collection.
            if (needBindings)
            {
                Binding binding = new Binding(ActionContainer.Toolbar.TitlePropertyName);
                MainToolbarControl.SetBinding(MaxToolbar.TitleProperty, binding);
                binding = new Binding(ActionContainer.Toolbar.TabsPropertyName);
                MainToolbarControl.SetBinding(MaxToolbar.TabsProperty, binding);
                binding = new Binding(ActionContainer.Toolbar.IsBrowseModePropertyName);
                // One-way so the control's open state follows the view model's browse mode without
                // writing back into it.
                binding.Mode = BindingMode.OneWay;
                MainToolbarControl.SetBinding(MaxToolbar.IsMenuOpenProperty, binding);
                // Subscribed once with the bindings; this handler switches accelerators and mouse
                // capture as browse mode changes.
                toolbarViewModel.PropertyChanged += HandleToolbarVmPropertyChanged;
            }
        }
 
        /// <summary>
        /// Reacts only to browse mode changes. Entering browse mode disables the host's
        /// accelerators, captures the mouse for the toolbar subtree and watches clicks outside it;
        /// leaving reverses each of these steps.
        /// </summary>
        void HandleToolbarVmPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
            ActionContainer.Toolbar toolbarViewModel = (ActionContainer.Toolbar) sender;
            if (MainToolbarControl == null)
                return;
            
            //Since we can't have two acceleratores open at the same time, disable the user's non-menu accelerators
            if (e.PropertyName == ActionContainer.Toolbar.IsBrowseModePropertyName)
            {
                // CaptureMode.SubTree lets the toolbar and its children keep receiving mouse input
                // while clicks elsewhere raise the outside-capture event.
                if (toolbarViewModel.IsBrowseMode)
                    {
                    DisableAppAccelarators();
                    // Capture is taken before the outside-click handler is added, because that
                    // event is raised only for the element holding capture.
                    System.Windows.Input.Mouse.Capture(MainToolbarControl, CaptureMode.SubTree);
                    System.Windows.Input.Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(MainToolbarControl,
                        HandlePreviewMouseDownOutsideCapture);
                    }
                    else
                    {
                    // Restores accelerators and drops capture, and removes the handler so later
                    // clicks are not intercepted.
                    RestoreAppAccelerators();
                    MainToolbarControl.ReleaseMouseCapture();
                    System.Windows.Input.Mouse.RemovePreviewMouseDownOutsideCapturedElementHandler(MainToolbarControl,
                        HandlePreviewMouseDownOutsideCapture);
                }
            }
            
        }

        /// <summary>
        /// Handles a click outside the captured toolbar while browsing: capture is released, browse
        /// mode reset, and the same left or right press is issued again so the clicked target
        /// outside the menu receives it.
        /// </summary>
        private static void HandlePreviewMouseDownOutsideCapture(object sender, MouseButtonEventArgs args)
        {
            MaxToolbar toolbar = (MaxToolbar)sender;
            // Capture is released before the press is re-issued; with capture still held the
            // repeated press would be routed back to the toolbar.
            args.MouseDevice.Captured.ReleaseMouseCapture();
            ActionContainer.Toolbar toolbarViewModel = toolbar.DataContext as ActionContainer.Toolbar;
            if (toolbarViewModel != null)
            {
                toolbarViewModel.ResetBrowseMode();
            }
            // Both buttons are checked separately, so a press with both held re-issues both.
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                ManagedServices.Mouse.SimulateMouseLeftButtonDown();
            }
            if (args.RightButton == MouseButtonState.Pressed)
            {
                ManagedServices.Mouse.SimulateMouseRightButtonDown();
            }
        }

        /// <summary>
        /// Gathers the panels of every floating toolbar so MenuUpdater can take panels already torn
        /// off into account and later propagate changes to them.
        /// </summary>
        private IList<ActionContainer.ToolbarPanel> GetFloatingPanels()
        {
            IList<ActionContainer.ToolbarPanel> floatingPanels = new List<ActionContainer.ToolbarPanel>();
            foreach (MaxFloatingToolbar floatingMenu in MaxFloatingToolbar.FloatingToolbarList)
            {
                foreach (ActionContainer.ToolbarPanel panelVM in floatingMenu.Panels)
                {
                    floatingPanels.Add(panelVM);
                }
            }
            return floatingPanels;
        }

        /// <summary>
        /// Turns each non-null top-level item of the native menu into a tab, then fills it with
        /// panels from the item's submenu. Null items are skipped.
        /// </summary>
        private ActionContainer.Toolbar CreateMenuViewModel(ActionContainer.Toolbar toolbar, Menu mainMenu)
        {
            // One updater spans the whole rebuild and is disposed after the loop, so work it
            // finishes on Dispose covers every tab.
            MenuUpdater updater = new MenuUpdater(GetFloatingPanels());
            int numItems = mainMenu.NumItems;
            for (int i = 0; i < numItems; i++)
            {
                MenuItem menuItem = mainMenu.GetItem(i);
                if (menuItem != null)
                {
                    // Tabs are requested from the updater with the item's native pointer, so a
                    // rebuild can update an existing tab instead of creating it again.
                    ActionContainer.ToolbarTab tab = updater.Add<ActionContainer.ToolbarTab, MaxToolbarTab>(toolbar.Tabs, menuItem.NativePointer);

                    //Set Tab properties
                    tab.Name = menuItem.Title;
                    // Large icon first; then an icon path under the UI theme folder; then the
                    // missing-image placeholder, so every tab ends with an image when one of these
                    // loads.
                    tab.Image = GetImageFromIcon(menuItem.Icon, false);
                    if (tab.Image == null)
                    {
                        // The path is relative and resolved against the current UI theme path, so
                        // the tab icon follows the theme.
                        string iconPath = MenuItemExtensions.GetIconPath(menuItem.NativePointer);
                        if (iconPath != null && iconPath.Length > 0)
                        {
                            BitmapDecoder bitmapDecoder = GraphicalMenuBuilder.CreateBitmapSource(Path.Combine(PathSDK.GetUiThemePath(), iconPath));
                            if (bitmapDecoder != null && bitmapDecoder.Frames != null && bitmapDecoder.Frames.Count > 0)
                                tab.Image = bitmapDecoder.Frames[0];
                        }
                        // Checked again because the path may be empty or its file may not decode
                        // to any frame.
                        if (tab.Image == null)
                            AssignDefaultImage(tab);
                    }
                    // isTopLevel makes separators directly in the tab's submenu become separator
                    // panels rather than item separators.
                    CreatePanelAndItems(updater, tab, menuItem.SubMenu, tab.Name, isTopLevel: true);

                    // A trailing separator panel would only add space at the end of the tab, so it
                    // is removed; e.g. panels [A, sep] become [A].
                    int lastPanelIndex = tab.Panels.Count - 1;
                    if (tab.Panels.Count > 0 && tab.Panels[lastPanelIndex].IsSeparator == true)
                        updater.RemoveAt(tab.Panels, lastPanelIndex);
                }
            }
            // The updater is disposed after all tabs have been processed.
            updater.Dispose();
            
            return toolbar;
        }

        /// <summary>
        /// Assigns the 32-pixel missing-image icon from the UI theme folder; a null tab or an image
        /// that fails to decode leaves the tab unchanged.
        /// </summary>
        private void AssignDefaultImage(ActionContainer.ToolbarTab tab)
        {
            if (tab == null)
                return;
            // Relative path, combined with the theme path the same way as the tab's own icon path.
            string iconPath = "Icons\\MissingImage_32.png";
            if (iconPath != null)
            {
                BitmapDecoder bitmapDecoder = GraphicalMenuBuilder.CreateBitmapSource(Path.Combine(PathSDK.GetUiThemePath(), iconPath));
                if (bitmapDecoder != null && bitmapDecoder.Frames != null && bitmapDecoder.Frames.Count > 0)
                    tab.Image = bitmapDecoder.Frames[0];
            }
        }

        /// <summary>
        /// Recursively turns a native menu into panels of a tab. Leaf items of this menu share one
        /// panel named panelName; each submenu becomes its own panel named after its item. At the
        /// top level, separators split panels instead of sitting between items. Null or empty menus
        /// add nothing.
        /// </summary>
        private static void CreatePanelAndItems(MenuUpdater updater, ActionContainer.ToolbarTab tab, Menu menu, string panelName, bool isTopLevel = false)
        {
            if (menu == null)
                return;

            int numItems = menu.NumItems;
            if (numItems == 0)
                return;

            // The first pass only decides whether this menu needs a panel of its own; a menu
            // holding only submenus creates none and its panels come from the recursion.
            bool anyNonSubmenuItems = false;

            for (int i = 0; i < numItems; i++)
            {
                MenuItem menuItem = menu.GetItem(i);
                // At top level a separator does not count, because it becomes a panel separator;
                // below top level it does, since it would go into this panel.
                if (menuItem != null && menuItem.SubMenu == null && (!menuItem.IsSeparator || !isTopLevel))
                {
                    anyNonSubmenuItems = true;
                    break;
                }
            }

            // Note that we intentionally only create this "inner"
            //  panel if there were non-submenu items in the pulldown.
            //  So the user has to create another (placeholder, sadly)
            //  item to create a new panel without items...
            bool isNew;
            ActionContainer.ToolbarPanel panel = null;
            // Panel properties other than the name are set only when the updater reports a new
            // panel, so values already on a reused panel are not overwritten; the name is
            // refreshed every time.
            if (anyNonSubmenuItems)
            {
                panel = updater.Add<ActionContainer.ToolbarPanel, MaxToolbarPanel>(tab.Panels, menu.NativePointer, out isNew);
                // New panels start in flyout mode.
                if (isNew)
                {
                    panel.IsFlyoutMode = true;
                }
                panel.Name = panelName;
            }
            // The else branch below runs only for leaf items that counted in the first pass, so
            // panel is never null when CreateToolbarItem is called from here.
            for (int i = 0; i < numItems; i++)
            {
                MenuItem menuItem = menu.GetItem(i);
                if (menuItem != null)
                {
                    if (menuItem.SubMenu != null)
                    {
                        // recurse on inner menu
                        CreatePanelAndItems(updater, tab, menuItem.SubMenu, menuItem.Title);
                    }
                    else if (menuItem.IsSeparator && isTopLevel)
                    {
                        // Special case when a top level item context panel separator is declared within a menu item, this is defined by the <...><SEP/><.../> tag.
                        CreateSeparatorBetweenPanels(updater, tab, menuItem);
                    }
                    else
                    {
                        // create the item (can throw special separator in there, too)
                        CreateToolbarItem(updater, panel, menuItem);
                    }
                }
            }

            // At this point we've added every item in this menu to "panel". However, this panel
            // does not get added to tab.Panels until it has non-separator items.
            // So:
            // 1. Remove any trailing separator found at the end (listing ends with separator)
            // 2. Only add "panel" to tab.Panels if it actually is going to have useful
            //    items in it.
            if (panel != null)
            {
                // 1. take out any trailing separator
                if (panel.Items.Count > 0 && panel.Items[panel.Items.Count - 1].IsSeparator == true)
                    updater.RemoveAt(panel.Items, panel.Items.Count - 1);

                // 2. if there are no items, take the panel out of the Panels list so that we
                //  do not show empty panels (they will look REALLY weird!)
                if ((panel.Items.Count == 0) && tab.Panels.Contains(panel) && (panel.IsSeparator == false))
                    updater.Remove(tab.Panels, panel);

                // Runs for every created panel, including one just removed for being empty, so
                // floating copies of it are updated too.
                updater.PropagateChangesToFloatingPanels(panel);
            }
        }

        /// <summary>This function is used to insert a panel type separator between panels.  
        /// This separator tells the system to display the items in separate panels but on the same line.
        /// </summary>
        /// <param name="updater">Menu updater to add a new Panel if one does not exists.</param>
        /// <param name="tab">The tab.</param>
        /// <param name="menuItem">The seperator menuitem.</param>
        private static void CreateSeparatorBetweenPanels(MenuUpdater updater, ActionContainer.ToolbarTab tab, MenuItem menuItem)
        {
            // Adds one separator panel to the tab for a top-level separator item. Non-separators
            // and a null tab are ignored, and a separator directly after another separator panel
            // is dropped, so [A, sep, sep, B] yields one separator.
            if (menuItem.IsSeparator == false)
                return;

            if (tab == null)
                return;

            // Only the last panel is checked, so separators are merged only when adjacent in the
            // tab's panel list.
            if (tab.Panels.Count > 0 && tab.Panels[tab.Panels.Count - 1].IsSeparator == true)
                return; //Consecutive panel separators.  Only put one of them in.

            bool isNew;
            // Keyed by the separator's native pointer; the separator flag and fixed name are set
            // only on creation.
            ActionContainer.ToolbarPanel panel = updater.Add<ActionContainer.ToolbarPanel, MaxToolbarPanel>(tab.Panels, menuItem.NativePointer, out isNew);
            if (isNew)
            {
                panel.IsSeparator = true;
                panel.Name = "separator";
            }
        }

        /// <summary>This function creates a toolbar item for a menu item in the given panel.
        /// It reuses an existing item if found.
        /// </summary>
        /// <param name="updater">Menu updater to add a new item if one does not exists.</param>
        /// <param name="panel">The VM panel to create the item in. </param>
        /// <param name="menuItem">The new item to create in the panel.</param>
        private static void CreateToolbarItem(MenuUpdater updater, ActionContainer.ToolbarPanel panel, MenuItem menuItem)
        {
            // Adds or reuses the item for one native menu item. Separators are skipped at the
            // start of a panel or after another separator. Items with an action get a resolved
            // command, an icon and a title; plain non-separators get a design stub showing their
            // title; every non-separator without an image gets the placeholder.
            if (menuItem == null)
                return;

            // For panel items [A, sep] a further separator is dropped, and a separator in an empty
            // panel is dropped as well.
            if (menuItem.IsSeparator)
            {
                if (panel.Items.Count == 0 || panel.Items[panel.Items.Count - 1].IsSeparator == true)
                    return; //Consecutive panel separators.  Only put one of them in
            }

            // The native pointer identifies the item to the updater, so a rebuild can reuse its
            // existing view model.
            ActionContainer.ToolbarItem item = updater.Add<ActionContainer.ToolbarItem, MaxToolbarItem>(panel.Items, menuItem.NativePointer);

            item.UseCustomTitle = menuItem.UseCustomTitle;
            item.Title = menuItem.Title;
            item.IsSeparator = menuItem.IsSeparator;
            // Owner links the item back to its panel.
            item.Owner = panel;

            // ResolveActionItem uses ActionItem without checking it, so it is only called here
            // after this check.
            if (menuItem.ActionItem != null)
            {
                ResolveActionItem(menuItem, item);
                // An icon path set by the builder takes priority; only when none is set is the
                // icon taken from the host's image list.
                if (!GraphicalMenuBuilder.SetIconPath(item))
                {
                    ExtractMaxIcon(menuItem, item);
                }
                // Without a custom title the item shows the action's description, replacing the
                // menu title assigned above.
                if (menuItem.UseCustomTitle == false)
                {
                    item.Title = menuItem.ActionItem.DescriptionText;
                }
                if (!String.IsNullOrEmpty(menuItem.ActionItem.DescriptionText))
                {
                    item.ToolTip = menuItem.ActionItem.DescriptionText;
                }
            }
            else if(!menuItem.IsSeparator)
            {
                // Items without an action still show their title through a design stub instead of
                // a host command.
                CuiActionDesignStub designAction = new CuiActionDesignStub();
                designAction.ActionText = menuItem.Title;
                item.Action = designAction;
            }
            // Separators never get an image; any other item still without one gets the 16-pixel
            // placeholder.
            if (item.Image == null && !menuItem.IsSeparator)
            {
                SetMissingImageIcon(item);
            }
        }

        /// <summary>
        /// Loads the 16-pixel missing-image icon from the UI directory and freezes it so the bitmap
        /// becomes read-only and can be shared.
        /// </summary>
        internal static void SetMissingImageIcon(ActionContainer.ToolbarItem item)
        {
            // RelativeOrAbsolute accepts the combined path whether the UI directory is rooted or
            // relative.
            Uri missingIconUri = new Uri(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.Ui), "MissingImage_16.png"), UriKind.RelativeOrAbsolute);
            BitmapImage missingImage = new BitmapImage();
            missingImage.BeginInit();
            missingImage.UriSource = missingIconUri;
            missingImage.EndInit();
            missingImage.Freeze();
            item.Image = missingImage;
        }

        /// <summary>
        /// Resolves the item's action to a host command: named macros through the macro resolver,
        /// other items through their action table when they have one. Unresolved actions get a stub
        /// whose text says the action could not be resolved. Expects menuItem.ActionItem to be
        /// non-null.
        /// </summary>
        private static ICuiActionCommand ResolveActionItem(MenuItem menuItem, ActionContainer.ToolbarItem item)
        {
            bool needMacroscriptReEnable = false;
            ICuiActionCommand action = null;

            try
            {
                // Macro compilation is disabled around macro resolution and re-enabled in the
                // finally block, so it is restored even if resolving throws.
                if (menuItem.ActionItem.MacroName != null)
                {
                    needMacroscriptReEnable = true;
                    MaxscriptSDK.DisableMacroEntryCompiles();
                }
                MaxActionItem maxActionItem = null;
                // Without a macro name, only items that belong to an action table can be resolved;
                // any other item yields null and becomes the stub below.
                if (menuItem.ActionItem.MacroName == null)
                {
                    if (menuItem.ActionItem != null && menuItem.ActionItem.HasActionTable == true)
                    {
                        maxActionItem = MaxActionItemResolver.ResolveNativeItem(menuItem.ActionItem.Id, menuItem.ActionItem.TableId);
                    }
                    else
                    {
                        maxActionItem = null;
                    }
                }
                else
                {
                    maxActionItem = MaxActionItemResolver.ResolveMacroItem(menuItem.ActionItem.MacroName, menuItem.ActionItem.MacroCategory);
                }

                // The chosen command or stub is stored on the item and also returned.
                if (maxActionItem != null)
                {
                    action = new MaxCuiCommand(maxActionItem);
                    item.Action = action;
                }
                else
                {
                    // When an item cannot be resolved, the item gets a stub that says so.
                    action = new CuiActionDesignStub()
                    {
                        ActionText =
                            string.Format( 
                                MaxWpfContentResources.Resources["CannotResolveActionWithActionIDTableID"].ToString(),
                                menuItem.ActionItem == null ? MaxWpfContentResources.Resources["unknown"].ToString()
                                      : menuItem.ActionItem.DescriptionText)
                    };
                    item.Action = action;
                }
            }
            finally
            {
                // Only re-enabled when this call disabled it, so the enable and disable calls stay
                // paired.
                if (needMacroscriptReEnable)
                {
                    MaxscriptSDK.EnableMacroEntryCompiles();
                }
            }
            return action;
        }

        /// <summary>
        /// Win32 ImageList_GetIcon creates a new icon handle for the image at index i; flags 0
        /// draws it normally. The caller must release the handle with DestroyIcon.
        /// </summary>
        [DllImport("comctl32.dll", EntryPoint = "ImageList_GetIcon", CharSet = CharSet.Auto)]
        private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, [MarshalAs(UnmanagedType.U4)] int flags);

        /// <summary>
        /// Releases an icon handle created by ImageList_GetIcon.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Converts the host icon into a frozen WPF bitmap for the item. The action's own icon is
        /// preferred over the menu item's; the small image is used, chosen by whether the action is
        /// enabled. Nothing is set when there is no icon or no handle comes back.
        /// </summary>
        private static void ExtractMaxIcon(MenuItem menuItem, ActionContainer.ToolbarItem item)
        {
            // Starts from the menu item's icon; the action's icon replaces it below when present.
            MaxIcon icon = menuItem.Icon;
            var actionItem = menuItem.ActionItem;
            if (actionItem != null)
            {
                MaxIcon actionItemIcon = menuItem.ActionItem.Icon;
                if (actionItemIcon != null)
                    icon = actionItemIcon;
            }
            if (icon != null)
            {
                IntPtr hIcon = new IntPtr(0);
                // A negative index means the icon has no small image, and the item keeps no image.
                int index = icon.GetSmallImageIndex(menuItem.ActionItem.IsEnabled(), System.Drawing.SystemColors.Window);
                IntPtr maxImageList = icon.SmallImageList;
                if (index >= 0)
                {
                    hIcon = ImageList_GetIcon(icon.SmallImageList, index, 0);
                }
                // Stops when no handle was created, so Icon.FromHandle is only given a real
                // handle.
                if (hIcon == IntPtr.Zero)
                    return;

                // The icon is written to a memory stream as an icon file and decoded by
                // BitmapImage, which converts a GDI handle into a WPF image source.
                var managedIcon = System.Drawing.Icon.FromHandle(hIcon);
                MemoryStream iconStream = new MemoryStream();
                managedIcon.Save(iconStream);
                // The handle ImageList_GetIcon made is not owned by managedIcon.
                DestroyIcon(hIcon);
                iconStream.Position = 0;
                BitmapImage bitmapConvert = new BitmapImage();
                bitmapConvert.BeginInit();
                bitmapConvert.StreamSource = iconStream;
                bitmapConvert.EndInit();
                bitmapConvert.Freeze();
                item.Image = bitmapConvert;
                item.HasAssignedIcon = true;
             }
        }

        /// <summary>
        /// Same handle-to-bitmap conversion as ExtractMaxIcon, choosing the small or large image
        /// list; always passes enabled state. Returns null for a null icon or when the chosen list
        /// has no image.
        /// </summary>
        private static ImageSource GetImageFromIcon(MaxIcon icon, bool smallSize)
        {
            ImageSource image = null;
            if (icon != null)
            {
                IntPtr hIcon = new IntPtr(0);
                int index = -1;
                // Tabs pass false, so tab images come from the large image list.
                if (smallSize)
                {
                    index = icon.GetSmallImageIndex(true, System.Drawing.SystemColors.Window);
                    if (index >= 0)
                    {
                        IntPtr maxImageList = icon.SmallImageList;
                        hIcon = ImageList_GetIcon(icon.SmallImageList, index, 0);
                    }
                }
                else
                {
                    index = icon.GetLargeImageIndex(true, System.Drawing.SystemColors.Window);
                    if (index >= 0)
                    {
                        IntPtr maxImageList = icon.LargeImageList;
                        hIcon = ImageList_GetIcon(icon.LargeImageList, index, 0);
                    }
                }
                // Conversion is gated on the index alone; a non-negative index means an icon
                // handle was requested above.
                if (index >= 0)
                {
                    var managedIcon = System.Drawing.Icon.FromHandle(hIcon);
                    MemoryStream iconStream = new MemoryStream();
                    managedIcon.Save(iconStream);
                    DestroyIcon(hIcon);
                    iconStream.Position = 0;
                    BitmapImage bitmapConvert = new BitmapImage();
                    bitmapConvert.BeginInit();
                    bitmapConvert.StreamSource = iconStream;
                    bitmapConvert.EndInit();
                    // Frozen so the image is read-only and can be shared.
                    bitmapConvert.Freeze();
                    image = bitmapConvert;
               }
            }
            return image;
        }

        /// <summary>
        /// Shipped defaults are read from the UI directory.
        /// </summary>
        private static string ConstructFullDefaultConfigFilename()
        {
            return Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.Ui), DefaultConfigFilename);
        }

        /// <summary>
        /// The user's copy lives in the writable UI path, where saves go.
        /// </summary>
        private static string ConstructFullUserConfigFilename()
        {
            return Path.Combine(PathSDK.GetUiWritePath(), UserConfigFilename);
        }

        /// <summary>
        /// Loads the per-user settings, first creating that file as a writable copy of the shipped
        /// default when it does not exist.
        /// </summary>
        private void LoadMenuSettingsFromXML()
        {
            string userConfigFile = ConstructFullUserConfigFilename();
            if (!File.Exists(userConfigFile))
            {
                //If the user config file doesn't exists, we copy the default file and make it read/write.
                FileUtilities.CopyAndMakeWriteable(ConstructFullDefaultConfigFilename(), userConfigFile);
            }
            LoadMenuSettingsFromXML(userConfigFile);
        }

        /// <summary>
        /// Applies a settings file to the docked toolbar and then to floating toolbars. Returns
        /// without effect when there is no toolbar or the file is missing; Load throws on malformed
        /// XML and nothing here catches it.
        /// </summary>
        private void LoadMenuSettingsFromXML(string filePath)
        {
            if (MainToolbarControl == null)
                return;

            if (!File.Exists(filePath))
                return;

            // The whole document is read into memory and handed to both consumers, so the file is
            // parsed once.
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(filePath);

            // The docked toolbar is loaded before the floating ones and is passed to them.
            MainToolbarControl.LoadMenuSettingsFromXML(doc);
            MaxFloatingToolbar.LoadMenuSettingsFromXML(doc, MainToolbarControl);
        }

        /// <summary>
        /// Saves to the per-user file, used at shutdown when no menu file is named.
        /// </summary>
        private void SaveMenuSettingsToXML()
        {
            SaveMenuSettingsToXML(ConstructFullUserConfigFilename());
        }
        
        /// <summary>
        /// Path of a save requested before the post-process finished; a later request overwrites an
        /// earlier one, and ContinueAfterPostProcessIsComplete performs and clears it.
        /// </summary>
        private string DelayedSaveFilepath { get; set; }
        
        /// <summary>
        /// Writes the layout as XML: a root holding the main menu element with ShowIcon and
        /// ShowText, one tab element per tab and one panel element per panel with Name, StripIcon,
        /// StripText and IsFlyoutMode, plus, when present, floating menus with their window
        /// position and panels.
        /// </summary>
        private void SaveMenuSettingsToXML(string filePath)
        {
            // Nothing is written while the bar is hidden or missing, or the host runs in quiet
            // mode.
            if (!CheckMenusOpen() || AppSDK.IsQuietMode())
                return;

            // Before the post-process finishes the view model may not be built yet, so the save is
            // postponed rather than writing an incomplete layout.
            if (!ProcessActionsOverlay.Instance.IsPostProcessComplete)
            {
                DelayedSaveFilepath = filePath;
                return;
            }

            // Tabs are read from the control while the display flags come from its view model;
            // both must exist to write anything.
            ActionContainer.Toolbar toolbarViewModel = MainToolbarControl.DataContext as ActionContainer.Toolbar;
            System.Collections.ObjectModel.ObservableCollection<ActionContainer.ToolbarTab> tabs = MainToolbarControl.Tabs;

            // Either being null means the menu was never built, so no file is written.
            if (tabs == null || toolbarViewModel == null)
                return;

            // Attribute names reuse the view model's property names, the same names the loader
            // reads back.
            XElement mainMenu = new XElement( MaxToolbar.MaxMenuMainMenuName,
                new XAttribute(ActionContainer.Toolbar.ShowIconPropertyName, toolbarViewModel.ShowIcon),
                new XAttribute(ActionContainer.Toolbar.ShowTextPropertyName, toolbarViewModel.ShowText));

            // Root element with the main menu as its first child; tabs are added into that child
            // below.
            XElement root = new XElement(MaxToolbar.MaxMenuRootName, mainMenu);

            // Tab order and panel order follow the live collections, so the file records the
            // current arrangement.
            root.Element(MaxToolbar.MaxMenuMainMenuName).Add(
                from t in tabs
                select new XElement(MaxToolbar.MaxMenuTabName,
                                    new XAttribute(ActionContainer.ToolbarTab.NamePropertyName, t.Name),
                                    from pan in t.Panels
                                    select new XElement(MaxToolbar.MaxMenuPanelName,
                                        new XAttribute(ActionContainer.ToolbarPanel.NamePropertyName, pan.Name),
                                        new XAttribute(ActionContainer.ToolbarPanel.StripIconPropertyName, pan.StripIcon),
                                        new XAttribute(ActionContainer.ToolbarPanel.StripTextPropertyName, pan.StripText),
                                        new XAttribute(ActionContainer.ToolbarPanel.IsFlyoutModePropertyName, pan.IsFlyoutMode))));

            // Floating menus are written only when at least one exists, so the element is omitted
            // entirely otherwise.
            List<MaxFloatingToolbar> floatingToolbarList = MaxFloatingToolbar.FloatingToolbarList;
            // Left and Top are stored via ToString, so the text follows the current culture's
            // number format.
            if (floatingToolbarList.Count > 0)
            {
                root.Add(new XElement(MaxToolbar.MaxMenuFloatingMenusName,
                from fm in floatingToolbarList
                select new XElement(MaxToolbar.MaxMenuFloatingMenuName,
                    new XAttribute(MaxToolbar.MaxMenuFloatingMenuLeftName, ((Window)fm).Left.ToString()),
                    new XAttribute(MaxToolbar.MaxMenuFloatingMenuTopName, ((Window)fm).Top.ToString()),
                    from pan in fm.Panels
                    select new XElement(MaxToolbar.MaxMenuPanelName,
                        new XAttribute(ActionContainer.ToolbarPanel.NamePropertyName, pan.Name),
                        new XAttribute(ActionContainer.ToolbarPanel.StripIconPropertyName, pan.StripIcon),
                        new XAttribute(ActionContainer.ToolbarPanel.StripTextPropertyName, pan.StripText),
                        new XAttribute(ActionContainer.ToolbarPanel.IsFlyoutModePropertyName, pan.IsFlyoutMode)))));
            }

            // Indented output with one attribute per line; CloseOutput lets the writer close the
            // file stream it was given.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = true;
            settings.NewLineOnAttributes = true;
            // Writing goes through FileUtilities.SafeWriteXml with the settings above, passing a
            // callback that saves the root.
            FileUtilities.SafeWriteXml(filePath, (writer) => { root.Save(writer); }, settings);
        }

        /// <summary>
        /// Return the singleton instance of the main menu command.
        /// </summary>
        /// <returns>Returns the instance cast to type.</returns>
        public static MainGraphicalMenuCommand GetInstanceOfAction()
        {
            // The single instance created with the class, with its notification handlers already
            // registered.
            return sInstance;
        }
    }
}
