using ManagedServices;
using CoreManagedUiControls.MaxDialogs.Workspaces;
using System.Windows;
using System.Windows.Interop;
using UiViewModels.Actions;
using MaxWpfContent;
using System.Windows.Controls;
using WPFCustomControls;
using ManagedServices.Dialogs;
using ManagedServices.Workspaces;

namespace MaxWpfContent
{
    public partial class SaveRibbonConfigCommand : CuiActionCommandAdapter
    {
        public override void Execute(object parameter)
        {
            // A string parameter saves straight to that path with no dialog. Null or any other
            // type opens the save-as dialog instead.
            if (parameter != null && parameter.GetType() == typeof(string))
            {
                SaveConfigurationFile(parameter as string);
            }
            else
            {
                // The dialog fills fileName through ref. It starts in the UI write path, and
                // cancelling saves nothing.
                string fileName = "";
                string initialDirectoryPath = PathSDK.GetUiWritePath();

                // Filter return no selection available, thus leaving the user the only choice 
                // to is to present only open file types.
                FileDialogFilterList filter = new FileDialogFilterList(string.Format(MaxWpfContentResources.Resources["RibbonConfigurationFileFilter"].ToString(), MaxRibbonControl.RibbonSchemeExtention, MaxRibbonControl.RibbonSchemeExtention));
                // The ribbon scheme extension is passed twice to the filter's resource format.
                if (PathSDK.DoMaxSaveAsDialog(AppSDK.GetMaxHWND(), MaxWpfContentResources.Resources["SaveRibbonConfigurationDialogTitle"].ToString(), ref fileName,
                                              ref initialDirectoryPath, filter))
                {
                    SaveConfigurationFile(fileName);
                }
            }   
        }

        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["SaveRibbonConfigurationActionName"].ToString();
            }
        }

        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }

        public override string ButtonText
        {
            get
            {
                return ActionText;
            }
        }

        public override string MenuText
        {
            get
            {
                return ActionText;
            }
        }

        public override string InternalActionText
        {
            get
            {
                // Fixed English text, unlike the localized ActionText.
                return "Save Ribbon Configuration";
            }
        }

        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
            }
        }
    }
}
