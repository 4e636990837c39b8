using CoreManagedUiControls.MaxControls.Toolbar;
using CSharpUtilities.Wpf;
using ManagedServices;
using UiViewModels;
using UiViewModels.ActionContainer;
using UiViewModels.Actions;
using WPFCustomControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// Command that opens the action search popup over a viewport and ranks matching actions. The
    /// action and metadata caches are static, so all instances share them. The sort groups and the
    /// previous filter belong to each instance.
    /// </summary>
    public class LaunchGlobalSearchCommand : UiViewModels.Actions.CuiActionCommandAdapter
    {
        /// <summary>
        /// Possible match types for a menu item. Priority of the enum values are in ascending number priority
        /// Only caring about starting with and direct match becuase that is what users are most likely to type rather than the last part of the words 
        /// Essentially, starting with user action takes priority over having a string match in the middle of the action text
        /// I.e. if a user types in 3ds it is more likely that they mean 3ds Max instead of AECE389dsf
        /// </summary>
        private enum ResultOrder { NotFound = -1, StartsWithSingleWordMatch, StartsWithMatch, StarsWithAnyWordMatch, DirectMatch, WordMatchesOutOfOrder, ResultOrderCount};
        /// <summary>
        /// One candidate result together with the normalized text it matched, which is used for
        /// sorting and refinement.
        /// </summary>
        private struct ResultSearchData
        {
            public ToolbarItem MenuItem;
            /// <summary>
            /// The string to attempt to match with
            /// </summary>
            public string TextToMatch;
        };
        private Dictionary<ICuiActionCommand, int> frequencyCountMap = new Dictionary<ICuiActionCommand, int>();
        public Dictionary<ICuiActionCommand, int> FrequencyCountMap { get { return frequencyCountMap; } private set { frequencyCountMap = value; } }
        private List<ResultSearchData> initialSortGroup;
        private List<ResultSearchData> initialMetadataSortGroup;
        private string PreviousSearchFilter { get; set; }

        /// <summary>
        /// Lets the loader requeue itself through Dispatcher.BeginInvoke with the enumerator as its
        /// argument.
        /// </summary>
        private delegate void GraduallyLoadAllActionPluginsDelegate(IEnumerator e);
        static DispatcherOperation loadActionsOperation = null;
        static DispatcherOperation buildCacheOperation = null;

        /// <summary>
        /// Cache the actions and metadata in a lowercase dictionary to make search fast and easy
        /// </summary>
        private static Dictionary<string, List<MaxActionItem>> AllActionsCache { get; set; }
        private static Dictionary<string, List<MaxActionItem>> MetadataCache { get; set; }
        static bool listenerRegistered;
        static LaunchGlobalSearchCommand()
        {
            AllActionsCache = new Dictionary<string, List<MaxActionItem>>();
            MetadataCache = new Dictionary<string, List<MaxActionItem>>();
        }

        public LaunchGlobalSearchCommand()
        {
            initialSortGroup = new List<ResultSearchData>();
            initialMetadataSortGroup = new List<ResultSearchData>();
        }

        /// <summary>
        ///  This should be called whenever "3dsmax/Resource/ActionSealed"(actions modified) fires
        /// </summary>
        protected static void ClearCaches()
        {
            // Builds are coalesced. While one build is queued, further change notifications
            // schedule nothing, and the queued build reads the current actions when it runs.
            if (buildCacheOperation == null)
            {
                buildCacheOperation = Dispatcher.CurrentDispatcher.BeginInvoke((Action)delegate
                {
                    BuildAllCaches();
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Called to ensure we have completed loading and caching before showing or querying the cache.
        /// </summary>
        protected static void EnsureCachesAreCreated()
        {
            // Each loading step sets loadActionsOperation to the next queued step. Waiting once
            // would return after a single table, so this loops until the last step sets it to
            // null.
            while (loadActionsOperation != null)
                loadActionsOperation.Wait();

            if (buildCacheOperation != null)
                buildCacheOperation.Wait();

            if (pendingActionCache != null)
            {
                AllActionsCache = pendingActionCache.Result;
                pendingActionCache = null;
            }

            if (pendingMetadataCache != null)
            {
                MetadataCache = pendingMetadataCache.Result;
                pendingMetadataCache = null;
            }
        }

        
        /// <summary>
        /// Goes though the list of all actions tables and iterates over each action item
        /// </summary>
        private static IEnumerator IterateActionTables()
        {
            foreach(var context in MaxActionItemResolver.GetContexts())
            {
                uint contextId = MaxActionItemResolver.GetContextId(context);
                List<string> categories = MaxActionItemResolver.GenerateCategoryList(contextId);
                foreach (string category in categories)
                {
                    //Enumerable to iterate over all of the actions.
                    yield return MaxActionItemResolver.GetActionList(contextId, category);
                }
            }
        }

        /// <summary>
        /// Loads one action table per dispatcher pass, then schedules the cache build once all tables are loaded
        /// </summary>
        private static void GraduallyLoadAllActionPlugins(IEnumerator e)
        {
            // Each MoveNext loads one table. The rest is requeued at Background priority so the UI
            // stays responsive between tables.
            if (e.MoveNext())
            {
                loadActionsOperation = Dispatcher.CurrentDispatcher.BeginInvoke(new GraduallyLoadAllActionPluginsDelegate(GraduallyLoadAllActionPlugins), DispatcherPriority.Background, new object[] { e });
                return;
            }

            // The enumerator is exhausted, so every table has been loaded once. The cache build is
            // queued at ApplicationIdle, which runs after the Background loading steps.
            loadActionsOperation = null;
            buildCacheOperation = Dispatcher.CurrentDispatcher.BeginInvoke((Action)BuildAllCaches, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Generates the word match cache for all actions and metadata. 
        /// This function is called by ClearCaches whenever "3dsmax/Resource/ActionSealed"(actions modified) fires.
        /// </summary>
        private static void BuildAllCaches()
        {
            // The data must be extracted from xml, so it should be on the GUI thread.
            try
            {
                List<Tuple<MaxActionItem, string>> actions = new List<Tuple<MaxActionItem, string>>(); 
                List<Tuple<MaxActionItem, string>> metadatas = new List<Tuple<MaxActionItem, string>>();
            
                // Extract useful content from the xml so that the caching algorithm can run on a background thread.
                // It needs to be cached to maintain performance
                foreach (var context in MaxActionItemResolver.GetContexts())
                {
                    uint contextId = MaxActionItemResolver.GetContextId(context);
                    List<string> categories = MaxActionItemResolver.GenerateCategoryList(contextId);
                    
                    foreach (string category in categories) 
                    {
                        foreach (MaxActionItem action in MaxActionItemResolver.GetActionList(contextId, category))
                        {
                            actions.Add(Tuple.Create(action, action.DescriptionText));

                            string metadata = action.MetaData;
                            if (!string.IsNullOrEmpty(metadata))
                            {
                                // Creating all of the tokenized keywords on the fly can be slow, but can be built into the cache  
                                metadatas.Add(Tuple.Create(action, metadata));
                            }
                        }
                    }
                }

                // Only plain tuples cross to the pool threads. The action objects were read on the
                // dispatcher thread above. The finished dictionaries replace the live caches only
                // in EnsureCachesAreCreated. Reading .Result there blocks until the tasks finish
                // and rethrows any build failure as an AggregateException.
                var allActions = Task.Factory.StartNew(() => BuildActionCache(actions));
                var allMeta = Task.Factory.StartNew(() => BuildMetadataCache(metadatas));

                pendingActionCache = allActions;
                pendingMetadataCache = allMeta;

                // The change listener is attached once, after the first build, so a rebuild never
                // adds a second handler.
                if (!listenerRegistered)
                {
                    MaxNotificationListener listener = new MaxNotificationListener(MaxInternalNotificationCodes.ActionsModified);
                    listener.NotificationRaised += new EventHandler<MaxNotificationEventArgs>(HandleActionsChanged);
                    listenerRegistered = true;
                }
            }
            finally
            {
                // Cleared in finally so that a failed build does not block every later rebuild or
                // leave EnsureCachesAreCreated waiting on a stale operation.
                buildCacheOperation = null;
            }
        }

        /// <summary>
        /// Will build a cache for all actions. This should be called in the background since the search cache for 
        /// many category 3ds action text will yield a very large dictionary of many key/value pairs
        /// Key is the search string we plan to match and the value is all menu items that match that ket
        /// </summary>
        static Task<Dictionary<string, List<MaxActionItem>>> pendingActionCache;
        static Task<Dictionary<string, List<MaxActionItem>>> pendingMetadataCache;
        private static Dictionary<string, List<MaxActionItem>> BuildActionCache(List<Tuple<MaxActionItem, string>> actions)
        {
            var allActionsCache = new Dictionary<string, List<MaxActionItem>>();
            // Generate the cache lists
            foreach (var action in actions)
            {
                AddEntryToCache(action.Item2, action.Item1, allActionsCache);
            }

            return allActionsCache;
        }

        private static Dictionary<string, List<MaxActionItem>> BuildMetadataCache(List<Tuple<MaxActionItem, string>> metadatas)
        {
            Dictionary<string, List<MaxActionItem>> metadataCache = new Dictionary<string, List<MaxActionItem>>();

            foreach (var meta in metadatas)
            {
                // Metadata is a comma-separated keyword list. Each keyword becomes its own key
                // after normalization, so "Move, Translate" yields the keys "move" and
                // "translate".
                string[] keyWords = meta.Item2.Split(new[] { ',' });

                foreach (string keyWord in keyWords)
                {
                    AddEntryToCache(keyWord, meta.Item1, metadataCache);
                }
            }
            return metadataCache;
        }

        /// <summary>
        /// Handler for ActionsModified notification
        /// </summary>
        private static void HandleActionsChanged(object sender, MaxNotificationEventArgs e)
        {
            ClearCaches();
        }

        public override string ActionText
        {
            get {
                return MaxWpfContentResources.Resources["LaunchGlobalSearchCommandActionText"].ToString();
            }
        }

        public override string Category
        {
            get { return MaxWpfContentResources.Resources["MainGraphicalMenuCommandCategoryText"].ToString(); }
        }
        
        /// <summary>
        /// Shows the global search window under the cursor
        /// </summary>
        public override void Execute(object parameter)
        {
            // Loading starts on the first execute and is not restarted while a load is still in
            // progress.
            if (loadActionsOperation == null)
            {
                loadActionsOperation = Dispatcher.CurrentDispatcher.BeginInvoke(new GraduallyLoadAllActionPluginsDelegate(GraduallyLoadAllActionPlugins), DispatcherPriority.Background, new object[] {IterateActionTables()});
            }

            var mousePosDesktop = MouseUtils.GetMouseAbsoluteScreenPositionNative();
            bool cursorInMaxScreen = false;
           
            // The popup opens only when the cursor is over a visible view panel. Otherwise the
            // command returns after starting the background load.
            for (int i = 0; i < AppSDK.GetVisibleViewPanelsCount(); i++)
            {
                Rect maxScreenPos = AppSDK.GetVisibleViewPanelScreenPosition(i);
                if (maxScreenPos.Contains(mousePosDesktop))
                {
                    cursorInMaxScreen = true;
                    break;
                }
            }

            if (!cursorInMaxScreen)
                return;

            //What we get from the GetCursorPos are actually WPF pixels which are "desktop pixels". 
            //The window pop-up, however, must be placed in "device pixels", so we must re-scale them to a reasonable position
            mousePosDesktop = MaxToolbarCommonFunctions.ScreenToDesktop(mousePosDesktop);

            var searchWindow = new GlobalSearchPopupWindow();
            searchWindow.Left = mousePosDesktop.X;
            searchWindow.Top = mousePosDesktop.Y;
            searchWindow.WindowStartupLocation = WindowStartupLocation.Manual;

            if (Autodesk.Windows.ComponentManager.ToolTipSettings.IsHelpEnabled)
                searchWindow.PreviewKeyUp += HandleF1Press;

            AppSDK.ConfigureWindowForMax(searchWindow, true);
            // Accelerators stay disabled while the popup is open so typed keys reach the search
            // box. HandleWindowClosed re-enables them.
            AppSDK.DisableAccelerators();

            searchWindow.Closed += new EventHandler(HandleWindowClosed);
            searchWindow.Deactivated += new EventHandler(HandleDeactivated);

            GlobalSearchViewModel viewModel = new GlobalSearchViewModel();
            // With this threshold, at most 30 results are displayed.
            viewModel.ResultsThreshold = 31;
            // The sort groups are cleared so a new popup never refines from the previous popup's
            // results.
            initialSortGroup.Clear();
            initialMetadataSortGroup.Clear();
            searchWindow.ViewModel = viewModel;
            viewModel.PropertyChanged += new PropertyChangedEventHandler(HandleViewModelPropertyChanged);
            
            // The theme resources are merged so the popup uses the current UI colors.
            searchWindow.Resources.MergedDictionaries.Add(MaxColorManager.Instance.UiThemeManager.Resources);

            searchWindow.Show();
            
            // Make sure the caches have been built before trying to use them.
            EnsureCachesAreCreated();

            // This makes sure that the tooltip dictionary is prebuilt and ready to go in time for the first search.
            GraphicalMenuBuilder.UpdateToolTipDictionary();

            //force the view model to set its results on the initial execution
            if (!string.IsNullOrEmpty(viewModel.SearchFilter))
                viewModel.SearchFilter = viewModel.SearchFilter;
        }

        private void HandleF1Press(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                Autodesk.Windows.ComponentManager.ProcessHelp();
            }
        }

        void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GlobalSearchViewModel viewModel = sender as GlobalSearchViewModel;

            if (viewModel == null)
            {
                return;
            }
            else if (e.PropertyName == GlobalSearchViewModel.SearchFilterPropertyName)
            {
                if (!string.IsNullOrEmpty(viewModel.SearchFilter))
                {
                    SetSearchResults(viewModel);
                }
                else
                {
                    // An empty filter clears the groups, so the next keystroke runs a full search.
                    initialSortGroup.Clear();
                    initialMetadataSortGroup.Clear();
                }
            }
        }

        /// <summary>
        /// Determine which items in the cached actions should be shown.
        /// 
        /// facadeChar represents ampersands in action text that define mnemonics
        /// If there is a '&' in the menu item before this search filter that ampersand will be lost in 
        /// conversion and the filters will stop matching
        /// </summary>
        /// <param name="vm"></param>
        private void SetSearchResults(GlobalSearchViewModel vm)
        {
            if (string.IsNullOrEmpty(vm.SearchFilter))
                return;
            // The filter is lowercased and trimmed. A whitespace-only filter leaves the results
            // unchanged.
            string searchFilterLower = vm.SearchFilter.ToLower().Trim();
            if (string.IsNullOrEmpty(searchFilterLower))
                return;

            if (!InitialSortGroupIsValid(searchFilterLower))
                BuildInitialSortGroups(vm, searchFilterLower);
            else
            {
                RefineSortGroups(vm, searchFilterLower);
            }

            if (vm.ResultItems.Count > 0)
            {
                // The first result is highlighted so that it is the default selection.
                vm.ResultItems[0].IsHighlighted = true;
                vm.HighlightedIndex = 0;
            }
            // Stored after the search so the next keystroke can decide whether refining is valid.
            PreviousSearchFilter = searchFilterLower;
        }

        private bool InitialSortGroupIsValid(string searchFilterLower)
        {
            // Refining is valid only when the new filter extends the previous one, for example
            // "ro" followed by "rot". Matches for "rot" are a subset of the matches for "ro", so
            // the stored groups can be filtered again instead of scanning the whole cache.
            // Backspacing or typing a different prefix triggers a full rebuild.
            return (initialSortGroup.Count + initialMetadataSortGroup.Count > 0) && !string.IsNullOrEmpty(PreviousSearchFilter) && (searchFilterLower.StartsWith(PreviousSearchFilter));
        }

        /// <summary>
        /// Standardizes menu texts to simplify comparison. 
        /// </summary>
        private static string NormalizeMenuText(string menuText)
        {
            // Lowercases, trims and removes mnemonic ampersands, so "&Select All" becomes "select
            // all". Null or empty input is returned as is.
            if (string.IsNullOrEmpty(menuText))
                return menuText;

            //Assumption: white space is not significant to result determination
            return menuText.ToLower().Trim().Replace("&", string.Empty);
        }

        /// <summary>
        /// Add the matched items to the resultsItems collection in order (Refined filtered for action text)
        /// This preserves the relative positions of the entries in the filtered view.
        /// </summary>
        private bool AddMatchesToResultItems(GlobalSearchViewModel vm, List<ResultSearchData> initialSortGroup, string searchFilterLower) 
        {
            var resultLists = new List<List<ResultSearchData>>(); 
            for (int i = 0; i < (int)ResultOrder.ResultOrderCount; ++i)
            {
                resultLists.Add(new List<ResultSearchData>());
            }

            foreach (var item in initialSortGroup)
            {
                string menuText = NormalizeMenuText(item.TextToMatch);
                var order = IsMatch(menuText, searchFilterLower);
                if (order != ResultOrder.NotFound)
                {
                    resultLists[(int)order].Add(item);
                }
            }

            bool countLessThanThreshold = true;

            // Buckets are filled in ascending enum order, so stronger match types come first. Once
            // the threshold is hit, weaker buckets are skipped.
            for (int i = 0; i < (int)ResultOrder.ResultOrderCount && countLessThanThreshold; ++i)
            {
                countLessThanThreshold = AddItemsToResultItems(vm,
                    resultLists[i].OrderBy(item => item.TextToMatch).ThenByDescending(item => item.MenuItem.HasAssignedIcon)
                    );
            }

            return countLessThanThreshold;
        }

        private void RefineSortGroups(GlobalSearchViewModel vm, string searchFilterLower)
        {
            vm.ResultItems.Clear();
            {
                // Metadata matches are added only if the action text matches left room below the
                // threshold.
                if (AddMatchesToResultItems(vm, initialSortGroup, searchFilterLower))
                    AddMatchesToResultItems(vm, initialMetadataSortGroup, searchFilterLower);
            }
        }

        /// <summary>
        /// Determines if the current menu item should be shown given the filter
        /// </summary>
        private ResultOrder IsMatch(string menuText, string searchFilterLower)
        {
            // Words are split on single spaces. Checks run from the strongest match to the
            // weakest, and the first hit decides the bucket. For "select rotate" with filter
            // "rot", the text does not start with "rot" but a word does, so the result is
            // StarsWithAnyWordMatch.
            var words = menuText.Split(' ');

            if (words.Length == 1 && menuText.StartsWith(searchFilterLower))
            {
                return ResultOrder.StartsWithSingleWordMatch;
            }
            // Having multiple words in the text will almost always result in a larger number of results
            // We want to weight matches towards results that bring the most useful tools to top of the hit list
            // for example, typing in "Export" will result in a very long list of "... Export ..."
            // A startswith match should be weighted higher than any other match type
            else if (words.Length > 1 && menuText.StartsWith(searchFilterLower))
            {
                return ResultOrder.StartsWithMatch;
            }
            else if (words.Any(word => word.StartsWith(searchFilterLower)))
            {
                return ResultOrder.StarsWithAnyWordMatch;
            }
            else if (menuText.Contains(searchFilterLower))
            {
                return ResultOrder.DirectMatch; 
            }
            else if (CheckWordMatches(words, searchFilterLower))
            {
                return ResultOrder.WordMatchesOutOfOrder;
            }
            return ResultOrder.NotFound;
        }

        /// <summary>
        /// Determines if a filter "matches" with the the supplied action text
        /// To match we combine to string together by splitting the filter using spaces and attempting
        /// to consume the word lists
        /// For example, rotate section will be a "match" to "Select Rotate"
        /// This alows important actions to show towards the top of the hit list without dependign on the order the 
        /// user types out the filter
        /// </summary>
        private static bool CheckWordMatches(string[] menuTextWords, string searchFilterLower)
        {
            string[] searchFilterWords = searchFilterLower.Split(' ');
            // A one-character filter or one-word menu text never matches out of order. Those cases
            // are already covered by the prefix and contains checks.
            if (searchFilterLower.Length <= 1 || menuTextWords.Length <= 1)
                return false;

            List<string> menuWords = new List<string>(menuTextWords);
            foreach (string filterWord in searchFilterWords)
            {
                //We haven't consumed the full list of filter words and we have run out of menu words to match agains
                //There are 4 possible end states:
                // 1. filterWord.Length == 0 && menuTextWords.Length == 0 (success full match)
                // 2. filterWord.Length > 0 && menuTextWords.Length == 0 (no possible matches)
                // 3. filterWord.Length == 0 && menuTextWords.Length > 0 (full set of filter words matched, but there are additional words that do not match
                // 4. filterWord.Length > 0 && menuTextWords.Length > 0 (partial match, with no possible meaninful matches when tried against the current column
                if (menuWords.Count < 1)
                    return false;

                // Filter words are matched by substring, not by prefix, against the remaining
                // words in order.
                string menuMatch = menuWords.FirstOrDefault(menuWord => menuWord.Contains(filterWord));
                if (menuMatch == null)
                    return false;

                // Removing the matched word means each filter word consumes a distinct menu word.
                // "rotate sel" matches "select rotate", but "rot rot" does not.
                menuWords.Remove(menuMatch);
            }
            return true;
        }

        /// <summary>
        /// This number sets the maximum number of matched results so we can preventve the toolbar from needing to scroll with mouse whell
        /// We are creating ToolBarIterm instances but we are not adding ToolbarItems to ToolbarItemProvider because if we did, 
        /// you can not search the controled menu the next time you attempt to search.
        /// </summary>
        private static bool AddItemsToResultItems(GlobalSearchViewModel vm, IEnumerable<ResultSearchData> resultList) 
        {
            var itemsStartCount = vm.ResultItems.Count;
            // At most ResultsThreshold - 1 items are shown. With ResultsThreshold 31 and nothing
            // listed yet, 30 slots are free. With 25 already listed, only 5 more are added. A
            // result of 0 or less returns false, which tells callers to stop filling the list.
            var numItemsLeft = (int) vm.ResultsThreshold - 1 - vm.ResultItems.Count; 
            if (numItemsLeft <= 0)
                return false;

            var insertList = new List<ToolbarItem>();
            foreach(var inserting in resultList)
            {
                if (insertList.Count == numItemsLeft)
                  break;

                //The threshold has not been reached, see if the action has already been added already to the ResultItems
                // This check is still required since we could split words out of order which could result in the first 2 comparisions
                // shomehow getting different results even though it is the same text
                //When we split the search filter apart, the order of the words do not matter, which  running startswith and contains search will fail to encapture
                if (vm.ResultItems.Any(existing => existing.Action.ActionText == inserting.MenuItem.Action.ActionText))
                    continue;

                insertList.Add(inserting.MenuItem);
            }

            vm.ResultItems.AddRange(insertList);
            
            // Icon file searching can be expensive, so it only searches for new actions that havent previously had the icons looked for.
            for (int i = itemsStartCount; i < vm.ResultItems.Count; i++)
            {
                ToolbarItem toolbarItem = vm.ResultItems[i];
                MaxToolbar.UpdateToolbarItemToolTip(toolbarItem, GraphicalMenuBuilder.ToolTipDictionary);

                if (!toolbarItem.HasAssignedIcon)
                    toolbarItem.HasAssignedIcon = GraphicalMenuBuilder.SetIconPath(toolbarItem);
            }

            return true;
        }

        /// <summary>
        /// Gets all the matches in the cache for the current search filter
        /// </summary>
        private void BuildInitialResultsForCache(List<List<ResultSearchData>> resultLists, Dictionary<string, List<MaxActionItem>> cache, string searchFilterLower)
        {
            //Checks if the item should be added given, the filter
            foreach (var menuText in cache.Keys)
            {
                var order = IsMatch(menuText, searchFilterLower);
                if (order != ResultOrder.NotFound)
                {
                    foreach (var actionItem in cache[menuText])
                    {
                        // Each result gets a fresh tracking action and ToolbarItem, so search
                        // results never share instances with the toolbars.
                        var trackingAction = new GlobalSearchTrackingAction(this, actionItem);
                        var toolbarItem = new ToolbarItem()
                        {
                            Action = trackingAction
                        };
                        toolbarItem.Action = trackingAction;

                        ResultSearchData thisItem = new ResultSearchData()
                        {
                            MenuItem = toolbarItem,
                            //We were not able to add this old match search cache
                            //We were unable to find matches because the previously add ampersands caused results to break
                            TextToMatch = menuText
                        };

                        resultLists[(int)order].Add(thisItem);
                    }
                }
            }
        }

        private void AddInitialGroupToResultItems(List<ResultSearchData> initialSortGroup, List<List<ResultSearchData>> resultLists, GlobalSearchViewModel vm)
        {
            for (int i = 0; i < (int)ResultOrder.ResultOrderCount; ++i)
            {

                initialSortGroup.AddRange(resultLists[i]
                    .Select(item => new { item, action = item.MenuItem.Action as MaxCuiCommand })
                    .Where(a => a.action != null && ((a.action.Item.IsMacro && !a.action.Item.IsMacroCompiled) || a.item.MenuItem.Action.IsVisible))
                    .OrderBy(a => a.item.TextToMatch)
                    .ThenByDescending(a => a.item.MenuItem.HasAssignedIcon)
                    .Select(a => a.item));
            }
            // The sort group keeps every filtered match, not just the displayed ones, so later
            // refinement can draw from the full set.
            AddItemsToResultItems(vm, initialSortGroup);
        }

        private void BuildInitialSortGroups(GlobalSearchViewModel vm, string searchFilterLower)
        {
            initialSortGroup.Clear();
            initialMetadataSortGroup.Clear();
            vm.ResultItems.Clear();

            //Adding tracking action for visibilty checking
            //We are creating ToolBarIterm instances but we are not adding ToolbarItems to ToolbarItemProvider because if we did, 
            // you can not search the controled menu the next time you attempt to search.
            var resultLists = new List<List<ResultSearchData>>();
            var metaLists = new List<List<ResultSearchData>>();
            for (int i = 0; i < (int)ResultOrder.ResultOrderCount; ++i)
            {
                resultLists.Add(new List<ResultSearchData>());
                metaLists.Add(new List<ResultSearchData>());
            }

            // Both caches are scanned into separate bucket lists. Action text results are added to
            // the view before metadata results.
            BuildInitialResultsForCache(resultLists, AllActionsCache, searchFilterLower);
            BuildInitialResultsForCache(metaLists, MetadataCache, searchFilterLower);
            AddInitialGroupToResultItems(initialSortGroup, resultLists, vm);
            AddInitialGroupToResultItems(initialMetadataSortGroup, metaLists, vm);
        }

        /// <summary>
        /// Adds an entry into the supplied cache
        /// 
        /// Given key word "test", maxactin = new MaxActionItem, 
        /// an entry will be constructed by checking the cache with a ContainsKey("test")
        /// with the value null, the function will add an item into the dictionary with the "test" key,
        /// and a list of MaxActions, then push the supplied maxaction into the list
        /// </summary>
        private static void AddEntryToCache(string keyText, MaxActionItem action, Dictionary<string, List<MaxActionItem>> cache)
        {
            // Keys go through the same normalization as the text they are matched against. "&File
            // " and "file" therefore share one key, and every action with that text collects in
            // its list.
            string key = NormalizeMenuText(keyText);
            if (!cache.ContainsKey(key))
            {
                cache[key] = new List<MaxActionItem>();
            }
            cache[key].Add(action);
        }

        private void HandleDeactivated(object sender, EventArgs e)
        {
            var window = sender as GlobalSearchPopupWindow;
            window.Deactivated -= new EventHandler(HandleDeactivated);

            // AlreadyClosing prevents a second Close when deactivation happens during closing.
            if (!window.AlreadyClosing)
            {
                //WPF Exceptions are annoying and cause 3dsmax crashes when searching Max Ribbon and toggling focus between windows
                //rather than figuring out how to determine when it is "safe" to close the window, just suppress the error
                //There should be no harm in closing this window more than once.
                try
                {
                    window.Close();
                }
                catch (Exception) { }
            }
        }
        
        /// <summary>
        /// Detaches every handler added in Execute and restores the accelerators disabled there.
        /// </summary>
        private void HandleWindowClosed(object sender, EventArgs e)
        {
            (sender as Window).Closed -= new EventHandler(HandleWindowClosed);

            (sender as Window).Deactivated -= new EventHandler(HandleDeactivated);
            (sender as Window).PreviewKeyUp -= new KeyEventHandler(HandleF1Press);
            AppSDK.EnableAccelerators();
        }

        public override string InternalActionText
        {
            get
            {
                return "Launch Global Search";
            }
        }

        public override string InternalCategory
        {
            get
            {
                return "3ds Max User Interface";
            }
        }

    }
}
