using System.IO;
using System;
using CSharpUtilities;
using WPFCustomControls;
using System.Windows;
using ManagedServices;
using UiViewModels;


using UiViewModels.Actions;

namespace MaxWpfContent.RibbonIconCommands
{
    /// <summary>
    /// Menu command that writes one CSV row per action in every context, giving the icon file names
    /// at size 16 (standard) and 32 (large).
    /// </summary>
    internal class GenerateCompleteIconList : CuiActionCommandAdapter
    {
        public override string ActionText { get { return "Build Complete Icon CSV"; } }
        public override string Category { get { return "RibbonUtils"; } }

        public override void Execute(object parameter)
        {
            const string strCsvFormat = "{0},{1},{2},{3}";
            // The file in the UI write folder is overwritten on each run, and the using block
            // closes it even if a lookup throws part way.
            using (StreamWriter sw = new StreamWriter(Path.Combine(PathSDK.GetUiWritePath(), "complete_icon.csv")))
            {
                sw.WriteLine("Action,Category,Standard Icon Name,Large Icon Name");
                foreach (string cxt in MaxActionItemResolver.GetContexts())
                {
                    // Actions are listed per context under the all-commands category, so an action
                    // found in several contexts gets one row for each.
                    foreach (MaxActionItem action in MaxActionItemResolver.GetActionList(MaxActionItemResolver.GetContextId(cxt), MaxActionItemResolver.GetAllCommandsCategoryName()))
                    {
                        sw.WriteLine(String.Format(strCsvFormat, action.DescriptionText, action.CategoryText,
                        MaxActionItemResolver.GetActionIconFilename(action, 16), 
                        MaxActionItemResolver.GetActionIconFilename(action, 32)));
                    }
                }
            }

        }

        public override string InternalActionText { get { return ActionText; } }
        public override string InternalCategory { get { return Category; } }
    }
}
