/*
 * A WPF user control that hosts the scene tree list, connects command and handler objects to it,
 * and keeps its view state in named configurations. The constructor creates the helpers, loads the
 * markup, sets up the tree list and its column view models, and then gives TreeList to every
 * helper. Setting DataFacade passes it on to the tree list, and setting View applies that
 * configuration. Switching views or unloading writes the current state back into the outgoing
 * configuration and saves it. The search and filter buttons toggle windows owned by the host, and
 * each open window is tracked in a property that is cleared when it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using CSharpUtilities;
using ExplorerFramework;
using ManagedServices;
using MaxCustomControls.SceneExplorerControls;
using SceneExplorer;
using WPFCustomControls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Windows = System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace MaxWpfContent {
	/// <summary>
	/// Interaction logic for SceneExplorerControl.xaml
	/// </summary>
	public partial class SceneExplorerControl : UserControl {
		/// <summary>
		/// Changing this value goes through HandleDataFacadePropertyChanged, which passes the new
		/// facade straight to TreeList, so the tree list always shows the control's current facade.
		/// </summary>
		public static readonly DependencyProperty DataFacadeProperty = DependencyProperty.Register(
			"DataFacade", typeof(DataFacade), typeof(SceneExplorerControl),
			new PropertyMetadata(HandleDataFacadePropertyChanged));

		public static readonly DependencyProperty FindToolBarShownProperty = DependencyProperty.Register(
			"FindToolBarShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ViewToolBarShownProperty = DependencyProperty.Register(
			"ViewToolBarShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(false));

		public static readonly DependencyProperty SelectionToolBarShownProperty = DependencyProperty.Register(
			"SelectionToolBarShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(true));

		public static readonly DependencyProperty DisplayToolBarShownProperty = DependencyProperty.Register(
			"DisplayToolBarShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ContainerToolBarShownProperty = DependencyProperty.Register(
			"ContainerToolBarShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(false));

		public static readonly DependencyProperty MenuShownProperty = DependencyProperty.Register(
			"MenuShown", typeof(bool), typeof(SceneExplorerControl), new PropertyMetadata(true));

		/// <summary>
		/// Registered without metadata, so it starts false until HandleTreeListSelectionChanged
		/// sets it from the tree list's selection count.
		/// </summary>
		public static readonly DependencyProperty HasSelectedNodesProperty = DependencyProperty.Register(
			"HasSelectedNodes", typeof(bool), typeof(SceneExplorerControl));

		/// <summary>
		/// Defaults to null, and the change handler applies only non-null values, so clearing View
		/// leaves the tree list and toolbars as they are.
		/// </summary>
		public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
			"View", typeof(SceneExplorerConfiguration), typeof(SceneExplorerControl),
			new PropertyMetadata(null, HandleViewPropertyChanged));

		/// <summary>
		/// There is one memento for each window kind. It is kept for the control's lifetime and
		/// handed every newly created search window through ManageWindow.
		/// </summary>
		private readonly WindowBoundsMemento SearchWindowBounds = new WindowBoundsMemento();
		private readonly WindowBoundsMemento FilterWindowBounds = new WindowBoundsMemento();

		/// <summary>
		/// The helpers and collections are created before InitializeComponent, but they get
		/// TreeList only afterwards, because the named markup element is null until
		/// InitializeComponent has run.
		/// </summary>
		public SceneExplorerControl ()
		{
			ContainerCommands = new ContainerCommands();
			RenameCommand = new TreeListNameEditorCommand();
			SceneExplorerCommands = new SceneExplorerCommands();
			SyncSelectionHandler = new SyncSelectionHandler();
			// Find matches nodes against the scene Name property.
			FindHandler = new TreeListFindHandler { MatchedPropertyKey = SceneExplorer.NameProperty.GetName()};
			Columns = new ObservableCollection<TreeListColumnViewModel>();
			NamedSelectionSetList = new NamedSelectionSetFilterItemList();
			SearchFilterModel = new FilterModel();
			// Any change to the search filter reselects the matching nodes, even while the search
			// window is closed.
			SearchFilterModel.PropertyChanged += HandleSearchFilterItemChanged;

			InitializeComponent();
			// ConfigureTreeList subscribes to column changes first, and BuildColumnsList then
			// creates view models for the columns already present.
			ConfigureTreeList();
			BuildColumnsList();

			ContainerCommands.Explorer = TreeList;
			RenameCommand.TreeList = TreeList;
			SceneExplorerCommands.Explorer = TreeList;
			SyncSelectionHandler.TreeList = TreeList;
			FindHandler.TreeList = TreeList;

			// The columns menu lists entries in ascending order by caption, whatever order the
			// tree list holds the columns in.
			ColumnsMenu.Items.SortDescriptions.Add(new SortDescription("Caption", ListSortDirection.Ascending));
			MaxBindingOperations.CreateBinding(
				SyncSelectionHandler, SyncSelectionHandler.SyncSelectionProperty.Name,
				FindHandler, TreeListFindHandler.ExplicitFindProperty);

			// Bindings inside the grid and the context menu resolve against this control's
			// properties. The context menu is set separately because a WPF ContextMenu does not
			// inherit DataContext through the visual tree.
			ContentGrid.DataContext = this;
			ExplorerContextMenu.DataContext = this;
			// Forces WPF to query CanExecute on commands again now that their targets are wired.
			CommandManager.InvalidateRequerySuggested();
		}

		public ContainerCommands ContainerCommands { get; private set; }
		public SceneExplorerCommands SceneExplorerCommands { get; private set; }
		public TreeListNameEditorCommand RenameCommand { get; private set; }
		public TreeListFindHandler FindHandler { get; private set; }
		public SyncSelectionHandler SyncSelectionHandler { get; private set; }

		public ObservableCollection<TreeListColumnViewModel> Columns { get; private set; }

		public NamedSelectionSetFilterItemList NamedSelectionSetList { get; private set; }

		public DataFacade DataFacade
		{
			get { return (DataFacade)GetValue(DataFacadeProperty); }
			set { SetValue(DataFacadeProperty, value); }
		}

		private static void HandleDataFacadePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((SceneExplorerControl)sender).OnDataFacadeChanged(e);
		}

		private void OnDataFacadeChanged(DependencyPropertyChangedEventArgs e)
		{
			TreeList.DataFacade = DataFacade;
		}

		public bool FindToolBarShown
		{
			get { return (bool)GetValue(FindToolBarShownProperty); }
			set { SetValue(FindToolBarShownProperty, value); }
		}

		public bool ViewToolBarShown
		{
			get { return (bool)GetValue(ViewToolBarShownProperty); }
			set { SetValue(ViewToolBarShownProperty, value); }
		}

		public bool SelectionToolBarShown
		{
			get { return (bool)GetValue(SelectionToolBarShownProperty); }
			set { SetValue(SelectionToolBarShownProperty, value); }
		}

		public bool DisplayToolBarShown
		{
			get { return (bool)GetValue(DisplayToolBarShownProperty); }
			set { SetValue(DisplayToolBarShownProperty, value); }
		}

		public bool ContainerToolBarShown
		{
			get { return (bool)GetValue(ContainerToolBarShownProperty); }
			set { SetValue(ContainerToolBarShownProperty, value); }
		}

		public bool MenuShown
		{
			get { return (bool)GetValue(MenuShownProperty); }
			set { SetValue(MenuShownProperty, value); }
		}

		public bool HasSelectedNodes
		{
			get { return (bool)GetValue(HasSelectedNodesProperty); }
			set { SetValue(HasSelectedNodesProperty, value); }
		}

		public SceneExplorerConfiguration View
		{
			get { return (SceneExplorerConfiguration)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

		private static void HandleViewPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((SceneExplorerControl)sender).OnViewChanged(e);
		}

		private void OnViewChanged(DependencyPropertyChangedEventArgs e)
		{
			if (View != null)
			{
				ApplyConfiguration(View);
			}
		}

		/// <summary>
		/// Hides every column and then shows the Name column, which must exist or ColumnByFieldName
		/// yields null.
		/// </summary>
		internal void ConfigureDefaultColumns()
		{
			foreach (TreeListColumn c in TreeList.Columns)
			{
				c.Visible = false;
			}

			TreeList.Columns.ColumnByFieldName(SceneExplorer.NameProperty.GetName()).Visible = true;
		}

		private void ConfigureTreeList()
		{
			TreeList.OptionsSelection.MultiSelect = true;
			TreeList.OptionsMenu.EnableColumnMenu = false;
			TreeList.Columns.CollectionChanged += HandleColumnCollectionChanged;
		}

		/// <summary>
		/// Detaches the old view models from their columns before clearing them. It then adds one
		/// view model for each column flagged ShowInCustomizationForm, so unflagged columns never
		/// appear in the columns list.
		/// </summary>
		private void BuildColumnsList()
		{
			foreach (TreeListColumnViewModel vm in Columns)
			{
				vm.TreeListColumn = null;
			}
			Columns.Clear();

			foreach (TreeListColumn c in TreeList.Columns
				.OfType<TreeListColumn>().Where(c => c.OptionsColumn.ShowInCustomizationForm))
			{
				Columns.Add(new TreeListColumnViewModel { TreeListColumn = c });
			}
		}

		/// <summary>
		/// Keeps Columns in step with the tree list. Refresh rebuilds everything, Add appends only
		/// flagged columns, and Remove drops the first view model holding that exact column
		/// instance. Removing an unflagged column finds no match and changes nothing, and other
		/// actions are ignored.
		/// </summary>
		private void HandleColumnCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (e.Action == CollectionChangeAction.Refresh)
			{
				BuildColumnsList();
				return;
			}

			if (e.Action == CollectionChangeAction.Add)
			{
				var c = (TreeListColumn)e.Element;
				if (c.OptionsColumn.ShowInCustomizationForm)
				{
					Columns.Add(new TreeListColumnViewModel { TreeListColumn = c });
				}
			}
			else if (e.Action == CollectionChangeAction.Remove)
			{
				var c = (TreeListColumn)e.Element;
				for (int i = 0; i < Columns.Count; ++i)
				{
					if (Columns[i].TreeListColumn == c)
					{
						Columns.RemoveAt(i);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Copies a configuration onto the tree list, the find and sync handlers, the toolbar flags
		/// and the toolbar layout. BeginUpdate and EndUpdate batch the changes, and the finally
		/// block ends the update even if a step throws.
		/// </summary>
		private void ApplyConfiguration(SceneExplorerConfiguration config)
		{
			try
			{
				TreeList.BeginUpdate();
				TreeList.SelectChildren = config.SelectChildren;
				TreeList.SelectInfluences = config.SelectInfluences;
				TreeList.SelectDependants = config.SelectDependants;
				FindHandler.CaseSensitive = config.FindCaseSensitive;
				FindHandler.FindStyle = config.FindStyle;
				SyncSelectionHandler.SyncSelection = config.SyncSelection;
				TreeList.ShowHierarchy = config.ShowHierarchy;
				TreeList.DisplayDependants = config.DisplayDependants;
				TreeList.DisplayInfluences = config.DisplayInfluences;
				TreeList.EditingEnabled = config.EditingEnabled;
				MenuShown = config.MenuShown;
				TreeList.AutoExpand = config.AutoExpand;
				FindToolBarShown = config.FindToolBar.Visible;
				FindToolBar.Band = config.FindToolBar.Band;
				FindToolBar.BandIndex = config.FindToolBar.BandIndex;
				FindToolBar.Width = config.FindToolBar.Width;
				ViewToolBarShown = config.ViewToolBar.Visible;
				ViewToolBar.Band = config.ViewToolBar.Band;
				ViewToolBar.BandIndex = config.ViewToolBar.BandIndex;
				ViewToolBar.Width = config.ViewToolBar.Width;
				SelectionToolBarShown = config.SelectionToolBar.Visible;
				SelectionToolBar.Band = config.SelectionToolBar.Band;
				SelectionToolBar.BandIndex = config.SelectionToolBar.BandIndex;
				SelectionToolBar.Width = config.SelectionToolBar.Width;
				DisplayToolBarShown = config.DisplayToolBar.Visible;
				DisplayToolBar.Band = config.DisplayToolBar.Band;
				DisplayToolBar.BandIndex = config.DisplayToolBar.BandIndex;
				DisplayToolBar.Width = config.DisplayToolBar.Width;
				ContainerToolBarShown = config.ContainerToolBar.Visible;
				ContainerToolBar.Band = config.ContainerToolBar.Band;
				ContainerToolBar.BandIndex = config.ContainerToolBar.BandIndex;
				ContainerToolBar.Width = config.ContainerToolBar.Width;

				// A column listed in VisibleColumns gets its stored index and width, and every
				// other column is hidden. For example, an entry for Name with index 0 and width
				// 150 shows Name first at 150 wide, and a column with no entry disappears.
				foreach (TreeListColumn column in TreeList.Columns)
				{
					// Entries are matched by FieldName, and the first matching entry wins.
					ColumnConfiguration configuration = config.VisibleColumns.FirstOrDefault(cc => cc.FieldName == column.FieldName);
					if (configuration != null)
					{
						column.VisibleIndex = configuration.VisibleIndex;
						column.Width = configuration.VisibleWidth;
					}
					else
					{
						column.Visible = false;
					}
				}

				((SceneExplorerFilterModel)DataFacade.FilterModel).ApplyConfiguration(config.Filter);
				// An open filter window is re-initialised so it reflects the filter that was just
				// applied.
				if (FilterWindow != null)
				{
					FilterWindow.InitializeFilterModel();
				}
			}
			finally 
			{
				TreeList.EndUpdate();
			}
		}
		
		/// <summary>
		/// Mirrors ApplyConfiguration in the other direction. VisibleColumns is cleared and rebuilt
		/// from only the currently visible columns, with their actual VisibleWidth, so hidden
		/// columns are left out and come back hidden when the configuration is applied.
		/// </summary>
		private void WriteToConfiguration(SceneExplorerConfiguration config)
		{
			config.SelectChildren = TreeList.SelectChildren;
			config.SelectInfluences = TreeList.SelectInfluences;
			config.SelectDependants = TreeList.SelectDependants;
			config.FindCaseSensitive = FindHandler.CaseSensitive;
			config.FindStyle = FindHandler.FindStyle;
			config.SyncSelection = SyncSelectionHandler.SyncSelection;
			config.ShowHierarchy = TreeList.ShowHierarchy;
			config.DisplayDependants = TreeList.DisplayDependants;
			config.DisplayInfluences = TreeList.DisplayInfluences;
			config.EditingEnabled = TreeList.EditingEnabled;
			config.MenuShown = MenuShown;
			config.AutoExpand = TreeList.AutoExpand;
			config.FindToolBar.Visible = FindToolBarShown;
			config.FindToolBar.Band = FindToolBar.Band;
			config.FindToolBar.BandIndex = FindToolBar.BandIndex;
			config.FindToolBar.Width = FindToolBar.Width;
			config.ViewToolBar.Visible = ViewToolBarShown;
			config.ViewToolBar.Band = ViewToolBar.Band;
			config.ViewToolBar.BandIndex = ViewToolBar.BandIndex;
			config.ViewToolBar.Width = ViewToolBar.Width;
			config.SelectionToolBar.Visible = SelectionToolBarShown;
			config.SelectionToolBar.Band = SelectionToolBar.Band;
			config.SelectionToolBar.BandIndex = SelectionToolBar.BandIndex;
			config.SelectionToolBar.Width = SelectionToolBar.Width;
			config.DisplayToolBar.Visible = DisplayToolBarShown;
			config.DisplayToolBar.Band = DisplayToolBar.Band;
			config.DisplayToolBar.BandIndex = DisplayToolBar.BandIndex;
			config.DisplayToolBar.Width = DisplayToolBar.Width;
			config.ContainerToolBar.Visible = ContainerToolBarShown;
			config.ContainerToolBar.Band = ContainerToolBar.Band;
			config.ContainerToolBar.BandIndex = ContainerToolBar.BandIndex;
			config.ContainerToolBar.Width = ContainerToolBar.Width;
			config.VisibleColumns.Clear();
			config.VisibleColumns.AddRange(
				TreeList.VisibleColumns.OfType<TreeListColumn>().Select(
					column => new ColumnConfiguration
						{
							FieldName = column.FieldName,
							VisibleIndex = column.VisibleIndex,
							VisibleWidth = column.VisibleWidth
						}));
			// Replaces the stored filter with a fresh snapshot taken from the facade's filter
			// model.
			config.Filter = ((SceneExplorerFilterModel)DataFacade.FilterModel).CreateConfiguration();
		}

		/// <summary>
		/// Pressing Return in the view selector with empty text does nothing. An unknown name, such
		/// as typing Lights when no configuration has that name, creates a configuration from the
		/// current state, registers it, saves it, adds an action item for it and switches to it, so
		/// the display does not change. A known name first saves the outgoing view and then
		/// switches to the named one.
		/// </summary>
		private void HandleViewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Return)
			{
				if (!string.IsNullOrEmpty(ViewSelector.Text))
				{
					SceneExplorerConfiguration configuration = ConfigurationManager.Instance.Configurations.FirstOrDefault(
						c => c.Name == ViewSelector.Text);


					if (configuration == null)
					{
						configuration = new SceneExplorerConfiguration();
						WriteToConfiguration(configuration);
						configuration.Name = ViewSelector.Text;
						ConfigurationManager.Instance.Configurations.Add(configuration);
						ConfigurationManager.Instance.SaveConfigurationForAutoLoad(configuration);
						SceneExplorerActionItemCreator.Instance.CreateActionItem(configuration);
						View = configuration;
					}
					else
					{
						if (View != null)
						{
							WriteToConfiguration(View);
							ConfigurationManager.Instance.SaveConfigurationForAutoLoad(View);
						}

						View = configuration;
					}
				}
			}
		}

		/// <summary>
		/// Only the first added item is used. Reselecting the current view returns early, which
		/// avoids a pointless save, and the outgoing view is saved before View changes.
		/// </summary>
		private void HandleViewChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0)
			{
				return;
			}

			var added = (SceneExplorerConfiguration)e.AddedItems[0];
			if (View == added)
			{
				return;
			}

			if (View != null)
			{
				WriteToConfiguration(View);
				ConfigurationManager.Instance.SaveConfigurationForAutoLoad(View);
			}

			View = added;
		}

		private void HandleSelectAllClick(object sender, EventArgs e)
		{
			TreeList.SelectAll();
		}

		private void HandleSelectNoneClick(object sender, EventArgs e)
		{
			TreeList.ClearSelection();
		}

		private void HandleSelectInvertClick(object sender, EventArgs e)
		{
			TreeList.InvertSelection();
		}

		/// <summary>
		/// Showing everything is done by disabling every filter item; HandleDisplayNoneClick does
		/// the reverse by enabling all of them.
		/// </summary>
		private void HandleDisplayAllClick(object sender, EventArgs e)
		{
			if (DataFacade == null || DataFacade.FilterModel == null)
			{
				return;
			}

			DataFacade.FilterModel.DisableFilterList(DataFacade.FilterModel.FilterList);
		}

		private void HandleDisplayNoneClick(object sender, EventArgs e)
		{
			if (DataFacade == null || DataFacade.FilterModel == null)
			{
				return;
			}

			DataFacade.FilterModel.EnableFilterList(DataFacade.FilterModel.FilterList);
		}

		/// <summary>
		/// Flips each filter item separately, so with A enabled and B disabled the result is A
		/// disabled and B enabled.
		/// </summary>
		private void HandleDisplayInvertClick(object sender, EventArgs e)
		{
			if (DataFacade == null || DataFacade.FilterModel == null)
			{
				return;
			}

			foreach (IFilterItem f in DataFacade.FilterModel.FilterList)
			{
				f.Enabled = !f.Enabled;
			}
		}

		/// <summary>
		/// Refreshes HasSelectedNodes and asks WPF to re-evaluate commands whose availability
		/// depends on the selection.
		/// </summary>
		private void HandleTreeListSelectionChanged(object sender, EventArgs e)
		{
			HasSelectedNodes = TreeList.Selection.Count != 0;
			CommandManager.InvalidateRequerySuggested();
		}

		private void HandleFindTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Return)
			{
				FindHandler.ExecuteFind();
			}
		}

		private void HandleDisableAccelerators(object sender, EventArgs e) { AppSDK.DisableAccelerators(); }

		private void HandleEnableAccelerators(object sender, EventArgs e) { AppSDK.EnableAccelerators(); }

		/// <summary>
		/// When the control leaves the tree, its traversal nodes are released and the current
		/// view's state is saved, so the next load restores it.
		/// </summary>
		private void HandleUnloaded(object sender, EventArgs e)
		{
			if (DataFacade != null)
			{
				DataFacade.ReleaseTraversalNodes();
			}

			if (View != null)
			{
				WriteToConfiguration(View);
				ConfigurationManager.Instance.SaveConfigurationForAutoLoad(View);
			}
		}

		private void HandleCollapseAllClick(object sender, EventArgs e)
		{
			TreeList.CollapseAll();
		}

		private void HandleExpandAllClick(object sender, EventArgs e)
		{
			TreeList.ExpandAll();
		}

		/// <summary>
		/// Changes only the selected nodes themselves; their descendants keep their own expanded
		/// state.
		/// </summary>
		private void HandleCollapseSelectedClick(object sender, EventArgs e)
		{
			foreach (TreeListNode node in TreeList.Selection)
			{
				node.Expanded = false;
			}
		}

		private void HandleExpandSelectedClick(object sender, EventArgs e)
		{
			foreach (TreeListNode node in TreeList.Selection)
			{
				node.Expanded = true;
			}
		}

		/// <summary>
		/// Opens the WPF context menu only for the right mouse button.
		/// </summary>
		void HandleTreeListRightClick(object sender, Windows.MouseEventArgs e)
		{
			if (e.Button == Windows.MouseButtons.Right)
			{
				ExplorerContextMenu.IsOpen = true;
			}
		}

		/// <summary>
		/// The newly chosen set inherits the enabled state of the sets it replaced: if any removed
		/// item was enabled, the new one is enabled too. The tree selection then becomes every node
		/// for which the item's Filter returns false.
		/// </summary>
		private void HandleSelectionSetSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (0 < e.AddedItems.Count)
			{
				var item = (NamedSelectionSetFilterItem)e.AddedItems[0];
				bool shouldBeEnabled = e.RemovedItems.OfType<NamedSelectionSetFilterItem>().Any(f => f.Enabled);
				item.Enabled = shouldBeEnabled;

				List<TraversalNode> results = DataFacade.FindAll(node => !item.Filter(node));
				TreeList.SetSelectedNodes(results);
			}
		}

		/// <summary>
		/// The search button toggles the window, and does nothing while no facade is set.
		/// </summary>
		private void HandleSearchClick(object sender, EventArgs e)
		{
			if (DataFacade == null)
			{
				return;
			}

			if (SearchWindow == null)
			{
				ShowSearchWindow();
			}
			else
			{
				SearchWindow.Close();
			}
		}

		/// <summary>
		/// The window's owner is set to the native handle of this control's HwndSource, so the
		/// window stays tied to the host window; this requires the control to be shown in an
		/// HwndSource. The shared SearchFilterModel is kept across openings, and SelectSearchNodes
		/// applies it as soon as the window is shown.
		/// </summary>
		private void ShowSearchWindow()
		{
			SearchWindow = new SceneExplorerFilterWindow();
			var wihSearchWindow = new WindowInteropHelper(SearchWindow)
				{
					Owner = ((HwndSource)PresentationSource.FromDependencyObject(this)).Handle
				};
			SearchWindowBounds.ManageWindow(SearchWindow);

			SearchWindow.Title = string.Format(MaxWpfContentResources.Resources["SearchWindowFormat"].ToString(), GetViewName());
			SearchWindow.Properties = UserProperties;
			SearchWindow.Closed += HandleSearchWindowClosed;
			SearchWindow.FilterModel = SearchFilterModel;
			SearchWindow.Show();
			SelectSearchNodes();
		}

		private void HandleSearchFilterItemChanged(object sender, EventArgs e)
		{
			SelectSearchNodes();
		}

		private void HandleSearchWindowClosed(object sender, EventArgs e)
		{
			SearchWindow = null;
		}

		/// <summary>
		/// When no search filter is enabled, the current selection is left alone rather than
		/// cleared. Otherwise every node the search filter returns false for is selected.
		/// </summary>
		private void SelectSearchNodes()
		{
			if (SearchFilterModel.IsAnyFilterEnabled())
			{
				List<TraversalNode> results = TreeList.DataFacade.FindAll(node => !SearchFilterModel.Filter(node));
				TreeList.SetSelectedNodes(results);
			}
		}

		/// <summary>
		/// Window titles use the current view's name, or the resource action text when no view is
		/// set.
		/// </summary>
		private string GetViewName()
		{
			if (View != null)
			{
				return View.Name;
			}

			return MaxWpfContentResources.Resources["WpfSceneExplorerActionText"].ToString();
		}

		private void HandleFilterClick(object sender, EventArgs e)
		{
			if (DataFacade == null)
			{
				return;
			}

			if (FilterWindow == null)
			{
				ShowFilterWindow();
			}
			else
			{
				FilterWindow.Close();
			}
		}

		/// <summary>
		/// Unlike the search window, this window edits the facade's condition filter model, and
		/// opening it enables that condition model.
		/// </summary>
		private void ShowFilterWindow()
		{
			FilterWindow = new SceneExplorerFilterWindow();
			var wihFilterWindow = new WindowInteropHelper(FilterWindow)
				{
					Owner = ((HwndSource)PresentationSource.FromDependencyObject(this)).Handle
				};

			FilterWindowBounds.ManageWindow(FilterWindow);

			FilterWindow.FilterModel = ((SceneExplorerFilterModel)DataFacade.FilterModel).ConditionFilterModel;
			FilterWindow.Title = string.Format(MaxWpfContentResources.Resources["FilterWindowFormat"].ToString(), GetViewName());
			FilterWindow.Properties = UserProperties;
			FilterWindow.Closed += HandleFilterWindowClosed;
			((SceneExplorerFilterModel)DataFacade.FilterModel).ConditionFilterModel.Enabled = true;
			FilterWindow.Show();
		}

		private void HandleFilterWindowClosed(object sender, EventArgs e)
		{
			FilterWindow = null;
		}

		/// <summary>
		/// The properties offered in the search and filter windows: the facade's item properties
		/// minus the key and parent field names, ordered by display name. It returns null while no
		/// facade is set.
		/// </summary>
		private IEnumerable<PropertyDescriptor> UserProperties
		{
			get	{ 
				if (DataFacade != null)
				{
					return DataFacade.GetItemProperties()
						.OfType<PropertyDescriptor>()
						.Where(p => p.Name != DataFacade.KeyFieldName && p.Name != DataFacade.ParentFieldName)
						.OrderBy(p => p.DisplayName);
				}
				return null;
			}
		}

		/// <summary>
		/// Non-null only while the search window is open; HandleSearchWindowClosed resets it, and
		/// HandleSearchClick uses it to decide whether to open or close.
		/// </summary>
		private SceneExplorerFilterWindow SearchWindow { get; set; }
		private FilterModel SearchFilterModel { get; set; }
		/// <summary>
		/// Tracks the open filter window in the same way, and ApplyConfiguration uses it to refresh
		/// that window after a view change.
		/// </summary>
		private SceneExplorerFilterWindow FilterWindow { get; set; }
	}
}
