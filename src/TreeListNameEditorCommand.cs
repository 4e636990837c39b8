/*
 * A command that starts in-place editing of the name column on the tree list's focused node.
 * CanExecute requires an editable tree list with a focused node and a visible, writable name
 * column. Execute closes any open editor, focuses the name column and opens the editor there.
 */
using DevExpress.XtraTreeList.Columns;

using MaxCustomControls;
using WPFCustomControls;


namespace MaxWpfContent
{
	public class TreeListNameEditorCommand : RequeryableCommandAdapter
	{
		#region Overrides

		public override bool CanExecute(object parameter)
		{
			return TreeList != null 
				&& TreeList.EditingEnabled 
				&& TreeList.FocusedNode != null 
				&& NameColumn.Visible
				&& !NameColumn.ReadOnly;
		}

		public override void Execute(object parameter)
		{
			TreeList.CloseEditor();
			TreeList.FocusedColumn = NameColumn;
			TreeList.ShowEditor();
		}
		#endregion
		#region Public properties

		public MaxTreeList TreeList { get; set; }
		#endregion
		#region Private properties

		/// <summary>
		/// Looked up by field name on every access rather than cached.
		/// </summary>
		private TreeListColumn NameColumn
		{
			get { return TreeList.Columns.ColumnByFieldName(SceneExplorer.NameProperty.GetName()); }
		}
		#endregion
	}
}
