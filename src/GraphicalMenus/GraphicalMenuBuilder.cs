using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using CSharpUtilities;
using ManagedServices;
using UiViewModels.ActionContainer;
using WPFCustomControls;



using UiViewModels.Actions;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// This class builds graphical menus from command id's. It is intended to be used on the call (when the menu is instanciated)
    /// </summary>
    public class GraphicalMenuBuilder
    {
        /// <summary>
        /// When true, end of workspace switch will halt the thread when it reaches the end of the queue.
        /// Initialized to false for the first workspace switch.
        /// </summary>
        static bool sHaltWhenEmpty = false;

        /// <summary>
        /// The number of threads currently running.
        /// </summary>
        static int sThreadsRunning = 0;

        /// <summary>
        /// number of threads started (this is just a counter, it doesn't get decremented, so it's the total number, not running)
        /// </summary>
        static int sNumThreadsStarted = 0;

        /// <summary>
        /// Queue of icons waiting to be loaded, paired with the toolbar item that receives them.
        /// </summary>
        static ConcurrentQueue<Pair<Uri, ToolbarItem>> sLoadIconQueue;
        //
        // some constants to tweak the behavior of our loading and prevent lock ups
        //

        /// <summary>
        /// Maximum number of worker threads to spawn. We could scale this to the number of cores, but we need to accomodate
        /// for the dispatcher thread.
        /// </summary>
        const int sMaxNumberOfThreads = 3;

        /// <summary>
        /// Changes the icon path depending on the UI Scale factor, this function
        /// is used by all menu based on the ribbon control: QAT, OrbAction, 3rd level menu, nav bar panel from ribbon branchbuilder.
        /// </summary>
        /// <param name="item">The toolbar Item</param>
        /// <returns>True if the icon was resolved correctly.</returns>
        public static bool SetIconPath(ToolbarItem item)
        {
            //Ensure the toolbar item is not null.
            if (item == null)
            {
                // A null item, or an item whose action has no MaxCuiCommand item, is reported as
                // not resolved and keeps whatever image it already had.
                return false;
            }

            var newIconFound = false;

            var action = item.Action as MaxCuiCommand;
            if (action == null || action.Item == null)
            {
                return false;
            }

            // The scale picks the size, e.g. 1.0 gives 24, 1.25 gives 30, 1.75 gives 36, and 2.0
            // or more gives 48.
            var uiScale = DPIUtilities.GetUIScaleFactor();
            if (uiScale < 1.25)
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath24);
            }
            else if (uiScale < 1.5)
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath30);
            }
            else if (uiScale < 2)
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath36);
            }
            else
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath48);
            }

            //
            // Ok iconpath0.X wasn't found, let's try checking with the old icon path
            //
            if (!newIconFound)
            {
                // Fallback order is 24, then 32, then 16. The first path that passes the check
                // wins.
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath24);
            }

            if (!newIconFound)
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath32);
            }

            if (!newIconFound)
            {
                CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, action.Item.IconPath16);
            }

            // Found here means queued for loading. The image itself arrives later on the
            // dispatcher.
            if (newIconFound)
            {
                item.HasAssignedIcon = true;
            }

            // At this point, we should have assigned an icon to the toolbaritem. If not, the old icon will simply be used.
            return newIconFound;
        }

        /// <summary>
        /// Notifies the loading queue that a new Workspace is about to be loaded.
        /// Clears up the queue.
        /// </summary>
        public static void BeginWorkspaceSwitch()
        {
            // The flag is cleared before draining so workers keep polling while the new workspace
            // queues icons. Pending requests are dropped, but a load that was already dequeued
            // still assigns its image.
            sHaltWhenEmpty = false;
            if (sLoadIconQueue != null)
            {
                Pair<Uri, ToolbarItem> pairOut;
                while (sLoadIconQueue.TryDequeue(out pairOut)) ;
            }
        }

        /// <summary>
        /// notifies loading queue that current workspace has completed loading.
        /// The consume thread will halt itself if possible.
        /// </summary>
        public static void EndWorkspaceSwitch()
        {
            // Workers now exit once the queue is empty. A later enqueue starts new ones because
            // each exit lowers the running count.
            sHaltWhenEmpty = true;
        }

        /// <summary>
        /// Worker thread function. Reads the Queue, Loads the Bitmaps, and dispatches them to the main UI thread.
        /// </summary>
        /// <param name="currentDispatcher">The dispatcher to invoke</param>
        private static void ConsumeIconQueue(Dispatcher currentDispatcher)
        {
            // Plain increment, not atomic. It is only a running total and no logic reads it.
            sNumThreadsStarted++;
            var keepGoing = true;
            try
            {
                while (keepGoing)
                {
                    Pair<Uri, ToolbarItem> iconPair;
                    if (sLoadIconQueue.TryDequeue(out iconPair))
                    {
                        BitmapSource loadedBitmap;
                        // Paths prefixed with ":/" by CheckAndSetImageSourceOnToolbarItem go through
                        // the Qt resource loader. Everything else is a file on disk.
                        if (iconPair.First.ToString().StartsWith(":/"))
                        {
                            loadedBitmap = MaxActionItemResolver.LoadImageFromQtResource(iconPair.First.ToString());
                        }
                        else
                        {
                            // ok, we can run this in threads.
                            loadedBitmap = LoadBitmapIcon(iconPair.First);
                        }
                        // ToolbarItem belongs to the thread that queued it, so the image is set
                        // through that thread's dispatcher. Background priority lets input and
                        // rendering run first.
                        currentDispatcher.BeginInvoke(DispatcherPriority.Background,
                            new System.Action(() => { iconPair.Second.Image = loadedBitmap; }));
                    }
                    else
                    {
                        if (sHaltWhenEmpty)
                        {
                            keepGoing = false;
                        }
                        else
                        {
                            // if the queue is empty wait a tiny bit. The TryDequeue is actually quite fast, so we'll hit it pretty hard
                            // if we don't have a longer sleep
                            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                        }
                    }
                }
            }
            finally
            {
                // Decremented when the loop ends or a load throws, so the start check in
                // CheckAndSetImageSourceOnToolbarItem sees this worker as running until it has
                // stopped.
                System.Threading.Interlocked.Decrement(ref sThreadsRunning);
            }
        }

        /// <summary>
        /// Loads a bitmap icon from disk safely for multi-threading (Can be used outside of Dispatcher Thread)
        /// </summary>
        /// <param name="uri">path to file to load</param>
        /// <returns>The loaded icon, frozen to be thread safe.</returns>
        private static BitmapImage LoadBitmapIcon(Uri uri)
        {
            var iconSource = new BitmapImage();
            iconSource.BeginInit();
            iconSource.UriSource = uri;
            // OnLoad reads the whole file inside EndInit, so nothing is read lazily later.
            // Freezing then allows a bitmap created on this worker to be used on the UI thread.
            iconSource.CacheOption = BitmapCacheOption.OnLoad;
            iconSource.EndInit();
            iconSource.Freeze(); // critical to resolve cross-threading bug
            return iconSource;
        }

        /// <summary>
        /// Helper function designated to verify that the icon file exists before proceeding with the icon loading.
        /// </summary>
        /// <param name="item">the toolbar item to the icon source if the file exists.</param>
        /// <param name="newIconFound">a flag value holding a boolean stating that icon was successfully loaded.</param>
        /// <param name="iconPath">The full path icon source.</param>
        private static void CheckAndSetImageSourceOnToolbarItem(ToolbarItem item, ref bool newIconFound, string iconPath)
        {
            if (!string.IsNullOrEmpty(iconPath))
            {
                // A path starting with "Icons\" is resolved under the UI theme folder and must
                // exist on disk. Any other non-empty path becomes a ":/" resource and is queued
                // without checking, so it always counts as found.
                bool isFileUri = iconPath.StartsWith("Icons\\");
                if (isFileUri)
                    iconPath = Path.Combine(PathSDK.GetUiThemePath(), iconPath);
                else
                    iconPath = ":/" + iconPath;
                if (!isFileUri || File.Exists(iconPath))
                {
                    // get uri for file
                    Uri fileUri = new Uri(iconPath, isFileUri ? UriKind.Absolute : UriKind.Relative);

                    // create queue if necessary
                    if (sLoadIconQueue == null)
                    {
                        // Created on first use. BeginWorkspaceSwitch skips draining while the
                        // queue is still null.
                        sLoadIconQueue = new ConcurrentQueue<Pair<Uri, ToolbarItem>>();
                    }

                    // enqueue the icon to be loaded
                    sLoadIconQueue.Enqueue(new Pair<Uri, ToolbarItem>(fileUri, item));

                    // start a worker thread if we need one (managed thread pool is slow to resolve tasks initially)
                    if (sThreadsRunning < sMaxNumberOfThreads)
                    {
                        // The dispatcher of the calling thread is captured, so this must run on
                        // the UI thread that owns the item.
                        var currentDispatcher = Dispatcher.CurrentDispatcher;
                        // Incremented before the task starts, so the next call already counts this
                        // worker toward the limit of 3.
                        System.Threading.Interlocked.Increment(ref sThreadsRunning);
                        System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() => ConsumeIconQueue(currentDispatcher));
                        t.Start();
                    }

                    // We'll load this later
                    newIconFound = true;
                }
            }
        }

        /// <summary>
        /// Given an item, attempts at finding the correct icon based on the iconpath given.
        /// </summary>
        /// <param name="iconPath"> The path to locate the icon on file.</param>
        /// <returns> A Bitmap of the icon.png</returns>
        public static BitmapDecoder CreateBitmapSource(string iconPath)
        {
            BitmapDecoder bitmapImage = null;
            if (String.IsNullOrEmpty(iconPath))
            {
                // Null comes back for a null or empty path and for any failure to create the
                // decoder, including a relative path rejected by UriKind.Absolute.
                return bitmapImage;
            }
            try
            {
                // DelayCreation postpones decoding until frames are accessed, so a corrupt file
                // may only fail later, outside this try block.
                bitmapImage = BitmapDecoder.Create(new Uri(iconPath, UriKind.Absolute),
                    BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
            }
            catch (Exception)
            {
            }
            return bitmapImage;
        }


        /// <summary>
        /// The xaml resource dictionary for tooltips.
        /// </summary>
        public static ResourceDictionary ToolTipDictionary { get; private set; }

        /// <summary>
        /// URI of our tooltip dictionary
        /// </summary>
        static readonly Uri TooltipDictionaryUri = new Uri(Path.Combine(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.UI_ln), "Tooltips"), "MaxTooltips.xaml"), UriKind.Absolute);

        /// <summary>
        /// Reloads the tooltip resource dictionary from disk.
        /// </summary>
        public static void UpdateToolTipDictionary()
        {
            // Cleared first so a failed load leaves null rather than the previous dictionary.
            // Readers of ToolTipDictionary must handle null.
            ToolTipDictionary = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CloseInput = true;
                using (XmlReader reader = XmlReader.Create(TooltipDictionaryUri.AbsoluteUri, settings))
                {
                    ToolTipDictionary = XamlReader.Load(reader) as ResourceDictionary;
                }
            }
            catch (Exception)
            {
                // we can still survive without a tooltip xaml resource dictionary
            }
        }
    }
}
