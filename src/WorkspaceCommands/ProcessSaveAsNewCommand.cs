using System;
using System.Linq;
using UiViewModels.Workspaces;
using CSharpUtilities;
using CoreManagedUiControls.MaxDialogs.Workspaces;
using ManagedServices;
using System.Windows.Controls;
using System.Windows;
using WPFCustomControls;
using System.Text.RegularExpressions;
using System.IO;

namespace MaxWpfContent.WorkspaceCommands
{
    class ProcessSaveAsNewCommand : SimpleCommand
    {
        #region Execute Command
        public override void Execute(object parameter)
        {
            WorkspaceManager manager = parameter as WorkspaceManager;
            // Only a WorkspaceManager parameter is handled; anything else does nothing.
            if (manager == null) return;

            NewWorkspaceWindow windowCtrol = new NewWorkspaceWindow();
            AppSDK.ConfigureWindowForMax(windowCtrol);
            windowCtrol.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
            windowCtrol.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Save the original workspace name - this is compared to the new workspace name in order to detect if a new name 
            // has been chosen or not
            windowCtrol.OriginalWorkspaceName = manager.CurrentActiveWorkspace.Name;

            string nameFormat = MaxWpfContentResources.Resources["NewWorkspaceFormat"].ToString();
            String initialNewWorkspaceName = String.Format(nameFormat, manager.CurrentActiveWorkspace.Name);

            // Deferred query: each Contains call enumerates manager.Workspaces again.
            var workspaceNameList = from workspace in manager.Workspaces select workspace.Name;

            // if we have a name that already exists, then append the word "new" to it
            // and search again. Do this until we don't have a workspace that currently
            // has the same name.
            while (workspaceNameList.Contains(initialNewWorkspaceName))
            {
                // Each pass wraps the previous candidate in the format again: if format(A) already
                // exists, format(format(A)) is tried next, until no workspace has the name.
                initialNewWorkspaceName = String.Format(nameFormat, initialNewWorkspaceName);                
            }

            // Identifier and Name start equal; after OK only Identifier is made file-safe.
            WorkspaceLoaderItem newWorkspace = new WorkspaceLoaderItem()
            {
                Identifier = initialNewWorkspaceName,
                Name = initialNewWorkspaceName
            };
            
            windowCtrol.Workspace = newWorkspace;
            
            // wait for the response from the dialog
            bool? result = windowCtrol.ShowDialog();

            // refire the command if we hit OK
            if (result.HasValue && result.Value)
            {
                // Get invalid file characters for your system
                string strInvalid = new string(Path.GetInvalidFileNameChars());
                // Create regex to look for those invalid file characters, escape the string to force each one to be treated literally
                Regex reInvalid = new Regex(String.Format("[{0}]", Regex.Escape(strInvalid)));
                // For example, "My:Space" becomes "My_Space", while Name keeps the colon.
                newWorkspace.Identifier = reInvalid.Replace(newWorkspace.Identifier, "_");

                // With no SaveAsNewCommand, confirming the dialog saves nothing.
                if (manager.SaveAsNewCommand != null)
                {
                    manager.SaveAsNewCommand.Execute(newWorkspace);
                }
            }
        }
        #endregion
    }
}
