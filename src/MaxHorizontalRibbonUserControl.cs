/*
 * Keeps the horizontal ribbon exactly as tall as its content: measuring ignores the offered
 * height, arranging reports the measured height, and each resize pins the height.
 */
using System;
using System.Windows;

namespace MaxWpfContent
{
    public class MaxHorizontalRibbonUserControl : MaxModelingRibbonUserControl
    {
        public MaxHorizontalRibbonUserControl()
        {
            SizeChanged += HandleSizeChanged;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            constraint.Height = Double.PositiveInfinity;
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var retValue = base.ArrangeOverride(arrangeBounds);
            retValue.Height = MeasureResult.Height;
            return retValue;
        }
        
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Setting min and max to the same value stops the docking host from stretching or
            // squeezing the strip vertically.
            MaxHeight = ActualHeight;
            MinHeight = ActualHeight;
        }
    }
}
