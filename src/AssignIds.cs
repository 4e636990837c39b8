using Autodesk.Windows;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent
{
    /// <summary>
    /// Command for assigning Ids
    /// </summary>
    internal class AssignIds : CuiActionCommandAdapter
    {

        public override string ActionText
        {
            get
            {
                // We don't need to localize these strings, it's simply contextual menu that is only shown
                // when the ribbon customization widget is shown
                return "Assign Ids";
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
        /// Does nothing when no ribbon has been created yet, so the command can run before the
        /// ribbon exists.
        /// </summary>
        public override void Execute(object parameter)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon != null)
                RibbonUtilities.AssignIds(ribbon);
        }


        /// <summary>
        /// The internal text and category match the displayed ones, because these strings are not
        /// localized.
        /// </summary>
        public override string InternalActionText { get { return ActionText;} }

        public override string InternalCategory { get { return Category;} }
    }
}
