using System;
using Microsoft.Win32;
using UiViewModels.Actions;
using DockStates = UiViewModels.Actions.DockStates;
using CSharpUtilities;
using System.Windows;
using System.Windows.Input;
using WPFCustomControls;

namespace MaxWpfContent
{
	/// <summary>
	///  This class is capable of building the ribbon user content.
	/// </summary>
	public abstract class MaxBaseRibbonUserControlBuilder : ICuiDockableContent, ICuiAction
	{
		/// <summary>
		/// Creates a content that will be docked based on the action properties.
		/// </summary>
		/// <returns>The user content in a windows wrapper if necessary.</returns>
		public object CreateDockableContent()
		{
			// The previous override cursor is saved so that the finally block restores it even if
			// content creation throws.
			Cursor savedCursor = Mouse.OverrideCursor;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				// LastContentCreated is updated only when creation succeeds; after an exception it
				// keeps its previous value.
				LastContentCreated = DoCreateDockableContent();
			}
			finally
			{
				Mouse.OverrideCursor = savedCursor;
			}

			return LastContentCreated;
		}

		/// <summary>
		/// Sets the dock mode of the content.
		/// </summary>
		/// <param name="dockableContent">The dockable content.</param>
		/// <param name="dockMode">The dock mode.</param>
		public void SetContentDockMode(object dockableContent, DockStates.Dock dockMode)
		{
			// Content that is not a MaxModelingRibbonUserControl is ignored.
			MaxModelingRibbonUserControl ribbonControl = dockableContent as MaxModelingRibbonUserControl;

			if (ribbonControl == null)
			{
				return;
			}

			ribbonControl.SetRibbonDock(dockMode);
		}

		/// <summary>
		/// Loads the configuration from the specified file.
		/// </summary>
		/// <param name="filename">The file name.</param>
		public void LoadConfiguration(string filename)
		{
			OnLoadConfiguration(new CuiDockableContentConfigEventArgs(filename));
		}

		/// <summary>
		/// Occurs when the host is about to retrieve its state from a configuration file.
		/// </summary>
		public event EventHandler<CuiDockableContentConfigEventArgs> LoadingConfiguration;

		/// <summary>
		/// Called when [load configuration].
		/// </summary>
		/// <param name="args">The <see cref="CuiDockableContentConfigEventArgs"/> instance containing the event data.</param>
		protected virtual void OnLoadConfiguration(CuiDockableContentConfigEventArgs args)
		{
			// Raises LoadingConfiguration with this builder as sender; derived classes that
			// override this should call the base to keep the event raised.
			DelegateCaller.Call(LoadingConfiguration, this, args);
		}

		/// <summary>
		/// Saves the configuration in the specified file.
		/// </summary>
		/// <param name="filename">The file name.</param>
		public void SaveConfiguration(string filename)
		{
			OnSaveConfiguration(new CuiDockableContentConfigEventArgs(filename));
		}

		/// <summary>
		/// Occurs when the host is about to save its state in a configuration file.
		/// </summary>
		public event EventHandler<CuiDockableContentConfigEventArgs> SavingConfiguration;

		/// <summary>
		/// Called when [save configuration].
		/// </summary>
		/// <param name="args">The <see cref="CuiDockableContentConfigEventArgs"/> instance containing the event data.</param>
		protected virtual void OnSaveConfiguration(CuiDockableContentConfigEventArgs args)
		{
			// Raises SavingConfiguration with this builder as sender; derived classes that
			// override this should call the base to keep the event raised.
			DelegateCaller.Call(SavingConfiguration, this, args);
		}

