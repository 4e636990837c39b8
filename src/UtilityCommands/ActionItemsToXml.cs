using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CSharpUtilities;
using ManagedServices;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent.UtilityCommands
{
    /// <summary>
    /// This command is responsible for building an xml document containing all data for all
    /// action items this instance of Max supports.
    /// </summary>
    public class ActionItemsToXml : CuiActionCommandAdapter
    {
        #region Fields

        /// <summary>
        /// Shared instance returned by GetInstanceOfAction.
        /// </summary>
        private static readonly ActionItemsToXml sInstance = new ActionItemsToXml();

        #endregion

        #region Public properties

        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return (string)MaxWpfContentResources.Resources["ActionItemsToXmlActionText"];
            }
        }

        /// <summary>
        /// Property, this returns the category for this action item.
        /// </summary>
        public override string Category
        {
            get
            {
                return (string)MaxWpfContentResources.Resources["ActionItemsToXmlCategoryText"];
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is called when this action is to be executed.
        /// </summary>
        /// <param name="parameter">The parameters for this action are been specified.</param>
        public override void Execute(object parameter)
        {
            string fileLocation = null;

            // A string parameter is taken as the output path and no dialog is shown. Null or any
            // other value asks the user for a path.
            if (parameter == null || !(parameter is string))
            {
                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Title = "Actions List";
                dlg.DefaultExt = ".xml"; // Default file extension
                dlg.Filter = "Actions File (.xml)|*.xml"; // Filter files by extension

                // Show save file dialog box
                bool? result = dlg.ShowDialog();

                // Process save file dialog box results
                if (result == false)
                {
                    // Cancel returns without writing anything.
                    return;
                }

                // Save document
                fileLocation = dlg.FileName;
            }
            else
            {
                fileLocation = parameter.ToString();

                string directoryName = System.IO.Path.GetDirectoryName(fileLocation);
                string fileName = System.IO.Path.GetFileName(fileLocation);
            }

            // Groups are sorted by context name, categories by name and actions by Id, so repeated
            // exports of the same data come out in the same order.
            var contexts = MaxActionItemResolver.GetContexts();
            // Only actions whose IconPath48 is empty are written; categories left with none still
            // appear as empty elements. Macros carry MacroName and MacroCategory instead of Id and
            // TableId. Empty icon and MetaData values yield null, which LINQ to XML skips, so
            // those attributes are left out.
            var root = new XElement("Actions",
                from ctx in
                    from context in contexts
                    orderby context
                    select new
                    {
                        // The resolver calls need the context id; the context name is kept for the
                        // Group attribute.
                        id = MaxActionItemResolver.GetContextId(context),
                        g = context
                    }
                select new XElement("Group",
                    new XAttribute("Name", ctx.g),
                    from cat in MaxActionItemResolver.GenerateCategoryList(ctx.id)
                    orderby cat
                    select new XElement("Category",
                        new XAttribute("Name", cat),
                        from action in MaxActionItemResolver.GetActionList(ctx.id,
                            cat)
                        orderby action.Id
                        where action.IconPath48 == String.Empty
                        select new XElement("Action",
                            new XAttribute("TooltipKey", action.TooltipKey),
                            new XAttribute("IsMacro", action.IsMacro),
                            !action.IsMacro
                                ? new XAttribute("Id", action.Id)
                                : new XAttribute("MacroName", action.MacroName),
                            (!action.IsMacro
                                ? new XAttribute("TableId", action.TableId)
                                : new XAttribute("MacroCategory", action.MacroCategory)),
                            action.IconPath16 != String.Empty
                                ? new XAttribute("Icon16", action.IconPath16)
                                : null,
                            action.IconPath24 != String.Empty
                                ? new XAttribute("Icon24", action.IconPath24)
                                : null,
                            action.IconPath32 != String.Empty
                                ? new XAttribute("Icon32", action.IconPath32)
                                : null,
                            action.MetaData != String.Empty
                                ? new XAttribute("MetaData", action.MetaData)
                                : null))));

            XmlWriterSettings writerOptions = new XmlWriterSettings();
            writerOptions.Indent = true;
            // Disposing the writer also closes the underlying stream.
            writerOptions.CloseOutput = true;
            // Each attribute goes on its own indented line, so the file is easy to read.
            writerOptions.NewLineOnAttributes = true;

            FileUtilities.SafeWriteXml(fileLocation, writer => root.Save(writer), writerOptions);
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
                return "Create Action Tooltip File";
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
                return "Documentation Utilities";
            }
        }
        #endregion

        /// <summary>
        /// Method, this method returns an instance object for this action item.
        /// </summary>
        /// <returns>This method returns an instance object for this action item.</returns>
        public static ActionItemsToXml GetInstanceOfAction()
        {
            return sInstance;
        }
    }
}
