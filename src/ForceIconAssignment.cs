using Autodesk.Windows;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent
{
    /// <summary>
    /// Command for forcing icon assignment
    /// </summary>
    internal class ForceIconAssignment : CuiActionCommandAdapter
    {

        public override string ActionText
        {
            get
            {
                // We don't need to localize these strings, it's simply contextual menu that is only shown
                // when the custom window is shown
                return "Force Icons";
            }
        }

        public override string Category
        {
            get
            {
                return "RibbonUtils";
            }
        }
        /// <summary>
        /// Does nothing when no ribbon has been created yet.
        /// </summary>
        public override void Execute(object parameter)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon != null)
                RibbonUtilities.AssignIcons(ribbon);
        }


        /// <summary>
        /// The internal text and category match the displayed ones, because these strings are not
        /// localized.
        /// </summary>
        public override string InternalActionText { get { return ActionText;} }

        public override string InternalCategory { get { return Category;} }
    }
}
