using Autodesk.Internal.Windows;
using Autodesk.Windows;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent
{
    /// <summary>
    /// Command for reloading the ribbon.
    /// </summary>
    public class ReloadRibbonCommand : CuiActionCommandAdapter
    {

        /// <summary>
        /// Singleton ctor.
        /// </summary>
        private ReloadRibbonCommand()
        {
        }

        /// <summary>
        /// Singleton instance member.
        /// </summary>
        private static readonly ReloadRibbonCommand sInstance = new ReloadRibbonCommand();

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ReloadRibbonCommand GetInstanceOfAction()
        {
            return sInstance;
        }

        /// <summary>
        /// The human readable text describing the reload ribbon command.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["ReloadRibbonCommandName"].ToString();
            }
        }

        /// <summary>
        /// The category this action belongs to.
        /// </summary>
        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }

        /// <summary>
        /// Executes the command to reload the ribbon.
        /// </summary>
        /// <param name="parameter">
        /// This command's Execute method does not accept its one argument.
        /// </param> 
        public override void Execute(object parameter)
        {
            // Nothing happens unless the ribbon and its host are fully created.
            MaxRibbonControl ribbon = ComponentManager.Ribbon as MaxRibbonControl;

            // Check the state of ribbon as they can still be in flux during Max setup
            if (ribbon == null || ribbon.HostUserControl == null)
                return;

            MaxModelingRibbonUserControl ribbonHost = ribbon.HostUserControl as MaxModelingRibbonUserControl;

            if (ribbonHost == null)
                return;

            // The ribbon state is not saved while unloading, so the reload does not write out the
            // current state.
            ribbon.SaveOnUnload = false;

            // The auto-hide modes are captured before the reload, because the reloaded ribbon does
            // not keep them.
            RibbonAutoHideMode oldAutoHideMode = ribbon.AutoHideMode;
            RibbonAutoHideMode horizontalAutoHideMode = ribbon.UserHorizontalAutoHideMode;
            RibbonAutoHideMode verticalAutoHideMode = ribbon.UserVerticalAutoHideMode;

            ribbonHost.ReloadRibbon();

            // The reload can replace the ribbon object, so it is fetched again instead of reusing
            // the old reference.
            ribbon = ComponentManager.Ribbon as MaxRibbonControl;
            
            if(ribbon == null)  //Ribbon has not been created yet
                return;

            // The user modes are restored before AutoHideMode, which is applied last.
            ribbon.UserHorizontalAutoHideMode = horizontalAutoHideMode;
            ribbon.UserVerticalAutoHideMode = verticalAutoHideMode;
            ribbon.AutoHideMode = oldAutoHideMode;
        }


        /// This action item is only actionable from inside 3dsMax.
        /// This Translation is maxscript command name

        #region CuiActionItem Translation Properties

        /// <summary>
        /// This function returns the internal action text string of this action.
        /// These strings are MaxScript names for these commands which MaxScript expects verbatim.  They are not localized
        /// </summary>
        public override string InternalActionText { get { return "__Reload Ribbon"; } }

        /// <summary>
        /// Returns the internal categories of where this action occurs
        /// </summary>
        public override string InternalCategory { get { return MaxModelingRibbonUserControl.InternalRibbonCategoryName; } }

        #endregion //CuiActionItem Translation Properties
    }
}
