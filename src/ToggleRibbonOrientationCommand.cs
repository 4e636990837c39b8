using System.Windows.Controls;
using Autodesk.Windows;

namespace MaxWpfContent
{
    public class ToggleRibbonOrientationCommand : RibbonActionController
    {

        #region Action Command Implementation
        public override bool CanExecute(object parameter)
        {
            // This action command is intended to not be visible to the user.
            return false;
        }

        public override void Execute(object parameter)
        {
            // noop as per Can execute
        }

        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["ToggleRibbonOrientationActionName"].ToString();
            }
        }

        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }

        public override string InternalActionText
        {
            get
            {
                // Fixed English text, unlike the localized ActionText.
                return "Toggle Modeling Ribbon Orientation";
            }
        }

        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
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
                RibbonControl control = null;
                // With no ribbon, or any orientation other than horizontal, the menu offers
                // horizontal. Only a horizontal ribbon offers vertical.
                if ((control = Autodesk.Windows.ComponentManager.Ribbon) == null)
                    return MaxWpfContentResources.Resources["ToggleToHorizontalMenuText"].ToString();
                else
                {
                    if (control.RibbonOrientation != Orientation.Horizontal)
                    {
                        return MaxWpfContentResources.Resources["ToggleToHorizontalMenuText"].ToString();
                    }
                    else
                    {
                        return MaxWpfContentResources.Resources["ToggleToVerticalMenuText"].ToString();
                    }
                }
            }
        }

        #endregion
    }
}
