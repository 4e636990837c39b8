using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MaxCustomControls;
using ES = ExplorerFramework;
using SE = SceneExplorer;

namespace MaxWpfContent
{
    using MS = ManagedServices;

    /// <summary>
    /// A handler of commands related to synchronizing scene explorer selection with
    /// scene selection.  This provides the "Sync Selection" capability.  Generalized
    /// scene explorer commands are not handled here but in commands that derive from
    /// <see cref="ExplorerFramework.Command"/>.  This handler covers scene explorer's
    /// use of the selection loop, which is concerned with Max scene selection, things
    /// that aren't applicable to other types of explorers.
    /// </summary>
    public class SyncSelectionHandler : DependencyObject
    {
        /// <summary>
        /// Dependency property used to locate the tree list containing selectable nodes.
        /// 
        /// This is the source of selection events as well as the destination of pulled selection.
        /// </summary>
        public static readonly DependencyProperty TreeListProperty =
            DependencyProperty.Register(
                "TreeList",
                typeof(ExplorerTreeList),
                typeof(SyncSelectionHandler),
                new PropertyMetadata(null, new PropertyChangedCallback(HandleTreeListPropertyChanged)));

        /// <summary>
        /// Dependency property used to determine whether scene selection is pulled
        /// into the tree list.
        /// </summary>
        public static readonly DependencyProperty SyncSelectionProperty =
            DependencyProperty.Register(
                "SyncSelection",
                typeof(bool),
                typeof(SyncSelectionHandler),
                new PropertyMetadata(false, new PropertyChangedCallback(HandleSyncSelectionPropertyChanged)));

        /// <summary>
        /// Dependency property used to determine whether scene selection is currently locked.
        /// </summary>
        public static readonly DependencyProperty SceneSelectionLockedProperty =
            DependencyProperty.Register("SceneSelectionLocked", typeof(bool), typeof(SyncSelectionHandler));

        public SyncSelectionHandler()
        {
            PullSelectionCommand = SE.PullSelectionCommand.Create();
            SelectInSceneCommand = SE.SelectInSceneCommand.Create();
            SelectionChangedListener = new MS.MaxNotificationListener(MS.MaxNotificationCodes.SceneSelectionChanged);
            // The locked and unlocked notifications share one handler that reads the actual lock
            // state back from Max rather than trusting which event fired.
            SelectionChangedListener.NotificationRaised += HandleSceneSelectionChanged;
            SelectionLockedListener = new MS.MaxNotificationListener(MS.MaxNotificationCodes.SceneSelectionLocked);
            SelectionLockedListener.NotificationRaised += HandleSelectionLockedChanged;
            SelectionUnlockedListener = new MS.MaxNotificationListener(MS.MaxNotificationCodes.SceneSelectionUnlocked);
            SelectionUnlockedListener.NotificationRaised += HandleSelectionLockedChanged; 
        }

        /// <summary>
        /// Tree list used to pull selection to and synchronize with Max scene selection.
        /// </summary>
        public ExplorerTreeList TreeList
        {
            get { return (ExplorerTreeList)GetValue(TreeListProperty); }
            set { SetValue(TreeListProperty, value); }
        }

        private static void HandleTreeListPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((SyncSelectionHandler)sender).OnTreeListChanged(e);
        }

        /// <summary>
        /// Handlers move from the old list to the new one, so a replaced list no longer drives
        /// scene selection.
        /// </summary>
        private void OnTreeListChanged(DependencyPropertyChangedEventArgs e)
        {
            ExplorerTreeList oldList = e.OldValue as ExplorerTreeList;
            if (oldList != null)
            {
                oldList.UserSelectionChanged -= HandleTreeListSelectionChanged;
                oldList.StateChanged -= HandleTreeListStateChanged;
                oldList.ListResetting -= HandleListResetting;
                oldList.ListReset -= HandleListReset;
            }
            if (TreeList != null)
            {
                TreeList.UserSelectionChanged += HandleTreeListSelectionChanged;
                TreeList.StateChanged += HandleTreeListStateChanged;
                TreeList.ListResetting += HandleListResetting;
                TreeList.ListReset += HandleListReset;
            }
            PullSelectionCommand.Explorer = TreeList;
            SelectInSceneCommand.Explorer = TreeList;
        }

