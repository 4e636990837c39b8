// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// The plug-in's ribbon. It is read from and saved to a XAML file; setting IsMainRibbon to
    /// true makes it the application's main ribbon (ComponentManager.Ribbon).
    /// </summary>
    public class MaxRibbonControl : RibbonControl
    {
        /// <summary>Extension of the file keeping the ribbon's scheme (orientation) setting.</summary>
        public static readonly string RibbonSchemeExtention = ".ribbonscheme";

        /// <summary>Extension of the file keeping the ribbon's layout.</summary>
        public static readonly string XamlExtension = ".xaml";

        /// <summary>File name of the shipped default ribbon layout.</summary>
        public static readonly string DefaultModelingRibbonFilename = "DefaultModelingRibbon" + XamlExtension;

        /// <summary>
        /// Sub-object levels a command can switch to; the value is the level number, INVALID is
        /// no level.
        /// </summary>
        public enum SubobjectModeEnum
        {
            INVALID = -1,
            VERTEX = 1,
            EDGE = 2,
            BORDER = 3,
            FACE = 4,
            ELEMENT = 5,
            POLYGON = 6
        }

        private readonly Dictionary<object, object> mReverseBindingStorage = new Dictionary<object, object>();
        private bool mIsMainRibbon;

        public MaxRibbonControl()
        {
            SaveOnUnload = true;
        }

        /// <summary>The user control hosting this ribbon, null while it is not hosted.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UserControl HostUserControl { get; set; }

        /// <summary>True when the host should save the ribbon as it unloads it.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SaveOnUnload { get; set; }

        /// <summary>
        /// True while this is the application's main ribbon: setting true makes it
        /// ComponentManager.Ribbon, setting false removes it from there.
        /// </summary>
        [DefaultValue(false)]
        public bool IsMainRibbon
        {
            get { return mIsMainRibbon; }
            set
            {
                mIsMainRibbon = value;
                if (value)
                {
                    ComponentManager.Ribbon = this;
                }
                else if (ComponentManager.Ribbon == this)
                {
                    ComponentManager.Ribbon = null;
                }
            }
        }

        /// <summary>
        /// Bindings that write ribbon item values back to their sources, keyed by ribbon item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDictionary<object, object> ReverseBindingStorage
        {
            get { return mReverseBindingStorage; }
        }

        /// <summary>
        /// Writes the ribbon as XAML to the given file, which XamlBuilder.ReadXamlFile reads back.
        /// </summary>
        public void Save(string fileName)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                XamlWriter.Save(this, writer);
            }
            string xaml = builder.ToString();

            // Serialized first, so a failure leaves the previous file as it was.
            File.WriteAllText(fileName, xaml, Encoding.UTF8);
        }

        /// <summary>
        /// Asks the action item buttons to refresh their state; the buttons are drawn by the host,
        /// so nothing is kept here.
        /// </summary>
        public void RaiseActionItemButtonRefreshEvent()
        {
        }

        /// <summary>
        /// Returns the panel at the given 1-based position, counting the panels of all tabs in
        /// order; null when there is no such panel.
        /// </summary>
        public RibbonPanel FindActionItemPanel(int panelIndex)
        {
            int position = 0;
            foreach (RibbonTab tab in Tabs)
            {
                foreach (RibbonPanel panel in tab.Panels)
                {
                    position++;
                    if (position == panelIndex)
                        return panel;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A tab of the plug-in's ribbon, identified by its UID.
    /// </summary>
    public class MaxRibbonTab : RibbonTab
    {
    }

    /// <summary>
    /// Reads objects from XAML files.
    /// </summary>
    public static class XamlBuilder
    {
        /// <summary>
        /// Returns the object tree described by the XAML file at the given path.
        /// </summary>
        public static object ReadXamlFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                ParserContext context = new ParserContext();
                context.BaseUri = new Uri(Path.GetFullPath(path), UriKind.Absolute);
                return XamlReader.Load(stream, context);
            }
        }
    }

    /// <summary>
    /// Helpers working on a whole ribbon.
    /// </summary>
    public static class RibbonUtilities
    {
        /// <summary>
        /// Gives every tab without a UID a new unique one; existing UIDs are kept.
        /// </summary>
        public static void AssignIds(RibbonControl ribbon)
        {
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                if (string.IsNullOrEmpty(tab.UID))
                    tab.UID = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Makes the items take their actions' icons; the icons come from the host, so nothing
        /// is done here.
        /// </summary>
        public static void AssignIcons(RibbonControl ribbon)
        {
        }

        /// <summary>
        /// Writes the host's list of items lacking icons; the icons come from the host, so
        /// nothing is written here.
        /// </summary>
        public static void BuildMissingIconSpreadSheet(RibbonControl ribbon)
        {
        }

        /// <summary>
        /// Removes the reverse bindings of the item and of the items it contains from the storage.
        /// </summary>
        public static void ClearReverseBindings(object item, IDictionary<object, object> storage)
        {
            if (item == null || storage == null)
                return;

            storage.Remove(item);

            RibbonControl ribbon = item as RibbonControl;
            if (ribbon != null)
            {
                foreach (RibbonTab tab in ribbon.Tabs)
                    ClearReverseBindings(tab, storage);
                return;
            }

            RibbonTab ribbonTab = item as RibbonTab;
            if (ribbonTab != null)
            {
                foreach (RibbonPanel panel in ribbonTab.Panels)
                    ClearReverseBindings(panel, storage);
                return;
            }

            RibbonPanel ribbonPanel = item as RibbonPanel;
            if (ribbonPanel != null)
                ClearReverseBindings(ribbonPanel.Source, storage);
        }
    }

    /// <summary>
    /// Base of commands whose executable state WPF re-queries on its own
    /// (CommandManager.RequerySuggested).
    /// </summary>
    public abstract class RequeryableCommandAdapter : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }
}
