/*
 * Singleton builder that describes the vertical modeling ribbon to the docking framework, with its
 * own names, localized title and action text, content type, and left/right docking. Creating
 * content yields a new MaxVerticalRibbonUserControl.
 */
using System;
using UiViewModels.Actions.DockStates;

namespace MaxWpfContent
{
    public class MaxVerticalRibbonUserControlBuilder : MaxBaseRibbonUserControlBuilder
    {
        /// <summary>
        /// Built once at type initialization; with the constructor private, GetInstanceOfAction
        /// hands out this same instance.
        /// </summary>
        private static readonly MaxVerticalRibbonUserControlBuilder sInstance = new MaxVerticalRibbonUserControlBuilder();
        private MaxVerticalRibbonUserControlBuilder()
        {
        
        }
        public override string ObjectName
        {
            get { return "Vertical Ribbon"; }
        }

        public override string TooltipKey
        {
            get { return "0-0"; }
        }

        public override string WindowTitle
        {
            get { return MaxWpfContentResources.Resources["VerticalModelingRibbonWindowName"].ToString(); }
        }
        protected override MaxModelingRibbonUserControl DoCreateDockableContent()
        {
            // Each call returns a separate control instance.
            MaxModelingRibbonUserControl retValue = new MaxVerticalRibbonUserControl();
            return retValue;
        }

        public override Type ContentType
        {
            get { return typeof(MaxVerticalRibbonUserControl);  }
        }

        public override Dock DockingModes
        {
            // Allows only the left or right edge; the control itself sets the ribbon's dock side
            // to Left.
            get { return Dock.Left | Dock.Right;  }
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["LaunchVerticalModelingRibbonActionName"].ToString(); }
        }

        public override string InternalActionText
        {
            get { return "Internal - launch Vertical Ribbon"; }
        }

        public static MaxVerticalRibbonUserControlBuilder GetInstanceOfAction()
        {
            return sInstance;
        }
    }
}
