using System;
using System.IO;
using System.Linq;
using ManagedServices;
using UiViewModels.Actions;

namespace MaxWpfContent.RibbonIconCommands
{
    /// <summary>
    /// This action command is responsible for generating a Microsoft Excel CSV document with
    /// a generic name and description.
    /// </summary>
    class GenerateCompleteIconList : CuiActionCommandAdapter
    {
        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return "Build Complete Icon CSV";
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
            // One row per action: description, category, then the 16-pixel and 32-pixel icon
            // filenames. The texts are quoted, with their quotes doubled, so a comma in them
            // stays in its column.
            const string spreadSheetFormat = "\"{0}\",\"{1}\",{2},{3}";

            // Written to the UI write folder. An existing complete_icon.csv is overwritten on each
            // run.
            using (StreamWriter writer = new StreamWriter(Path.Combine(PathSDK.GetUiWritePath(), "complete_icon.csv")))
            {
                writer.WriteLine("Action,Category,Standard Icon Name,Large Icon Name");

                // Only the all-commands category of each context is listed.
                foreach (string contextId in MaxActionItemResolver.GetContexts())
                {
                    {
                        foreach (MaxActionItem action in
                            MaxActionItemResolver.GetActionList(MaxActionItemResolver.GetContextId(contextId), MaxActionItemResolver.GetAllCommandsCategoryName()))
                        {
                            // Size 16 fills the Standard Icon Name column and size 32 fills the
                            // Large Icon Name column.
                            writer.WriteLine(string.Format(spreadSheetFormat,
                                action.DescriptionText.Replace("\"", "\"\""),
                                action.CategoryText.Replace("\"", "\"\""),
                                MaxActionItemResolver.GetActionIconFilename(action, 16),
                                MaxActionItemResolver.GetActionIconFilename(action, 32)));
                        }
                    }
                }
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
                return Category;
            }
        }
        #endregion
    }
}
