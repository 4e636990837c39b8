// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using UiViewModels.Actions;

namespace UiViewModels.ActionContainer
{
    /// <summary>
    /// View model of a menu bar: its tabs and display options.
    /// </summary>
    public class Toolbar : INotifyPropertyChanged
    {
        public const string TitlePropertyName = "Title";
        public const string TabsPropertyName = "Tabs";
        public const string IsBrowseModePropertyName = "IsBrowseMode";
        public const string ShowIconPropertyName = "ShowIcon";
        public const string ShowTextPropertyName = "ShowText";
        private const string ShowShortcutKeysPropertyName = "ShowShortcutKeys";

        private string mTitle;
        private ObservableCollection<ToolbarTab> mTabs;
        private bool mIsBrowseMode;
        private bool mShowIcon = true;
        private bool mShowText = true;
        private bool mShowShortcutKeys;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return mTitle; }
            set { if (mTitle != value) { mTitle = value; RaisePropertyChanged(TitlePropertyName); } }
        }

        public ObservableCollection<ToolbarTab> Tabs
        {
            get { return mTabs; }
            set { if (mTabs != value) { mTabs = value; RaisePropertyChanged(TabsPropertyName); } }
        }

        /// <summary>True while the bar is browsed with the keyboard.</summary>
        public bool IsBrowseMode
        {
            get { return mIsBrowseMode; }
            set { if (mIsBrowseMode != value) { mIsBrowseMode = value; RaisePropertyChanged(IsBrowseModePropertyName); } }
        }

        public bool ShowIcon
        {
            get { return mShowIcon; }
            set { if (mShowIcon != value) { mShowIcon = value; RaisePropertyChanged(ShowIconPropertyName); } }
        }

        public bool ShowText
        {
            get { return mShowText; }
            set { if (mShowText != value) { mShowText = value; RaisePropertyChanged(ShowTextPropertyName); } }
        }

        /// <summary>True while the keyboard access keys are shown.</summary>
        public bool ShowShortcutKeys
        {
            get { return mShowShortcutKeys; }
            set { if (mShowShortcutKeys != value) { mShowShortcutKeys = value; RaisePropertyChanged(ShowShortcutKeysPropertyName); } }
        }

        /// <summary>
        /// Leaves keyboard browsing: the access keys are hidden and browse mode ends.
        /// </summary>
        public void ResetBrowseMode()
        {
            ShowShortcutKeys = false;
            IsBrowseMode = false;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// View model of a menu bar tab, holding its panels.
    /// </summary>
    public class ToolbarTab : INotifyPropertyChanged
    {
        public const string NamePropertyName = "Name";
        private const string ImagePropertyName = "Image";

        private string mName;
        // Kept as object so the class loads where the WPF imaging types are absent.
        private object mImage;
        private readonly ObservableCollection<ToolbarPanel> mPanels = new ObservableCollection<ToolbarPanel>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return mName; }
            set { if (mName != value) { mName = value; RaisePropertyChanged(NamePropertyName); } }
        }

        public ImageSource Image
        {
            get { return (ImageSource)mImage; }
            set { if (mImage != value) { mImage = value; RaisePropertyChanged(ImagePropertyName); } }
        }

        public ObservableCollection<ToolbarPanel> Panels
        {
            get { return mPanels; }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// View model of a panel of items. A clone is a separate panel (same runtime type) with
    /// clones of the items, as used for floating copies.
    /// </summary>
    public class ToolbarPanel : INotifyPropertyChanged, ICloneable
    {
        public const string NamePropertyName = "Name";
        public const string StripIconPropertyName = "StripIcon";
        public const string StripTextPropertyName = "StripText";
        public const string IsFlyoutModePropertyName = "IsFlyoutMode";
        private const string IsSeparatorPropertyName = "IsSeparator";

        private string mName;
        private bool mStripIcon;
        private bool mStripText;
        private bool mIsFlyoutMode;
        private bool mIsSeparator;
        private ObservableCollection<ToolbarItem> mItems = new ObservableCollection<ToolbarItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return mName; }
            set { if (mName != value) { mName = value; RaisePropertyChanged(NamePropertyName); } }
        }

        /// <summary>True when the panel's items show no icon.</summary>
        public bool StripIcon
        {
            get { return mStripIcon; }
            set { if (mStripIcon != value) { mStripIcon = value; RaisePropertyChanged(StripIconPropertyName); } }
        }

        /// <summary>True when the panel's items show no text.</summary>
        public bool StripText
        {
            get { return mStripText; }
            set { if (mStripText != value) { mStripText = value; RaisePropertyChanged(StripTextPropertyName); } }
        }

        public bool IsFlyoutMode
        {
            get { return mIsFlyoutMode; }
            set { if (mIsFlyoutMode != value) { mIsFlyoutMode = value; RaisePropertyChanged(IsFlyoutModePropertyName); } }
        }

        /// <summary>True when this entry separates panels instead of holding items.</summary>
        public bool IsSeparator
        {
            get { return mIsSeparator; }
            set { if (mIsSeparator != value) { mIsSeparator = value; RaisePropertyChanged(IsSeparatorPropertyName); } }
        }

        public ObservableCollection<ToolbarItem> Items
        {
            get { return mItems; }
        }

        public object Clone()
        {
            ToolbarPanel copy = (ToolbarPanel)MemberwiseClone();
            copy.PropertyChanged = null;
            copy.mItems = new ObservableCollection<ToolbarItem>();
            foreach (ToolbarItem item in mItems)
            {
                ToolbarItem itemCopy = (ToolbarItem)item.Clone();
                itemCopy.Owner = copy;
                copy.mItems.Add(itemCopy);
            }
            return copy;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// View model of one menu entry. A clone has the same runtime type and values but no
    /// change subscribers.
    /// </summary>
    public class ToolbarItem : INotifyPropertyChanged, ICloneable
    {
        private const string ActionPropertyName = "Action";
        private const string TitlePropertyName = "Title";
        private const string UseCustomTitlePropertyName = "UseCustomTitle";
        private const string IsSeparatorPropertyName = "IsSeparator";
        private const string OwnerPropertyName = "Owner";
        private const string ToolTipPropertyName = "ToolTip";
        private const string ImagePropertyName = "Image";
        private const string HasAssignedIconPropertyName = "HasAssignedIcon";
        private const string IsHighlightedPropertyName = "IsHighlighted";

        private ICuiActionCommand mAction;
        private string mTitle;
        private bool mUseCustomTitle;
        private bool mIsSeparator;
        private ToolbarPanel mOwner;
        private object mToolTip;
        // Kept as object so the class loads where the WPF imaging types are absent.
        private object mImage;
        private bool mHasAssignedIcon;
        private bool mIsHighlighted;

        public event PropertyChangedEventHandler PropertyChanged;

        public ICuiActionCommand Action
        {
            get { return mAction; }
            set { if (mAction != value) { mAction = value; RaisePropertyChanged(ActionPropertyName); } }
        }

        public string Title
        {
            get { return mTitle; }
            set { if (mTitle != value) { mTitle = value; RaisePropertyChanged(TitlePropertyName); } }
        }

        public bool UseCustomTitle
        {
            get { return mUseCustomTitle; }
            set { if (mUseCustomTitle != value) { mUseCustomTitle = value; RaisePropertyChanged(UseCustomTitlePropertyName); } }
        }

        public bool IsSeparator
        {
            get { return mIsSeparator; }
            set { if (mIsSeparator != value) { mIsSeparator = value; RaisePropertyChanged(IsSeparatorPropertyName); } }
        }

        /// <summary>The panel the item belongs to.</summary>
        public ToolbarPanel Owner
        {
            get { return mOwner; }
            set { if (mOwner != value) { mOwner = value; RaisePropertyChanged(OwnerPropertyName); } }
        }

        public object ToolTip
        {
            get { return mToolTip; }
            set { if (mToolTip != value) { mToolTip = value; RaisePropertyChanged(ToolTipPropertyName); } }
        }

        public ImageSource Image
        {
            get { return (ImageSource)mImage; }
            set { if (mImage != value) { mImage = value; RaisePropertyChanged(ImagePropertyName); } }
        }

        /// <summary>True once an icon was chosen for the item's action.</summary>
        public bool HasAssignedIcon
        {
            get { return mHasAssignedIcon; }
            set { if (mHasAssignedIcon != value) { mHasAssignedIcon = value; RaisePropertyChanged(HasAssignedIconPropertyName); } }
        }

        public bool IsHighlighted
        {
            get { return mIsHighlighted; }
            set { if (mIsHighlighted != value) { mIsHighlighted = value; RaisePropertyChanged(IsHighlightedPropertyName); } }
        }

        public object Clone()
        {
            ToolbarItem copy = (ToolbarItem)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
