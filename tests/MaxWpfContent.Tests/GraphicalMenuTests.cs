/*
 * Exercises two graphical-menu pieces. The first is the wrapper that runs an action and counts
 * each run in the global search command's frequency map. The second is the menu updater, which
 * reorders a toolbar item collection to match a native order and copies a panel's items into
 * floating panels that share its native pointer. In one updater pass, the Add calls inside the
 * using block place entries in turn at a cursor, and RemoveAt or Remove shift that cursor.
 * Disposing the updater drops every entry the pass did not reach. Entries are told apart only by
 * the native pointer read through INativeObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MaxWpfContent.GraphicalMenus;
using ManagedServices;
using UiViewModels.ActionContainer;
using Xunit;

namespace MaxWpfContent.Tests
{
    public class GlobalSearchTrackingActionTests
    {
        [Fact]
        public void EachExecutionCountsInTheSearchCommandsMap()
        {
            var search = new LaunchGlobalSearchCommand();
            int runs = 0;
            // The inner action bumps runs, so the test checks both that the wrapped item really
            // ran and that the wrapper counted it.
            var tracked = new GlobalSearchTrackingAction(search, new MaxActionItem(1, 1, "Box", "Objects", () => runs++));

            tracked.Execute(null);
            // The map is keyed by the wrapper object itself, not by the MaxActionItem it wraps.
            Assert.Equal(1, search.FrequencyCountMap[tracked]);
            tracked.Execute(null);
            Assert.Equal(2, search.FrequencyCountMap[tracked]);
            Assert.Equal(2, runs);
        }

        [Fact]
        public void AnExecutionThatThrowsIsStillCounted()
        {
            var search = new LaunchGlobalSearchCommand();
            var tracked = new GlobalSearchTrackingAction(search,
                new MaxActionItem(1, 1, "Fail", "Objects", () => { throw new InvalidOperationException(); }));

            // The count is taken even though the run throws, so one failed run leaves the entry at
            // 1.
            Assert.ThrowsAny<Exception>(() => tracked.Execute(null));
            Assert.Equal(1, search.FrequencyCountMap[tracked]);
        }
    }

    public class MenuUpdaterTests
    {
        /// <summary>
        /// Entries differ only in their native pointer, which is the value MenuUpdater matches on.
        /// </summary>
        static MaxToolbarItem Item(int pointer)
        {
            return new MaxToolbarItem { NativePointer = new IntPtr(pointer) };
        }

        /// <summary>
        /// Flattens a collection to its native pointers in list order, so whole orderings can be
        /// compared with one assertion.
        /// </summary>
        static IntPtr[] Pointers(IEnumerable<ToolbarItem> items)
        {
            var result = new List<IntPtr>();
            foreach (ToolbarItem item in items)
            {
                result.Add(((INativeObject)item).NativePointer);
            }
            return result.ToArray();
        }

        [Fact]
        public void ASyncPassFollowsTheNativeOrderAndTrimsWhatWasNotReached()
        {
            var items = new ObservableCollection<ToolbarItem> { Item(1), Item(2), Item(3) };
            ToolbarItem second = items[1];
            bool created;

            // An empty floating-panel list means only the given collection is changed.
            using (var updater = new MenuUpdater(new List<ToolbarPanel>()))
            {
                // Pointer 2 already exists, so Add returns that same object and moves it to the
                // cursor at the front, with created false.
                Assert.Same(second, updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(2), out created));
                Assert.False(created);
                // No entry has pointer 4, so a new MaxToolbarItem is made and placed after 2. The
                // unplaced 1 and 3 stay behind the cursor, giving 2,4,1,3.
                ToolbarItem added = updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(4), out created);
                Assert.True(created);
                Assert.IsType<MaxToolbarItem>(added);
                Assert.Equal(new[] { new IntPtr(2), new IntPtr(4), new IntPtr(1), new IntPtr(3) }, Pointers(items));
            }

            // Ending the pass removes everything past the cursor, which here is 1 and 3.
            Assert.Equal(new[] { new IntPtr(2), new IntPtr(4) }, Pointers(items));
        }

        [Fact]
        public void RemovingKeepsTheCursorOnThePlacedEntries()
        {
            var items = new ObservableCollection<ToolbarItem> { Item(1), Item(2), Item(3) };

            using (var updater = new MenuUpdater(new List<ToolbarPanel>()))
            {
                // After these two calls, 1 and 2 sit at indexes 0 and 1, with the cursor after
                // them.
                updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(1));
                updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(2));
                // Removing a placed entry moves the cursor back, so the next entry lands after 2.
                updater.RemoveAt(items, 0);
                // A value that is not in the list changes neither the list nor the cursor.
                updater.Remove(items, "not in the list");
                // Removing 1 left 2,3 with the cursor at index 1, so 5 goes in at index 1 to give
                // 2,5,3. Disposing then trims 3.
                updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(5));
            }

            Assert.Equal(new[] { new IntPtr(2), new IntPtr(5) }, Pointers(items));
        }

        [Fact]
        public void RemovingTheEntryAtTheCursorKeepsThePlacedEntries()
        {
            var items = new ObservableCollection<ToolbarItem> { Item(1), Item(2), Item(3) };

            using (var updater = new MenuUpdater(new List<ToolbarPanel>()))
            {
                // Placing 3 and then 1 gives 3,1,2 with the cursor at index 2, so 2 is the only
                // unplaced entry.
                updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(3));
                updater.Add<ToolbarItem, MaxToolbarItem>(items, new IntPtr(1));
                // The trailing entry (2) was not placed this pass: removing it leaves 3 and 1.
                updater.RemoveAt(items, items.Count - 1);
            }

            // Removing the entry past the cursor does not move the cursor back, so both placed
            // entries survive the end of the pass.
            Assert.Equal(new[] { new IntPtr(3), new IntPtr(1) }, Pointers(items));
        }

        [Fact]
        public void ChangesReachEveryFloatingPanelWithTheSamePointer()
        {
            // This is the source panel whose items are copied, matched to floating panels by
            // pointer 10.
            var panel = new MaxToolbarPanel { NativePointer = new IntPtr(10) };
            panel.Items.Add(Item(1));
            panel.Items.Add(Item(2));
            // The two floating panels share pointer 10: one starts with item 2 only, the other
            // starts empty. Panel 11 must be left alone.
            var floating = new MaxToolbarPanel { NativePointer = new IntPtr(10) };
            floating.Items.Add(Item(2));
            var secondFloating = new MaxToolbarPanel { NativePointer = new IntPtr(10) };
            var other = new MaxToolbarPanel { NativePointer = new IntPtr(11) };
            other.Items.Add(Item(7));

            using (var updater = new MenuUpdater(new List<ToolbarPanel> { floating, secondFloating, other }))
            {
                // Copies the source's item order into each listed panel whose native pointer
                // equals the source's.
                updater.PropagateChangesToFloatingPanels(panel);
            }

            Assert.Equal(new[] { new IntPtr(1), new IntPtr(2) }, Pointers(floating.Items));
            Assert.Equal(new[] { new IntPtr(1), new IntPtr(2) }, Pointers(secondFloating.Items));
            // Floating panels get item objects of their own, not the source panel's instances.
            Assert.NotSame(panel.Items[0], floating.Items[0]);
            // A panel with a different pointer keeps its own items unchanged.
            Assert.Equal(new[] { new IntPtr(7) }, Pointers(other.Items));
        }
    }
}
