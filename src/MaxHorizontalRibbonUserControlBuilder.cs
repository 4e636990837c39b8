/*
 * Singleton builder that describes the horizontal modeling ribbon to the docking framework: its
 * names, localized title and action text, content type, and the top and bottom docking it allows.
 * Creating content yields a new MaxHorizontalRibbonUserControl.
 */
using System;
using UiViewModels.Actions.DockStates;

namespace MaxWpfContent
{
    public class MaxHorizontalRibbonUserControlBuilder : MaxBaseRibbonUserControlBuilder
    {
        /// <summary>
        /// Created once at type initialization; because the constructor is private,
        /// GetInstanceOfAction always returns this one instance.
        /// </summary>
        private static readonly MaxHorizontalRibbonUserControlBuilder sInstance = new MaxHorizontalRibbonUserControlBuilder();
        private MaxHorizontalRibbonUserControlBuilder()
        {
        
        }
        public override string ObjectName
        {
            get { return "Horizontal Ribbon"; }
        }

        public override string TooltipKey
        {
            get { return "0-0"; }
        }

        public override string WindowTitle
        {
            get { return MaxWpfContentResources.Resources["ModelingRibbonWindowName"].ToString(); }
        }
        protected override MaxModelingRibbonUserControl DoCreateDockableContent()
        {
            // Each call returns a separate control instance.
            MaxModelingRibbonUserControl retValue = new MaxHorizontalRibbonUserControl();
            return retValue;
        }

        public override Type ContentType
        {
            get { return typeof(MaxHorizontalRibbonUserControl);  }
        }

        public override Dock DockingModes
        {
            // This flags combination lets the ribbon dock only to the top or bottom edge.
            get { return Dock.Top | Dock.Bottom;  }
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["LaunchHorizontalModelingRibbonActionName"].ToString(); }
        }

        public override string InternalActionText
        {
            get { return "Internal - launch Horizontal Ribbon"; }
        }

        public static MaxHorizontalRibbonUserControlBuilder GetInstanceOfAction()
        {
            return sInstance;
        }
    }
}
