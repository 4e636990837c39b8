// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;

namespace ManagedServices
{
    /// <summary>
    /// Codes of the host notifications this project listens to.
    /// </summary>
    public static class MaxNotificationCodes
    {
        public const int MaxStartup = 1;
        public const int MaxShutdown = 2;
        public const int MaxDeactivated = 3;
        public const int MenusUpdated = 4;
        public const int PostMenusSaved = 5;
        public const int PreWorkspaceChanged = 6;
        public const int PostWorkspaceChanged = 7;
        public const int PostWorkspaceCollectionChanged = 8;
        public const int PreAppThemeChanged = 9;
        public const int AppThemeChanged = 10;
        public const int SceneSelectionChanged = 11;
        public const int SceneSelectionLocked = 12;
        public const int SceneSelectionUnlocked = 13;
    }

    /// <summary>
    /// Codes of the host's internal notifications this project listens to; they do not overlap
    /// the public codes.
    /// </summary>
    public static class MaxInternalNotificationCodes
    {
        public const int WriteActionsOverlayFile = 0x1001;
        public const int ActionsModified = 0x1002;
        public const int AltKeyUp = 0x1003;
    }

    /// <summary>
    /// Data of a raised notification.
    /// </summary>
    public class MaxNotificationEventArgs : EventArgs
    {
        /// <summary>Stand-in only: the host creates the arguments when it raises a notification.</summary>
        public MaxNotificationEventArgs(string textData)
        {
            TextData = textData;
        }

        /// <summary>Text sent with the notification (for example a file path); may be null.</summary>
        public string TextData { get; private set; }
    }

    /// <summary>
    /// Receives NotificationRaised each time the host raises its code, from construction until
    /// Dispose. The host keeps a listener registered even when the caller drops its reference.
    /// </summary>
    public class MaxNotificationListener : IDisposable
    {
        private static readonly object sLock = new object();
        private static readonly List<MaxNotificationListener> sListeners = new List<MaxNotificationListener>();

        private readonly int mCode;

        public MaxNotificationListener(int notificationCode)
        {
            mCode = notificationCode;
            lock (sLock)
            {
                sListeners.Add(this);
            }
        }

        public event EventHandler<MaxNotificationEventArgs> NotificationRaised;

        /// <summary>
        /// Unregisters the listener; later notifications no longer reach it.
        /// </summary>
        public void Dispose()
        {
            lock (sLock)
            {
                sListeners.Remove(this);
            }
        }

        /// <summary>
        /// Stand-in only: raises a notification the way the host does, calling every listener
        /// registered for the code, in registration order, on the calling thread.
        /// </summary>
        public static void Raise(int notificationCode, string textData = null)
        {
            List<MaxNotificationListener> targets;
            lock (sLock)
            {
                targets = sListeners.FindAll(l => l.mCode == notificationCode);
            }

            foreach (MaxNotificationListener listener in targets)
            {
                // A listener disposed by an earlier handler of this round is skipped.
                lock (sLock)
                {
                    if (!sListeners.Contains(listener))
                        continue;
                }

                EventHandler<MaxNotificationEventArgs> handler = listener.NotificationRaised;
                if (handler != null)
                {
                    handler(listener, new MaxNotificationEventArgs(textData));
                }
            }
        }
    }
}
