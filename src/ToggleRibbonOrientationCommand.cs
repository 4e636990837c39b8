using ManagedServices;
using WPFCustomControls;
using Autodesk.Windows;

namespace MaxWpfContent
{
    /// <summary>
    /// This is the action for toggling the Ribbon's orientation.
    /// </summary>
    public class ToggleRibbonOrientationCommand : RibbonActionController
    {
        #region Protected Methods
        /// <summary>
        /// This method returns a value indicating whether or not this command can execute. This value 
        /// can be evaluated at any time based on anyone's specifications or we can also specify an 
        /// event in the ICuiActionHandler to evaluate this command's state.
        /// </summary>
        /// <param name="parameter">The parameter for this action instance can be any object.</param>
        /// <returns>The method returns a value indicating whether or not this command can execute.</returns>
        public override bool CanExecute(object parameter)
        {
            // Always false, whatever the parameter or ribbon state. Execute below also does
            // nothing, so this command only supplies its texts.
            return false;
        }
        /// <summary>
        /// This method is responsible for executing the action.
        /// </summary>
        /// <param name="parameter">The parameter for this action instance can be any object.</param>
        public override void Execute(object parameter)
        {
            return;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["ToggleRibbonOrientationActionName"].ToString();
            }
        }
        /// <summary>
        /// Property, this returns the category for this action item.
        /// </summary>
        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }
        /// <summary>
        /// Property, this returns the InternalActionText for this action item.
        /// </summary>
        public override string InternalActionText
        {
            get
            {
                // Unlocalized data name, distinct from the resource-based ActionText shown to
                // users.
                return "Toggle Modeling Ribbon Orientation";
            }
        }
        /// <summary>
        /// Property, this returns the InternalCategory for this action item.
        /// </summary>
        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
            }
        }

        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string ButtonText
        {
            get
            {
                return ActionText;
            }
        }
        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string MenuText
        {
            get
            {
                // when there isn't a ribbon always default to displaying that they
                // want to switch to a horizontal ribbon
                if (ComponentManager.Ribbon == null)
                {
                    // With no ribbon there is no current orientation, so the horizontal wording is
                    // the default.
                    return MaxWpfContentResources.Resources["ToggleToHorizontalMenuText"].ToString();
                }
                // display the option to convert the current ribbon to the opposite state
                else if (ComponentManager.Ribbon.RibbonOrientation != System.Windows.Controls.Orientation.Horizontal)
                {
                    // Any orientation other than Horizontal offers the switch to horizontal.
                    return MaxWpfContentResources.Resources["ToggleToHorizontalMenuText"].ToString();
                }
                else
                {
                    // A horizontal ribbon offers the opposite switch, to vertical.
                    return MaxWpfContentResources.Resources["ToggleToVerticalMenuText"].ToString();
                }
            }
        }
        #endregion
    }
}
