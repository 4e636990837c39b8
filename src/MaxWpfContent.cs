using System;
using CoreManagedUiControls.MaxControls.ViewportTabs;
using ManagedServices;
using ManagedServices.ViewportTabs;
using UiViewModels.Actions;
using DockStates = UiViewModels.Actions.DockStates;
using UiViewModels.ViewportTabs;
using WindowsPresentation = System.Windows.Controls;
using Autodesk.Windows;
using WPFCustomControls;
using WPFCustomControls.FloatingFrame;
using CSharpUtilities;
using System.Windows;
using System.IO;
using System.Windows.Data;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Threading;

namespace MaxWpfContent
{
	/// <summary>
	/// Action for the ViewportTabs WPF UI.
	/// </summary>
	public class ViewportTabsCommand : CuiDockableContentAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ViewportTabsCommand" /> class.
		/// </summary>
		/// <param name="actionText">The action text.</param>
		/// <param name="windowTitle">The window title.</param>
		public ViewportTabsCommand(string actionText, string windowTitle)
		{
			mActionText = actionText;
			mWindowTitle = windowTitle;
		}

		/// <summary>
		/// Gets the text that should show in the CUI's action list's description column
		/// </summary>
		public override string ActionText
		{
			get { return mActionText; }
		}

		/// <summary>
		/// Gets the category of this action. This is used as the SectionName when building the initial Command UI section <see cref="CuiActionAdapter.CreateSection()"/>.
		/// </summary>
		public override string Category
		{
			get { return MaxWpfContentResources.Resources["ViewportTabsCategory"].ToString(); }
		}

		/// <summary>
		///Gets the type of user content for this dockable.
		/// </summary>
		public override System.Type ContentType
		{
			get { return typeof(ViewportTabsControlVerticalMono); }
		}

		/// <summary>
		/// Creates a content that will be docked based on the action properties
		/// </summary>
		/// <returns>The user content control</returns>
		public override object CreateDockableContent()
		{
			// Keeps a reference to the created control in Control; each call replaces it, so only
			// the most recently created control is reachable from this action.
			Control = new ViewportTabsControlVerticalMono();
			ConfigureTabControl(Control);

			return Control;
		}

		/// <summary>
		/// Gets the only instance of the Viewport Tabs Control For vertical mono mode
		/// </summary>
		public ViewportTabsControlVerticalMono Control { get; set; }

		/// <summary>
		/// Configures the viewport tab control.
		/// </summary>
		/// <param name="control">The control.</param>
		private void ConfigureTabControl(WindowsPresentation.UserControl control)
		{
			// We need to create a viewmodel and inject it as a dependency property...
			var tabsViewSynch = new ViewportSynch();

			// The Viewports view model becomes the control's DataContext, so every Binding below
			// resolves its path against this object.
			Viewports viewportsObject = new Viewports();
			// The main window handle is set before the binding to ContainingWindowHandleProperty
			// is made, so the control receives it through that binding.
			viewportsObject.MainWindowHwnd = AppSDK.GetMaxHWND();
			control.DataContext = viewportsObject;			
			// The synch object listens to view model changes; it is given the control and
			// configured only after all bindings are in place.
			viewportsObject.PropertyChanged += tabsViewSynch.HandleViewportsPropertyChanged;

			// we need to set the control's dependency properties to bindings to our ViewModel's props...
			DependencyProperty viewsProperty = ContentType.GetField("ViewsProperty").GetValue(null) as DependencyProperty;
			Binding tabsBinding = new Binding(Viewports.ViewsPropertyName);
			control.SetBinding(viewsProperty, tabsBinding);

			DependencyProperty canCreateMoreViewsProperty = ContentType.GetField("CanCreateMoreViewsProperty").GetValue(null) as DependencyProperty;
			Binding createMoreTabsBinding = new Binding(Viewports.CanCreateMoreViewsPropertyName);
			control.SetBinding(canCreateMoreViewsProperty, createMoreTabsBinding);

			DependencyProperty isInAddingProperty = ContentType.GetField("IsInAddingProperty").GetValue(null) as DependencyProperty;
			Binding isInAddingBinding = new Binding(Viewports.IsInAddingPropertyName);
			// TwoWay lets the control write the adding state back into the view model rather than
			// only display it.
			isInAddingBinding.Mode = BindingMode.TwoWay;
			control.SetBinding(isInAddingProperty, isInAddingBinding);

			DependencyProperty isEditingPresetsProperty = ContentType.GetField("IsEditingPresetsProperty").GetValue(null) as DependencyProperty;
			Binding isEditingPresetsBinding = new Binding(Viewports.IsEditingPresetsPropertyName);
			// TwoWay lets the control write the preset editing state back into the view model.
			isEditingPresetsBinding.Mode = BindingMode.TwoWay;
			control.SetBinding(isEditingPresetsProperty, isEditingPresetsBinding);

			DependencyProperty createCommandProperty = ContentType.GetField("CreateCommandProperty").GetValue(null) as DependencyProperty;
			Binding createCommandBinding = new Binding(Viewports.CreateCommandPropertyName);
			control.SetBinding(createCommandProperty, createCommandBinding);

			DependencyProperty presetsProp = ContentType.GetField("PresetsProperty").GetValue(null) as DependencyProperty;
			Binding presetsBinding = new Binding(Viewports.PresetsPropertyName);
			control.SetBinding(presetsProp, presetsBinding);

			DependencyProperty containingWindowHandleProperty = ContentType.GetField("ContainingWindowHandleProperty").GetValue(null) as DependencyProperty;
			Binding containingWindowHandleBinding = new Binding(Viewports.MainWindowHwndPropertyName);
			control.SetBinding(containingWindowHandleProperty, containingWindowHandleBinding);

			// let the view models know how to communicate with the view
			tabsViewSynch.Control = (System.Windows.FrameworkElement)control;
			tabsViewSynch.ConfigureControl();
			// Subscribed after the synch handler, so on each change the synch handler runs first.
			viewportsObject.PropertyChanged += HandleIsEditingPresetsChanged;

			// Merges the current UI theme resources into the control so its styles resolve against
			// the application theme.
			control.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
		}

