// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ExplorerFramework;

namespace SceneExplorer
{
    /// <summary>
    /// The saved scene explorer views. Configurations raises CollectionChanged when views are
    /// added or removed.
    /// </summary>
    public class ConfigurationManager
    {
        private static readonly ConfigurationManager sInstance = new ConfigurationManager();

        private ConfigurationManager()
        {
            Configurations = new ObservableCollection<SceneExplorerConfiguration>();
        }

        public static ConfigurationManager Instance
        {
            get { return sInstance; }
        }

        public ObservableCollection<SceneExplorerConfiguration> Configurations { get; private set; }

        /// <summary>
        /// Writes the view to the host's settings so it is loaded again next session; the
        /// stand-in keeps no settings store.
        /// </summary>
        public void SaveConfigurationForAutoLoad(SceneExplorerConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
        }
    }

    /// <summary>
    /// Creates the action item for a view that is added after the batch of action items.
    /// </summary>
    public interface IDynamicActionCreator
    {
        void CreateActionItem(SceneExplorerConfiguration configuration);
    }

    /// <summary>
    /// One named scene explorer view: options, tool bar layout, visible columns and filter state.
    /// </summary>
    public class SceneExplorerConfiguration
    {
        public SceneExplorerConfiguration()
        {
            FindToolBar = new ToolBarConfiguration();
            ViewToolBar = new ToolBarConfiguration();
            SelectionToolBar = new ToolBarConfiguration();
            DisplayToolBar = new ToolBarConfiguration();
            ContainerToolBar = new ToolBarConfiguration();
            VisibleColumns = new List<ColumnConfiguration>();
        }

        public string Name { get; set; }

        public bool SelectChildren { get; set; }

        public bool SelectInfluences { get; set; }

        public bool SelectDependants { get; set; }

        public bool FindCaseSensitive { get; set; }

        public FindStyle FindStyle { get; set; }

        public bool SyncSelection { get; set; }

        public bool ShowHierarchy { get; set; }

        public bool DisplayDependants { get; set; }

        public bool DisplayInfluences { get; set; }

        public bool EditingEnabled { get; set; }

        public bool MenuShown { get; set; }

        public bool AutoExpand { get; set; }

        public ToolBarConfiguration FindToolBar { get; private set; }

        public ToolBarConfiguration ViewToolBar { get; private set; }

        public ToolBarConfiguration SelectionToolBar { get; private set; }

        public ToolBarConfiguration DisplayToolBar { get; private set; }

        public ToolBarConfiguration ContainerToolBar { get; private set; }

        public List<ColumnConfiguration> VisibleColumns { get; private set; }

        /// <summary>
        /// The filter state, null until one is written.
        /// </summary>
        public SceneExplorerFilterConfiguration Filter { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ToolBarConfiguration
    {
        public bool Visible { get; set; }

        public int Band { get; set; }

        public int BandIndex { get; set; }

        public double Width { get; set; }
    }

    public class ColumnConfiguration
    {
        public string FieldName { get; set; }

        public int VisibleIndex { get; set; }

        public int VisibleWidth { get; set; }
    }
}
