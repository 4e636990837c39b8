using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using ManagedServices;
using ManagedServices.Workspaces;
using MaxWpfContent.WorkspaceCommands;
using UiViewModels;
using UiViewModels.Actions;
using UiViewModels.Workspaces;
using WPFCustomControls;

namespace MaxWpfContent
{
    /// <summary>
    /// This is the action for showing Max's workspace manager dialog
    /// </summary>
    public class WorkspaceManagerCommand : CuiActionCommandAdapter
    {
        #region Private Fields
        /// <summary>
        /// Static, this holds onto the instance for this action command.
        /// There is no point in having multiple instances of this action command.
        /// </summary>
        static readonly WorkspaceManagerCommand sInstance = new WorkspaceManagerCommand();

        /// <summary>
        /// This listens for notification when that the workspace collection has changed.
        /// </summary>
        MaxNotificationListener mWorkspaceCollectionListener;
        /// <summary>
        /// This listens for notification when the active workspace has changed.
        /// </summary>
        MaxNotificationListener mWorkspaceChangeListener;
        #endregion

        #region Public Properties
        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return (string)MaxWpfContentResources.Resources["WorkspaceManagerActionName"];
            }
        }

        /// <summary>
        /// This method returns the category this action is found within for this command.
        /// </summary>
        public override string Category
        {
            get
            {
                return (string)MaxWpfContentResources.Resources["WorkspaceCategoryName"];
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is called when this action is to be executed.
        /// </summary>
        /// <param name="parameter">The parameters for this action are been specified.</param>
        public override void Execute(object parameter)
        {
            // Only one manager dialog exists at a time. Dialog is cleared in the Closed handler,
            // which makes CanExecute true again.
            if (Dialog != null)
                return;

            Window dialog = new Window { Title = (string)MaxWpfContentResources.Resources["ManagedWorkspacesDialogTitle"] };
            Dialog = dialog;
            // Memento is static, so the first dialog opens centred at 570 x 600 and later dialogs
            // reuse the same memento.
            if(Memento == null)
            {
                Memento = new WindowBoundsMemento();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Width = 570;
                dialog.Height = 600;
            }
            Memento.ManageWindow(Dialog);
            // Minimum size is set on every open. The 480 minimum height is below the 600 default
            // height.
            dialog.MinWidth = 570;
            dialog.MinHeight = 480;

            WindowInteropHelper help = new WindowInteropHelper (Dialog);
            // Owning the dialog by the main application window keeps it above that window and
            // minimizes it along with it.
            help.Owner = AppSDK.GetMaxHWND();

            WorkspaceManager viewModel = new WorkspaceManager();                                                    
            // Handler for the save-as-new step; the control reaches it through the
            // ProcessSaveAsNewCommand binding made in CreateControl.
            viewModel.ProcessSaveAsNewCommand = new ProcessSaveAsNewCommand();                                      
            UserControl userControl = CreateControl ();                                                          
            userControl.DataContext = viewModel;                                                                 
            Dialog.Content = userControl;                                                                        
            // Configured with this view model; the listeners below ask it to reparse workspaces.
            SynchObject = new WorkspaceSynch();                                                                     
            SynchObject.Configure(viewModel);
            dialog.Closed += HandleWorkspaceManagementDialogClosed;

            // Both the collection and the active-workspace notifications go to the same handler,
            // which reparses the workspace list.
            WorkspaceCollectionListener =
                new MaxNotificationListener(MaxNotificationCodes.PostWorkspaceCollectionChanged);
            WorkspaceCollectionListener.NotificationRaised += Listener_NotificationRaised;
            WorkspaceChangeListener =
                new MaxNotificationListener(MaxNotificationCodes.PostWorkspaceChanged);
            WorkspaceChangeListener.NotificationRaised += Listener_NotificationRaised;
            AppSDK.ConfigureWindowForMax(dialog, true);
            dialog.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
            // Show, not ShowDialog: the dialog is modeless and Execute returns at once.
            dialog.Show();
        }

        private UserControl CreateControl()
        {
            CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement control =
                new CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement();
            // Each binding names a WorkspaceManager property on the DataContext set in Execute,
            // through the name constants.
            Binding b = new Binding(WorkspaceManager.WorkspacesPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.WorkspacesProperty, b);
            // Two-way, so choosing a workspace in the control writes back to the view model's
            // CurrentActiveWorkspace.
            b = new Binding(WorkspaceManager.CurrentActiveWorkspacePropertyName);
            b.Mode = BindingMode.TwoWay;
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.CurrentActiveWorkspaceProperty, b);
            b = new Binding(WorkspaceManager.SaveAsNewCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.SaveAsNewCommandProperty, b);
            b = new Binding(WorkspaceManager.SaveAsDefaultCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.SaveAsDefaultCommandProperty, b);
            b = new Binding(WorkspaceManager.RestoreToDefaultCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.ResetToDefaultsCommandProperty, b);
            b = new Binding(WorkspaceManager.BrowseEntryScriptCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.BrowseEntryScriptCommandProperty, b);
            b = new Binding(WorkspaceManager.BrowseExitScriptCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.BrowseExitScriptCommandProperty, b);
            b = new Binding(WorkspaceManager.ProcessSaveAsNewCommandPropertyName);
            control.SetBinding(CoreManagedUiControls.MaxDialogs.Workspaces.WorkspaceManagement.ProcessSaveAsNewCommandProperty, b);
            return control;
        }

        /// <summary>
        /// This method returns a value indicating whether or not this command can execute. This value 
        /// can be evaluated at any time based on anyone's specifications or we can also specify an 
        /// event in the ICuiActionHandler to evaluate this command's state.
        /// </summary>
        /// <param name="parameter">The parameter for this action instance can be any object.</param>
        /// <returns>The method returns a value indicating whether or not this command can execute.</returns>
        public override bool CanExecute(object parameter)
        {
            // False while the dialog is open, matching the early return in Execute.
            return Dialog == null;
        }

        /// <summary>
        /// Method, this returns the singleton instance object for this action item.
        /// </summary>
        /// <returns>This method returns the singleton instance for this action object.</returns>
        public static WorkspaceManagerCommand GetInstanceOfAction()
        {
            return sInstance;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This is the dialog instance.
        /// </summary>
        private Window Dialog
        {
            get;
            set;
        }
        private void Listener_NotificationRaised(object sender, MaxNotificationEventArgs e)
        {
            // SynchObject is null once the dialog has closed.
            if (SynchObject != null)
            {
                SynchObject.ReparseWorkspaces();
            }
        }
        /// <summary>
        /// Static, so the remembered window bounds outlive each dialog instance.
        /// </summary>
        private static WindowBoundsMemento Memento
        {
            get;
            set;
        }
        private MaxNotificationListener WorkspaceCollectionListener
        {
            get
            {
                return mWorkspaceCollectionListener;
            }

            set
            {
                // Assigning the same listener again is a no-op, so a listener still in use is not
                // disposed.
                if (mWorkspaceCollectionListener == value)
                {
                    return;
                }
                // Replacing or clearing a listener disposes the old one. Setting null is how the
                // Closed handler releases it.
                if (mWorkspaceCollectionListener != null)
                {
                    mWorkspaceCollectionListener.Dispose();
                }
                mWorkspaceCollectionListener = value;
            }
        }
        private MaxNotificationListener WorkspaceChangeListener
        {
            get
            {
                return mWorkspaceChangeListener;
            }

            set
            {
                if (mWorkspaceChangeListener == value)
                {
                    return;
                }
                if (mWorkspaceChangeListener != null)
                {
                    mWorkspaceChangeListener.Dispose();
                }
                mWorkspaceChangeListener = value;
            }
        }
        private WorkspaceSynch SynchObject
        {
            get;
            set;
        }
        private void HandleWorkspaceManagementDialogClosed(object sender, EventArgs e)
        {
            if (Dialog != null)
            {
                // Handlers are detached before the listeners are set to null, because the setter
                // disposes them.
                Dialog.Closed -= HandleWorkspaceManagementDialogClosed;
            }
            if (WorkspaceChangeListener != null)
            {
                WorkspaceChangeListener.NotificationRaised -= Listener_NotificationRaised;
                WorkspaceChangeListener = null;
            }
            if (WorkspaceCollectionListener != null)
            {
                WorkspaceCollectionListener.NotificationRaised -= Listener_NotificationRaised;
                WorkspaceCollectionListener = null;
            }
            SynchObject = null;
            // Cleared last; this is what lets Execute and CanExecute open a new dialog.
            Dialog = null;
        }

        #endregion




        #region CommandProperties
        /// <summary>
        /// This method returns the name for this action item. This name is different from
        /// the DescriptionText because this name should be to represent the name for this action
        /// in a data/code sense not mean as an identifier to an end user.
        /// </summary>
        public override String InternalActionText
        {
            get
            {
                return "Workspace Manager";
            }
        }

        /// <summary>
        /// This method returns the category name for this action item. This name is different 
        /// from the CategoryText because this name should be to represent the name for this action
        /// in a data/code sense not mean as an identifier to an end user.
        /// </summary>
        public override String InternalCategory
        {
            get
            {
                // Fixed data name, unlike the resource-based Category.
                return "Workspaces";
            }
        }
        #endregion
    }
}
