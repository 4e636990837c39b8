// Replacement of the tree-list library, written from this project's calls.
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>
    /// A row of a tree list. Its values are kept by column field name.
    /// </summary>
    public class TreeListNode
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        private bool mExpanded;

        internal TreeListNode(TreeList treeList, TreeListNode parentNode)
        {
            TreeList = treeList;
            ParentNode = parentNode;
            Children = new List<TreeListNode>();
        }

        public TreeList TreeList { get; private set; }

        public TreeListNode ParentNode { get; private set; }

        internal List<TreeListNode> Children { get; private set; }

        internal int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                if (mExpanded != value)
                {
                    mExpanded = value;
                    TreeList.RefreshView();
                }
            }
        }

        /// <summary>
        /// The value in a column, given as the column, its field name or its position in
        /// Columns. A column that holds no value for this node gives null.
        /// </summary>
        public object this[object columnId]
        {
            get
            {
                string fieldName = FieldNameOf(columnId);
                object value;
                if (fieldName != null && mValues.TryGetValue(fieldName, out value))
                {
                    return value;
                }

                return null;
            }
            set
            {
                string fieldName = FieldNameOf(columnId);
                if (fieldName == null)
                {
                    throw new System.ArgumentException("No such column: " + columnId);
                }

                mValues[fieldName] = value;
                TreeList.RefreshView();
            }
        }

        private string FieldNameOf(object columnId)
        {
            var column = columnId as TreeListColumn;
            if (column != null)
            {
                return column.FieldName;
            }

            var fieldName = columnId as string;
            if (fieldName != null)
            {
                return fieldName;
            }

            if (columnId is int)
            {
                int index = (int)columnId;
                List<TreeListColumn> columns = TreeList.Columns.ToList();
                if (index >= 0 && index < columns.Count)
                {
                    return columns[index].FieldName;
                }
            }

            return null;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    /// <summary>
    /// Work done on each node by TreeListNodesIterator.DoOperation.
    /// </summary>
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);

        /// <summary>
        /// Asked before each node; returning false ends the walk before that node.
        /// </summary>
        public virtual bool CanContinueIteration(TreeListNode node)
        {
            return true;
        }
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList mTreeList;

        internal TreeListNodesIterator(TreeList treeList)
        {
            mTreeList = treeList;
        }

        /// <summary>
        /// Runs the operation on every node, collapsed or not, parents before their children,
        /// while the operation allows it.
        /// </summary>
        public void DoOperation(TreeListOperation operation)
        {
            foreach (TreeListNode node in mTreeList.AllNodes())
            {
                if (!operation.CanContinueIteration(node))
                {
                    return;
                }

                operation.Execute(node);
            }
        }
    }
}
