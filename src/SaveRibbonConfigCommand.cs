using System;
using System.IO;
using System.Linq;
using Autodesk.Windows;
using CSharpUtilities;
using ManagedServices;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent
{
    /// <summary>
    /// This action command is responsible for saving out the local configuration file.
    /// This command, if the parameter is a string, it will attempt to save to the
    /// file system. Otherwise, we simply default to be a show file dialog
    /// and do a save as incase a filepath is not specified.
    /// </summary>
    public partial class SaveRibbonConfigCommand : CuiActionCommandAdapter
    {
        #region Protected Methods
        /// <summary>
        /// This method is called when this action is to be executed.
        /// </summary>
        /// <param name="parameter">The parameters for this action are been specified.</param>
        public override void Execute(object parameter)
        {
            // Only an exact string type takes this path. An empty string is passed on as is, and
            // no dialog is shown.
            if (parameter != null && parameter.GetType() == typeof(string))
            {
                SaveConfigurationFile(parameter as string);
                return;
            }

            //  show save dialog and have the user enter the configuration file path to save the file
            string selectedFilename = "";
            // Starting folder for the dialog. The dialog may change it through the ref argument.
            string defaultPath = PathSDK.GetUiWritePath();
            // The filter resource is formatted with the ribbon scheme extension in both of its
            // slots, {0} and {1}.
            FileDialogFilterList filters = new FileDialogFilterList (String.Format(MaxWpfContentResources.Resources["RibbonConfigurationFileFilter"].ToString(), 
                MaxRibbonControl.RibbonSchemeExtention, MaxRibbonControl.RibbonSchemeExtention));
            // selectedFilename starts empty and is filled in by the dialog. Nothing is saved
            // unless the dialog reports success, so cancelling writes no file.
            if (PathSDK.DoMaxSaveAsDialog(AppSDK.GetMaxHWND(),
                MaxWpfContentResources.Resources["SaveRibbonConfigurationDialogTitle"].ToString(), 
                ref selectedFilename, ref defaultPath, filters))
            {
                SaveConfigurationFile(selectedFilename);
            }
        }

        /// <summary>
        /// Mirror of LoadRibbonConfigCommand.LoadConfigurationFile: the scheme and xaml files are
        /// written beside each other from the same base name. The live ribbon is neither destroyed
        /// nor reloaded.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void SaveConfigurationFile(string filename)
        {
            if (AppSDK.IsRibbonSupportEnabled() == false)
            {
                return;
            }

            string rawFilepath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
            string ribbonCuiPath = rawFilepath + MaxRibbonControl.RibbonSchemeExtention;
            string ribbonXamlPath = rawFilepath + MaxRibbonControl.XamlExtension;

            // The live ribbon is saved first, so the copied xaml file holds its current state.
            MaxRibbonControl ribbon = ComponentManager.Ribbon as MaxRibbonControl;
            MaxModelingRibbonUserControl host = ribbon != null ? ribbon.HostUserControl as MaxModelingRibbonUserControl : null;
            if (host != null)
            {
                host.SaveConfiguration();
            }

            using (MaxFileMutexObject mutex = new MaxFileMutexObject(ribbonCuiPath))
            {
                FileUtilities.CopyAndMakeWriteable(RibbonConfigurationHelper.GetAndEnsureRibbonConfigWritePath(), ribbonCuiPath);
                FileUtilities.CopyAndMakeWriteable(MaxModelingRibbonUserControl.GetRibbonConfigFullPath(), ribbonXamlPath);
            }
        }
        #endregion

        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["SaveRibbonConfigurationActionName"].ToString();
            }
        }

        /// <summary>
        /// This method returns the category this action is found within for this command.
        /// </summary>
        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }

        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ButtonText
        {
            get
            {
                return ActionText;
            }
        }

        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string MenuText
        {
            get
            {
                return ActionText;
            }
        }
        /// <summary>
        /// Property, this returns the name for this action item. This name is different from
        /// the DescriptionText because this name should be to represent the name for this action
        /// in a data/code sense not mean as an identifier to an end user.
        /// </summary>
        public override string InternalActionText
        {
            get 
            {
                // Fixed, unlocalized name that identifies the action in data, unlike the
                // resource-based ActionText shown to users.
                return "Save Ribbon Configuration";
            }
        }
        /// <summary>
        /// Property, this returns the name for this action item's category. This name is different 
        /// from the CategoryText because this name should be to represent the name for this action
        /// in a data/code sense not mean as an identifier to an end user.
        /// </summary>
        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
            }
        }
    }
}
