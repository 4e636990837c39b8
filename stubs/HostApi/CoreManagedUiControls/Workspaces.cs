// Stand-in for the host's API, written from this project's calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UiViewModels.Workspaces;

namespace CoreManagedUiControls.MaxDialogs.Workspaces
{
    /// <summary>
    /// Workspace manager panel: the workspaces with the active one selected, and buttons for
    /// the bound commands. "Save As New" passes the DataContext (the manager view model) to
    /// ProcessSaveAsNewCommand; the other commands get the active workspace.
    /// </summary>
    public class WorkspaceManagement : UserControl
    {
        public static readonly DependencyProperty WorkspacesProperty =
            DependencyProperty.Register("Workspaces", typeof(IEnumerable), typeof(WorkspaceManagement));

        public static readonly DependencyProperty CurrentActiveWorkspaceProperty =
            DependencyProperty.Register("CurrentActiveWorkspace", typeof(WorkspaceLoaderItem), typeof(WorkspaceManagement),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SaveAsNewCommandProperty =
            DependencyProperty.Register("SaveAsNewCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public static readonly DependencyProperty SaveAsDefaultCommandProperty =
            DependencyProperty.Register("SaveAsDefaultCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public static readonly DependencyProperty ResetToDefaultsCommandProperty =
            DependencyProperty.Register("ResetToDefaultsCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public static readonly DependencyProperty BrowseEntryScriptCommandProperty =
            DependencyProperty.Register("BrowseEntryScriptCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public static readonly DependencyProperty BrowseExitScriptCommandProperty =
            DependencyProperty.Register("BrowseExitScriptCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public static readonly DependencyProperty ProcessSaveAsNewCommandProperty =
            DependencyProperty.Register("ProcessSaveAsNewCommand", typeof(ICommand), typeof(WorkspaceManagement));

        public WorkspaceManagement()
        {
            ListBox workspaces = new ListBox { DisplayMemberPath = "Name" };
            workspaces.SetBinding(ItemsControl.ItemsSourceProperty, SelfBinding(WorkspacesProperty));
            Binding selected = SelfBinding(CurrentActiveWorkspaceProperty);
            selected.Mode = BindingMode.TwoWay;
            workspaces.SetBinding(ListBox.SelectedItemProperty, selected);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(CommandButton("Save As New...", ProcessSaveAsNewCommandProperty, new Binding()));
            buttons.Children.Add(CommandButton("Save As Default", SaveAsDefaultCommandProperty, SelfBinding(CurrentActiveWorkspaceProperty)));
            buttons.Children.Add(CommandButton("Reset To Default", ResetToDefaultsCommandProperty, SelfBinding(CurrentActiveWorkspaceProperty)));
            buttons.Children.Add(CommandButton("Entry Script...", BrowseEntryScriptCommandProperty, SelfBinding(CurrentActiveWorkspaceProperty)));
            buttons.Children.Add(CommandButton("Exit Script...", BrowseExitScriptCommandProperty, SelfBinding(CurrentActiveWorkspaceProperty)));

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(workspaces);
            Content = panel;
        }

        private Binding SelfBinding(DependencyProperty property)
        {
            return new Binding(property.Name) { Source = this };
        }

        private Button CommandButton(string text, DependencyProperty commandProperty, Binding parameter)
        {
            Button button = new Button { Content = text, Margin = new Thickness(4) };
            button.SetBinding(Button.CommandProperty, SelfBinding(commandProperty));
            button.SetBinding(Button.CommandParameterProperty, parameter);
            return button;
        }
    }

    /// <summary>
    /// Dialog asking the name of a new workspace. OK is enabled once the name is not empty
    /// and differs from the original workspace name.
    /// </summary>
    public class NewWorkspaceWindow : Window
    {
        private readonly TextBox mName = new TextBox { Margin = new Thickness(4) };
        private readonly Button mOk = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
        private WorkspaceLoaderItem mWorkspace;

        public NewWorkspaceWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            mName.MinWidth = 240;
            mName.TextChanged += (sender, e) => UpdateOk();
            // The typed name is also the new workspace's identifier, which the caller makes file-safe.
            mOk.Click += (sender, e) =>
            {
                mWorkspace.Identifier = mWorkspace.Name;
                DialogResult = true;
            };
            Button cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(mOk);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(mName);
            panel.Children.Add(buttons);
            Content = panel;
            UpdateOk();
        }

        /// <summary>Name of the workspace the new one starts from.</summary>
        public string OriginalWorkspaceName { get; set; }

        /// <summary>The new workspace; its Name is edited in the dialog, and on OK its Identifier
        /// takes that name.</summary>
        public WorkspaceLoaderItem Workspace
        {
            get { return mWorkspace; }
            set
            {
                mWorkspace = value;
                DataContext = value;
                mName.SetBinding(TextBox.TextProperty, new Binding("Name") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            }
        }

        private void UpdateOk()
        {
            string name = mName.Text;
            mOk.IsEnabled = !string.IsNullOrWhiteSpace(name) && name != OriginalWorkspaceName;
        }
    }
}
