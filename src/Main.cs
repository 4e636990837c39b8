/*
 * Waits for the MaxStartup notification, then posts the actions overlay from the handler.
 */
using System;
using Autodesk.Windows;
using ManagedServices;

using WPFCustomControls;
using UiViewModels.Actions;

namespace MaxWpfContent
{
    public class Main
    {
        public static void AssemblyMain()
        {
            var listener = new MaxNotificationListener(MaxNotificationCodes.MaxStartup);            
            // Posting waits for this notification rather than running during AssemblyMain itself.
            listener.NotificationRaised += new EventHandler<MaxNotificationEventArgs>(HandleMaxStartup);
        }

        static void HandleMaxStartup(object sender, MaxNotificationEventArgs e)
        {
            ProcessActionsOverlay.Instance.PostActionsOverlay();
        }
    }
}
