using System;
using System.Linq;
using UiViewModels.Actions;
using WPFCustomControls;
using Autodesk.Windows;

namespace MaxWpfContent.RibbonIconCommands
{
    /// <summary>
    /// This action command is responsible for generating a Microsoft Excel CSV document with
    /// a generic name and description.
    /// </summary>
    class GenerateMissingIconCsv : CuiActionCommandAdapter
    {
        #region Public Methods
        /// <summary>
        /// This method returns the name of the action for this command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return "Build Missing Icon CSV";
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
            // No-op when no ribbon exists; the spreadsheet is built from the live ribbon only.
            if (ribbon != null)
            {
                // What counts as missing, and where the sheet is written, is decided inside
                // RibbonUtilities.
                RibbonUtilities.BuildMissingIconSpreadSheet(ribbon);
            }
        }
        #endregion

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
                // Unlocalized, so the internal name equals the displayed one.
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
                // Same as Category; all these utilities share the "RibbonUtils" category.
                return Category;
            }
        }
        #endregion
    }
}
