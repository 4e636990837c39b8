// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ExplorerFramework;

namespace MaxCustomControls
{
    /// <summary>
    /// The host's tree list: adds selection by node list and revealing nodes.
    /// </summary>
    public class MaxTreeList : TreeList
    {
        public bool EditingEnabled { get; set; }

        /// <summary>
        /// Makes the selection exactly these nodes.
        /// </summary>
        public void SetSelection(IEnumerable<TreeListNode> nodes)
        {
            SelectNodes(nodes);
        }

        /// <summary>
        /// Expands every ancestor of each node, so all of them are shown.
        /// </summary>
        public void RevealNodes(IEnumerable<TreeListNode> nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    parent.Expanded = true;
                }
            }
        }
    }

    /// <summary>
    /// A multi-selection tree list showing the nodes of a data facade: one column per facade
    /// property (key and parent fields left out) and one row per traversal node that the facade's
    /// filter model lets through, under the row of its nearest listed ancestor. Setting
    /// DataFacade rebuilds the list, and a change of the facade's filter its rows, between
    /// ListResetting and ListReset. An edit posted in a cell is written to the node through the
    /// column's property. UserSelectionChanged follows every selection change except those made
    /// by a rebuild.
    /// </summary>
    public class ExplorerTreeList : MaxTreeList, Explorer
    {
        private readonly Dictionary<TraversalNode, TreeListNode> mRows = new Dictionary<TraversalNode, TreeListNode>();
        private DataFacade mDataFacade;
        private bool mResetting;

        public ExplorerTreeList()
        {
            OptionsSelection.MultiSelect = true;
        }

        public event EventHandler UserSelectionChanged;

        public event EventHandler ListResetting;

        public event EventHandler ListReset;

        public bool ShowHierarchy { get; set; }

        public bool AutoExpand { get; set; }

        public DataFacade DataFacade
        {
            get { return mDataFacade; }
            set
            {
                if (mDataFacade != null)
                {
                    mDataFacade.FilterChanged -= HandleFilterChanged;
                }

                mDataFacade = value;
                if (mDataFacade != null)
                {
                    mDataFacade.FilterChanged += HandleFilterChanged;
                }

                ResetList(true);
            }
        }

        public List<TraversalNode> GetSelectedNodes()
        {
            return Selection.Select(NodeOf).ToList();
        }

        /// <summary>
        /// Selects the rows of these traversal nodes.
        /// </summary>
        public void SetSelectedNodes(List<TraversalNode> nodes)
        {
            SelectNodes(nodes.Where(mRows.ContainsKey).Select(n => mRows[n]));
        }

        public void ClearSelection()
        {
            SelectNodes(new TreeListNode[0]);
        }

        public void InvertSelection()
        {
            SelectNodes(NodesInOrder().Where(n => !Selection.Contains(n)));
        }

        protected override void OnCellValueChanged(TreeListNode row, TreeListColumn column)
        {
            base.OnCellValueChanged(row, column);
            PropertyDescriptor property = mDataFacade.GetItemProperties().Find(column.FieldName, false);
            property.SetValue(NodeOf(row), row[column]);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!mResetting)
            {
                Raise(UserSelectionChanged);
            }
        }

        private List<TreeListNode> NodesInOrder()
        {
            var all = new List<TreeListNode>();
            NodesIterator.DoOperation(new CollectOperation(all));
            return all;
        }

        private TraversalNode NodeOf(TreeListNode row)
        {
            return mRows.First(pair => pair.Value == row).Key;
        }

        private void HandleFilterChanged(object sender, EventArgs e)
        {
            ResetList(false);
        }

        /// <summary>
        /// Lists the facade's rows again, and its columns too when withColumns is set.
        /// </summary>
        private void ResetList(bool withColumns)
        {
            Raise(ListResetting);
            mResetting = true;
            BeginUpdate();
            try
            {
                ClearNodes();
                mRows.Clear();
                if (withColumns)
                {
                    Columns.Clear();
                }

                if (mDataFacade != null)
                {
                    List<PropertyDescriptor> properties = mDataFacade.GetItemProperties()
                        .OfType<PropertyDescriptor>()
                        .Where(p => p.Name != mDataFacade.KeyFieldName && p.Name != mDataFacade.ParentFieldName)
                        .ToList();
                    if (withColumns)
                    {
                        foreach (PropertyDescriptor property in properties)
                        {
                            var column = Columns.AddField(property.Name);
                            column.Caption = property.DisplayName;
                            column.ReadOnly = property.IsReadOnly;
                        }
                    }

                    FilterModel filter = mDataFacade.FilterModel;
                    foreach (TraversalNode node in mDataFacade.FindAll(n => filter == null || !filter.Filter(n)))
                    {
                        TraversalNode parent = node.Parent;
                        while (parent != null && !mRows.ContainsKey(parent))
                        {
                            parent = parent.Parent;
                        }

                        mRows[node] = AppendNode(properties.Select(p => p.GetValue(node)).ToArray(), parent == null ? null : mRows[parent]);
                    }
                }
            }
            finally
            {
                EndUpdate();
                mResetting = false;
            }

            Raise(ListReset);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private class CollectOperation : DevExpress.XtraTreeList.Nodes.Operations.TreeListOperation
        {
            private readonly List<TreeListNode> mNodes;

            public CollectOperation(List<TreeListNode> nodes)
            {
                mNodes = nodes;
            }

            public override void Execute(TreeListNode node)
            {
                mNodes.Add(node);
            }
        }
    }
}

namespace MaxCustomControls.SceneExplorerControls
{
    /// <summary>
    /// The scene explorer's tree list, with the scene's selection and display options.
    /// </summary>
    public class SceneExplorerTreeList : ExplorerTreeList
    {
        public bool SelectChildren { get; set; }

        public bool SelectInfluences { get; set; }

        public bool SelectDependants { get; set; }

        public bool DisplayDependants { get; set; }

        public bool DisplayInfluences { get; set; }
    }
}
