// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Windows;
using WPFCustomControls.Customization.ViewModel;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Carries the item newly selected in a ribbon preview.
    /// </summary>
    public class RibbonItemSelectionChangedEventArgs : EventArgs
    {
        public RibbonItemSelectionChangedEventArgs(RibbonItem newSelectedItem)
        {
            NewSelectedItem = newSelectedItem;
        }

        public RibbonItem NewSelectedItem { get; private set; }
    }

    /// <summary>
    /// Tree of the ribbon being customized; it shows its DataContext.
    /// </summary>
    public class RibbonTreeViewPanel : UserControl
    {
    }

    /// <summary>
    /// Preview of a ribbon panel source. Selecting an item raises SelectedItemChanged unless
    /// BlockNotifications is set.
    /// </summary>
    public class RibbonPreviewView : UserControl
    {
        private RibbonItem mSelectedItem;

        public event EventHandler<RibbonItemSelectionChangedEventArgs> SelectedItemChanged;

        /// <summary>The panel source shown, null for none.</summary>
        public RibbonPanelSource PanelSourceToPreview { get; set; }

        /// <summary>While true, a change of SelectedItem raises no SelectedItemChanged.</summary>
        public bool BlockNotifications { get; set; }

        public RibbonItem SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                if (mSelectedItem == value)
                    return;
                mSelectedItem = value;
                if (BlockNotifications)
                    return;
                EventHandler<RibbonItemSelectionChangedEventArgs> handler = SelectedItemChanged;
                if (handler != null)
                    handler(this, new RibbonItemSelectionChangedEventArgs(value));
            }
        }
    }

    /// <summary>
    /// Shows the properties of the node being customized.
    /// </summary>
    public class RibbonCustomizationPropertiesView : UserControl
    {
        /// <summary>The node whose properties are shown, null for none.</summary>
        public ViewModelNode CurrentNode { get; set; }
    }
}

namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// A node of the customization tree, standing for one object of the ribbon (the ribbon, a
    /// tab or a panel).
    /// </summary>
    public class ViewModelNode
    {
        private readonly List<ViewModelNode> mChildren = new List<ViewModelNode>();

        internal ViewModelNode(object sourceItem, ViewModelNode parent)
        {
            SourceItem = sourceItem;
            Parent = parent;
            if (parent != null)
                parent.mChildren.Add(this);
        }

        /// <summary>The ribbon object this node stands for.</summary>
        public object SourceItem { get; private set; }

        /// <summary>The node containing this one, null for the root.</summary>
        public ViewModelNode Parent { get; internal set; }

        internal List<ViewModelNode> Children
        {
            get { return mChildren; }
        }

        /// <summary>True when this node is the first child of its parent; false for the root.</summary>
        public bool IsFirstChild()
        {
            return Parent != null && Parent.mChildren.Count > 0 && Parent.mChildren[0] == this;
        }
    }

    /// <summary>
    /// Customization model of a ribbon: a tree of nodes (ribbon, tabs, panels), the selected
    /// node and the panel it lies in. Removing an item changes the ribbon and makes the model
    /// dirty.
    /// </summary>
    public class RibbonViewModel
    {
        private readonly ViewModelNode mRoot;

        public RibbonViewModel(RibbonControl ribbon)
        {
            if (ribbon == null)
                throw new ArgumentNullException("ribbon");

            RibbonControl = ribbon;
            mRoot = new ViewModelNode(ribbon, null);
            foreach (RibbonTab tab in ribbon.Tabs)
            {
                ViewModelNode tabNode = new ViewModelNode(tab, mRoot);
                foreach (RibbonPanel panel in tab.Panels)
                    new ViewModelNode(panel, tabNode);
            }
        }

        public event EventHandler<EventArgs> SelectedNodeChanged;

        public event EventHandler<EventArgs> SelectedPanelChanged;

        /// <summary>The ribbon this model was built from.</summary>
        public RibbonControl RibbonControl { get; private set; }

        /// <summary>True once the ribbon has been changed through this model.</summary>
        public bool IsDirty { get; set; }

        /// <summary>The selected node, null for none.</summary>
        public ViewModelNode SelectedNode { get; private set; }

        /// <summary>
        /// The panel (a RibbonPanel or a RibbonPanelSource) holding the selected node, null when
        /// the selection is outside any panel.
        /// </summary>
        public object SelectedPanel { get; private set; }

        /// <summary>
        /// Selects the node of the given item; an item that is not in the model clears the
        /// selection.
        /// </summary>
        public void SetSelection(RibbonItem item)
        {
            Select(item == null ? null : FindNode(mRoot, item));
        }

        /// <summary>
        /// Selects the sibling after the selected node, or its parent when it is the last one.
        /// </summary>
        public void SelectNextNode()
        {
            ViewModelNode node = SelectedNode;
            if (node == null || node.Parent == null)
                return;
            List<ViewModelNode> siblings = node.Parent.Children;
            int index = siblings.IndexOf(node);
            Select(index + 1 < siblings.Count ? siblings[index + 1] : node.Parent);
        }

        /// <summary>
        /// Selects the sibling before the selected node, or its parent when it is the first one.
        /// </summary>
        public void SelectPreviousNode()
        {
            ViewModelNode node = SelectedNode;
            if (node == null || node.Parent == null)
                return;
            List<ViewModelNode> siblings = node.Parent.Children;
            int index = siblings.IndexOf(node);
            Select(index > 0 ? siblings[index - 1] : node.Parent);
        }

        /// <summary>
        /// Removes the node and its ribbon object (a tab from the ribbon, a panel from its tab).
        /// The root is never removed.
        /// </summary>
        public void RemoveItem(ViewModelNode node)
        {
            if (node == null || node.Parent == null)
                return;

            ViewModelNode parent = node.Parent;
            RibbonControl ribbon = parent.SourceItem as RibbonControl;
            RibbonTab tab = parent.SourceItem as RibbonTab;
            if (ribbon != null && node.SourceItem is RibbonTab)
                ribbon.Tabs.Remove((RibbonTab)node.SourceItem);
            else if (tab != null && node.SourceItem is RibbonPanel)
                tab.Panels.Remove((RibbonPanel)node.SourceItem);

            bool selectionRemoved = IsInSubtree(SelectedNode, node);
            parent.Children.Remove(node);
            node.Parent = null;
            IsDirty = true;

            if (selectionRemoved)
                Select(parent);
        }

        private void Select(ViewModelNode node)
        {
            if (node == SelectedNode)
                return;

            SelectedNode = node;
            RaiseEvent(SelectedNodeChanged);

            object panel = FindPanel(node);
            if (panel != SelectedPanel)
            {
                SelectedPanel = panel;
                RaiseEvent(SelectedPanelChanged);
            }
        }

        private void RaiseEvent(EventHandler<EventArgs> handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static object FindPanel(ViewModelNode node)
        {
            for (ViewModelNode current = node; current != null; current = current.Parent)
            {
                if (current.SourceItem is RibbonPanel || current.SourceItem is RibbonPanelSource)
                    return current.SourceItem;
            }
            return null;
        }

        private static ViewModelNode FindNode(ViewModelNode node, object sourceItem)
        {
            if (node.SourceItem == sourceItem)
                return node;
            foreach (ViewModelNode child in node.Children)
            {
                ViewModelNode found = FindNode(child, sourceItem);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static bool IsInSubtree(ViewModelNode node, ViewModelNode subtreeRoot)
        {
            for (ViewModelNode current = node; current != null; current = current.Parent)
            {
                if (current == subtreeRoot)
                    return true;
            }
            return false;
        }
    }
}
