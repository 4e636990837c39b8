using WPFCustomControls;
using System.Windows;


using UiViewModels.Actions;

using Autodesk.Windows;

namespace MaxWpfContent.RibbonIconCommands
{
    /// <summary>
    /// Menu command that exports the missing-icon spreadsheet for the current ribbon.
    /// </summary>
    internal class GenerateMissingIconCsv : CuiActionCommandAdapter
    {
        public override string ActionText { get { return "Build Missing Icon CSV"; } }
        public override string Category { get { return "RibbonUtils"; } }

        public override void Execute(object parameter)
        {
            var ribbon = Autodesk.Windows.ComponentManager.Ribbon;
            // Before a ribbon exists the command does nothing instead of passing null on.
            if (ribbon != null)
                RibbonUtilities.BuildMissingIconSpreadSheet(ribbon);
        }

        public override string InternalActionText { get { return ActionText; } }
        public override string InternalCategory { get { return Category; } }
    }
}
