using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ManagedServices;
using CSharpUtilities;
using UiViewModels.ActionContainer;
using WPFCustomControls;
using System.Windows.Markup;
using System.Xml;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// Static holder for icon loading and tooltip lookup; all state is static and shared by every
    /// caller.
    /// </summary>
    public class GraphicalMenuBuilder
    {
        #region Async icon loads in our workspaces

        //One queue for all icon loads. They are small and we have max 3 threads chewing on them
        private static ConcurrentQueue<Pair<Uri, ToolbarItem>> sLoadIconQueue = null;

        /// <summary>
        /// Set the icon path on the item based on the maximizing
        /// Runs through the list of key'ed resources provided
        /// to find the best match, and sets the appropriate icon
        /// </summary>
        /// <param name="item"></param>
        public static bool SetIconPath(ToolbarItem item)
        {
            if (item == null)
            {
                return false;
            }

            bool newIconFound = false;

            MaxCuiCommand wrapper = item.Action as MaxCuiCommand;
            if (wrapper != null && wrapper.Item != null) 
            {
                float scalefactor = DPIUtilities.GetUIScaleFactor();

                // Scale factor picks the icon size: below 1.25 uses 24, below 1.5 uses 30, below
                // 2.0 uses 36, otherwise 48. For example, a factor of 1.75 asks for IconPath36
                // first.
                if (scalefactor < 1.25f)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath24);

                }
                else if (scalefactor < 1.5f)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath30);

                }
                else if (scalefactor < 2.0f)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath36);

                }
                else
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath48);
                }

                //none at the optimal size found. fall back to default / 24
                if (!newIconFound)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath24);
                }

                //default it not found, fall back to 32                
                if (!newIconFound)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath32);
                }

                //32 not found, fall back to 16                
                if (!newIconFound)
                {
                    CheckAndSetImageSourceOnToolbarItem(item, ref newIconFound, wrapper.Item.IconPath16);
                }
            }

            if (newIconFound)
            {
                item.HasAssignedIcon = true;
            }

            return newIconFound;
        }

        //These should be set to true when we switch workspaces
        //so we queue up a current load and get out of a workspace switch
        private static bool sHaltWhenEmpty = false; //halt when woqueue is empty. Set if we switch workspaces

        private static int sThreadsRunning = 0; //Number of current queue-clearing threads.
        static int sNumThreadsStarted = 0; //Number of queue-clearing threads.started

        //We are switching to a new workspace where the icons down care about loading previous workspace icons
        public static void BeginWorkspaceSwitch()
        {
            // Clearing the halt flag keeps running workers polling while the new workspace
            // enqueues its icons. EndWorkspaceSwitch sets it again.
            sHaltWhenEmpty = false; //make sure this worker thread isn't going to close down

            //clear out previous queue so we get the right icons first
            if (sLoadIconQueue != null)
            {
                Pair<Uri, ToolbarItem> ignored;
                // Discards pending loads from the previous workspace, so those items never receive
                // their queued image.
                while (sLoadIconQueue.TryDequeue(out ignored))
                {
                }
            }
        }

        //We finished loading the workspace that may have icons we care about loading
        public static void EndWorkspaceSwitch()
        {
            //Set this on all the queue consumers when they get to an empty queue
            //so no background thread keep ticking around consuming resources
            sHaltWhenEmpty = true;

        }

        //This is the worker thread. It's pulling items off the queue and loading
        //an icon as a BitmapImage object, freezing it for use in the UI and assigning it
        private static void ConsumeIconQueue(Dispatcher currentDispatcher)
        {
            sNumThreadsStarted++;

            // The loop exits only when the queue is empty and EndWorkspaceSwitch has set the halt
            // flag. Until then, an idle worker polls every 10 ms.
            bool waitForMore = true;

            while (waitForMore)
            {
                Pair<Uri, ToolbarItem> iconPair;

                if (sLoadIconQueue.TryDequeue(out iconPair))
                {
                    //Actually load the bitmap
                    BitmapSource loadedBitmap;
                    // Paths prefixed with ":/" were built by CheckAndSetImageSourceOnToolbarItem
                    // for non-file paths and go to the Qt resource loader; everything else is an
                    // absolute file URI.
                    if (iconPair.First.ToString().StartsWith(":/"))
                    {
                        loadedBitmap = MaxActionItemResolver.LoadImageFromQtResource(iconPair.First.ToString());
                    }
                    else
                    {
                        loadedBitmap = LoadBitmapIcon(iconPair.First);
                    }

                    // The bitmap is produced on this worker thread, so the UI property is only
                    // assigned through the dispatcher captured when the worker was started.
                    currentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        iconPair.Second.Image = loadedBitmap;
                    }));
                }
                else
                {
                    //QUEUE EMPTY

                    if (sHaltWhenEmpty)
                    {
                        //Get out of the while and free the thread
                        waitForMore = false;
                    }
                    else
                    {
                        //We just worked faster than the GUI creation would mean that more stuff needs to be added to the queue
                        Thread.Sleep(TimeSpan.FromMilliseconds(10));
                    }

                }
            }

            //We are freeing up a thread
            sThreadsRunning--;
        }

        //BitmapDecoder wouldn't find custom cui icons, BitmapSource did, but then I had to freeze it and marshall it to
        //the gui thread. BitmapImage is the right way to do all this. Docs were terrible.
        //https://docs.microsoft.com/en-us/dotnet/framework/wpf/graphics-multimedia/how-to-create-a-thumbnail-version-of-an-image

        /// <summary>
        /// Load BitmapImage object from uri
        /// </summary>
        private static BitmapImage LoadBitmapIcon(Uri uri)
        {
            var bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.UriSource = uri;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            // Freezing lets the image be handed from the worker thread to the UI thread; OnLoad
            // caching reads the file fully during EndInit, so the file is not held open
            // afterwards.
            bitmapImage.Freeze();

            return bitmapImage;
        }

        //Since icons load lazilly when we enter a new workspace this gets us off the UI thread (debug spew)
        private static void CheckAndSetImageSourceOnToolbarItem(ToolbarItem item, ref bool newIconFound, string iconPath)
        {
            if (string.IsNullOrEmpty(iconPath))
            {
                return;
            }

            // Only paths starting with "Icons\" are treated as files under the theme folder; any
            // other non-empty path becomes a ":/" resource path.
            bool isFilePath = iconPath.StartsWith(@"Icons\");

            //Don't check file exists if a resource, just make assumptions
            if (isFilePath)
            {
                iconPath = Path.Combine(PathSDK.GetUiThemePath(), iconPath);
            }
            else
            {
                iconPath = @":/" + iconPath;
            }

            // Resource paths are queued without any existence check, so they count as found even
            // if the resource turns out to be absent at load time.
            if (!isFilePath || File.Exists(iconPath))
            {
                // File paths are absolute after being combined with the theme path; ":/" resource
                // paths are not, hence the relative kind.
                Uri iconUri = new Uri(iconPath, isFilePath ? UriKind.Absolute : UriKind.Relative);

                if (sLoadIconQueue == null)
                {
                    sLoadIconQueue = new ConcurrentQueue<Pair<Uri, ToolbarItem>>();
                }

                //Queue it for later load (and then assignment to the UI)
                sLoadIconQueue.Enqueue(new Pair<Uri, ToolbarItem>(iconUri, item));

                //Spin up or reuse a thread for loading. Only use up to 3 threads
                if (sThreadsRunning < sMaxNumberOfThreads)
                {
                    // Captured on the calling thread so the worker can post image assignments back
                    // to it.
                    var dispatcher = Dispatcher.CurrentDispatcher;

                    sThreadsRunning++;

                    //Task is the new Thread API
                    var iconLoadQueue = new System.Threading.Tasks.Task(() => {
                        ConsumeIconQueue(dispatcher);
                    });

                    iconLoadQueue.Start();
                }

                // Set once the icon is queued, not once it is loaded; a later failed load still
                // leaves the item marked as having an icon.
                newIconFound = true;
            }
        }
        #endregion

        private const int sMaxNumberOfThreads = 3;

        public static BitmapDecoder CreateBitmapSource(string iconPath)
        {
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }

            BitmapDecoder bmpSrc = null;

            try
            {
                // DelayCreation defers decoding until the frames are accessed. Any failure to
                // build the decoder returns null.
                bmpSrc = BitmapDecoder.Create(new Uri(iconPath, UriKind.Absolute), BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
            }
            catch (Exception)
            {
            }
            return bmpSrc;
        }

        #region Tooltip Dictionary (Not needed until the CreateToolbarItem is called)
        /// <summary>
        /// Resolved once, when the type is initialised, from the ASCII UI theme directory.
        /// </summary>
        private static readonly Uri TooltipDictionaryUri = new Uri(Path.Combine(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.DID_UiAsciiTheme), "Tooltips"), "MaxTooltips.xaml"), UriKind.Absolute);

        public static ResourceDictionary ToolTipDictionary { get; private set; }

        public static void UpdateToolTipDictionary()
        {
            // Cleared first so that a failed load leaves the property null instead of holding the
            // previous dictionary.
            ToolTipDictionary = null;
            try
            {
                // CloseInput makes the reader close the stream it opened from the URI. The result
                // is null if the root element is not a ResourceDictionary.
                var settings = new XmlReaderSettings() { CloseInput = true };
                ToolTipDictionary = XamlReader.Load(XmlReader.Create(TooltipDictionaryUri.AbsoluteUri, settings)) as ResourceDictionary;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
