/*
 * Exercises the scene explorer over a scene held in static state. It covers an ExplorerCommand
 * forwarding to an inner command, and a find handler that matches tree rows on a worker and
 * publishes the selection through the synchronization context. It also covers column view models
 * kept in step with DevExpress columns, the rename command, the two-way selection sync between
 * tree and scene, and the creator that makes one control builder per configuration. Most tests
 * call SceneTree.Fill before SceneTree.Show, because setting the data facade lists the scene as it
 * stands at that moment. Find completions are posted, so waits pump the WinForms message queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ExplorerFramework;
using ManagedServices;
using MaxCustomControls;
using SceneExplorer;
using UiViewModels.Actions;
using Xunit;

namespace MaxWpfContent.Tests
{
    /// <summary>
    /// The stand-in scene shown in a tree list as SceneExplorerControlBuilder.CreateDockableContent
    /// joins them: a facade over the scene's traversal with a scene filter model, its root left out.
    /// </summary>
    static class SceneTree
    {
        /// <summary>
        /// Clears the scene, then adds each name as a top-level geometry node, returning the nodes
        /// in argument order. With no names the scene is left empty, and a null name gives a
        /// nameless node.
        /// </summary>
        public static SceneNode[] Fill(params string[] names)
        {
            Scene.Clear();
            return names.Select(name => Scene.AddNode(name, RegisteredObjectType.Geometry, null)).ToArray();
        }

        /// <summary>
        /// The facade is assigned before FilterModel and IncludeTraversalRoot are set on it.
        /// Leaving the root out makes the top-level rows the scene's own nodes. The same tree is
        /// returned so calls can be chained.
        /// </summary>
        public static ExplorerTreeList Show(ExplorerTreeList tree)
        {
            tree.DataFacade = new DataFacade("View", new INodeTraversal(), NodePropertyRegistry.GetInstance());
            tree.DataFacade.FilterModel = new SceneExplorerFilterModel();
            tree.DataFacade.IncludeTraversalRoot = false;
            return tree;
        }
    }

    public class ExplorerCommandTests
    {
        /// <summary>
        /// Records which Explorer it holds when IsValid and Execute run, to show that
        /// ExplorerCommand assigns its explorer before each call. Valid sets IsValid's answer.
        /// </summary>
        class RecordingCommand : Command
        {
            public bool Valid;
            public Explorer ExplorerAtIsValid;
            public Explorer ExplorerAtExecute;
            public int Executions;

            public override bool IsValid()
            {
                ExplorerAtIsValid = Explorer;
                return Valid;
            }

            public override void Execute()
            {
                ExplorerAtExecute = Explorer;
                ++Executions;
            }
        }

        [Fact]
        public void WithoutACommandItCannotExecuteAndExecuteDoesNothing()
        {
            var command = new ExplorerCommand { Explorer = new ExplorerTreeList() };

            // With no inner command, CanExecute is false, and the next Execute must return without
            // throwing.
            Assert.False(command.CanExecute(null));
            command.Execute(null);
        }

        [Fact]
        public void TheExplorerIsHandedToTheCommandWhoseIsValidDecides()
        {
            var explorer = new ExplorerTreeList();
            var inner = new RecordingCommand();
            var command = new ExplorerCommand { Command = inner, Explorer = explorer };

            // Valid is still false, so CanExecute reports false even with an explorer set.
            Assert.False(command.CanExecute(null));
            inner.Valid = true;
            Assert.True(command.CanExecute(null));
            // The wrapper handed its explorer to the inner command before calling IsValid.
            Assert.Same(explorer, inner.ExplorerAtIsValid);

            // Clearing the inner explorer shows that Execute assigns it again rather than relying
            // on the earlier IsValid call.
            inner.Explorer = null;
            command.Execute(null);
            Assert.Same(explorer, inner.ExplorerAtExecute);
            Assert.Equal(1, inner.Executions);
        }

        [Fact]
        public void WithoutAnExplorerTheCommandKeepsItsOwn()
        {
            var own = new ExplorerTreeList();
            var inner = new RecordingCommand { Explorer = own, Valid = true };
            // No explorer is set on the wrapper, so the inner command must keep its own explorer
            // rather than receive null.
            var command = new ExplorerCommand { Command = inner };

            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Same(own, inner.ExplorerAtIsValid);
            Assert.Same(own, inner.ExplorerAtExecute);
        }

        [Fact]
        public void SelectInSceneAndPullSelectionMoveTheSelectionBetweenTreeAndScene()
        {
            SceneNode[] nodes = SceneTree.Fill("Box001", "Box002");
            var tree = SceneTree.Show(new ExplorerTreeList());
            var commands = new SceneExplorerCommands { Explorer = tree };
            // The second node is selected in the tree while the scene has no selection yet.
            tree.SetSelectedNodes(new List<TraversalNode> { nodes[1] });

            // Pushes the tree selection to the scene.
            commands.SelectInScene.Execute(null);
            Assert.Equal(new[] { nodes[1] }, Scene.Selection);

            // The scene selection now differs from the tree's, so the pull must replace the tree
            // selection with the first node.
            Scene.Select(new[] { nodes[0] });
            commands.PullSelection.Execute(null);
            Assert.Equal(new TraversalNode[] { nodes[0] }, tree.GetSelectedNodes());
        }

        /// <summary>
        /// Each ExplorerCommand property must hold the explorer and be valid through it (a
        /// stand-in command is valid once it has an explorer).
        /// </summary>
        [Theory]
        [InlineData(typeof(ContainerCommands))]
        [InlineData(typeof(SceneExplorerCommands))]
        public void SettingTheExplorerReachesEveryCommand(Type type)
        {
            object commands = Activator.CreateInstance(type);
            // Reflection collects every public property typed ExplorerCommand, so a command added
            // later is covered without changing the test.
            var properties = type.GetProperties().Where(p => p.PropertyType == typeof(ExplorerCommand)).ToList();
            // Stops the theory from passing with nothing to check.
            Assert.NotEmpty(properties);
            var explorer = new ExplorerTreeList();

            // The explorer is set by name, so each listed type must expose a public Explorer
            // property.
            type.GetProperty("Explorer").SetValue(commands, explorer);

            var missed = properties.Where(p =>
            {
                var command = (ExplorerCommand)p.GetValue(commands);
                // A property fails if its command did not receive this explorer, or if it is not
                // valid through it.
                return command.Explorer != explorer || !command.CanExecute(null);
            });
            // Comparing the names against empty makes a failure list the properties that missed.
            Assert.Empty(missed.Select(p => p.Name));
        }
    }

    public class TreeListFindHandlerTests
    {
        /// <summary>
        /// The name column's key. It serves as the handler's matched property and as the cell key
        /// when reading selected rows.
        /// </summary>
        static readonly string Name = NameProperty.GetName();

        /// <summary>
        /// A tree list showing the scene as it is, with a find handler on it, as the explorer
        /// control sets them up. Finished counts the finds that published a result: each selects
        /// inside a BeginUpdate/EndUpdate batch, whose end the tree reports through StateChanged.
        /// </summary>
        class FindFixture
        {
            /// <summary>
            /// The field initializer builds the tree before the constructor body runs, so the
            /// StateChanged handler is attached to an already bound tree.
            /// </summary>
            public readonly ExplorerTreeList Tree = SceneTree.Show(new ExplorerTreeList());
            public readonly TreeListFindHandler Handler;

            public FindFixture()
            {
                Tree.StateChanged += (s, e) =>
                {
                    if (Tree.State == TreeListState.Regular)
                    {
                        ++Finished;
                    }
                };
                // ExplicitFind is registered without a default; Mono then gives null, which the
                // (bool) getter cannot unbox (WPF gives false), so it is set here.
                Handler = new TreeListFindHandler { TreeList = Tree, MatchedPropertyKey = Name, ExplicitFind = false };
            }

            public int Finished { get; private set; }

            /// <summary>
            /// Joins the name cells of the selected rows in selection order. It is an empty string
            /// when nothing is selected.
            /// </summary>
            public string Selected
            {
                get { return string.Join(",", Tree.Selection.Select(n => n[Name])); }
            }

            /// <summary>
            /// A row holding a value that no scene node has.
            /// </summary>
            public void Add(object name)
            {
                // Appends a top-level row whose single cell holds the given object, outside the
                // scene's traversal.
                Tree.AppendNode(new[] { name }, null);
            }

            /// <summary>
            /// Sets the pattern as the search box binding does; the callback starts the find.
            /// </summary>
            public void Type(string pattern)
            {
                // Going through WpfProperty.Set runs the property callback, which a plain setter
                // does not, and that callback is what starts a find.
                WpfProperty.Set(Handler, TreeListFindHandler.SearchPatternProperty, pattern);
            }

            public void WaitForFinished(int count)
            {
                // Uses >= so a wait for the nth find also passes if later finds have already
                // finished.
                Assert.True(WaitFor(() => Finished >= count, 5000), "the find did not finish");
            }
        }

        /// <summary>
        /// A cell value whose first ToString holds that find's worker until released.
        /// </summary>
        class BlockingName
        {
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
            /// <summary>
            /// Counts ToString calls across threads, so that only the first call blocks.
            /// </summary>
            int mCalls;

            public override string ToString()
            {
                // Interlocked makes exactly one caller, on any thread, block. Later calls return
                // at once, so the second find in the cancel test is not held. Release.Wait gives
                // up after 5000 ms so a failing test cannot hang.
                if (Interlocked.Increment(ref mCalls) == 1)
                {
                    Entered.Set();
                    Release.Wait(5000);
                }

                return "Box999";
            }
        }

        /// <summary>
        /// Creating the tree list installs the WinForms synchronization context on the test thread,
        /// so a find's completion is posted to this thread's message queue, as on the UI thread:
        /// the wait pumps that queue.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            // Checks the condition before the clock, so a condition that is already true returns
            // at once. Otherwise it pumps messages every 10 ms and gives up once the limit has
            // passed.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }

                Application.DoEvents();
                Thread.Sleep(10);
            }

            return true;
        }

        /// <summary>
        /// Every style matches at the start of the name; a null expectation means no find runs.
        /// </summary>
        [Theory]
        [InlineData(FindStyle.Strict, "Box", true, "Box001,Box002")]
        [InlineData(FindStyle.Strict, "Bo.", true, "")]
        [InlineData(FindStyle.Strict, "box", false, "Box001,Box002,box003")]
        [InlineData(FindStyle.RegularExpression, "B.x00[13]", true, "Box001")]
        [InlineData(FindStyle.RegularExpression, "Box[", true, null)]
        [InlineData(FindStyle.Wildcards, "?ox00*", true, "Box001,Box002,box003")]
        [InlineData(FindStyle.Wildcards, "B.x*", true, "")]
        public void PatternSelectsTheMatchingRows(FindStyle style, string pattern, bool caseSensitive, string expected)
        {
            // Traced with these nodes: Strict "Box" case-sensitive picks Box001 and Box002,
            // skipping box003 on case and MyBox because matching starts at the name's start.
            // Strict "Bo." treats the dot literally, so a find runs but selects nothing. Wildcards
            // "?ox00*" takes all three boxes, since ? covers both B and b. "Box[" is not a valid
            // expression, so no find finishes.
            SceneTree.Fill("Box001", "Box002", "box003", "Sphere001", "MyBox");
            var find = new FindFixture();
            // Plain setters: the find starts when the pattern is set.
            find.Handler.FindStyle = style;
            find.Handler.CaseSensitive = caseSensitive;

            find.Type(pattern);

            if (expected == null)
            {
                // For a pattern that never finds, the 500 ms wait must time out and leave the
                // selection empty.
                Assert.False(WaitFor(() => find.Finished > 0, 500));
                Assert.Equal("", find.Selected);
            }
            else
            {
                find.WaitForFinished(1);
                Assert.Equal(expected, find.Selected);
            }
        }

        [Fact]
        public void ChangingTheStyleOrTheCaseOptionFindsAgain()
        {
            SceneTree.Fill("Box001", "box002");
            var find = new FindFixture();

            // Under the default settings "box*" is taken literally and case-sensitively, so the
            // find finishes having matched nothing.
            find.Type("box*");
            find.WaitForFinished(1);
            Assert.Equal("", find.Selected);

            // Changing the style through its callback reruns the find with the same pattern: as a
            // wildcard, case-sensitive, it now picks only box002.
            WpfProperty.Set(find.Handler, TreeListFindHandler.FindStyleProperty, FindStyle.Wildcards);
            find.WaitForFinished(2);
            Assert.Equal("box002", find.Selected);

            // Turning case sensitivity off reruns the find again, and Box001 now matches as well.
            WpfProperty.Set(find.Handler, TreeListFindHandler.CaseSensitiveProperty, false);
            find.WaitForFinished(3);
            Assert.Equal("Box001,box002", find.Selected);
        }

        [Fact]
        public void WithExplicitFindOnlyExecuteFindSearches()
        {
            SceneTree.Fill("Box001", "Sphere001");
            var find = new FindFixture();
            find.Handler.ExplicitFind = true;

            find.Type("Box");
            // With ExplicitFind on, typing starts nothing, so no find may finish within 300 ms.
            Assert.False(WaitFor(() => find.Finished > 0, 300));

            // Runs the find with the pattern already typed.
            find.Handler.ExecuteFind();
            find.WaitForFinished(1);
            Assert.Equal("Box001", find.Selected);
        }

        [Fact]
        public void AFindSelectsAndRevealsNestedMatches()
        {
            SceneTree.Fill("Sphere001");
            SceneNode group = Scene.AddNode("Group", RegisteredObjectType.Helper, null);
            // Box001 sits two levels down (Group, then Inner), beside the top-level Sphere001.
            Scene.AddNode("Box001", RegisteredObjectType.Geometry, Scene.AddNode("Inner", RegisteredObjectType.Helper, group));
            var find = new FindFixture();

            find.Type("Box");

            find.WaitForFinished(1);
            Assert.Equal("Box001", find.Selected);
            // The single selected row's parent Inner and grandparent Group must both have been
            // expanded to reveal it.
            TreeListNode inner = find.Tree.Selection.Single().ParentNode;
            Assert.True(inner.Expanded && inner.ParentNode.Expanded);
        }

        /// <summary>
        /// Runs a find's completion where it is posted and keeps what it throws, which the
        /// WinForms context under Mono would drop.
        /// </summary>
        class RecordingContext : SynchronizationContext
        {
            /// <summary>
            /// Set after every posted callback, whether the callback threw or not.
            /// </summary>
            public readonly ManualResetEventSlim Completed = new ManualResetEventSlim();
            public Exception Thrown;

            public override void Post(SendOrPostCallback callback, object state)
            {
                try
                {
                    // The callback runs inline on the posting thread instead of being queued, so
                    // anything it throws is caught here.
                    callback(state);
                }
                catch (Exception e)
                {
                    Thrown = e;
                }
                finally
                {
                    Completed.Set();
                }
            }
        }

        [Fact]
        public void AFailedFindSelectsNothingAndDoesNotThrow()
        {
            // A node without a name makes the match throw on the worker.
            SceneTree.Fill("Box001", null);
            var find = new FindFixture();
            var context = new RecordingContext();
            SynchronizationContext previous = SynchronizationContext.Current;
            // The context is installed only while the find starts, and the prior one is restored,
            // so later waits on this thread still pump the WinForms queue.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                find.Type("Box");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // The completion must have run, and thrown nothing, while leaving Box001 unselected
            // even though it matches.
            Assert.True(context.Completed.Wait(5000), "the find did not complete");
            Assert.Null(context.Thrown);
            Assert.Equal("", find.Selected);
        }

        [Fact]
        public void ANewFindCancelsTheRunningOne()
        {
            var blocking = new BlockingName();
            // The scene is emptied so that only the appended rows are searched, with the blocking
            // cell first.
            SceneTree.Fill();
            var find = new FindFixture();
            find.Add(blocking);
            find.Add("Box001");
            find.Add("Sphere001");
            find.Type("Box");
            // The first find's worker is now held inside ToString.
            Assert.True(blocking.Entered.Wait(5000));

            // A new pattern while the first find is held; the second find reaches the blocking
            // cell's later ToString calls, which return at once.
            find.Type("Sphere");
            find.WaitForFinished(1);
            // The first find is let go only after the second has published its result.
            blocking.Release.Set();

            // The first find, released, must stop without publishing its rows.
            Assert.False(WaitFor(() => find.Finished > 1, 500));
            // The second find's selection remains, so the released find published nothing over it.
            Assert.Equal("Sphere001", find.Selected);
        }
    }

    public class TreeListColumnViewModelTests
    {
        /// <summary>
        /// Binding through WpfProperty.Set runs the callback that attaches the view model to the
        /// column.
        /// </summary>
        static TreeListColumnViewModel Bind(TreeListColumn column)
        {
            var viewModel = new TreeListColumnViewModel();
            WpfProperty.Set(viewModel, TreeListColumnViewModel.TreeListColumnProperty, column);
            return viewModel;
        }

        [Fact]
        public void TakesTheStateOfItsColumn()
        {
            var tree = new TreeList();
            var column = tree.Columns.AddField("Name");
            column.Caption = "Label";

            var viewModel = Bind(column);

            Assert.Equal("Label", viewModel.Caption);
            // A newly added column is visible, and the view model copies that state on binding.
            Assert.True(viewModel.Visible);
        }

        [Fact]
        public void FollowsTheChangesOfItsColumn()
        {
            var tree = new TreeList();
            var column = tree.Columns.AddField("Name");
            var viewModel = Bind(column);

            // The changes are made on the column after binding and must show up in the view model.
            column.Caption = "Label";
            column.Visible = false;

            Assert.Equal("Label", viewModel.Caption);
            Assert.False(viewModel.Visible);
        }

        [Fact]
        public void TheCaptionIsWrittenBackOnlyWhenItDiffers()
        {
            var tree = new TreeList();
            var column = tree.Columns.AddField("Name");
            var viewModel = Bind(column);
            // Plain setter (no callback), so the next set runs the callback with the caption the
            // column already shows (its field name), as WPF does when the view model copies it.
            viewModel.Caption = "";

            // "Name" is the caption the column already shows from its field name, so nothing is
            // written and Caption stays empty.
            WpfProperty.Set(viewModel, TreeListColumnViewModel.CaptionProperty, "Name");
            Assert.Equal("", column.Caption);

            // A caption that differs from the shown one is stored on the column.
            WpfProperty.Set(viewModel, TreeListColumnViewModel.CaptionProperty, "Label");
            Assert.Equal("Label", column.Caption);
        }

        [Fact]
        public void VisibilityIsWrittenBackOnlyWhenItDiffersAndShowingFocuses()
        {
            var tree = new TreeList();
            var name = tree.Columns.AddField("Name");
            var other = tree.Columns.AddField("Other");
            tree.FocusedColumn = name;
            var viewModel = Bind(other);
            // Plain setter (no callback), so the next set echoes the column's own visibility.
            viewModel.Visible = false;

            // The column is already visible, so this echo writes nothing and leaves the focus on
            // the name column.
            WpfProperty.Set(viewModel, TreeListColumnViewModel.VisibleProperty, true);
            Assert.Same(name, tree.FocusedColumn);

            // Hiding is written to the column, and the focus does not move.
            WpfProperty.Set(viewModel, TreeListColumnViewModel.VisibleProperty, false);
            Assert.False(other.Visible);
            Assert.Same(name, tree.FocusedColumn);

            // Showing a hidden column writes it and moves the focus to that column.
            WpfProperty.Set(viewModel, TreeListColumnViewModel.VisibleProperty, true);
            Assert.True(other.Visible);
            Assert.Same(other, tree.FocusedColumn);
        }
    }

    public class TreeListNameEditorCommandTests
    {
        static ExplorerTreeList NameTree()
        {
            // A one-row tree with editing on and that row both selected and focused, so every
            // rename condition holds.
            SceneNode[] nodes = SceneTree.Fill("Box001");
            var tree = SceneTree.Show(new ExplorerTreeList { EditingEnabled = true });
            tree.SetSelectedNodes(nodes.ToList<TraversalNode>());
            tree.FocusedNode = tree.Selection.Single();
            return tree;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("tree")]
        [InlineData("editing")]
        [InlineData("focused row")]
        [InlineData("visible name column")]
        [InlineData("writable name column")]
        public void CanRenameOnlyWithEditingAFocusedRowAndAVisibleWritableNameColumn(string missing)
        {
            var tree = NameTree();
            var command = new TreeListNameEditorCommand { TreeList = tree };
            var nameColumn = tree.Columns.ColumnByFieldName(NameProperty.GetName());
            // Each case takes away one condition. Only the null case, which takes away none, may
            // execute.
            switch (missing)
            {
                case "tree": command.TreeList = null; break;
                case "editing": tree.EditingEnabled = false; break;
                case "focused row": tree.FocusedNode = null; break;
                case "visible name column": nameColumn.Visible = false; break;
                case "writable name column": nameColumn.ReadOnly = true; break;
            }

            Assert.Equal(missing == null, command.CanExecute(null));
        }

        [Fact]
        public void ExecuteClosesTheOpenEditorAndTheRenameReachesTheNode()
        {
            var tree = NameTree();
            var command = new TreeListNameEditorCommand { TreeList = tree };
            // The first Execute opens a TextBox editor holding the row's current name.
            command.Execute(null);
            TextBox editor = tree.Controls.OfType<TextBox>().Single();
            Assert.Equal("Box001", editor.Text);
            editor.Text = "Box999";

            // Executing while the editor is open must end that edit and carry the typed name
            // through to the scene node.
            command.Execute(null);

            Assert.Equal("Box999", tree.Controls.OfType<TextBox>().Single().Text);
            Assert.Equal("Box999", Scene.Nodes.Single().Name);
            // Listed again from the scene, the row keeps the new name.
            tree.DataFacade.IncludeTraversalRoot = false;
            // Reading the row's name cell checks that the listed row reflects the renamed node.
            tree.SelectAll();
            Assert.Equal("Box999", tree.Selection.Single()[NameProperty.GetName()]);
        }
    }

    public class SyncSelectionHandlerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh handler, tree and
        /// scene.
        /// </summary>
        readonly SyncSelectionHandler mHandler = new SyncSelectionHandler();
        readonly ExplorerTreeList mTree = new ExplorerTreeList();
        readonly SceneNode mFirst;
        readonly SceneNode mSecond;

        public SyncSelectionHandlerTests()
        {
            SceneNode[] nodes = SceneTree.Fill("Box001", "Box002");
            mFirst = nodes[0];
            mSecond = nodes[1];
            // What a pull brings into the tree.
            Scene.Select(new[] { mFirst });
            // The tree is shown after the scene selection is set, so that selection is what a pull
            // brings in.
            SceneTree.Show(mTree);
            // SceneSelectionLocked is registered without a default; Mono then gives null, which
            // the (bool) getter cannot unbox (WPF gives false), so it is set here.
            mHandler.SceneSelectionLocked = false;
            // The callback is what attaches the handler to this tree.
            WpfProperty.Set(mHandler, SyncSelectionHandler.TreeListProperty, mTree);
            // Plain setter: through WpfProperty.Set the callback would pull the scene selection.
            mHandler.SyncSelection = true;
        }

        public void Dispose()
        {
            // The host keeps the handler's listeners after the test; with sync off they do nothing
            // when later tests raise scene notifications.
            mHandler.SyncSelection = false;
            // Later tests start with the scene selection unlocked.
            AppSDK.SetSelectionLocked(false);
        }

        static void Select(ExplorerTreeList tree, SceneNode node)
        {
            // Replaces the tree selection with one node; this is the change the handler reacts to.
            tree.SetSelectedNodes(new List<TraversalNode> { node });
        }

        /// <summary>
        /// Pushing and pulling use WPF's Mouse and Cursors (PresentationCore), which Mono lacks:
        /// there an attempt throws FileNotFoundException (or TypeLoadException) naming
        /// PresentationCore, which is its sign. Where WPF runs, the sign is the selection moved.
        /// </summary>
        static void AssertMoved(string move, Action action, Func<bool> moved)
        {
            // The check passes either with no exception and the selection moved, or with a
            // PresentationCore load failure. Otherwise the message includes the exception.
            Exception e = Record.Exception(action);
            bool attempted = e == null ? moved()
                : (e is FileNotFoundException || e is TypeLoadException) && e.Message.Contains("PresentationCore");
            Assert.True(attempted, "expected a " + move + ", got: " + (e == null ? "no " + move : e.ToString()));
        }

        static void AssertPushed(Action action, SceneNode node)
        {
            // The scene selection must be exactly this one node.
            AssertMoved("push", action, () => Scene.Selection.SequenceEqual(new[] { node }));
        }

        void AssertPulled(Action action)
        {
            // The tree must hold exactly mFirst, the scene selection set in the constructor.
            AssertMoved("pull", action, () => mTree.GetSelectedNodes().SequenceEqual(new[] { mFirst }));
        }

        [Fact]
        public void SelectingRowsPushesToTheSceneOnlyWhileSyncIsOn()
        {
            // Sync is off for this selection and back on for the next, which is the one that must
            // push.
            mHandler.SyncSelection = false;
            Select(mTree, mFirst);

            mHandler.SyncSelection = true;
            AssertPushed(() => Select(mTree, mSecond), mSecond);
        }

        [Fact]
        public void TurningSyncOnPullsTheSceneSelection()
        {
            // Turning sync off through the callback first makes the next set a real change that
            // runs the callback.
            WpfProperty.Set(mHandler, SyncSelectionHandler.SyncSelectionProperty, false);

            AssertPulled(() => WpfProperty.Set(mHandler, SyncSelectionHandler.SyncSelectionProperty, true));
        }

        [Fact]
        public void APushDuringAnUpdateWaitsForItsEnd()
        {
            // A selection made inside an update is held back, and the push is expected when
            // EndUpdate runs.
            mTree.BeginUpdate();
            Select(mTree, mSecond);

            AssertPushed(() => mTree.EndUpdate(), mSecond);
        }

        [Fact]
        public void NothingIsPushedWhileTheSceneSelectionIsLocked()
        {
            AppSDK.SetSelectionLocked(true);
            Select(mTree, mSecond);

            // Selected while locked: not pushed after the update even though unlocked by then.
            mTree.BeginUpdate();
            Select(mTree, mFirst);
            AppSDK.SetSelectionLocked(false);
            mTree.EndUpdate();

            // Deferred while unlocked, then locked before the update ends: dropped.
            mTree.BeginUpdate();
            Select(mTree, mSecond);
            AppSDK.SetSelectionLocked(true);
            mTree.EndUpdate();

            // Neither selection made around a lock reached the scene, so it still holds mFirst
            // from the constructor.
            Assert.Equal(new[] { mFirst }, Scene.Selection);
            AppSDK.SetSelectionLocked(false);
            // Once unlocked, an ordinary selection pushes again.
            AssertPushed(() => Select(mTree, mFirst), mFirst);
        }

        [Fact]
        public void ReplacingTheTreeListMovesTheWiring()
        {
            var other = SceneTree.Show(new ExplorerTreeList());

            // Swapping the tree through the callback moves the handler's listeners to the new
            // tree.
            WpfProperty.Set(mHandler, SyncSelectionHandler.TreeListProperty, other);

            Select(mTree, mSecond);
            AssertPushed(() => Select(other, mSecond), mSecond);
        }

        [Fact]
        public void SceneSelectionChangesArePulledExceptDuringAListReset()
        {
            // A scene selection notification pulls the scene selection into the tree.
            AssertPulled(() => MaxNotificationListener.Raise(MaxNotificationCodes.SceneSelectionChanged));

            // Starts non-null, so the later Assert.Null proves that the handler ran and that
            // raising during the reset threw nothing.
            Exception duringReset = new Exception("not raised");
            mTree.ListResetting += (s, e) => duringReset =
                Record.Exception(() => MaxNotificationListener.Raise(MaxNotificationCodes.SceneSelectionChanged));

            // The reset pulls the scene selection once it is done.
            AssertPulled(() => SceneTree.Show(mTree));
            // Raising the notification during the reset did not throw.
            Assert.Null(duringReset);
        }
    }

    public class SceneExplorerActionItemCreatorTests
    {
        [Fact]
        public void TheBatchHasOneBuilderPerConfigurationAlsoForOnesAddedLater()
        {
            // The configuration list belongs to a shared singleton, so the finally block removes
            // what this test adds.
            var configurations = ConfigurationManager.Instance.Configurations;
            var first = new SceneExplorerConfiguration { Name = "First" };
            var later = new SceneExplorerConfiguration { Name = "Later" };
            configurations.Add(first);
            try
            {
                var batch = SceneExplorerActionItemCreator.Instance.BatchCreateActionItems();
                // Added after the batch was requested, yet the builders read below must include
                // it.
                configurations.Add(later);

                var built = batch.Select(a => ((SceneExplorerControlBuilder)a).Configuration).ToList();
                // The batch must give one builder per configuration in list order, counting
                // "Later" as well.
                Assert.Equal(configurations.ToList(), built);
            }
            finally
            {
                configurations.Remove(first);
                configurations.Remove(later);
            }
        }

        [Fact]
        public void CreateActionItemAnnouncesABuilderForTheConfiguration()
        {
            var creator = SceneExplorerActionItemCreator.Instance;
            var configuration = new SceneExplorerConfiguration { Name = "View" };
            ActionItemEventArgs raised = null;
            EventHandler<ActionItemEventArgs> handler = (s, e) => raised = e;
            creator.ActionItemCreated += handler;
            try
            {
                // Checked after unsubscribing, so the event must be raised during this call.
                creator.CreateActionItem(configuration);
            }
            finally
            {
                creator.ActionItemCreated -= handler;
            }

            Assert.NotNull(raised);
            // The announced action must be a SceneExplorerControlBuilder holding this very
            // configuration instance.
            Assert.Same(configuration, Assert.IsType<SceneExplorerControlBuilder>(raised.Action).Configuration);
        }

    }
}
