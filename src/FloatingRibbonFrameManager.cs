/*
 * Manages a floating ribbon panel frame. The constructor subscribes handlers that close and
 * dispose the frame when the mouse leaves it, unless a ribbon drag is in progress, or when the
 * right button is pressed on it. The same handlers disable the application's keyboard accelerators
 * while a text box inside the frame has focus and re-enable them when it loses focus. A separate
 * Loaded handler, once attached, removes itself and places the window once beside the cursor, kept
 * inside the working area of the cursor's screen.
 */
using System;

using System.Linq;


using Autodesk.Windows;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
using ManagedServices;

using CSharpUtilities;
using SD=System.Drawing;
using SWF=System.Windows.Forms;
using System.Windows.Media;
using WF= Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;
namespace MaxWpfContent
{
    class FloatingRibbonFrameManager
    {
       public FloatingRibbonFrameManager(RibbonPanelFrame frame)
       {
            frame.MouseLeave += HandleRibbonPanelFrameMouseLeave;
            frame.MouseDown += HandleRibbonPanelFrameMouseDown;
            frame.PreviewGotKeyboardFocus += HandleRibbonPanelFramePreviewGotKeyboardFocus;
            frame.PreviewLostKeyboardFocus += HandleRibbonPanelFramePreviewLostKeyboardFocus;
       }

       public void HandleRibbonPanelFrameAutoPositionOnLoaded(object sender, RoutedEventArgs e)
       {
           var frame = (RibbonPanelFrame) sender;
           // Unsubscribing first means the frame is positioned only on its first Loaded event, not
           // on any later one.
           frame.Loaded -= HandleRibbonPanelFrameAutoPositionOnLoaded;
           PositionWindow(frame);
       }
       public void HandleRibbonPanelFrameMouseLeave(object sender, EventArgs e)
       {
           // Mouse leave is ignored while the ribbon reports a drag in progress.
           if(!ComponentManager.Ribbon.IsDragging)
            CloseRibbonPanelFrame((RibbonPanelFrame) sender);
       }

       public void HandleRibbonPanelFrameMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
       {
           if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
           {
               CloseRibbonPanelFrame((RibbonPanelFrame) sender);
           }
           
       }

       public static void CloseRibbonPanelFrame(RibbonPanelFrame frame)
       {
           // Only a visible frame is closed and disposed, so a second close request, such as a
           // right-click followed by mouse leave, does nothing.
           if(frame.IsVisible)
           {
               frame.Close();
                // Free window resources
               frame.Dispose();
           }
       }

       public void HandleRibbonPanelFramePreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
       {
           // Accelerators are toggled only when focus moves into or out of a text box.
           if (e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase)
           {
               ManagedServices.AppSDK.EnableAccelerators();
           }
       }

       public void HandleRibbonPanelFramePreviewGotKeyboardFocus(object sender, RoutedEventArgs e)
       {
           if (e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase)
           {
               AppSDK.DisableAccelerators();
           }
       }

      public static void PositionWindow(Window window)
      {
          try
          {
              System.Windows.Point screenMousePos = ManagedServices.Mouse.GetCursorPos();

              // The cursor arrives in screen pixels. windowMousePos converts it to
              // device-independent units to match Left and Top, while mouseLocation stays in
              // pixels for Screen.FromPoint.
              System.Windows.Point windowMousePos = WpfUtilities.ConvertToDeviceIndependentUnits(screenMousePos, window);
              SD.Point mouseLocation = new SD.Point((int)screenMousePos.X, (int)screenMousePos.Y);
              // Screen the point is on
              SWF.Screen screen = SWF.Screen.FromPoint(mouseLocation);
              // WorkingArea of screen in pixels
              SD.Rectangle workingArea = screen.WorkingArea;
              // WorkingArea of screen in WPF coordinates
              Rect workingRect = WpfUtilities.ConvertToDeviceIndependentUnits(new System.Windows.Rect(
                  workingArea.X,
                  workingArea.Y,
                  workingArea.Width,
                  workingArea.Height), window);

              // Center window horizontally on mouse, kept within the working area
              double windowLeft = Math.Max(workingRect.Left, windowMousePos.X - window.ActualWidth / 2);
              // Example: working area 0 to 1000, window 300 wide, cursor at 950. Max gives 800,
              // then Min(700, 800) gives 700. If the window is wider than the area, Min wins and
              // the left edge goes past the area.
              windowLeft = Math.Min(workingRect.Right - window.ActualWidth, windowLeft);
              window.Left = windowLeft;

              // Position window vertically below mouse or up
              double windowTop = Math.Max(workingRect.Top, windowMousePos.Y);
              // Top starts at the cursor and moves up only as far as needed to keep the bottom
              // edge inside the working area.
              windowTop = Math.Min(workingRect.Bottom - window.ActualHeight, windowTop);
              window.Top = windowTop;
          }
          catch (Exception)
          {
          }
      }
    }
}
