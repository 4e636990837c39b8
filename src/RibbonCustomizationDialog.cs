using ManagedServices;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using WPFCustomControls;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using WPFCustomControls.Customization.ViewModel;
using WPFCustomControls.Customization;


namespace MaxWpfContent
{
	/// <summary>
	/// Interaction logic for RibbonCustomizationDialog.xaml
	/// </summary>
	public partial class RibbonCustomizationDialog : Window
	{
        /// <summary>
        /// Static, so every instance of this dialog shares one bounds memento and a reopened dialog
        /// keeps the last size and position for the life of the process.
        /// </summary>
        private static readonly WindowBoundsMemento BoundsMemento = new WindowBoundsMemento();

		public RibbonCustomizationDialog()
		{
            InitializeComponent();       
            AppSDK.ConfigureWindowForMax(this,true);
            BuildViewModel();
            mPreviewView.SelectedItemChanged += new System.EventHandler<RibbonItemSelectionChangedEventArgs>(HandlePreviewSelectionChanged);
            // ComponentManager.PropertyChanged is a static event and holds this window alive until
            // OnClosed removes the handler.
            ComponentManager.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(ListenForMainRibbonChange);
            BoundsMemento.ManageWindow(this);
            SetValue(RibbonItemStyle.ItemStylePropertiesProperty, Autodesk.Internal.Windows.Themes.Light.Ribbon.ItemStyle.ItemStyleProperties);
		}

        private RibbonViewModel ViewModel { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // A new delegate instance still unsubscribes, because delegates compare equal by
            // target and method.
            ComponentManager.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(ListenForMainRibbonChange);
        }
        
