using System;
using ManagedServices;
using UiViewModels.Actions;
using DockStates = UiViewModels.Actions.DockStates;

namespace MaxWpfContent
{
    /// <summary>
    /// MaxRibbonUserControlBuilder is a wrapper around the Max Ribbon WPF User control
    /// </summary>
    public class MaxRibbonUserControlBuilder : MaxBaseRibbonUserControlBuilder
    {
        /// <summary>
        /// Stays null when ribbon support is disabled, so every caller of GetInstanceOfAction must
        /// handle null.
        /// </summary>
        private static readonly MaxRibbonUserControlBuilder sInstance = AppSDK.IsRibbonSupportEnabled() ? new MaxRibbonUserControlBuilder() : null;

        /// <summary>
        /// Private so that the static instance is the only one.
        /// </summary>
        private MaxRibbonUserControlBuilder()
        {
        }

        /// <summary>
        /// The name of this user control builder.
        /// </summary>
        public override string ObjectName
        {
            get { return "Ribbon"; }
        }

        /// <summary>
        /// The window title on this object.
        /// </summary>
        public override string WindowTitle
        {
            get { return MaxWpfContentResources.Resources["ModelingRibbonWindowName"].ToString(); }
        }

        protected override MaxModelingRibbonUserControl DoCreateDockableContent()
        {
            return new MaxModelingRibbonUserControl();
        }

        /// <summary>
        /// ContentType property. Returns the type of content for this user control
        /// </summary>
        public override Type ContentType
        {
            get { return typeof(MaxModelingRibbonUserControl); }
        }

        /// <summary>
        /// DockingModes property. When creating a new dockable control, it uses this mode to 
        /// decide where the object is allowed to be docked
        /// </summary>        
        public override DockStates.Dock DockingModes
        {
            get
            {
                // Allows docking on all four sides.
                return (DockStates.Dock.Left | DockStates.Dock.Right | DockStates.Dock.Top | DockStates.Dock.Bottom);
            }
        }

        /// <summary>
        /// This function returns the localized action text string of this action.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["LaunchHorizontalModelingRibbonActionName"].ToString();
            }
        }

        /// <summary>
        /// This function returns the internal action text string of this action.
        /// </summary>
        public override string InternalActionText { get { return "Internal - launch Horizontal Ribbon"; } }

        /// <summary>
        /// This function returns the toolTipId that must be matches with a Tooltip.xml definition 
        /// </summary>
        public override string TooltipKey { get { return "0-0"; } }

        /// <summary>
        /// Returns the instance of this button builder.
        /// Internal Use only
        /// </summary>
        /// <returns></returns>
        public static MaxRibbonUserControlBuilder GetInstanceOfAction()
        {
            return sInstance;
        }
    }
}
