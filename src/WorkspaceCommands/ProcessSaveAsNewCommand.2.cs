using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CoreManagedUiControls.MaxDialogs.Workspaces;
using CSharpUtilities;
using ManagedServices;
using ManagedServices.Workspaces;
using UiViewModels.Workspaces;
using WPFCustomControls;

namespace MaxWpfContent.WorkspaceCommands
{
    class ProcessSaveAsNewCommand : SimpleCommand
    {
        public override void Execute(object parameter)
        {
            WorkspaceManager manager = parameter as WorkspaceManager;
            // Does nothing unless the parameter is the workspace manager view model.
            if (manager == null)
                return;

            NewWorkspaceWindow dialog = new NewWorkspaceWindow();
            AppSDK.ConfigureWindowForMax(dialog);
            dialog.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Assumes the manager has an active workspace; its name seeds the suggested name.
            dialog.OriginalWorkspaceName = manager.CurrentActiveWorkspace.Name;

            string format = MaxWpfContentResources.Resources["NewWorkspaceFormat"].ToString();
            string potentialName = 
                    String.Format(
                    format,
                manager.CurrentActiveWorkspace.Name);
            IEnumerable<string> workspaceNames = manager.Workspaces.Select(workspace => workspace.Name);

            // workspaceNames is a lazy query, re-read on every check. Each pass wraps the last
            // candidate in the format again, until it matches no existing name.
            while (workspaceNames.Contains(potentialName))
            {
                potentialName = String.Format(format, potentialName);
            }
            WorkspaceLoaderItem newWorkspace = new WorkspaceLoaderItem { Identifier = potentialName, Name = potentialName }; ;
            dialog.Workspace = newWorkspace;

            bool? result = dialog.ShowDialog();
            // Only an OK result saves. Cancel or closing the window gives false.
            if (result.HasValue && result.Value == true)
            {
                // Only the Identifier is cleaned, with each invalid file-name character becoming
                // an underscore, so "My:Space" gives "My_Space". Name keeps what the user typed.
                string invalid = new string(Path.GetInvalidFileNameChars());
                Regex r = new Regex(String.Format("[{0}]", Regex.Escape(invalid)));
                newWorkspace.Identifier = r.Replace(newWorkspace.Identifier, "_");
                if (manager.SaveAsNewCommand != null)
                    manager.SaveAsNewCommand.Execute(newWorkspace);
            }
        }
    }
}
