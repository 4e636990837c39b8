// Stand-in for the host's API, written from this project's calls.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace UiViewModels.Workspaces
{
    /// <summary>
    /// A workspace as listed in the workspace manager.
    /// </summary>
    public class WorkspaceLoaderItem : INotifyPropertyChanged
    {
        private string mIdentifier;
        private string mName;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>File-safe key of the workspace.</summary>
        public string Identifier
        {
            get { return mIdentifier; }
            set { if (mIdentifier != value) { mIdentifier = value; RaisePropertyChanged("Identifier"); } }
        }

        /// <summary>Displayed name of the workspace.</summary>
        public string Name
        {
            get { return mName; }
            set { if (mName != value) { mName = value; RaisePropertyChanged("Name"); } }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// View model of the workspace manager dialog.
    /// </summary>
    public class WorkspaceManager : INotifyPropertyChanged
    {
        public const string WorkspacesPropertyName = "Workspaces";
        public const string CurrentActiveWorkspacePropertyName = "CurrentActiveWorkspace";
        public const string SaveAsNewCommandPropertyName = "SaveAsNewCommand";
        public const string SaveAsDefaultCommandPropertyName = "SaveAsDefaultCommand";
        public const string RestoreToDefaultCommandPropertyName = "RestoreToDefaultCommand";
        public const string BrowseEntryScriptCommandPropertyName = "BrowseEntryScriptCommand";
        public const string BrowseExitScriptCommandPropertyName = "BrowseExitScriptCommand";
        public const string ProcessSaveAsNewCommandPropertyName = "ProcessSaveAsNewCommand";

        private readonly ObservableCollection<WorkspaceLoaderItem> mWorkspaces = new ObservableCollection<WorkspaceLoaderItem>();
        private WorkspaceLoaderItem mCurrentActiveWorkspace;
        private ICommand mSaveAsNewCommand;
        private ICommand mSaveAsDefaultCommand;
        private ICommand mRestoreToDefaultCommand;
        private ICommand mBrowseEntryScriptCommand;
        private ICommand mBrowseExitScriptCommand;
        private ICommand mProcessSaveAsNewCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<WorkspaceLoaderItem> Workspaces
        {
            get { return mWorkspaces; }
        }

        public WorkspaceLoaderItem CurrentActiveWorkspace
        {
            get { return mCurrentActiveWorkspace; }
            set { if (mCurrentActiveWorkspace != value) { mCurrentActiveWorkspace = value; RaisePropertyChanged(CurrentActiveWorkspacePropertyName); } }
        }

        /// <summary>Saves the workspace given as parameter as a new one.</summary>
        public ICommand SaveAsNewCommand
        {
            get { return mSaveAsNewCommand; }
            set { if (mSaveAsNewCommand != value) { mSaveAsNewCommand = value; RaisePropertyChanged(SaveAsNewCommandPropertyName); } }
        }

        public ICommand SaveAsDefaultCommand
        {
            get { return mSaveAsDefaultCommand; }
            set { if (mSaveAsDefaultCommand != value) { mSaveAsDefaultCommand = value; RaisePropertyChanged(SaveAsDefaultCommandPropertyName); } }
        }

        public ICommand RestoreToDefaultCommand
        {
            get { return mRestoreToDefaultCommand; }
            set { if (mRestoreToDefaultCommand != value) { mRestoreToDefaultCommand = value; RaisePropertyChanged(RestoreToDefaultCommandPropertyName); } }
        }

        public ICommand BrowseEntryScriptCommand
        {
            get { return mBrowseEntryScriptCommand; }
            set { if (mBrowseEntryScriptCommand != value) { mBrowseEntryScriptCommand = value; RaisePropertyChanged(BrowseEntryScriptCommandPropertyName); } }
        }

        public ICommand BrowseExitScriptCommand
        {
            get { return mBrowseExitScriptCommand; }
            set { if (mBrowseExitScriptCommand != value) { mBrowseExitScriptCommand = value; RaisePropertyChanged(BrowseExitScriptCommandPropertyName); } }
        }

        /// <summary>Asks for a name and then runs SaveAsNewCommand; takes this manager as parameter.</summary>
        public ICommand ProcessSaveAsNewCommand
        {
            get { return mProcessSaveAsNewCommand; }
            set { if (mProcessSaveAsNewCommand != value) { mProcessSaveAsNewCommand = value; RaisePropertyChanged(ProcessSaveAsNewCommandPropertyName); } }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
