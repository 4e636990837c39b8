/*
 * Loads per-action tooltip, icon and metadata settings from two XML overlay files into
 * MaxActionItemResolver, then announces that loading is done. PostActionsOverlay() first makes
 * sure the user has a legacy overlay, copying the shipped default if needed, and parses it with
 * PostActionsLegacyOverlay. It then parses the .auix overlay with PostActionsOverlay(string), sets
 * IsPostProcessComplete and raises PostProcessOnActionsComplete. Both parsers split Action
 * elements into table-based items (Id and TableId) and macro items (MacroName and MacroCategory),
 * and they store macro items while macro entry compiles are disabled. The single instance also
 * listens for the write-overlay notification and then writes the action items back to the legacy
 * file.
 */
using System;
using System.Linq;
using System.IO;

using System.Xml.Linq;

using ManagedServices;
using CSharpUtilities;


using UiViewModels.Actions;

using System.Windows;
using MaxWpfContent.UtilityCommands;

namespace MaxWpfContent
{
    public class ProcessActionsOverlay
    {
        /// <summary>
        /// The overlay file name is looked up first in the user's UI write folder and then in the
        /// UI directory; see GetDefaultUIPath.
        /// </summary>
        public  static readonly string DefaultActionUIOverlay = "DefaultUI.auix";

        /// <summary>
        /// This shipped template is copied into the user's UI write folder under
        /// SavedActionFilenameOverlay when that user has no legacy overlay yet.
        /// </summary>
        public static readonly string DefaultActionFilenameOverlay = "DefaultActionItemsOverlay.xml";
        /// <summary>
        /// Per-user legacy overlay, read by PostActionsOverlay() and passed as the output path in
        /// WriteOutOverlayOnClose.
        /// </summary>
        public static readonly string SavedActionFilenameOverlay   = "MaxActionItemsOverlay.xml";
        
        /// <summary>
        /// Called only from the sInstance initializer, so the notification handler is attached once
        /// per application domain.
        /// </summary>
        private ProcessActionsOverlay()
        {
            IsPostProcessComplete = false;
            new MaxNotificationListener(MaxInternalNotificationCodes.WriteActionsOverlayFile).NotificationRaised += WriteOutOverlayOnClose;
        }

        /// <summary>
        /// Handles the WriteActionsOverlayFile notification by passing the per-user legacy overlay
        /// path, which is the same file PostActionsOverlay() reads, to the ActionItemsToXml action.
        /// </summary>
        private void WriteOutOverlayOnClose(object sender, MaxNotificationEventArgs e)
        {  
            String outputPath = GetLegacyOutputPath();
            ActionItemsToXml aitoxml = ActionItemsToXml.GetInstanceOfAction();
            aitoxml.Execute(outputPath);
        }

        private static readonly ProcessActionsOverlay sInstance = new ProcessActionsOverlay();

        public static ProcessActionsOverlay Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// Raised at the end of PostActionsOverlay(), after both passes, even when neither overlay
        /// file existed or loaded.
        /// </summary>
        public event EventHandler<EventArgs> PostProcessOnActionsComplete;
        private void RaisePostProcessOnActionsComplete()
        {
            DelegateCaller.Call(
                PostProcessOnActionsComplete,
                this,
                EventArgs.Empty);
        }

        /// <summary>
        /// Set to true just before PostProcessOnActionsComplete is raised, so code that subscribes
        /// after the event has fired can check this flag instead. The public setter lets other code
        /// reset it.
        /// </summary>
        public bool IsPostProcessComplete { get; set; }

        /// <summary>
        /// Order matters here: the legacy file is processed first and the .auix overlay second, so
        /// for an item listed in both, the .auix values are the last ones stored.
        /// </summary>
        public void PostActionsOverlay()
        {
            String pathOut = GetLegacyOutputPath();
            String pathIn = GetDefaultUIPath();

            // If the MaxActionItemsOverlay.xml does not exist within the current user's UI folder...
            if (!File.Exists(pathOut))
            {
                // Copy it from the source uiconfig
                FileUtilities.CopyAndMakeWriteable(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.DirectoryID_UI), DefaultActionFilenameOverlay), pathOut);
            }

