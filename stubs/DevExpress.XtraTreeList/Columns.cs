// Replacement of the tree-list library, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public TreeListOptionsColumn()
        {
            ShowInCustomizationForm = true;
        }

        public bool ShowInCustomizationForm { get; set; }
    }

    /// <summary>
    /// A column shows the node values stored under its FieldName. It is visible while its
    /// VisibleIndex is 0 or more; the tree list raises ColumnChanged whenever a property of it
    /// changes, including a VisibleIndex shifted by another column.
    /// </summary>
    public class TreeListColumn
    {
        private string mFieldName = string.Empty;
        private string mCaption = string.Empty;
        private int mWidth = 100;
        private bool mReadOnly;
        private int mDetachedVisibleIndex = -1;

        public TreeListColumn()
        {
            OptionsColumn = new TreeListOptionsColumn();
        }

        /// <summary>
        /// The tree list that holds this column, null while it is in none.
        /// </summary>
        public TreeList TreeList { get; internal set; }

        public TreeListOptionsColumn OptionsColumn { get; private set; }

        public string FieldName
        {
            get { return mFieldName; }
            set
            {
                value = value ?? string.Empty;
                if (mFieldName != value)
                {
                    mFieldName = value;
                    Changed();
                }
            }
        }

        public string Caption
        {
            get { return mCaption; }
            set
            {
                value = value ?? string.Empty;
                if (mCaption != value)
                {
                    mCaption = value;
                    Changed();
                }
            }
        }

        /// <summary>
        /// The caption shown in the header: Caption, or FieldName while Caption is empty.
        /// </summary>
        public string GetCaption()
        {
            return string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        }

        public int Width
        {
            get { return mWidth; }
            set
            {
                value = Math.Max(value, 0);
                if (mWidth != value)
                {
                    mWidth = value;
                    Changed();
                }
            }
        }

        /// <summary>
        /// The width the column takes on screen: its Width while visible, 0 while hidden.
        /// </summary>
        public int VisibleWidth
        {
            get { return Visible ? Width : 0; }
        }

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                if (mReadOnly != value)
                {
                    mReadOnly = value;
                    Changed();
                }
            }
        }

        /// <summary>
        /// Position among the visible columns, -1 while hidden. Setting 0 or more shows the column
        /// at that position (at the end if past it); setting a negative value hides it.
        /// </summary>
        public int VisibleIndex
        {
            get
            {
                if (TreeList == null)
                {
                    return mDetachedVisibleIndex;
                }

                return TreeList.Columns.VisibleOrder.IndexOf(this);
            }
            set
            {
                if (TreeList == null)
                {
                    mDetachedVisibleIndex = value < 0 ? -1 : value;
                    return;
                }

                TreeList.Columns.MoveVisible(this, value);
            }
        }

        /// <summary>
        /// Showing a hidden column puts it after the visible ones.
        /// </summary>
        public bool Visible
        {
            get { return VisibleIndex >= 0; }
            set
            {
                if (value == Visible)
                {
                    return;
                }

                if (value)
                {
                    VisibleIndex = TreeList == null ? 0 : TreeList.Columns.VisibleOrder.Count;
                }
                else
                {
                    VisibleIndex = -1;
                }
            }
        }

        public override string ToString()
        {
            return GetCaption();
        }

        private void Changed()
        {
            if (TreeList != null)
            {
                TreeList.RaiseColumnChanged(this);
            }
        }
    }

    /// <summary>
    /// The columns of a tree list. CollectionChanged reports Add for one column and Refresh when
    /// all are cleared.
    /// </summary>
    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly TreeList mTreeList;
        private readonly List<TreeListColumn> mColumns = new List<TreeListColumn>();
        private readonly List<TreeListColumn> mVisibleOrder = new List<TreeListColumn>();

        internal TreeListColumnCollection(TreeList treeList)
        {
            mTreeList = treeList;
        }

        public event CollectionChangeEventHandler CollectionChanged;

        internal List<TreeListColumn> VisibleOrder
        {
            get { return mVisibleOrder; }
        }

        /// <summary>
        /// The first column with this field name, or null.
        /// </summary>
        public TreeListColumn ColumnByFieldName(string fieldName)
        {
            return mColumns.FirstOrDefault(c => c.FieldName == fieldName);
        }

        /// <summary>
        /// Adds a visible column, placed after the visible ones, for the given field name.
        /// </summary>
        public TreeListColumn AddField(string fieldName)
        {
            var column = new TreeListColumn { FieldName = fieldName };
            column.TreeList = mTreeList;
            mColumns.Add(column);
            mVisibleOrder.Add(column);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, column));
            mTreeList.RefreshView();
            return column;
        }

        public void Clear()
        {
            foreach (TreeListColumn column in mColumns)
            {
                bool wasVisible = mVisibleOrder.Contains(column);
                column.TreeList = null;
                column.VisibleIndex = wasVisible ? 0 : -1;
                mTreeList.OnColumnRemoved(column);
            }

            mColumns.Clear();
            mVisibleOrder.Clear();
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
        }

        public IEnumerator<TreeListColumn> GetEnumerator()
        {
            return mColumns.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Moves the column to the given visible position (hides it when negative) and reports
        /// every column whose VisibleIndex changed.
        /// </summary>
        internal void MoveVisible(TreeListColumn column, int visibleIndex)
        {
            Dictionary<TreeListColumn, int> before = mColumns.ToDictionary(c => c, c => mVisibleOrder.IndexOf(c));
            mVisibleOrder.Remove(column);
            if (visibleIndex >= 0)
            {
                mVisibleOrder.Insert(Math.Min(visibleIndex, mVisibleOrder.Count), column);
            }

            foreach (TreeListColumn c in mColumns)
            {
                if (before[c] != mVisibleOrder.IndexOf(c))
                {
                    mTreeList.RaiseColumnChanged(c);
                }
            }
        }

        protected virtual void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
