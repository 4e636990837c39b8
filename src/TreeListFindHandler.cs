/*
 * Selects and reveals the nodes of an ExplorerTreeList whose value in one column
 * (MatchedPropertyKey) matches SearchPattern. The pattern becomes a Regex according to FindStyle
 * and CaseSensitive, and a MatchOperation scans the tree's nodes on a BackgroundWorker. Unless
 * ExplicitFind is set, any change to the pattern, style or case option starts a new find at once;
 * otherwise a caller invokes ExecuteFind. Starting a find cancels any busy one, and only a scan
 * that finishes without cancellation or error changes the selection.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;

using CSharpUtilities;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using ExplorerFramework;
using MaxCustomControls;


namespace MaxWpfContent
{
    public partial class TreeListFindHandler : DependencyObject
    {
        #region Public properties

        #region ExplicitFind Dependency Property

        /// <summary>
        /// When false (the default), every change of SearchPattern, FindStyle or CaseSensitive runs
        /// the find. When true, those changes only store the value until ExecuteFind is called.
        /// </summary>
        public static readonly DependencyProperty ExplicitFindProperty =
            DependencyProperty.Register("ExplicitFind", typeof(bool),
            typeof(TreeListFindHandler));

        public bool ExplicitFind
        {
            get { return (bool)GetValue(ExplicitFindProperty); }
            set { SetValue(ExplicitFindProperty, value); }
        }
        #endregion

        #region TreeList Dependency Property

        public static readonly DependencyProperty TreeListProperty =
            DependencyProperty.Register("TreeList", typeof(ExplorerTreeList),
            typeof(TreeListFindHandler));

        public ExplorerTreeList TreeList
        {
            get { return (ExplorerTreeList)GetValue(TreeListProperty); }
            set { SetValue(TreeListProperty, value); }
        }
        #endregion

        #region MatchedPropertyKey Dependency Property

        /// <summary>
        /// This column key is passed to MatchOperation and read as node[MatchedPropertyKey]; the
        /// find does nothing while the key is null.
        /// </summary>
        public static readonly DependencyProperty MatchedPropertyKeyProperty =
            DependencyProperty.Register("MatchedPropertyKey", typeof(object),
            typeof(TreeListFindHandler));

        public object MatchedPropertyKey
        {
            get { return GetValue(MatchedPropertyKeyProperty); }
            set { SetValue(MatchedPropertyKeyProperty, value); }
        }
        #endregion

        #region FindStyle Dependency Property

        public static readonly DependencyProperty FindStyleProperty =
            DependencyProperty.Register("FindStyle", typeof(FindStyle),
            typeof(TreeListFindHandler), new PropertyMetadata(FindStyle.Strict, HandleFindStyleOptionPropertyChanged));

        /// <summary>
        /// Gets or sets a value that defines how match patters should be interpreted
        /// </summary>
        public FindStyle FindStyle
        {
            get { return (FindStyle)GetValue(FindStyleProperty); }
            set { SetValue(FindStyleProperty, value); }
        }

        public event DependencyPropertyChangedEventHandler FindStyleOptionChanged;

        /// <summary>
        /// Listeners are called first, and then the automatic find runs if ExplicitFind is off.
        /// </summary>
        protected virtual void OnFindStyleOptionChanged(DependencyPropertyChangedEventArgs e)
        {
            DelegateCaller.Call(FindStyleOptionChanged, this, e);
            if (!ExplicitFind)
            {
                ExecuteFind();
            }
        }

        private static void HandleFindStyleOptionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListFindHandler)sender).OnFindStyleOptionChanged(e);
        }
        #endregion

        #region CaseSensitive Dependency Property

        public static readonly DependencyProperty CaseSensitiveProperty =
            DependencyProperty.Register("CaseSensitive", typeof(bool),
            typeof(TreeListFindHandler), new PropertyMetadata(true, HandleCaseSensitivePropertyChanged));

        public bool CaseSensitive
        {
            get { return (bool)GetValue(CaseSensitiveProperty); }
            set { SetValue(CaseSensitiveProperty, value); }
        }

        private static void HandleCaseSensitivePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListFindHandler)sender).OnCaseSensitiveChanged(e);
        }

        private void OnCaseSensitiveChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!ExplicitFind)
            {
                ExecuteFind();
            }
        }
        #endregion

        #region SearchPattern Dependency Property

        public static readonly DependencyProperty SearchPatternProperty =
            DependencyProperty.Register("SearchPattern", typeof(string),
            typeof(TreeListFindHandler), new PropertyMetadata(string.Empty, HandleSearchPatternPropertyChanged));

        public string SearchPattern
        {
            get { return (string)GetValue(SearchPatternProperty); }
            set { SetValue(SearchPatternProperty, value); }
        }

        private static void HandleSearchPatternPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListFindHandler)sender).OnSearchPatternChanged(e);
        }

        private void OnSearchPatternChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!ExplicitFind)
            {
                ExecuteFind();
            }
        }
        #endregion
        #endregion
        #region Public methods

        /// <summary>
        /// Nothing happens without a tree list, a column key and a non-empty pattern, so clearing
        /// the pattern leaves the current selection as it is. An invalid pattern also returns here,
        /// before any busy worker is cancelled, so that search continues.
        /// </summary>
        public void ExecuteFind()
        {
            if (TreeList == null || MatchedPropertyKey == null || string.IsNullOrEmpty(SearchPattern))
            {
                return;
            }

            var regex = CreateRegex(SearchPattern);
            if (regex == null)
            {
                return;
            }

            // A cancelled worker's completion reports Cancelled, which FindWorkCompleted ignores.
            if (CurrentWorker != null && CurrentWorker.IsBusy)
            {
                CurrentWorker.CancelAsync();
            }

            // A new worker is created each time, because RunWorkerAsync cannot be called on a
            // BackgroundWorker that is still busy, and the old one may still be winding down.
            CurrentWorker = CreateBackgroundWorker();
            var matchOperation = new MatchOperation(CurrentWorker, regex, TreeList, MatchedPropertyKey);
            CurrentWorker.RunWorkerAsync(matchOperation);
        }
        #endregion
        #region Private properties

        private BackgroundWorker CurrentWorker { get; set; }

        /// <summary>
        /// Applied to every regex built here, so CaseSensitive affects all three find styles.
        /// </summary>
        private RegexOptions RegexOptions
        {
            get 
            {
                if (CaseSensitive)
                {
                    return RegexOptions.None;
                }

                return RegexOptions.IgnoreCase;
            }
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Returns null for a pattern that cannot become a regex, or for a FindStyle outside the
        /// three handled cases. For example, "a(" in RegularExpression style throws, and the
        /// exception is caught.
        /// </summary>
        private Regex CreateRegex(string pattern)
        {
            Regex result = null;
            try
            {
                switch (FindStyle)
                {
                    case FindStyle.Strict:
                        {
                            result = CreateStrictRegex(pattern);
                            break;
                        }
                    case FindStyle.RegularExpression:
                        {
                            result = CreateRegularExpressionRegex(pattern);
                            break;
                        }
                    case FindStyle.Wildcards:
                        {
                            result = CreateWildcardRegex(pattern);
                            break;
                        }
                    default:
                        { break; }
                }
            }
            catch (Exception)
            {
                // Ignore any matching errors and return null if a regex can not be created
            }
            return result;
        }

        /// <summary>
        /// Escaping every regex metacharacter makes the text match literally, but still only as a
        /// prefix: "Box.1" becomes ^Box\.1, which matches "Box.1 copy" but not "BoxA1".
        /// </summary>
        private Regex CreateStrictRegex(string pattern)
        {
            string escapedPattern = Regex.Escape(pattern);
            return CreateRegularExpressionRegex(escapedPattern);
        }

        /// <summary>
        /// Worked example: "Bo?x*" escapes to Bo\?x\*, is prefixed with ^, and after the two
        /// replacements becomes ^Bo.?x.*. Because ? maps to .?, it matches zero or one character,
        /// and with no end anchor the result is a prefix match.
        /// </summary>
        private Regex CreateWildcardRegex(string pattern)
        {
            var escapedString = Regex.Escape(pattern);
            var buffer = new StringBuilder(MatchStart);
            buffer.Append(escapedString);
            buffer.Replace(WildcardEscapedSeries, MatchSeries);
            buffer.Replace(WildcardEscapedSingle, MatchSingle);
            string wildCardPattern = buffer.ToString();

           return new Regex(wildCardPattern, RegexOptions);
        }

        /// <summary>
        /// Only the start is anchored, so every style matches from the beginning of the value: ^box
        /// matches "box01" but not "mybox".
        /// </summary>
        private Regex CreateRegularExpressionRegex(string pattern)
        {
            return new Regex(MatchStart + pattern, RegexOptions);
        }

        /// <summary>
        /// A cancellable worker, since a new find cancels the one still running.
        /// </summary>
        private BackgroundWorker CreateBackgroundWorker()
        {
            var worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += DoFindWork;
            worker.RunWorkerCompleted += FindWorkCompleted;
            return worker;
        }

        /// <summary>
        /// Runs on a worker thread. Setting e.Cancel makes the completed event report Cancelled,
        /// and a result is attached only when the scan finished uncancelled.
        /// </summary>
        private void DoFindWork(object sender, DoWorkEventArgs e)
        {
            var matchOperation = (MatchOperation)e.Argument;
            matchOperation.Run();

            e.Cancel = matchOperation.Cancelled;
            if (!matchOperation.Cancelled)
            {
                e.Result = matchOperation.Result;
            }
        }

        /// <summary>
        /// Runs through the synchronization context captured by RunWorkerAsync, which is the UI
        /// thread when the find was started there. Error and Cancelled are tested before Result
        /// because the Result getter throws when either is set. An exception thrown during the scan
        /// arrives here as Error and is dropped.
        /// </summary>
        private void FindWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled || e.Result == null)
            {
                return; //Ignore matching or selecting errors
            }

            try
            {
                // BeginUpdate and EndUpdate batch the selection and reveal into one refresh.
                // EndUpdate sits in finally so the tree is not left in update mode if either call
                // throws.
                TreeList.BeginUpdate();
                var matches = (IEnumerable<TreeListNode>)e.Result;
                TreeList.SetSelection(matches);
                TreeList.RevealNodes(matches);
            }
            finally
            {
                TreeList.EndUpdate();
            }
        }
        #endregion
        #region Private members

        /// <summary>
        /// A node visitor run by the tree's NodesIterator: it collects matching nodes into Result
        /// and polls the worker for cancellation at each node.
        /// </summary>
        private class MatchOperation : TreeListOperation
        {
            public MatchOperation(BackgroundWorker worker, Regex regex, MaxTreeList treeList, object columnId)
            {
                Worker = worker;
                Regex = regex;
                TreeList = treeList;
                ColumnId = columnId;
                Result = new List<TreeListNode>();
            }

            public void Run()
            {
                TreeList.NodesIterator.DoOperation(this);
            }

            public bool Cancelled { get; set; }

            public List<TreeListNode> Result { get; set; }

            /// <summary>
            /// Once a cancellation has been seen, this stops the iteration instead of visiting the
            /// remaining nodes.
            /// </summary>
            public override bool CanContinueIteration(TreeListNode node)
            {
                return !Cancelled && base.CanContinueIteration(node);
            }

            public override void Execute(TreeListNode node)
            {
                // Checked per node, so CancelAsync takes effect at the next node rather than after
                // the whole scan.
                if (Worker.CancellationPending)
                {
                    Cancelled = true;
                    return;
                }

                // The column value's text is tested, so non-string values match by their
                // ToString() form.
                if (Regex.IsMatch(node[ColumnId].ToString()))
                {
                    Result.Add(node);
                }
            }

            private MaxTreeList TreeList { get; set; }

            private BackgroundWorker Worker { get; set; }

            private Regex Regex { get; set; }

            private object ColumnId { get; set; }
        }
        #endregion

        /// <summary>
        /// Regex.Escape turns * and ? into these two-character sequences, which CreateWildcardRegex
        /// then replaces.
        /// </summary>
        private static readonly string WildcardEscapedSeries = @"\*";
        private static readonly string WildcardEscapedSingle = @"\?";
        private static readonly string MatchStart = "^";

        private static readonly string MatchSeries = ".*";
        /// <summary>
        /// Maps ? to zero or one of any character.
        /// </summary>
        private static readonly string MatchSingle = ".?";
    }
}
