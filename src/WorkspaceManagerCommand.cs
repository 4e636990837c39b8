using CoreManagedUiControls.MaxDialogs.Workspaces;
using ManagedServices;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using UiViewModels.Actions;
using MaxWpfContent.WorkspaceCommands;
using System.Windows.Controls;
using WPFCustomControls;
using UiViewModels.Workspaces;
using WPFCustomControls.Customization;
using ManagedServices.Workspaces;

namespace MaxWpfContent
{
    /// <summary>
    /// WorkspaceManagerCommand is the action command for Showing the Workspace Manager Ui and Managing the Workspaces.
    /// </summary>
    public class WorkspaceManagerCommand : CuiActionCommandAdapter
    {
        /// <summary>
        /// Single shared instance, so the Dialog property below allows only one manager window at a
        /// time.
        /// </summary>
        private static readonly WorkspaceManagerCommand sInstance = new WorkspaceManagerCommand();

        #region CuiActionCommandAdapter Implementation

        /// <summary>
        /// Gets the localized text used by the action command display.
        /// </summary>
        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["WorkspaceManagerActionName"] as string; }
        }

        /// <summary>
        /// Gets the localized text used to categorize the action command.
        /// </summary>
        public override string Category
        {
            get { return MaxWpfContentResources.Resources["WorkspaceCategoryName"] as string; }
        }


        /// <summary>
        /// Executes the workspace manager command.
        /// </summary>
        public override void Execute(object parameter)
        {
            // A manager window is already open; the existing window is left as it is.
            if (Dialog != null) return;

            Window window = new Window()
            {
                Title = MaxWpfContentResources.Resources["ManagedWorkspacesDialogTitle"] as string
            };
            // Assigned before setup so CanExecute reports false from here on.
            Dialog = window;
            // Only the first opening uses these defaults (centered, 570 by 600). Later openings
            // reuse the static memento and its last bounds.
            if (Memento == null)
            {
                Memento = new WindowBoundsMemento();
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Width = 570;
                window.Height = 600;
            }
            Memento.ManageWindow(Dialog);
            // Minimum sizes apply on every opening, including bounds restored by the memento.
            window.MinWidth = 570;
            window.MinHeight = 480;

            WindowInteropHelper interopHelper = new WindowInteropHelper(Dialog);
            // The owner is a native window handle, so it is set through WindowInteropHelper rather
            // than Window.Owner.
            interopHelper.Owner = AppSDK.GetMaxHWND();

            WorkspaceManager workspaceManager = new WorkspaceManager();
            workspaceManager.ProcessSaveAsNewCommand = new MaxWpfContent.WorkspaceCommands.ProcessSaveAsNewCommand();
            UserControl control = CreateControl();
            // The bindings made in CreateControl have no Source and resolve against this
            // DataContext.
            control.DataContext = workspaceManager;
            Dialog.Content = control;

            SynchObject = new WorkspaceSynch();
            SynchObject.Configure(workspaceManager);

            window.Closed += HandleWorkspaceManagementDialogClosed;
            // Both workspace notifications reparse the workspaces through the same handler.
            WorkspaceCollectionListener = new MaxNotificationListener(MaxNotificationCodes.PostWorkspaceCollectionChanged);
            WorkspaceCollectionListener.NotificationRaised += Listener_NotificationRaised;
            WorkspaceChangeListener = new MaxNotificationListener(MaxNotificationCodes.PostWorkspaceChanged);
            WorkspaceChangeListener.NotificationRaised += Listener_NotificationRaised;
            AppSDK.ConfigureWindowForMax(window, true);
            window.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
            // Modeless, so Execute returns at once and the Closed handler does the cleanup.
            window.Show();
        }

        private UserControl CreateControl()
        {
            WorkspaceManagement management = new WorkspaceManagement();
            Binding binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.WorkspacesPropertyName);
            management.SetBinding(WorkspaceManagement.WorkspacesProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.CurrentActiveWorkspacePropertyName);
            // Only the active workspace binds two-way, so a choice made in the control writes back
            // to the manager; the other bindings only read.
            binding.Mode = BindingMode.TwoWay;
            management.SetBinding(WorkspaceManagement.CurrentActiveWorkspaceProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.SaveAsNewCommandPropertyName);
            management.SetBinding(WorkspaceManagement.SaveAsNewCommandProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.SaveAsDefaultCommandPropertyName);
            management.SetBinding(WorkspaceManagement.SaveAsDefaultCommandProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.RestoreToDefaultCommandPropertyName);
            management.SetBinding(WorkspaceManagement.ResetToDefaultsCommandProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.BrowseEntryScriptCommandPropertyName);
            management.SetBinding(WorkspaceManagement.BrowseEntryScriptCommandProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.BrowseExitScriptCommandPropertyName);
            management.SetBinding(WorkspaceManagement.BrowseExitScriptCommandProperty, binding);

            binding = new Binding(UiViewModels.Workspaces.WorkspaceManager.ProcessSaveAsNewCommandPropertyName);
            management.SetBinding(WorkspaceManagement.ProcessSaveAsNewCommandProperty, binding);

            return management;
        }

        private Window Dialog { get; set; }

        private void Listener_NotificationRaised(object sender, MaxNotificationEventArgs e)
        {
            if (SynchObject != null)
            {
                SynchObject.ReparseWorkspaces();
            }
        }

        private MaxNotificationListener mWorkspaceCollectionListener;

        private MaxNotificationListener WorkspaceCollectionListener
        {
            get { return mWorkspaceCollectionListener; }
            set
            {
                // Assigning a new listener or null disposes the previous one; assigning the same
                // instance is ignored so it is not disposed.
                if (mWorkspaceCollectionListener == value) return;
                if (mWorkspaceCollectionListener != null)
                    mWorkspaceCollectionListener.Dispose();
                mWorkspaceCollectionListener = value;
            }
        }

        private MaxNotificationListener mWorkspaceChangeListener;

        private MaxNotificationListener WorkspaceChangeListener
        {
            get { return mWorkspaceChangeListener; }
            set
            {
                if (mWorkspaceChangeListener == value) return;
                if (mWorkspaceChangeListener != null)
                    mWorkspaceChangeListener.Dispose();
                mWorkspaceChangeListener = value;
            }
        }

        private WorkspaceSynch SynchObject { get; set; }

        private void HandleWorkspaceManagementDialogClosed(object sender, EventArgs e)
        {
            if (Dialog != null)
            {
                Dialog.Closed -= HandleWorkspaceManagementDialogClosed;
            }

            if (WorkspaceChangeListener != null)
            {
                // Handlers are removed before the null assignment disposes each listener.
                WorkspaceChangeListener.NotificationRaised -= Listener_NotificationRaised;
                WorkspaceChangeListener = null;
            }

            if (WorkspaceCollectionListener != null)
            {
                WorkspaceCollectionListener.NotificationRaised -= Listener_NotificationRaised; 
                WorkspaceCollectionListener = null;
            }

            SynchObject = null;
            // Clearing Dialog lets CanExecute return true and Execute open a new window.
            Dialog = null;
        }

        /// <summary>
        /// Gets the default internal name of the command.  Note that internal locations are in English. 
        /// </summary>
        /// <remarks>
        /// Internal name is used as the storage key for CUI and as the command dictionary key
        /// for the commands the customization system.  The back-end of CUI, CustomizationManager maintains
        /// a static dictionary of known commands that can be used in customization.  This static dictionary
        /// assumes that the InternalActionText+InternalCategory is a unique ID to key off of.  As such two
        /// different command types may not share a display string and category pair.
        /// </remarks>
        public override string InternalActionText
        {
            get
            {
                return "Workspace Manager";
            }
        }

        /// <summary>
        /// Gets the default internal category of the command.
        /// </summary>
        public override string InternalCategory
        {
            get
            {
                return "Workspaces";
            }
        }

        #endregion

        /// <summary>
        /// Static, so the window bounds survive between openings of the dialog.
        /// </summary>
        private static WindowBoundsMemento Memento
        {
            get;
            set;
        }

        /// <summary>
        /// Gets whether the command can execute. 
        /// </summary>
        /// <param name="parameter">Optional parameter</param>
        /// <returns>whether the command can execute</returns>
        public override bool CanExecute(object parameter)
        {
            return Dialog == null;
        }

        public static WorkspaceManagerCommand GetInstanceOfAction()
        {
            return sInstance;
        }
    }
}
