/*
 * Hosts the modeling ribbon docked vertically with auto-hide allowed, and switches its width
 * handling by auto-hide mode. While the ribbon is pinned open (mode None), the control sizes
 * freely and remembers its width. In any auto-hide mode, or before the ribbon reference exists,
 * measuring ignores the width limit, arranging reports the measured width, and resizes lock the
 * width. Switching the mode back to None restores the remembered width.
 */
using System;
using System.Windows;
using Autodesk.Internal.Windows;

namespace MaxWpfContent
{
    public class MaxVerticalRibbonUserControl : MaxModelingRibbonUserControl
    {
        /// <summary>
        /// Width restored when auto-hide is turned off; it stays 218 until a resize while pinned
        /// open records a real width.
        /// </summary>
        private double LastMaximizedWidth = 218;
        public MaxVerticalRibbonUserControl()
        {
        }

        protected override void LocalInitialize()
        {
            base.LocalInitialize();

            RibbonControlReference.Dock = RibbonDock.Left;
            RibbonControlReference.IsAutoHideEnabledInVerticalOrientation = true;
            RibbonControlReference.AutoHideModeChanged += HandleAutoHideModeChanged;
            // Removing the handler first keeps it attached only once, even if LocalInitialize runs
            // more than once.
            SizeChanged -= HandleSizeChanged;
            SizeChanged += HandleSizeChanged;
            AdjustSizeForAutoHideMode();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (null == RibbonControlReference || RibbonControlReference.AutoHideMode != RibbonAutoHideMode.None)
            {
                constraint.Width = Double.PositiveInfinity;
            }
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var retValue = base.ArrangeOverride(arrangeBounds);
            if ((null == RibbonControlReference ||
                RibbonControlReference.AutoHideMode != RibbonAutoHideMode.None))
            {
                retValue.Width = MeasureResult.Width;
            }
            return retValue;
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null != RibbonControlReference && RibbonControlReference.AutoHideMode == RibbonAutoHideMode.None)
            {
                LastMaximizedWidth = ActualWidth;
            }
            else
            {
                MinWidth = ActualWidth;
                MaxWidth = ActualWidth;
            }
        }

        private void HandleAutoHideModeChanged(object sender, EventArgs e)
        {
            AdjustSizeForAutoHideMode();
        }

        private void AdjustSizeForAutoHideMode()
        {
            if (null != RibbonControlReference && RibbonControlReference.AutoHideMode == RibbonAutoHideMode.None)
            {
                // Clears the locks set during auto-hide so the remembered width can take effect.
                MinWidth = 0;
                MaxWidth = Double.PositiveInfinity;
                Width = LastMaximizedWidth;
            }
        }
    }
}