        /// <summary>
        /// When the main ribbon is replaced, edits made against the old one are offered for saving.
        /// The dirty flag is then cleared so they are not offered again, and the model is rebuilt
        /// for the new ribbon.
        /// </summary>
        private void ListenForMainRibbonChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ComponentManager.RibbonPropertyName)
            {
                PromptForSave();
                if (IsViewModelDirty())
                    ViewModel.IsDirty = false;
                DetachViewModel();
                // A ribbon that is already loaded is rebuilt at ApplicationIdle; one not yet
                // loaded is rebuilt from its Loaded event. With no ribbon at all, nothing is
                // rebuilt here.
                if (ComponentManager.Ribbon != null && ComponentManager.Ribbon.IsLoaded)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle
                                                          , new DispatcherMethod(BuildViewModel));
                }
                else
                {
                    if (ComponentManager.Ribbon != null)
                        ComponentManager.Ribbon.Loaded +=new RoutedEventHandler(HandleRibbonLoaded);
                }
            }
        }

        void  HandleRibbonLoaded(object sender, RoutedEventArgs e)
        {
            // One-shot: the handler removes itself so later Loaded events do not rebuild again.
            ComponentManager.Ribbon.Loaded -= HandleRibbonLoaded;
            BuildViewModel();
 	    }

        private void BuildViewModel() 
        {
            // Detached first so the previous model's selection events no longer drive the preview
            // and properties views.
            DetachViewModel(); 
            if (ComponentManager.Ribbon != null)
            {
                // A ribbon that is not loaded yet still gets a model now, plus another rebuild
                // once the dispatcher is idle.
                if (!ComponentManager.Ribbon.IsLoaded)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle
                                                           , new DispatcherMethod(BuildViewModel));
                }

                ViewModel = new RibbonViewModel(ComponentManager.Ribbon);
                ViewModel.SelectedNodeChanged += new EventHandler<EventArgs>(HandleSelectionChangeInViewModel);
                ViewModel.SelectedPanelChanged += new EventHandler<EventArgs>(HandlePanelChanged);
            }
            DataContext = ViewModel;    
        }

        private void DetachViewModel()
        {
            if (ViewModel != null)
            {
                ViewModel.SelectedNodeChanged -= HandleSelectionChangeInViewModel;
                ViewModel.SelectedPanelChanged -= HandlePanelChanged;
            }
            mPreviewView.PanelSourceToPreview = null;
            mPropertiesView.CurrentNode = null;
        }

        private void HandlePanelChanged(object sender, EventArgs args)
        {
            if (ViewModel.SelectedPanel == null)
            {
                mPreviewView.PanelSourceToPreview = null;
                return;
            }

            // SelectedPanel may be a RibbonPanel, whose Source is previewed, or a
            // RibbonPanelSource itself; any other type leaves the preview as it was.
            RibbonPanel panel = ViewModel.SelectedPanel as RibbonPanel;
            if (panel != null)
            {
                mPreviewView.PanelSourceToPreview = panel.Source;
            }
            else
            {
                RibbonPanelSource source = ViewModel.SelectedPanel as RibbonPanelSource;

                if (source != null)
                {
                    mPreviewView.PanelSourceToPreview = source;
                }
            }
        }

        private void HandleSelectionChangeInViewModel(object sender, EventArgs e)
        {
            if (ViewModel == null) return;
            ViewModelNode currentSelectedNode = ViewModel.SelectedNode;
            if (currentSelectedNode != null)
            {
                if (currentSelectedNode.SourceItem is RibbonItem)
                {
                    // need to block the item selection explicitly
                    try
                    {
                        // Without the block, the preview's SelectedItemChanged would call
                        // ViewModel.SetSelection and push the selection back into the model. The
                        // finally clears the flag even if the setter throws.
                        mPreviewView.BlockNotifications = true;
                        mPreviewView.SelectedItem = currentSelectedNode.SourceItem as RibbonItem;
                    }
                    finally
                    {
                        mPreviewView.BlockNotifications = false;
                    }
                }

                // Nodes whose source is not a RibbonItem update only the properties view.
                mPropertiesView.CurrentNode = currentSelectedNode as ViewModelNode;
            }
        }

        private void HandlePreviewSelectionChanged(object sender, RibbonItemSelectionChangedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.SetSelection(e.NewSelectedItem);
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Delete == e.Key)
            {
                InitiateDeleteNode();
            }
        }

        private void InitiateDeleteNode()
        {
            RibbonViewModel viewModel = DataContext as RibbonViewModel;

            if (viewModel == null || viewModel.SelectedNode == null || !NodeDeleteValidated(viewModel.SelectedNode))
                return;

            ViewModelNode selectedNode = viewModel.SelectedNode;
            // A neighbour is selected before the delete, so the selection never points at the
            // removed node: the next node for a first child, otherwise the previous one.
            if (selectedNode.IsFirstChild())
                viewModel.SelectNextNode();
            else viewModel.SelectPreviousNode();

            DeleteLeafNode(selectedNode);
           
        }

        private bool NodeDeleteValidated(ViewModelNode node)
        {
            // Only panel breaks ask for confirmation; every other node is deleted without a
            // prompt.
            return !(node.SourceItem is RibbonPanelBreak) || MessageBoxResult.Yes == MessageBox.Show(this.FindResource("DeletePanelBreakMessage").ToString(),
                                                    this.FindResource("DeletePanelBreakTitle").ToString(),
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question);

        }

        private void DeleteLeafNode(ViewModelNode nodeToDelete)
        {
            // Nodes without a parent are never deleted.
            if (nodeToDelete.Parent == null) return;
            RibbonViewModel ViewModel = DataContext as RibbonViewModel;

            if (ViewModel == null) return;
            // Reverse bindings are cleared before the item leaves the model.
            RibbonUtilities.ClearReverseBindings(nodeToDelete.SourceItem, (ViewModel.RibbonControl as MaxRibbonControl).ReverseBindingStorage);
            ViewModel.RemoveItem(nodeToDelete);
        }

        private void HandleApply(object sender, RoutedEventArgs e)
        {
            SaveRibbonToDefaults(ComponentManager.Ribbon as MaxRibbonControl);
        }

        private void ReloadRibbonDefaults()
        {
            // Cleared first so the ribbon change raised by the reload does not prompt to save the
            // edits being thrown away.
            if (IsViewModelDirty())
                ViewModel.IsDirty = false;

            MaxRibbonControl control = ComponentManager.Ribbon as MaxRibbonControl;
            if (control == null || control.HostUserControl == null) return;
            MaxModelingRibbonUserControl uc = control.HostUserControl as MaxModelingRibbonUserControl;
            if (uc == null) return;

            // The auto-hide modes are captured before the reload and restored afterwards.
            RibbonAutoHideMode autoHideMode = control.AutoHideMode;
            RibbonAutoHideMode horizontalAutoHideMode = control.UserHorizontalAutoHideMode;
            RibbonAutoHideMode verticalAutoHideMode = control.UserVerticalAutoHideMode;

            uc.ReloadRibbon();
            // The ribbon is fetched again after ReloadRibbon and the saved modes go onto that
            // control. AutoHideMode is set last, after the per-orientation user modes.
            control = ComponentManager.Ribbon as MaxRibbonControl;
            if (control == null) return;
            control.UserHorizontalAutoHideMode = horizontalAutoHideMode;
            control.UserVerticalAutoHideMode = verticalAutoHideMode;
            control.AutoHideMode = autoHideMode;
        }

        private void HandleDiscard(object sender, RoutedEventArgs e)
        {
            ReloadRibbonDefaults();
        }

        private bool IsViewModelDirty()
        {
            return ViewModel != null && ViewModel.IsDirty;
        }

        private void PromptForSave()
        {
            MaxRibbonControl control = ViewModel != null ? ViewModel.RibbonControl as MaxRibbonControl : null;
            // The prompt appears only for a dirty model on a ribbon with SaveOnUnload set.
            // Answering No leaves the edits unsaved and the model dirty.
            if (IsViewModelDirty() && control != null && control.SaveOnUnload)  
            {

                MessageBoxResult saveResult =
                        MessageBox.Show(this.FindResource("OnCloseDialogMessage").ToString(),
                                                    this.FindResource("OnCloseDialogTitle").ToString(),
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question);

                if (MessageBoxResult.Yes == saveResult)
                    SaveRibbonToDefaults(control);
            }
        }

        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            PromptForSave();
            // Anything still dirty after the prompt is reverted by reloading the saved ribbon, so
            // unsaved edits do not stay on the live ribbon.
            if (IsViewModelDirty())
                ReloadRibbonDefaults();
        }
        /// <summary>
        /// BeginInvoke takes a Delegate, and a method group cannot convert to that without a
        /// concrete delegate type such as this one.
        /// </summary>
        private delegate void DispatcherMethod();
    }
}