            // Existence is checked again rather than assumed after the copy, so if no file is
            // present after the copy attempt, the legacy pass is skipped.
            if (File.Exists(pathOut))
            {
                PostActionsLegacyOverlay(pathOut);
            }

            // pathIn may be the UI-directory fallback, which GetDefaultUIPath returns without
            // checking that it exists.
            if (File.Exists(pathIn))
            {
                PostActionsOverlay(pathIn);
            }

            // Reached even when nothing was stored, because a load failure in either parser is
            // reported and returned from rather than thrown.
            IsPostProcessComplete = true;
            RaisePostProcessOnActionsComplete();
        }

        private String GetLegacyOutputPath()
        {
            return Path.Combine(PathSDK.GetUiWritePath(), SavedActionFilenameOverlay);
        }

        /// <summary>
        /// Prefers a user copy of DefaultUI.auix in the UI write folder. Otherwise it returns the
        /// UI-directory path unchecked and leaves the existence test to the caller.
        /// </summary>
        private String GetDefaultUIPath()
        {
            String pathIn = Path.Combine(PathSDK.GetUiWritePath(), DefaultActionUIOverlay);
            if (!File.Exists(pathIn))
            {
                pathIn = Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.DirectoryID_UI),DefaultActionUIOverlay);
            }
            return pathIn;
            
        }
        

        /// <summary>
        /// Reads the legacy format, where each Action carries an IsMacro flag and explicit per-size
        /// icon paths (Icon16 to Icon48). Action elements are found at any depth through
        /// Descendants. On a load or XML error the user sees a message box, a warning is logged,
        /// and nothing is stored.
        /// </summary>
        public void PostActionsLegacyOverlay(String path)
        {
            XDocument xdoc = null;

            try
            {
                xdoc = XDocument.Load(path);
            }
            catch (Exception e)
            {
                // The message holds the title, the path, the exception text and the advice text,
                // each on its own line; the same text goes to the log.
                string warning = MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileTitle"].ToString() + ":\n" + path + "\n" +
                                 e.Message + "\n" +
                                 MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileMsg"].ToString();

                MessageBox.Show(warning, MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileTitle"].ToString());
                AppSDK.LogWarningMessage(warning);
                return;
            }

            // A table-based item needs IsMacro to parse as false and must have Id, TableId and
            // TooltipKey; elements lacking any of these are skipped. The query is lazy, so
            // Boolean.Parse and UInt32.Parse run only while the foreach below enumerates it.
            // Example: IsMacro="false" Id="40001" TableId="0" TooltipKey="Tip" yields Id 40001 and
            // TableId 0.
            var legacyActionItems = from e in xdoc.Descendants("Action") where (!Boolean.Parse(e.Attribute("IsMacro").Value) && e.Attributes("Id").Any() && e.Attributes("TableId").Any() && e.Attributes("TooltipKey").Any())
                                    select
                                            new
                                            {
                                                    Id = UInt32.Parse(e.Attribute("Id").Value),
                                                    TableId = UInt32.Parse(e.Attribute("TableId").Value),
                                                    TooltipKey = e.Attribute("TooltipKey").Value,

                                                    Icon16 = (e.Attribute("Icon16") != null ? e.Attribute("Icon16").Value : null),
                                                    Icon24 = e.Attribute("Icon24") != null ? e.Attribute("Icon24").Value : null,
                                                    Icon30 = e.Attribute("Icon30") != null ? e.Attribute("Icon30").Value : null,
                                                    Icon32 = e.Attribute("Icon32") != null ? e.Attribute("Icon32").Value : null,
                                                    Icon36 = e.Attribute("Icon36") != null ? e.Attribute("Icon36").Value : null,
                                                    Icon48 = e.Attribute("Icon48") != null ? e.Attribute("Icon48").Value : null,

                                                    MetaData = e.Attribute("MetaData"),
                                            };

            foreach (var actionItem in legacyActionItems)
            {
                // Missing icon attributes and a missing MetaData attribute become string.Empty
                // rather than null, so all seven ActionItemExtensionProperties fields receive a
                // string.
                MaxActionItemResolver.StoreActionItemProperties(
                    actionItem.Id,
                    actionItem.TableId, 
                    new ActionItemExtensionProperties()
                    {
                        TooltipKey = actionItem.TooltipKey,
                        IconPath16 = actionItem.Icon16 != null ? actionItem.Icon16 : string.Empty,
                        IconPath24 = actionItem.Icon24 != null ? actionItem.Icon24 : string.Empty,
                        IconPath30 = actionItem.Icon30 != null ? actionItem.Icon30 : string.Empty,
                        IconPath36 = actionItem.Icon36 != null ? actionItem.Icon36 : string.Empty,
                        IconPath32 = actionItem.Icon32 != null ? actionItem.Icon32 : string.Empty,
                        IconPath48 = actionItem.Icon48 != null ? actionItem.Icon48 : string.Empty,
                        MetaData = actionItem.MetaData != null ? actionItem.MetaData.Value : string.Empty
                    });
            }

            // A macro item needs IsMacro to parse as true and must have MacroName, MacroCategory
            // and TooltipKey. Like the query above it is lazy, so it is evaluated inside the try
            // below.
            var macroActionItems = from e in xdoc.Descendants("Action") where (Boolean.Parse(e.Attribute("IsMacro").Value) && e.Attributes("MacroName").Any() && e.Attributes("MacroCategory").Any() && e.Attributes("TooltipKey").Any())
                                select
                                        new
                                        {
                                                MacroName = e.Attribute("MacroName").Value,
                                                MacroCategory = e.Attribute("MacroCategory").Value,
                                                TooltipKey = e.Attribute("TooltipKey").Value,

                                                Icon16 = (e.Attribute("Icon16") != null ? e.Attribute("Icon16").Value : null),
                                                Icon24 = e.Attribute("Icon24") != null ? e.Attribute("Icon24").Value : null,
                                                Icon30 = e.Attribute("Icon30") != null ? e.Attribute("Icon30").Value : null,
                                                Icon32 = e.Attribute("Icon32") != null ? e.Attribute("Icon32").Value : null,
                                                Icon36 = e.Attribute("Icon36") != null ? e.Attribute("Icon36").Value : null,
                                                Icon48 = e.Attribute("Icon48") != null ? e.Attribute("Icon48").Value : null,

                                                MetaData = e.Attribute("MetaData"),
                                        };

            try
            {
                // Macro compiles are switched off for the whole batch and switched back on in
                // finally, so a throw while parsing or storing any item still re-enables them.
                MaxscriptSDK.DisableMacroEntryCompiles();
                foreach (var actionItem in macroActionItems)
                {
                    MaxActionItemResolver.StoreActionItemProperties(
                        actionItem.MacroName,
                        actionItem.MacroCategory, 
                        new ActionItemExtensionProperties()
                        {
                            TooltipKey = actionItem.TooltipKey,
                            IconPath16 = actionItem.Icon16 != null ? actionItem.Icon16 : string.Empty,
                            IconPath24 = actionItem.Icon24 != null ? actionItem.Icon24 : string.Empty,
                            IconPath30 = actionItem.Icon30 != null ? actionItem.Icon30 : string.Empty,
                            IconPath36 = actionItem.Icon36 != null ? actionItem.Icon36 : string.Empty,
                            IconPath32 = actionItem.Icon32 != null ? actionItem.Icon32 : string.Empty,
                            IconPath48 = actionItem.Icon48 != null ? actionItem.Icon48 : string.Empty,
                            MetaData = actionItem.MetaData != null ? actionItem.MetaData.Value : string.Empty
                        });
                }
            }
            finally
            {
                MaxscriptSDK.EnableMacroEntryCompiles();
            }
        }

        /// <summary>
        /// Reads the .auix format, which differs from the legacy one in three ways: only direct
        /// children of the root named Action are considered, there is no IsMacro flag, and a single
        /// IconName is expanded into size-suffixed file names. Load errors are handled as in
        /// PostActionsLegacyOverlay.
        /// </summary>
        public void PostActionsOverlay(String path)
        {
            XDocument xdoc = null;

            try
            {
                xdoc = XDocument.Load(path);
            }
            catch (Exception e)
            {
                string warning = MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileTitle"].ToString() + ":\n" + path + "\n" +
                                 e.Message + "\n" +
                                 MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileMsg"].ToString();

                MessageBox.Show(warning, MaxWpfContentResources.Resources["ErrorLoadingActionsOverlayFileTitle"].ToString());
                AppSDK.LogWarningMessage(warning);
                return;
            }
           

            // An element counts as a table-based item when it has both Id and TableId; here
            // TooltipKey and IconName are optional. An element that also has MacroName and
            // MacroCategory is picked up by the macro query as well.
            var legacyActionItems = from e in xdoc.Root.Elements("Action") where (e.Attributes("Id").Any() && e.Attributes("TableId").Any())
                            select
                                    new
                                    {
                                            Id = UInt32.Parse(e.Attribute("Id").Value),
                                            TableId = UInt32.Parse(e.Attribute("TableId").Value),
                                            TooltipKey = e.Attribute("TooltipKey") != null ? e.Attribute("TooltipKey").Value : null,
                                            IconName = e.Attribute("IconName") != null ? e.Attribute("IconName").Value : null,
                                            MetaData = e.Attribute("MetaData"),
                                    };



             foreach (var actionItem in legacyActionItems)
            {
                // Icon paths are derived from IconName. For IconName="Open" they become
                // Open_24.png, Open_30.png, Open_36.png and Open_48.png, while the 16 and 32 sizes
                // are always empty. A missing IconName leaves all six empty.
                MaxActionItemResolver.StoreActionItemProperties(
                    actionItem.Id, 
                    actionItem.TableId, 
                    new ActionItemExtensionProperties()
                                                    {
                                                        TooltipKey = actionItem.TooltipKey != null ? actionItem.TooltipKey : string.Empty,
                                                        IconPath16 = string.Empty,
                                                        IconPath24 = actionItem.IconName != null ? actionItem.IconName + "_24.png" : string.Empty,
                                                        IconPath30 = actionItem.IconName != null ? actionItem.IconName + "_30.png" : string.Empty,
                                                        IconPath32 = string.Empty,
                                                        IconPath36 = actionItem.IconName != null ? actionItem.IconName + "_36.png" : string.Empty,
                                                        IconPath48 = actionItem.IconName != null ? actionItem.IconName + "_48.png" : string.Empty,
                                                        MetaData = actionItem.MetaData != null ? actionItem.MetaData.Value : string.Empty
                                                    });
            }

            // A macro item needs only MacroName and MacroCategory. A missing TooltipKey becomes
            // string.Empty here in the projection, whereas the table-based query maps it when
            // storing.
            var macroActionItems = from e in xdoc.Root.Elements("Action") where (e.Attributes("MacroName").Any() && e.Attributes("MacroCategory").Any())
                                   select
                                           new
                                           {
                                               MacroName = e.Attribute("MacroName").Value,
                                               MacroCategory = e.Attribute("MacroCategory").Value,
                                               TooltipKey = e.Attribute("TooltipKey") != null ? e.Attribute("TooltipKey").Value : string.Empty,
                                               IconName = e.Attribute("IconName") != null ? e.Attribute("IconName").Value : null,
                                               MetaData = e.Attribute("MetaData"),
                                           };

            try
            {
                // Uses the same disable/enable bracket as PostActionsLegacyOverlay, and it also
                // covers the lazy evaluation of macroActionItems.
                MaxscriptSDK.DisableMacroEntryCompiles();
                foreach (var actionItem in macroActionItems)
                {
                    MaxActionItemResolver.StoreActionItemProperties(
                        actionItem.MacroName, 
                        actionItem.MacroCategory,
                        new ActionItemExtensionProperties()
                        {
                            TooltipKey = actionItem.TooltipKey,
                            IconPath16 = string.Empty,
                            IconPath24 = actionItem.IconName != null ? actionItem.IconName + "_24.png" : string.Empty,
                            IconPath30 = actionItem.IconName != null ? actionItem.IconName + "_30.png" : string.Empty,
                            IconPath32 = string.Empty,
                            IconPath36 = actionItem.IconName != null ? actionItem.IconName + "_36.png" : string.Empty,
                            IconPath48 = actionItem.IconName != null ? actionItem.IconName + "_48.png" : string.Empty,
                            MetaData = actionItem.MetaData != null ? actionItem.MetaData.Value : string.Empty
                        });
                }
            }
            finally
            {
                MaxscriptSDK.EnableMacroEntryCompiles();
            }
        }
    }
}
