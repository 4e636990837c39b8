using Autodesk.Windows;
using WPFCustomControls;

using UiViewModels.Actions;
using ManagedServices;

namespace MaxWpfContent
{
    /// <summary>
    /// Command for opening the ribbon tab
    /// </summary>
    public abstract class OpenTabCommand : CuiActionCommandAdapter
    {
        protected string tabID;

        /// <summary>
        /// tabID is compared with MaxRibbonTab.UID and forms part of the MaxScript command name.
        /// </summary>
        protected OpenTabCommand(string tabID)
        {
            this.tabID = tabID;
        }

        /// <summary>
        /// Locates the MaxRibbonTab in the ribbon
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        protected MaxRibbonTab FindTab(out MaxRibbonControl control)
        {
            // Sets control even when null is returned, so callers must still check the result
            // before using it.
            control = ComponentManager.Ribbon as MaxRibbonControl;

            // Check the state of ribbon as they can still be in flux during Max setup
            if (control == null || control.HostUserControl == null)
                return null;

            // Tabs that are not MaxRibbonTab are skipped; the first tab whose UID matches is
            // returned.
            foreach (RibbonTab tab in control.Tabs)
            {
                MaxRibbonTab toReturn = tab as MaxRibbonTab;
                if (toReturn != null)
                {
                    if (toReturn.UID == tabID)
                        return toReturn;
                }
            }

            return null;
        }

        /// <summary>
        /// Determines if action can execute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            MaxRibbonControl ribbon = null;

            // The action is enabled while its tab exists in a fully set-up ribbon, and while the
            // ribbon is not shown but can be loaded, since Execute loads it first.
            return FindTab(out ribbon) != null
                || ((ribbon == null || ribbon.HostUserControl == null) && MaxRibbonUserControlBuilder.GetInstanceOfAction() != null);
        }

        /// <summary>
        /// Shows the ribbon tab
        /// </summary>
        public override void Execute(object parameter)
        {
            // Null when ribbon support is disabled, in which case the loading step is skipped.
            ICuiAction action = MaxRibbonUserControlBuilder.GetInstanceOfAction();

            if (action != null)
            {
                // Load the ribbon if needed
                MaxActionItem item = MaxActionItemResolver.ResolveNativeItem(action.ActionText, action.Category);
				// Runs the launch action only if the ribbon is not already shown, so an open
				// ribbon is not toggled closed.
				if (!item.IsChecked())
					item.Execute();
            }

            MaxRibbonControl ribbon = null;
            // The tab is looked up after the launch step, because the ribbon may only exist once
            // it has been loaded.
            MaxRibbonTab tab = FindTab(out ribbon);

            if (tab != null)
            {
                // ribbon is not null here, since FindTab only returns a tab after confirming the
                // control.
                ribbon.ActiveTab = tab;

                // Make sure it's visible
                ribbon.AutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode.AutoHideOff;
            }
        }

        #region CuiActionItem Translation Properties

        public override string Category
        {
            get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
        }

        public override string InternalCategory
        {
            get { return MaxModelingRibbonUserControl.InternalRibbonCategoryName; }
        }

        /// <summary>
        /// This function returns the internal action text string of this action.
        /// These strings are MaxScript names for these commands which MaxScript expects verbatim.  They are not localized
        /// </summary>
        public override string InternalActionText { get { return "__Open Tab " + tabID; } }

        #endregion //CuiActionItem Translation Properties
    }

    public class OpenPeopleTabCommand : OpenTabCommand
    {
        public OpenPeopleTabCommand() : base("aaaab8ed-fdee-401d-8d22-52a75f8e1e86")
        {
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ShowPeopleTabRibbonCommandActionText"].ToString(); }
        }
    }

    public class OpenObjectPaintTabCommand : OpenTabCommand
    {
        public OpenObjectPaintTabCommand() : base("ddaba5b3-e94c-4789-bb76-ce1ac003e0b6")
        {
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ShowObjectPaintTabRibbonCommandActionText"].ToString(); }
        }
    }

    public class OpenGraphiteModelingToolsTabCommand : OpenTabCommand
    {
        public OpenGraphiteModelingToolsTabCommand() : base("c842eb08-384b-4c39-a275-668d0fced14a")
        {
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ShowGraphiteModelingToolsTabRibbonCommandActionText"].ToString(); }
        }
    }

    public class OpenFreeformTabCommand : OpenTabCommand
    {
        public OpenFreeformTabCommand() : base("ac82edfb-2934-4992-8312-4bc40122a50d")
        {
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ShowFreeformTabRibbonCommandActionText"].ToString(); }
        }
    }

    public class OpenSelectionTabCommand : OpenTabCommand
    {
        public OpenSelectionTabCommand() : base("1686d0c0-1915-49cd-893d-38360b57ce3a")
        {
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ShowSelectionTabRibbonCommandActionText"].ToString(); }
        }
    }
}
