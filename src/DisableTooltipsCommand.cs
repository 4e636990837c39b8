using Autodesk.Internal.Windows;

using Autodesk.Windows;

using WPFCustomControls;

using UiViewModels.Actions;

using ManagedServices;


namespace MaxWpfContent
{

    /// <summary>

    /// Command for toggling the ribbon tooltips

    /// </summary>

    public class DisableTooltipsCommand : CuiActionCommandAdapter
    {

        /// <summary>

        /// Return true if action can execute

        /// </summary>

        /// <param name="parameter"></param>

        /// <returns></returns>

        public override bool CanExecute(object parameter)
        {

            // The action is available only while tooltip settings exist.
            ToolTipSettings setting = ComponentManager.ToolTipSettings;

            return null != setting;

        }


        /// <summary>

        /// Execute disabling (or disable disabling) tooltips

        /// </summary>

        /// <param name="parameter"></param>

        public override void Execute(object parameter)
        {

            ToolTipSettings setting = ComponentManager.ToolTipSettings;

            if (null != setting)
            {
                //Toggle the tooltips

                setting.IsEnabled = !setting.IsEnabled;

            }
          
        }


        #region CuiActionItem Translation Properties


        /// <summary>

        /// This function returns the localized action text string of this action.

        /// </summary>

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["DisableTooltipsActionName"].ToString(); }
        }


        /// <summary>

        /// This function returns the localized category text string of this action.

        /// </summary>

        public override string Category
        {
            get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
        }

         /// <summary>

        /// This function returns the internal action text string of this action.

        /// </summary>

        public override string InternalActionText
        {
            // The internal name says "Enable" although the command toggles tooltips, and IsChecked
            // reports whether they are enabled.
            get { return "Enable Tooltips"; }
        }

        /// <summary>
        /// This function returns the internal category text string of this action.
        /// </summary>

        public override string InternalCategory
        {
            get { return MaxModelingRibbonUserControl.InternalRibbonCategoryName; }
        }

        /// <summary>
        /// Reports false when there are no settings, which matches CanExecute.
        /// </summary>
        public override bool IsChecked
        {
            get 
            {
                ToolTipSettings setting = ComponentManager.ToolTipSettings;

                return null != setting && setting.IsEnabled;
            }
        }

        /// <summary>

        /// This function returns the default button text

        /// </summary>

        public override string ButtonText
        {
            get { return ActionText; }
        }


        /// <summary>

        /// This function returns the default Menu text

        /// </summary>

        public override string MenuText
        {
            get { return ActionText; }
        }


        #endregion //CuiActionItem Translation Properties

    }

}