		/// <summary>
		/// Resets the configuration, restoring default state and location of the host.
		/// </summary>
		public void ResetConfiguration()
		{
			OnResetConfiguration(EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when the host is resetting its configuration.
		/// </summary>
		public event EventHandler<EventArgs> ResettingConfiguration;

		/// <summary>
		/// Called when [reset configuration].
		/// </summary>
		/// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void OnResetConfiguration(EventArgs args)
		{
			// Raises ResettingConfiguration with this builder as sender; derived classes that
			// override this should call the base to keep the event raised.
			DelegateCaller.Call(ResettingConfiguration, this, args);
		}

		/// <summary>
		/// Gets a value indicating whether the host should be invalidated when the host's window is moved.
		/// </summary>
		public bool InvalidateOnMoved
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the content will be destroyed when the window that host it, is closed.
		/// If false, IsVisible parameter of the action controlling it will be toggled.
		/// </summary>
		public bool DestroyOnClose
		{
			get { return mDestroyOnClose; }
			set
			{
				mDestroyOnClose = value;
				// Only setting true clears the reference; setting false leaves any existing
				// LastContentCreated unchanged.
				if (mDestroyOnClose)
				{
					// the user content will be disposed of, ensure we don't reference it anymore!
					LastContentCreated = null;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the content needs to be notified of window keyboard focus gained and
		/// lost notifications.
		/// </summary>
		public bool NeedsKeyboardFocus
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the action is visible.
		/// </summary>
		/// <value><c>true</c> if the action is visible; otherwise, <c>false</c>.</value>
		public bool IsVisible
		{
			// Always false; this property does not track whether content is shown.
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the action is checked.
		/// </summary>
		/// <value><c>true</c> if the action is checked; otherwise, <c>false</c>.</value>
		public bool IsChecked
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the action is enabled.
		/// </summary>
		/// <value><c>true</c> if the action is enabled; otherwise, <c>false</c>.</value>
		public bool IsEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the text that should show in toolbar buttons.
		/// </summary>
		public virtual string ButtonText
		{
			get { return ActionText; }
		}

		/// <summary>
		/// Gets the text that shows in menu item if such exist.
		/// </summary>
		public virtual string MenuText
		{
			get { return ActionText; }
		}

		/// <summary>
		/// Gets the category of this action. This is used as the SectionName when building the initial Command UI section <see cref="CuiActionAdapter.CreateSection()"/>.
		/// </summary>
		public string Category
		{
			get { return MaxWpfContentResources.Resources["InternalRibbonActionsCategoryName"].ToString(); }
		}

		/// <summary>
		/// Gets the internal category of the ribbon actions.
		/// </summary>
		/// <value>The internal category.</value>
		public string InternalCategory
		{
			get
			{
				return MaxModelingRibbonUserControl.InternalActionsCategoryName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the docks should be invalidated first when docks are maximized (or becoming).
		/// This is most useful when the user content is a native child window and the dockable action wants to control
		/// when it should be shown/hidden. Please note some docks are set as maximized when the application starts.
		/// </summary>
		/// <value>true for invalidating the docks first, false for all other cases. For actions where ContentType is AvalonDock or
		/// CUI_Panel, this value is implicitly ignored and treated as true.</value>
		public virtual bool DocksMaximized
		{
			get { return true; }
		}

		/// <summary>
		/// Gets custom control on the UI tool data
		/// </summary>
		public virtual bool IsMainContent
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the last content created.
		/// </summary>
		public MaxModelingRibbonUserControl LastContentCreated { get; private set; }

		/// <summary>
		/// Creates the content of a docked window.
		/// </summary>
		/// <returns>A new instance of a MaxModelingRibbonUserControl derived user control.</returns>
		protected abstract MaxModelingRibbonUserControl DoCreateDockableContent();

		#region // IWindowSource implementations

		/// <summary>
		/// Internal name of the object this action sources the window from.
		/// </summary>
		public abstract string ObjectName
		{
			get;
		}

		/// <summary>
		/// Title of the window. Do not use a literal, this will be integrated in the Localization resources project.
		/// </summary>
		/// <returns>The title of the window.</returns>
		public abstract string WindowTitle
		{
			get;
		}
		#endregion

		#region // IDockableContent implementations

		/// <summary>
		///Gets the type of user content for this dockable.
		/// </summary>
		public abstract System.Type ContentType
		{
			get;
		}

		/// <summary>
		/// Gets the request docking modes for the content.
		/// </summary>
		public abstract DockStates.Dock DockingModes
		{
			get;
		}
		#endregion

		/// <summary>
		/// Gets the action text for the ribbon panel.
		/// </summary>
		public abstract string ActionText
		{
			get;
		}

		/// <summary>
		/// Gets the internal action text for the ribbon panel.
		/// </summary>
		public abstract string InternalActionText
		{
			get;
		}

		/// <summary>
		/// Gets the tool tip key for the action.
		/// </summary>
		public abstract string TooltipKey
		{
			get;
		}

		private bool mDestroyOnClose;
	}
}
