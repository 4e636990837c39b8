// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UiViewModels.ViewportTabs;
using UiViewModels.Workspaces;

namespace ManagedServices.Workspaces
{
    /// <summary>
    /// Keeps a workspace manager view model in step with the host's workspaces: it lists them,
    /// shows the active one, and saves new ones into the host.
    /// </summary>
    public class WorkspaceSynch
    {
        private static readonly object sLock = new object();
        private static readonly List<KeyValuePair<string, string>> sWorkspaces = new List<KeyValuePair<string, string>>();
        private static string sActiveIdentifier;

        private WorkspaceManager mViewModel;

        /// <summary>
        /// Stand-in only: adds a workspace (identifier and displayed name) to the host, or
        /// renames the one with that identifier.
        /// </summary>
        public static void AddHostWorkspace(string identifier, string name)
        {
            if (identifier == null)
                throw new ArgumentNullException("identifier");

            lock (sLock)
            {
                int index = sWorkspaces.FindIndex(w => w.Key == identifier);
                var entry = new KeyValuePair<string, string>(identifier, name);
                if (index >= 0)
                    sWorkspaces[index] = entry;
                else
                    sWorkspaces.Add(entry);
                if (sActiveIdentifier == null)
                    sActiveIdentifier = identifier;
            }
        }

        /// <summary>
        /// Attaches the view model: gives it the save-as-new command, fills it with the host's
        /// workspaces, and makes the host follow the workspace chosen in it.
        /// </summary>
        public void Configure(WorkspaceManager viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            if (mViewModel != null)
                mViewModel.PropertyChanged -= HandleViewModelPropertyChanged;

            mViewModel = viewModel;
            mViewModel.SaveAsNewCommand = new SaveAsNewWorkspaceCommand(this);
            ReparseWorkspaces();
            mViewModel.PropertyChanged += HandleViewModelPropertyChanged;
        }

        /// <summary>
        /// Refills the view model's workspace list from the host and selects the active one.
        /// </summary>
        public void ReparseWorkspaces()
        {
            if (mViewModel == null)
                return;

            List<KeyValuePair<string, string>> workspaces;
            string active;
            lock (sLock)
            {
                workspaces = sWorkspaces.ToList();
                active = sActiveIdentifier;
            }

            mViewModel.PropertyChanged -= HandleViewModelPropertyChanged;
            try
            {
                mViewModel.Workspaces.Clear();
                WorkspaceLoaderItem activeItem = null;
                foreach (var workspace in workspaces)
                {
                    var item = new WorkspaceLoaderItem { Identifier = workspace.Key, Name = workspace.Value };
                    mViewModel.Workspaces.Add(item);
                    if (workspace.Key == active)
                        activeItem = item;
                }
                mViewModel.CurrentActiveWorkspace = activeItem;
            }
            finally
            {
                mViewModel.PropertyChanged += HandleViewModelPropertyChanged;
            }
        }

        private void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != WorkspaceManager.CurrentActiveWorkspacePropertyName)
                return;

            WorkspaceLoaderItem current = mViewModel.CurrentActiveWorkspace;
            if (current != null)
                SetActive(current.Identifier);
        }

        private void SaveAsNew(WorkspaceLoaderItem workspace)
        {
            AddHostWorkspace(workspace.Identifier, workspace.Name);
            SetActive(workspace.Identifier);
            ReparseWorkspaces();
        }

        private static void SetActive(string identifier)
        {
            lock (sLock)
            {
                sActiveIdentifier = identifier;
            }
        }

        /// <summary>
        /// Saves the WorkspaceLoaderItem given as parameter as a new host workspace and makes it
        /// the active one.
        /// </summary>
        private class SaveAsNewWorkspaceCommand : ICommand
        {
            private readonly WorkspaceSynch mOwner;

            public SaveAsNewWorkspaceCommand(WorkspaceSynch owner)
            {
                mOwner = owner;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return parameter is WorkspaceLoaderItem;
            }

            public void Execute(object parameter)
            {
                WorkspaceLoaderItem workspace = parameter as WorkspaceLoaderItem;
                if (workspace != null)
                    mOwner.SaveAsNew(workspace);
            }
        }
    }
}

namespace ManagedServices.ViewportTabs
{
    /// <summary>
    /// Connects the viewport tabs view model and its control to the host's viewports.
    /// </summary>
    public class ViewportSynch
    {
        private static readonly List<object> sLayouts = new List<object>();

        // Kept as object so the class loads where the WPF framework types are absent.
        private object mControl;

        /// <summary>
        /// Stand-in only: the host's viewport layouts, which a run gives; ConfigureControl shows
        /// them as the control's tabs.
        /// </summary>
        public static List<object> Layouts
        {
            get { return sLayouts; }
        }

        /// <summary>The control showing the tabs.</summary>
        public FrameworkElement Control
        {
            set { mControl = value; }
        }

        /// <summary>
        /// Applies a view model change to the host's viewports (host effect; the stand-in has no
        /// viewports).
        /// </summary>
        public void HandleViewportsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Prepares Control for the host's viewports: its view model (the DataContext) gets the
        /// host's layouts as its views.
        /// </summary>
        public void ConfigureControl()
        {
            if (mControl == null)
                throw new InvalidOperationException("Control must be set before ConfigureControl.");

            Viewports viewports = (Viewports)((FrameworkElement)mControl).DataContext;
            foreach (object layout in sLayouts)
                viewports.Views.Add(layout);
        }
    }
}