		private void HandleIsEditingPresetsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (!(sender is Viewports viewports))
			{
				return;
			}

			// Despite the handler's name, only the tab settings panel property is acted on; other
			// property changes are ignored.
			if (e.PropertyName == Viewports.IsTabSettingsPanelOpenPropertyName)
			{
				// Keyboard accelerators are turned off while the settings panel is open, so typing
				// in it does not trigger application shortcuts, and are restored when it closes.
				if (viewports.IsTabSettingsPanelOpen)
				{
					AppSDK.DisableAccelerators();
				}
				else
				{
					AppSDK.EnableAccelerators();
				}
			}
		}

		/// <summary>
		/// Gets or sets the dark theme control.
		/// </summary>
		public System.Windows.ResourceDictionary DarkTheme { get; set; }

		/// <summary>
		/// Gets or sets the light theme control.
		/// </summary>
		public System.Windows.ResourceDictionary LightTheme { get; set; }

		public override string ObjectName
		{
			get { return "Viewport Layout Tabs"; }
		}

		public override string WindowTitle
		{
			get { return mWindowTitle; }
		}

		public override DockStates.Dock DockingModes
		{
			get { return DockStates.Dock.Left | DockStates.Dock.Right; }
		}

		public override bool IsMainContent
		{
			get { return true; }
		}

		public override bool DocksMaximized
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the only instance of this object.
		/// </summary>
		public static ViewportTabsCommand GetInstanceOfAction()
		{
			return sInstance;
		}

		/// <summary>
		/// Single shared instance built at type initialization from localized resources;
		/// GetInstanceOfAction always returns this object.
		/// </summary>
		private static readonly ViewportTabsCommand sInstance = new ViewportTabsCommand(MaxWpfContentResources.Resources["ViewportTabActionName"].ToString(),
			MaxWpfContentResources.Resources["ViewportTabTitle"].ToString());

		private string mActionText;
		private string mWindowTitle;
	}

	/// <summary>
	/// Handles fading for the ribbon panel flyout and its parent window.
	/// </summary>
	internal static class WindowFadingController
	{
		/// <summary>
		/// Handles the Tick event of the timer that controls the fading of the ribbon panel flyout. 
		/// </summary>
		/// <remarks>Controls opacity and the auto-close of the flyout.</remarks>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		public static void HandleTick(object sender, EventArgs e)
		{
			// The timer's Tag carries the window being faded; a sender that is not a
			// DispatcherTimer would fail at timer.Tag before the null check below.
			DispatcherTimer timer = sender as DispatcherTimer;
			Window window = timer.Tag as Window;

			if (timer == null || window == null)
			{
				return;
			}

			Point windowCenter = GetCenterPoint(window);
			Point position = Mouse.GetCursorPos();
			Point relPosition = new Point(position.X - windowCenter.X,
									  position.Y - windowCenter.Y);

			// Scaling the half sizes by the square root of 2 makes the ellipse pass through the
			// window's corners, so the whole window lies inside it. For a 200 by 100 window, a is
			// about 141.4 and b about 70.7.
			double diagonal = Math.Sqrt(2);
			double a = window.ActualWidth / 2 * diagonal;
			double b = window.ActualHeight / 2 * diagonal;

			// We don't want to do crazy math when the window isn't rendered
			if (a <= 0 || b <= 0)
			{
				return;
			}

			// The metric is below zero inside the ellipse, zero on it, and grows with distance
			// outside. At metric 3 the cursor is at twice the ellipse's size along its direction,
			// since (x/a)^2 + (y/b)^2 = 4.
			double metric = EvaluateEllipse(relPosition, a, b);
			if (metric > 3)
			{
				timer.Tick -= HandleTick;
				timer.IsEnabled = false;
				window.Close();
				return;
			}
			// Inside the ellipse the metric is clamped to zero, so the window stays fully opaque.
			if (metric < 0)
			{
				metric = 0.0;
			}
			// Opacity falls as the cursor moves away: metric 0 gives 1.0, metric 1 gives 0.5, and
			// just before closing at metric 3 it is 0.25.
			window.Opacity = 1.0 / (1 + metric);
		}

		/// <summary>
		/// Gets the center point for the specified window.
		/// </summary>
		/// <param name="window">The window.</param>
		private static Point GetCenterPoint(Window window)
		{
			Point p1 = window.PointToScreen(new Point(0, 0));
			Point p2 = window.PointToScreen(new Point(window.ActualWidth, window.ActualHeight));

			// The center is the midpoint of the screen positions of the top-left and bottom-right
			// corners, so it is in the same screen coordinates as the cursor position.
			return new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
		}

		/// <summary>
		/// Calculates one side of the ellipse function ellipse := position^2/a^2 + position^2/b^2 - 1
		/// </summary>
		/// <param name="position">The position.</param>
		/// <param name="a">The a.</param>
		/// <param name="b">The b.</param>
		private static double EvaluateEllipse(Point position, double a, double b)
		{
			// Returns (x/a)^2 + (y/b)^2 - 1 for a position relative to the ellipse center.
			return position.X / a * (position.X / a) + position.Y / b * (position.Y / b) - 1;
		}
	}

	/// <summary>
	/// This actions host a Ribbon as a floating panel.
	/// </summary>
	public class FloatRibbonPanelCommand : CuiActionCommandAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FloatRibbonPanelCommand" /> class.
		/// </summary>
		/// <param name="panelIndex">Index of the panel.</param>
		internal FloatRibbonPanelCommand(int panelIndex)
		{
			PanelIndex = panelIndex;
		}

		/// <summary>
		/// Gets or sets the index of the panel.
		/// </summary>
		public int PanelIndex { get; set; }

		/// <summary>
		/// Gets or sets the floating window used to display the floating panel. 
		/// </summary>
		/// <value>
		/// The floating window.
		/// </value>
		private MaxFloatingFrame FloatingWindow { get; set; }

		#region Behaviors
		/// <summary>
		/// Executes this command.
		/// </summary>
		/// <param name="parameter">Reserved for future use</param>
		public override void Execute(object parameter)
		{
			if (Autodesk.Windows.ComponentManager.Ribbon == null)
			{
				return;
			}
			MaxRibbonControl ribbon = (MaxRibbonControl)Autodesk.Windows.ComponentManager.Ribbon;

			// Only one floating frame per command: an open one is closed before a new one replaces
			// it.
			if (FloatingWindow != null)
			{
				FloatingWindow.CloseFrame();
			}

			FloatingWindow = new MaxFloatingFrame();
			// HandleFrameClosed clears FloatingWindow, so a later Execute does not close a frame
			// that is already gone.
			FloatingWindow.FrameClosed += HandleFrameClosed;
			// Placed at the cursor once loaded, and faded out as the cursor moves away.
			FloatingWindow.Loaded += new FloatingRibbonFrameManager(FloatingWindow).HandleRibbonPanelFrameAutoPositionOnLoaded;
			DispatcherTimer fadingTimer = new DispatcherTimer { Tag = FloatingWindow, Interval = TimeSpan.FromMilliseconds(50) };
			fadingTimer.Tick += WindowFadingController.HandleTick;
			// Started once the frame is shown: a panel index past the ribbon's panels shows none.
			FloatingWindow.Loaded += (sender, e) => fadingTimer.Start();
			FloatingWindow.Closed += (sender, e) => fadingTimer.Stop();
			FloatingWindow.ShowPanels(ribbon.FindActionItemPanel(PanelIndex));
		}

		/// <summary>
		/// Checks whether the command can execute.
		/// </summary>
		/// <param name="parameter">Reserved for future use.</param>
		/// <returns>True if the command can execute.</returns>
		public override bool CanExecute(object parameter)
		{
			return Autodesk.Windows.ComponentManager.Ribbon != null;
		}

		private void HandleFrameClosed(object sender, EventArgs e)
		{
			FloatingWindow.FrameClosed -= HandleFrameClosed;
			FloatingWindow = null;
		}
		#endregion

		#region ICuiActionCommand Members
		/// <summary>
		/// Gets the action text.
		/// </summary>
		/// <value>The action text.</value>
		public override string ActionText
		{
			// The panel index is appended so each panel's command has a distinct name, for example
			// panel 2 gives the resource text followed by 2.
			get { return MaxWpfContentResources.Resources["RibbonPanelActionName"].ToString() + PanelIndex; }
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public override string Category
		{
			get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
		}

		/// <summary>
		/// Gets the internal text of the action.
		/// </summary>
		/// <value>The internal action text.</value>
		public override string InternalActionText
		{
			get { return "Ribbon Panel #" + PanelIndex; }
		}

		/// <summary>
		/// Gets the internal category.
		/// </summary>
		/// <value>The internal category.</value>
		public override string InternalCategory
		{
			get
			{
				return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
			}
		}

		/// <summary>
		/// Gets the text that should show in toolbar buttons.
		/// </summary>
		public override string ButtonText
		{
			get { return ActionText; }
		}

		/// <summary>
		/// Gets the text that shows in menu item if such exist.
		/// </summary>
		public override string MenuText
		{
			get { return ActionText; }
		}

		#endregion
	}

	/// <summary>
	/// This action launches the panel customization dialog box.
	/// </summary>
	public class LaunchRibbonCustomizationCommand : CuiActionCommandAdapter
	{
		#region Behaviors
		/// <summary>
		/// Checks whether the command can execute.
		/// </summary>
		/// <param name="parameter">Reserved for future use.</param>
		/// <returns>True if the command can execute.</returns>
		public override bool CanExecute(object parameter)
		{
			// Only allow one instance of the window to exist.
			return CustomizationWindow == null;
		}

		/// <summary>
		/// Executes this command.
		/// </summary>
		/// <param name="parameter">Reserved for future use</param>
		public override void Execute(object parameter)
		{
			if (CustomizationWindow == null)
			{
				// CustomizationWindow is static, so one dialog is shared across all instances of
				// this command.
				CustomizationWindow = new RibbonCustomizationDialog();
				WindowInteropHelper interopHelper = new WindowInteropHelper(CustomizationWindow);
				// Setting the application main window as owner keeps the dialog tied to it.
				interopHelper.Owner = AppSDK.GetMaxHWND();
				CustomizationWindow.Closed += ResetWhenClosed;
				CustomizationWindow.Show();

				// Raised after the window exists so that CanExecute now reports false to
				// listeners.
				OnCanExecuteChanged(EventArgs.Empty);
			}
		}

		private static Window CustomizationWindow { get; set; }

		private void ResetWhenClosed(object sender, EventArgs e)
		{
			CustomizationWindow = null;
			// Raised after clearing the window so that the command becomes available again.
			OnCanExecuteChanged(EventArgs.Empty);
		}
		#endregion

		#region ICuiActionCommand Members
		/// <summary>
		/// Gets the action text.
		/// </summary>
		/// <value>The action text.</value>
		public override string ActionText
		{
			get { return MaxWpfContentResources.Resources["LaunchRibbonCustomizationActionName"].ToString(); }
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public override string Category
		{
			get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
		}

		/// <summary>
		/// Gets the internal text of the action.
		/// </summary>
		/// <value>The internal action text.</value>
		public override string InternalActionText
		{
			get { return "Launch Ribbon Customization"; }
		}

		/// <summary>
		/// Gets the internal category.
		/// </summary>
		/// <value>The internal category.</value>
		public override string InternalCategory
		{
			get
			{
				return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
			}
		}
		#endregion
	}

	/// <summary>
	/// This actions Loads a Ribbon configuration from the disk.
	/// </summary>
	public class LoadRibbonConfigCommand : RibbonActionController
	{
		/// <summary>
		/// Executes this command.
		/// </summary>
		/// <param name="parameter">Reserved for future use.</param>
		public override void Execute(object parameter)
		{
			// A string parameter is treated as a file path and loaded directly without showing the
			// open dialog.
			if (parameter != null && parameter.GetType() == typeof(string))
			{
				LoadConfigurationFile(parameter as string);
				return;
			}

			string open_SelectedFile = "";
			string initialDirectory = PathSDK.GetUiWritePath();
			FileDialogFilterList filter = new FileDialogFilterList(string.Format(MaxWpfContentResources.Resources["RibbonConfigurationFileFilter"].ToString(), MaxRibbonControl.RibbonSchemeExtention, MaxRibbonControl.RibbonSchemeExtention));

			if (PathSDK.DoMaxOpenDialog(AppSDK.GetMaxHWND(), MaxWpfContentResources.Resources["LoadRibbonConfigurationDialogTitle"].ToString(),
				ref open_SelectedFile, ref initialDirectory, filter))
			{
				LoadConfigurationFile(open_SelectedFile);
			}
		}

		/// <summary>
		/// Loads the configuration file.
		/// </summary>
		/// <param name="filename">The filename.</param>
		private void LoadConfigurationFile(string filename)
		{
			// nothing is loaded when ribbon support is disabled
			if (AppSDK.IsRibbonSupportEnabled() == false)
			{
				return;
			}

			// The extension is dropped so the scheme and xaml file paths can be built from the
			// same base name; both must exist or nothing is loaded.
			string rawFilepath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
			string ribbonCuiPath = rawFilepath + MaxRibbonControl.RibbonSchemeExtention;
			string ribbonXamlPath = rawFilepath + MaxRibbonControl.XamlExtension;

			// if both files exist we can load them
			if (File.Exists(ribbonCuiPath) == true && File.Exists(ribbonXamlPath) == true)
			{
				// we need to destroy the current one and create a new one
				ShowHideRibbonCommand showHideAction = ShowHideRibbonCommand.GetInstanceOfAction();
				// The current ribbon is destroyed before its configuration files are overwritten;
				// Execute below builds a new one from the copied files.
				showHideAction.DestroyCurrentRibbon();

				// Copy the files to their destinations
				using (MaxFileMutexObject mutex = new MaxFileMutexObject(ribbonCuiPath))
				{
					// the scheme file goes to the ribbon config write path
					FileUtilities.CopyAndMakeWriteable(ribbonCuiPath, RibbonConfigurationHelper.GetRibbonConfigWritePath());

					// the xaml file goes to the ribbon panels config path
					FileUtilities.CopyAndMakeWriteable(ribbonXamlPath, MaxModelingRibbonUserControl.GetRibbonConfigFullPath());

					// update the orientation
					showHideAction.LastRibbonOrientation = RibbonConfigurationHelper.GetCurrentRibbonOrientationSetting();

					// let's reload the new config files from disk
					showHideAction.Execute(null);
				}
			}
		}

		#region ICuiActionCommand Members
		/// <summary>
		/// Gets the action text.
		/// </summary>
		/// <value>The action text.</value>
		public override string ActionText
		{
			get { return MaxWpfContentResources.Resources["LoadRibbonConfigurationActionName"].ToString(); }
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public override string Category
		{
			get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
		}

		/// <summary>
		/// Gets the internal text of the action.
		/// </summary>
		/// <value>The internal action text.</value>
		public override string InternalActionText
		{
			get { return "Load Ribbon Configuration"; }
		}

		/// <summary>
		/// Gets the internal category.
		/// </summary>
		/// <value>The internal category.</value>
		public override string InternalCategory
		{
			get
			{
				return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
			}
		}

		/// <summary>
		/// Gets the text that should show in toolbar buttons.
		/// </summary>
		public override string ButtonText
		{
			get { return ActionText; }
		}

		/// <summary>
		/// Gets the text that shows in menu item if such exist.
		/// </summary>
		public override string MenuText
		{
			get { return ActionText; }
		}
		#endregion
	}
}
