// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace UiViewModels.ViewportTabs
{
    /// <summary>
    /// View model of the viewport layout tabs.
    /// </summary>
    public class Viewports : INotifyPropertyChanged
    {
        public const string ViewsPropertyName = "Views";
        public const string CanCreateMoreViewsPropertyName = "CanCreateMoreViews";
        public const string IsInAddingPropertyName = "IsInAdding";
        public const string IsEditingPresetsPropertyName = "IsEditingPresets";
        public const string CreateCommandPropertyName = "CreateCommand";
        public const string PresetsPropertyName = "Presets";
        public const string MainWindowHwndPropertyName = "MainWindowHwnd";
        public const string IsTabSettingsPanelOpenPropertyName = "IsTabSettingsPanelOpen";

        private readonly ObservableCollection<object> mViews = new ObservableCollection<object>();
        private readonly ObservableCollection<object> mPresets = new ObservableCollection<object>();
        private bool mCanCreateMoreViews;
        private bool mIsInAdding;
        private bool mIsEditingPresets;
        private ICommand mCreateCommand;
        private IntPtr mMainWindowHwnd;
        private bool mIsTabSettingsPanelOpen;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The layout tabs shown.</summary>
        public ObservableCollection<object> Views
        {
            get { return mViews; }
        }

        /// <summary>The layouts offered when adding a tab.</summary>
        public ObservableCollection<object> Presets
        {
            get { return mPresets; }
        }

        public bool CanCreateMoreViews
        {
            get { return mCanCreateMoreViews; }
            set { if (mCanCreateMoreViews != value) { mCanCreateMoreViews = value; RaisePropertyChanged(CanCreateMoreViewsPropertyName); } }
        }

        public bool IsInAdding
        {
            get { return mIsInAdding; }
            set { if (mIsInAdding != value) { mIsInAdding = value; RaisePropertyChanged(IsInAddingPropertyName); } }
        }

        public bool IsEditingPresets
        {
            get { return mIsEditingPresets; }
            set { if (mIsEditingPresets != value) { mIsEditingPresets = value; RaisePropertyChanged(IsEditingPresetsPropertyName); } }
        }

        public ICommand CreateCommand
        {
            get { return mCreateCommand; }
            set { if (mCreateCommand != value) { mCreateCommand = value; RaisePropertyChanged(CreateCommandPropertyName); } }
        }

        /// <summary>Handle of the application's main window.</summary>
        public IntPtr MainWindowHwnd
        {
            get { return mMainWindowHwnd; }
            set { if (mMainWindowHwnd != value) { mMainWindowHwnd = value; RaisePropertyChanged(MainWindowHwndPropertyName); } }
        }

        public bool IsTabSettingsPanelOpen
        {
            get { return mIsTabSettingsPanelOpen; }
            set { if (mIsTabSettingsPanelOpen != value) { mIsTabSettingsPanelOpen = value; RaisePropertyChanged(IsTabSettingsPanelOpenPropertyName); } }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
