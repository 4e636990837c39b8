using UiViewModels.Actions;
using System.Windows;
using WPFCustomControls;
using Autodesk.Windows;

namespace MaxWpfContent.RibbonIconCommands
{
    class ForceIconAssignment : CuiActionCommandAdapter
    {
        public override string ActionText
        {
            get { return "Force Icons"; }
        }

        public override string Category
        {
            get { return "RibbonUtils"; }
        }

        public override void Execute(object parameter)
        {
            // Without a ribbon the command does nothing.
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon != null)
            {
                RibbonUtilities.AssignIcons(ribbon);
            }
        }

        public override string InternalActionText
        {
            // Internal and display texts are the same fixed English strings.
            get { return ActionText; }
        }

        public override string InternalCategory
        {
            get { return Category; }
        }
    }
}
