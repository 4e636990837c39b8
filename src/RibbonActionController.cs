/*
 * Abstract base for ribbon action commands that looks up and caches the native action item for the
 * ribbon builder action, and can mark the builder's most recently created ribbon as the main one.
 */
using System.Windows.Controls;
using WPFCustomControls;
using ManagedServices;
using UiViewModels.Actions;
using Autodesk.Windows;

namespace MaxWpfContent
{
    public abstract class RibbonActionController : UiViewModels.Actions.CuiActionCommandAdapter
    {
        public MaxActionItem RibbonAction { get; protected set; }

        protected void ResolveRibbonLaunchActionItems()
        {
            // The lookup is skipped while RibbonAction is already set, so a resolved item is
            // reused.
            if (null == RibbonAction)
            {
                ICuiAction inst = MaxRibbonUserControlBuilder.GetInstanceOfAction();
                // With no builder action instance, RibbonAction stays null and a later call tries
                // again.
                if (inst == null) return;

                RibbonAction =
                    MaxActionItemResolver.ResolveNativeItem(inst.ActionText,
                                                            inst.Category);
            }
        }

        protected void EnsureMainRibbon(MaxBaseRibbonUserControlBuilder builder)
        {
            // The builder and its LastContentCreated must be non-null here; only an existing
            // ribbon control gets flagged.
            if (builder.LastContentCreated.RibbonControlReference != null)
            {
                builder.LastContentCreated.RibbonControlReference.IsMainRibbon = true;
            }
        }
    }
}
