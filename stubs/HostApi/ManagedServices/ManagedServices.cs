// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace ManagedServices
{
    /// <summary>
    /// Application-wide state and services of the host.
    /// </summary>
    public static class AppSDK
    {
        private static readonly object sLock = new object();
        private static int sSubObjectLevel;
        private static bool sSelectionLocked;
        private static readonly List<Rect> sVisibleViewPanels = new List<Rect>();

        /// <summary>
        /// Stand-in only: screen rectangles of the visible view panels, in panel order.
        /// </summary>
        public static List<Rect> VisibleViewPanelScreenPositions
        {
            get { return sVisibleViewPanels; }
        }

        /// <summary>Handle of the application's main window; the stand-in has none.</summary>
        public static IntPtr GetMaxHWND()
        {
            return IntPtr.Zero;
        }

        /// <summary>Turns the host's keyboard accelerators on (host effect; none here).</summary>
        public static void EnableAccelerators()
        {
        }

        /// <summary>Turns the host's keyboard accelerators off (host effect; none here).</summary>
        public static void DisableAccelerators()
        {
        }

        /// <summary>The stand-in host runs with a user to answer it.</summary>
        public static bool IsQuietMode()
        {
            return false;
        }

        /// <summary>The stand-in host supports the ribbon.</summary>
        public static bool IsRibbonSupportEnabled()
        {
            return true;
        }

        /// <summary>0 is object level; other values select a sub-object level.</summary>
        public static void SetCurrentSubObjectLevel(int level)
        {
            sSubObjectLevel = level;
        }

        public static int GetCurrentSubObjectLevel()
        {
            return sSubObjectLevel;
        }

        public static bool IsSelectionLocked()
        {
            return sSelectionLocked;
        }

        /// <summary>
        /// Stand-in only: locks or unlocks the scene selection and, when the state changes,
        /// raises SceneSelectionLocked or SceneSelectionUnlocked as the host does.
        /// </summary>
        public static void SetSelectionLocked(bool locked)
        {
            lock (sLock)
            {
                if (sSelectionLocked == locked)
                    return;
                sSelectionLocked = locked;
            }

            MaxNotificationListener.Raise(locked ? MaxNotificationCodes.SceneSelectionLocked : MaxNotificationCodes.SceneSelectionUnlocked);
        }

        /// <summary>Writes a warning to the host's log (here: the trace listeners).</summary>
        public static void LogWarningMessage(string message)
        {
            Trace.TraceWarning(message);
        }

        /// <summary>
        /// Registers a window with the host's window management; the stand-in has no host
        /// window to register it with.
        /// </summary>
        public static void ConfigureWindowForMax(Window window, bool modeless = false)
        {
            if (window == null)
                throw new ArgumentNullException("window");
        }

        public static int GetVisibleViewPanelsCount()
        {
            return sVisibleViewPanels.Count;
        }

        public static Rect GetVisibleViewPanelScreenPosition(int index)
        {
            return sVisibleViewPanels[index];
        }
    }

    /// <summary>
    /// The host's folders. Every folder lies under Root, which a run may point at a folder of
    /// its own.
    /// </summary>
    public static class PathSDK
    {
        /// <summary>Environment variable giving the default Root.</summary>
        public const string RootEnvironmentVariable = "HOSTAPI_ROOT";

        private static string sRoot;

        public enum DirectoryID
        {
            /// <summary>The shipped UI folder.</summary>
            Ui,
            /// <summary>Another name of the shipped UI folder.</summary>
            DirectoryID_UI = Ui,
            /// <summary>The localized UI folder.</summary>
            UI_ln,
            /// <summary>The UI library folder.</summary>
            eUiLibrary,
        }

        /// <summary>
        /// Stand-in only: the folder every returned path lies under. Defaults to the
        /// HOSTAPI_ROOT environment variable, else a HostApi folder in the temp folder;
        /// setting null restores the default.
        /// </summary>
        public static string Root
        {
            get
            {
                string root = sRoot;
                if (!string.IsNullOrEmpty(root))
                    return root;
                root = Environment.GetEnvironmentVariable(RootEnvironmentVariable);
                if (!string.IsNullOrEmpty(root))
                    return root;
                return Path.Combine(Path.GetTempPath(), "HostApi");
            }
            set { sRoot = value; }
        }

        public static string GetDirectoryPath(DirectoryID id)
        {
            switch (id)
            {
                case DirectoryID.Ui:
                    return Path.Combine(Root, "UI");
                case DirectoryID.UI_ln:
                    return Path.Combine(Root, "UI_ln");
                case DirectoryID.eUiLibrary:
                    return Path.Combine(Root, "UILibrary");
                default:
                    throw new ArgumentOutOfRangeException("id");
            }
        }

        /// <summary>The per-user UI folder the host writes to; created when missing.</summary>
        public static string GetUiWritePath()
        {
            string path = Path.Combine(Root, "UserUI");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The folder of the current UI theme (its icons live below it).</summary>
        public static string GetUiThemePath()
        {
            return Path.Combine(Root, "UITheme");
        }

        /// <summary>
        /// Shows the host's open-file dialog. The stand-in has no user to answer it, so it
        /// reports a cancel and leaves the arguments unchanged.
        /// </summary>
        public static bool DoMaxOpenDialog(IntPtr parentWindow, string title, ref string fileName, ref string initialDirectory, FileDialogFilterList filterList)
        {
            return false;
        }

        /// <summary>
        /// Shows the host's save-as dialog. The stand-in has no user to answer it, so it reports
        /// a cancel and leaves the arguments unchanged.
        /// </summary>
        public static bool DoMaxSaveAsDialog(IntPtr parentWindow, string title, ref string fileName, ref string initialDirectory, FileDialogFilterList filterList)
        {
            return false;
        }
    }

    /// <summary>
    /// The filter of a host file dialog, in the "Description|*.ext|..." form.
    /// </summary>
    public class FileDialogFilterList
    {
        public FileDialogFilterList(string filter)
        {
        }
    }

    /// <summary>
    /// Holds exclusive access to a file for its lifetime; other holders of the same path wait
    /// until it is disposed.
    /// </summary>
    public class MaxFileMutexObject : IDisposable
    {
        private static readonly Dictionary<string, SemaphoreSlim> sLocks =
            new Dictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        private SemaphoreSlim mLock;

        public MaxFileMutexObject(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            string key = Path.GetFullPath(path);
            SemaphoreSlim fileLock;
            lock (sLocks)
            {
                if (!sLocks.TryGetValue(key, out fileLock))
                {
                    fileLock = new SemaphoreSlim(1, 1);
                    sLocks.Add(key, fileLock);
                }
            }

            fileLock.Wait();
            mLock = fileLock;
        }

        public void Dispose()
        {
            SemaphoreSlim fileLock = Interlocked.Exchange(ref mLock, null);
            if (fileLock != null)
                fileLock.Release();
        }
    }

    /// <summary>
    /// The host's mouse.
    /// </summary>
    public static class Mouse
    {
        /// <summary>Cursor position in screen pixels.</summary>
        public static Point GetCursorPos()
        {
            System.Drawing.Point position = System.Windows.Forms.Cursor.Position;
            return new Point(position.X, position.Y);
        }

        /// <summary>Sends a left button press to the window under the cursor (host effect; none here).</summary>
        public static void SimulateMouseLeftButtonDown()
        {
        }

        /// <summary>Sends a right button press to the window under the cursor (host effect; none here).</summary>
        public static void SimulateMouseRightButtonDown()
        {
        }
    }

    /// <summary>
    /// Questions about the scene selection. The stand-in scene holds no poly objects or
    /// modifiers, so both answers are no.
    /// </summary>
    public static class SceneUtilities
    {
        public static bool IsSingleEditablePolyObjectSelected()
        {
            return false;
        }

        public static bool IsSingleEditPolyModifierSelected()
        {
            return false;
        }
    }

    /// <summary>
    /// The host's script engine (host effects; none here).
    /// </summary>
    public static class MaxscriptSDK
    {
        public static void DisableMacroEntryCompiles()
        {
        }

        public static void EnableMacroEntryCompiles()
        {
        }

        public static void CompileUsedMacroEntries()
        {
        }
    }

    /// <summary>
    /// The host's UI scale; the stand-in's is unscaled.
    /// </summary>
    public static class DPIUtilities
    {
        public static double GetUIScaleFactor()
        {
            return 1.0;
        }
    }

    /// <summary>
    /// The host's colors and UI theme.
    /// </summary>
    public class MaxColorManager
    {
        private static readonly MaxColorManager sInstance = new MaxColorManager();

        private MaxColorManager()
        {
            UiThemeManager = new ThemeManager();
        }

        public static MaxColorManager Instance
        {
            get { return sInstance; }
        }

        public ThemeManager UiThemeManager { get; private set; }
    }

    /// <summary>
    /// The resources of the current UI theme, to be merged into the plug-in's windows.
    /// </summary>
    public class ThemeManager
    {
        // Kept as object so the class loads where the WPF framework types are absent.
        private object mResources;

        public ResourceDictionary Resources
        {
            get
            {
                if (mResources == null)
                    mResources = new ResourceDictionary();
                return (ResourceDictionary)mResources;
            }
        }
    }

    /// <summary>
    /// Shadow kinds a scene light may cast.
    /// </summary>
    public enum ManagedShadowType
    {
        None,
        Hard,
        Soft,
    }

    /// <summary>
    /// Remembers a window's position and size when it closes and gives them to the next window
    /// it manages, so a dialog reopens where it was left.
    /// </summary>
    public class WindowBoundsMemento
    {
        // Rect is from WindowsBase, so the class loads where the WPF framework types are absent.
        private Rect? mBounds;

        /// <summary>
        /// Applies the remembered bounds to the window (when there are any) and records its
        /// bounds again when it closes.
        /// </summary>
        public void ManageWindow(Window window)
        {
            if (window == null)
                throw new ArgumentNullException("window");

            if (mBounds.HasValue)
            {
                Rect bounds = mBounds.Value;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = bounds.Left;
                window.Top = bounds.Top;
                window.Width = bounds.Width;
                window.Height = bounds.Height;
            }

            window.Closing += HandleWindowClosing;
        }

        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            Window window = (Window)sender;
            if (e.Cancel)
                return;

            window.Closing -= HandleWindowClosing;
            // RestoreBounds holds the normal-state bounds, also for a maximized or minimized window.
            Rect bounds = window.RestoreBounds;
            if (bounds.IsEmpty)
                bounds = new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
            mBounds = bounds;
        }
    }
}