        /// <summary>
        /// When this is set to true, the tree list updates selection of rows when scene's selection changes.
        /// The changes to the rows include row collapse/expansion to ensure that the currently selected rows
        /// are within the expanded parent rows.
        /// </summary>
        public bool SyncSelection
        {
            get { return (bool)GetValue(SyncSelectionProperty); }
            set { SetValue(SyncSelectionProperty, value); }
        }

        private static void HandleSyncSelectionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((SyncSelectionHandler)sender).OnSyncSelectionChanged(e);
        }

        private void OnSyncSelectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Turning sync on pulls the scene selection at once; turning it off does nothing.
            if (SyncSelectionActive)
            {
                PullSelectionFromScene();
            }
        }

        /// <summary>
        /// This value is true when scene selection is currently frozen.
        /// </summary>
        public bool SceneSelectionLocked
        {
            get { return (bool)GetValue(SceneSelectionLockedProperty); }
            set { SetValue(SceneSelectionLockedProperty, value); }
        }

        private void HandleSceneSelectionChanged(object sender, EventArgs e)
        {
            // Updates tree list's row selections to reflect those of Max scene.
            if (SyncSelectionActive)
            {
                PullSelectionFromScene();
            }
        }

        private void HandleSelectionLockedChanged(object sender, EventArgs e)
        {
            // Kept current so pushing to the scene can be skipped while the scene selection is
            // frozen.
            SceneSelectionLocked = MS.AppSDK.IsSelectionLocked();
        }

        private void HandleTreeListSelectionChanged(object sender, EventArgs e)
        {
            // Updates Max scene selection to reflect those of tree list's row selection.
            if (SyncSelectionActive && !SceneSelectionLocked &&
                DevExpress.XtraTreeList.TreeListState.Updating != TreeList.State &&
                DevExpress.XtraTreeList.TreeListState.Loading != TreeList.State)
            {
                PushSelectionToScene();
            }
            else
            {
                PushSelectionDirty = SyncSelectionActive && !SceneSelectionLocked;
            }
        }

        private void HandleTreeListStateChanged(object sender, EventArgs e)
        {
            // A deferred push runs when the list leaves the updating or loading state, unless the
            // scene has since been locked.
            if (PushSelectionDirty && !SceneSelectionLocked &&
                DevExpress.XtraTreeList.TreeListState.Updating != TreeList.State &&
                DevExpress.XtraTreeList.TreeListState.Loading != TreeList.State)
            {
                PushSelectionToScene();
            }
        }

        private void HandleListResetting(object sender, EventArgs e)
        {
            // Pulling is suspended while the list rebuilds, and the scene selection is pulled
            // again once the reset finishes.
            SyncSelectionLocked = true;
        }

        private void HandleListReset(object sender, EventArgs e)
        {
            SyncSelectionLocked = false;
            if (SyncSelectionActive)
            {
                PullSelectionFromScene();
            }
        }

        private void PullSelectionFromScene()
        {
            var cursor = Mouse.OverrideCursor;
            try
            {
                // The lock stops the tree's own selection events, raised while the pulled
                // selection is applied, from being pushed back to the scene as a loop.
                SyncSelectionLocked = true;
                Mouse.OverrideCursor = Cursors.Wait;
                PullSelectionCommand.Execute();
            }
            finally
            {
                // The earlier cursor is restored in finally so a failing command never leaves the
                // wait cursor in place.
                Mouse.OverrideCursor = cursor;
                SyncSelectionLocked = false;
            }
        }

        private void PushSelectionToScene()
        {
            var cursor = Mouse.OverrideCursor;
            try
            {
                SyncSelectionLocked = true;
                Mouse.OverrideCursor = Cursors.Wait;
                SelectInSceneCommand.Execute();
            }
            finally
            {
                // The dirty flag is cleared even when the push fails, so a failed push is not
                // retried on the next state change.
                PushSelectionDirty = false;
                Mouse.OverrideCursor = cursor;
                SyncSelectionLocked = false;
            }
        }

        bool SyncSelectionActive
        {
            // Sync is active only when the user enabled it and no pull, push or list reset is in
            // progress.
            get { return SyncSelection && !SyncSelectionLocked; }
        }

        bool SyncSelectionLocked { get; set; }
        bool PushSelectionDirty { get; set; }

        ES.Command PullSelectionCommand { get; set; }
        ES.Command SelectInSceneCommand { get; set; }

        MS.MaxNotificationListener SelectionChangedListener { get; set; }
        MS.MaxNotificationListener SelectionLockedListener { get; set; }
        MS.MaxNotificationListener SelectionUnlockedListener { get; set; }
    }
}
