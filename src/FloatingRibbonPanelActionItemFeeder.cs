/*
 * Builds a fixed batch of FloatRibbonPanelCommand actions, as a new list on each call.
 */
using System.Collections.Generic;
using UiViewModels.Actions;

namespace MaxWpfContent
{
    public class FloatingRibbonPanelActionItemFeeder : ICuiActionCreator
    {
        private static readonly int MaximumFloatingPanelCount = 20;

        public IEnumerable<ICuiAction> BatchCreateActionItems()
        {
            List<ICuiAction> retval = new List<ICuiAction>();

            for (int i = 0; i < MaximumFloatingPanelCount; ++i)
            {
                // Commands are numbered 1 to 20, one above the loop index.
                retval.Add(new FloatRibbonPanelCommand(i + 1));            
            } //For

            return retval;
        }
    }
}
