// Replacement of the tree-list library, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// What the tree list is busy with. Updating lasts from the outermost BeginUpdate to its
    /// matching EndUpdate.
    /// </summary>
    public enum TreeListState
    {
        Regular,
        Updating,
        Loading
    }

    public class ColumnChangedEventArgs : EventArgs
    {
        public ColumnChangedEventArgs(TreeListColumn column)
        {
            Column = column;
        }

        public TreeListColumn Column { get; private set; }
    }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class TreeListOptionsMenu
    {
        public TreeListOptionsMenu()
        {
            EnableColumnMenu = true;
        }

        public bool EnableColumnMenu { get; set; }
    }

    /// <summary>
    /// The selected nodes, in the order they were selected.
    /// </summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> mNodes = new List<TreeListNode>();

        internal TreeListMultiSelection()
        {
        }

        public int Count
        {
            get { return mNodes.Count; }
        }

        internal bool Includes(TreeListNode node)
        {
            return mNodes.Contains(node);
        }

        /// <summary>
        /// Replaces the selection; returns false when it is already exactly these nodes.
        /// </summary>
        internal bool Replace(IList<TreeListNode> nodes)
        {
            if (nodes.Count == mNodes.Count && nodes.All(mNodes.Contains))
            {
                return false;
            }

            mNodes.Clear();
            mNodes.AddRange(nodes);
            return true;
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return mNodes.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A Windows Forms tree list: rows are nodes holding one value per column field name,
    /// columns can be shown, hidden and reordered, and nodes can be selected, expanded and edited
    /// in place.
    /// </summary>
    public class TreeList : Control
    {
        private const int Indent = 16;

        private readonly List<TreeListNode> mRootNodes = new List<TreeListNode>();
        private int mUpdateCount;
        private TreeListState mReportedState = TreeListState.Regular;
        private TreeListNode mFocusedNode;
        private TreeListColumn mFocusedColumn;
        private TextBox mEditor;
        private TreeListNode mEditedNode;
        private TreeListColumn mEditedColumn;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection();
            OptionsSelection = new TreeListOptionsSelection();
            OptionsMenu = new TreeListOptionsMenu();
            NodesIterator = new TreeListNodesIterator(this);
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
        }

        public TreeListColumnCollection Columns { get; private set; }

        /// <summary>
        /// The visible columns, in VisibleIndex order.
        /// </summary>
        public IList<TreeListColumn> VisibleColumns
        {
            get { return new ReadOnlyCollection<TreeListColumn>(Columns.VisibleOrder.ToList()); }
        }

        public TreeListMultiSelection Selection { get; private set; }

        public TreeListOptionsSelection OptionsSelection { get; private set; }

        public TreeListOptionsMenu OptionsMenu { get; private set; }

        public TreeListNodesIterator NodesIterator { get; private set; }

        public TreeListNode FocusedNode
        {
            get { return mFocusedNode; }
            set
            {
                if (value != null && value.TreeList != this)
                {
                    throw new ArgumentException("The node does not belong to this tree list.");
                }

                mFocusedNode = value;
                RefreshView();
            }
        }

        public TreeListColumn FocusedColumn
        {
            get { return mFocusedColumn; }
            set
            {
                if (value != null && value.TreeList != this)
                {
                    throw new ArgumentException("The column does not belong to this tree list.");
                }

                mFocusedColumn = value;
                RefreshView();
            }
        }

        /// <summary>
        /// State is only ever Updating or Regular in this stub: Updating while BeginUpdate calls
        /// outnumber EndUpdate calls, Regular otherwise. Loading is never reported, and an open
        /// editor does not change the state. The library's TreeList reports Editing while an
        /// in-place editor is shown.
        /// </summary>
        public TreeListState State
        {
            get { return mUpdateCount > 0 ? TreeListState.Updating : TreeListState.Regular; }
        }

        public event EventHandler SelectionChanged;

        public event EventHandler StateChanged;

        public event EventHandler ShownEditor;

        public event EventHandler HiddenEditor;

        public event EventHandler<ColumnChangedEventArgs> ColumnChanged;

        public void BeginUpdate()
        {
            ++mUpdateCount;
            ReportState();
        }

        public void EndUpdate()
        {
            if (mUpdateCount > 0)
            {
                --mUpdateCount;
            }

            ReportState();
            RefreshView();
        }

        /// <summary>
        /// Adds a node under parentNode (a root node when null). The values are taken in the
        /// order of Columns.
        /// </summary>
        public TreeListNode AppendNode(object[] nodeData, TreeListNode parentNode)
        {
            if (parentNode != null && parentNode.TreeList != this)
            {
                throw new ArgumentException("The parent node does not belong to this tree list.");
            }

            var node = new TreeListNode(this, parentNode);
            if (nodeData != null)
            {
                var columns = Columns.ToList();
                for (int i = 0; i < nodeData.Length && i < columns.Count; ++i)
                {
                    node[columns[i]] = nodeData[i];
                }
            }

            if (parentNode == null)
            {
                mRootNodes.Add(node);
            }
            else
            {
                parentNode.Children.Add(node);
            }

            RefreshView();
            return node;
        }

        /// <summary>
        /// Removes every node; the selection and the focused node go with them.
        /// </summary>
        public void ClearNodes()
        {
            DestroyEditor(false);
            mRootNodes.Clear();
            mFocusedNode = null;
            SelectNodes(new TreeListNode[0]);
            RefreshView();
        }

        public void SelectAll()
        {
            SelectNodes(AllNodes());
        }

        public void CollapseAll()
        {
            foreach (TreeListNode node in AllNodes())
            {
                node.Expanded = false;
            }
        }

        public void ExpandAll()
        {
            foreach (TreeListNode node in AllNodes())
            {
                node.Expanded = true;
            }
        }

        /// <summary>
        /// Opens a text editor on the focused cell. Nothing happens without a focused node and a
        /// visible, writable focused column, or when an editor is already open.
        /// </summary>
        public void ShowEditor()
        {
            if (mEditor != null || FocusedNode == null || FocusedColumn == null
                || !FocusedColumn.Visible || FocusedColumn.ReadOnly)
            {
                return;
            }

            mEditedNode = FocusedNode;
            mEditedColumn = FocusedColumn;
            object value = mEditedNode[mEditedColumn];
            // The editor is always a plain TextBox in this stub, and posting it stores its Text as
            // a string, whatever type the cell held before. The library's TreeList opens the
            // editor of the column's repository item (ColumnEdit) and posts a value of that
            // editor's type.
            mEditor = new TextBox
            {
                Text = value == null ? string.Empty : value.ToString(),
                Bounds = GetCellBounds(mEditedNode, mEditedColumn)
            };
            mEditor.KeyDown += HandleEditorKeyDown;
            Controls.Add(mEditor);
            mEditor.Focus();
            var handler = ShownEditor;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes the open editor and stores its text in the edited cell.
        /// </summary>
        public void CloseEditor()
        {
            DestroyEditor(true);
        }

        /// <summary>
        /// Makes the selection exactly the given nodes of this tree list (only the first one when
        /// multi-selection is off) and raises SelectionChanged if that changed it.
        /// </summary>
        protected void SelectNodes(IEnumerable<TreeListNode> nodes)
        {
            List<TreeListNode> wanted = nodes.Where(n => n != null && n.TreeList == this).Distinct().ToList();
            if (!OptionsSelection.MultiSelect && wanted.Count > 1)
            {
                wanted.RemoveRange(1, wanted.Count - 1);
            }

            if (Selection.Replace(wanted))
            {
                OnSelectionChanged(EventArgs.Empty);
                RefreshView();
            }
        }

        /// <summary>
        /// Called when an edit is posted to a cell.
        /// </summary>
        protected virtual void OnCellValueChanged(TreeListNode node, TreeListColumn column)
        {
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Every node, parents before their children.
        /// </summary>
        internal List<TreeListNode> AllNodes()
        {
            var result = new List<TreeListNode>();
            AddSubtree(mRootNodes, result);
            return result;
        }

        internal void RaiseColumnChanged(TreeListColumn column)
        {
            var handler = ColumnChanged;
            if (handler != null)
            {
                handler(this, new ColumnChangedEventArgs(column));
            }

            RefreshView();
        }

        internal void OnColumnRemoved(TreeListColumn column)
        {
            if (mEditedColumn == column)
            {
                DestroyEditor(false);
            }

            if (mFocusedColumn == column)
            {
                mFocusedColumn = null;
            }

            RefreshView();
        }

        internal void RefreshView()
        {
            if (mUpdateCount == 0)
            {
                Invalidate();
            }
        }

        private static void AddSubtree(IEnumerable<TreeListNode> nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode node in nodes)
            {
                result.Add(node);
                AddSubtree(node.Children, result);
            }
        }

        private void ReportState()
        {
            if (State != mReportedState)
            {
                mReportedState = State;
                var handler = StateChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private void DestroyEditor(bool post)
        {
            if (mEditor == null)
            {
                return;
            }

            TextBox editor = mEditor;
            mEditor = null;
            if (post)
            {
                object old = mEditedNode[mEditedColumn];
                string oldText = old == null ? string.Empty : old.ToString();
                if (editor.Text != oldText)
                {
                    mEditedNode[mEditedColumn] = editor.Text;
                    // OnCellValueChanged has an empty body here and no CellValueChanged event
                    // exists, so nothing outside a subclass learns of the posted edit. The
                    // library's TreeList raises CellValueChanged after an edit is posted.
                    OnCellValueChanged(mEditedNode, mEditedColumn);
                }
            }

            editor.KeyDown -= HandleEditorKeyDown;
            Controls.Remove(editor);
            editor.Dispose();
            mEditedNode = null;
            mEditedColumn = null;
            RefreshView();
            var handler = HiddenEditor;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void HandleEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                DestroyEditor(true);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                DestroyEditor(false);
                e.Handled = true;
            }
        }

        #region Drawing and mouse

        private int RowHeight
        {
            get { return Font.Height + 4; }
        }

        /// <summary>
        /// The rows on screen: root nodes and the children of expanded nodes.
        /// </summary>
        private List<TreeListNode> ShownRows()
        {
            var result = new List<TreeListNode>();
            AddShownRows(mRootNodes, result);
            return result;
        }

        private static void AddShownRows(IEnumerable<TreeListNode> nodes, List<TreeListNode> result)
        {
            foreach (TreeListNode node in nodes)
            {
                result.Add(node);
                if (node.Expanded)
                {
                    AddShownRows(node.Children, result);
                }
            }
        }

        private Rectangle GetCellBounds(TreeListNode node, TreeListColumn column)
        {
            int row = ShownRows().IndexOf(node);
            int x = 0;
            foreach (TreeListColumn c in Columns.VisibleOrder)
            {
                if (c == column)
                {
                    break;
                }

                x += c.Width;
            }

            return new Rectangle(x, RowHeight * (row + 1), column.Width, RowHeight);
        }

        /// <summary>
        /// Painting has no scrolling in this stub: rows below and columns right of the control's
        /// edges are cut off, and nothing can reach them. The library's TreeList shows scroll bars
        /// for them.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int rowHeight = RowHeight;
            List<TreeListColumn> columns = Columns.VisibleOrder.ToList();

            int x = 0;
            foreach (TreeListColumn column in columns)
            {
                var header = new Rectangle(x, 0, column.Width, rowHeight);
                g.FillRectangle(SystemBrushes.Control, header);
                g.DrawRectangle(SystemPens.ControlDark, header);
                TextRenderer.DrawText(g, column.GetCaption(), Font, header, SystemColors.ControlText, TextFormatFlags.VerticalCenter);
                x += column.Width;
            }

            int y = rowHeight;
            foreach (TreeListNode node in ShownRows())
            {
                bool selected = Selection.Includes(node);
                if (selected)
                {
                    g.FillRectangle(SystemBrushes.Highlight, 0, y, Math.Max(x, 1), rowHeight);
                }

                Color textColor = selected ? SystemColors.HighlightText : SystemColors.WindowText;
                x = 0;
                for (int i = 0; i < columns.Count; ++i)
                {
                    int indent = i == 0 ? node.Level * Indent + Indent : 0;
                    if (i == 0 && node.Children.Count > 0)
                    {
                        TextRenderer.DrawText(g, node.Expanded ? "-" : "+", Font,
                            new Rectangle(node.Level * Indent, y, Indent, rowHeight), textColor, TextFormatFlags.HorizontalCenter);
                    }

                    object value = node[columns[i]];
                    var cell = new Rectangle(x + indent, y, Math.Max(columns[i].Width - indent, 0), rowHeight);
                    TextRenderer.DrawText(g, value == null ? string.Empty : value.ToString(), Font, cell, textColor, TextFormatFlags.VerticalCenter);
                    x += columns[i].Width;
                }

                if (node == FocusedNode)
                {
                    ControlPaint.DrawFocusRectangle(g, new Rectangle(0, y, Math.Max(x, 1), rowHeight));
                }

                y += rowHeight;
            }
        }

        /// <summary>
        /// A left click on the +/- box expands or collapses the row; elsewhere it focuses the row
        /// and selects it (Ctrl adds or removes it from a multi-selection).
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only left clicks act in this stub, and no key handling is overridden, so arrow keys
            // do not move the focused node as they do in the library's TreeList.
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            int row = e.Y / RowHeight - 1;
            List<TreeListNode> rows = ShownRows();
            if (row < 0 || row >= rows.Count)
            {
                return;
            }

            TreeListNode node = rows[row];
            if (node.Children.Count > 0 && e.X >= node.Level * Indent && e.X < (node.Level + 1) * Indent)
            {
                node.Expanded = !node.Expanded;
                return;
            }

            CloseEditor();
            FocusedNode = node;
            int x = 0;
            foreach (TreeListColumn column in Columns.VisibleOrder)
            {
                if (e.X >= x && e.X < x + column.Width)
                {
                    FocusedColumn = column;
                    break;
                }

                x += column.Width;
            }

            if ((ModifierKeys & Keys.Control) != 0 && OptionsSelection.MultiSelect)
            {
                List<TreeListNode> selection = Selection.ToList();
                if (!selection.Remove(node))
                {
                    selection.Add(node);
                }

                SelectNodes(selection);
            }
            else
            {
                SelectNodes(new[] { node });
            }
        }

        #endregion
    }
}
