/*
 * Exposes a DevExpress tree list column's Visible and Caption as dependency properties and keeps
 * them in step in both directions. Assigning TreeListColumn moves the ColumnChanged subscription
 * from the old column's tree list to the new one and copies the column's values in. After that,
 * edits to Caption or Visible are written to the column, and ColumnChanged events for this column
 * copy values back. The inequality checks before each write stop the two directions from feeding
 * each other.
 */
using System.Windows;

using CSharpUtilities;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;


namespace MaxWpfContent
{
    public class TreeListColumnViewModel : DependencyObject
    {
        #region TreeListColumn

        public static readonly DependencyProperty TreeListColumnProperty =
            DependencyProperty.Register("TreeListColumn", typeof(TreeListColumn),
            typeof(TreeListColumnViewModel), new PropertyMetadata(null, HandleTreeListColumnPropertyChanged));

        public TreeListColumn TreeListColumn
        {
            get { return (TreeListColumn)GetValue(TreeListColumnProperty); }
            set { SetValue(TreeListColumnProperty, value); }
        }

        private static void HandleTreeListColumnPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListColumnViewModel)sender).OnTreeListColumnChanged(e);
        }

        private void OnTreeListColumnChanged(DependencyPropertyChangedEventArgs e)
        {
            TreeListColumn oldTreeListColumn = e.OldValue as TreeListColumn;
            // Unhooking the old tree list stops a replaced column's events from updating this view
            // model.
            if (oldTreeListColumn != null && oldTreeListColumn.TreeList != null)
            {
                oldTreeListColumn.TreeList.ColumnChanged -= HandleColumnChanged;
            }

            if (TreeListColumn != null && TreeListColumn.TreeList != null)
            {
                TreeListColumn.TreeList.ColumnChanged += HandleColumnChanged;
            }

            UpdateFromColumn();
        }
        #endregion

        #region Caption

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string),
            typeof(TreeListColumnViewModel), new PropertyMetadata(null, HandleCaptionPropertyChanged));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        private static void HandleCaptionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListColumnViewModel)sender).OnCaptionChanged(e);
        }

        private void OnCaptionChanged(DependencyPropertyChangedEventArgs e)
        {
            // The comparison uses GetCaption(), the same value UpdateFromColumn copies in, so a
            // caption that came from the column is not written back to it.
            if (TreeListColumn.GetCaption() != Caption)
            {
                TreeListColumn.Caption = Caption;
            }
        }
        #endregion

        #region Visible

        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool),
            typeof(TreeListColumnViewModel), new PropertyMetadata(false, HandleVisiblePropertyChanged));

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        private static void HandleVisiblePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListColumnViewModel)sender).OnVisibleChanged(e);
        }

        private void OnVisibleChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Visible != TreeListColumn.Visible)
            {
                TreeListColumn.Visible = Visible;

                // The column gets focus in its tree list only when it becomes visible; hiding it
                // leaves focus unchanged.
                if (Visible)
                {
                    TreeListColumn.TreeList.FocusedColumn = TreeListColumn;
                }
            }
        }
        #endregion
        #region Private methods

        private void HandleColumnChanged(object sender, ColumnChangedEventArgs e)
        {
            // ColumnChanged fires for any column of the tree list, so only events for the wrapped
            // column are applied.
            if (e.Column != null && e.Column == TreeListColumn)
            {
                UpdateFromColumn();
            }
        }

        private void UpdateFromColumn()
        {
            if (TreeListColumn != null)
            {
                // Each assignment re-enters OnVisibleChanged or OnCaptionChanged only if the value
                // differs, because dependency properties skip equal values. Those handlers then
                // find the column already equal and write nothing.
                Visible = TreeListColumn.Visible;
                Caption = TreeListColumn.GetCaption();
            }
        }
        #endregion
    }
}
