using System;
using System.Linq;
using ManagedServices;
using UiViewModels.Actions;
using WPFCustomControls;
using Autodesk.Windows;

namespace MaxWpfContent.RibbonIconCommands 
{
    /// <summary>
    /// Developer utility with fixed English texts. The internal texts reuse the displayed ones.
    /// </summary>
    class ForceIconAssignment : CuiActionCommandAdapter
    {
        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return "Force Icons";
            }
        }

        /// <summary>
        /// This method returns the category this action is found within for this command.
        /// </summary>
        public override string Category
        {
            get
            {
                return "RibbonUtils";
            }
        }

        /// <summary>
        /// This method is called when this action is to be executed.
        /// </summary>
        /// <param name="parameter">The parameters for this action are been specified.</param>
        public override void Execute(object parameter)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            // No-op when no ribbon has been created.
            if (ribbon != null)
            {
                RibbonUtilities.AssignIcons(ribbon);
            }
        }

        #region Command Properties

        /// <summary>
        /// This method returns the name for this action item. This name is different from
        /// the DescriptionText because this name should be to represent the name for this action
        /// in a data/code sense not mean as an identifier to an end user.
        /// </summary>
        public override String InternalActionText
        {
            get
            {
                // Same as ActionText, since this utility's names are not localized.
                return ActionText;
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
                // Same as Category for the same reason; all these utilities share the
                // "RibbonUtils" category.
                return Category;
            }
        }

        #endregion
    }
}
