using System;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace MaxWpfContent
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Autodesk.Internal.Windows;
    using Autodesk.Windows;
    using ManagedServices;
    using WPFCustomControls;
    using WPFCustomControls.Customization;
    using WPFCustomControls.Customization.ViewModel;

    public partial class RibbonCustomizationDialog : Window
    {
        private static readonly WindowBoundsMemento BoundsMemento = new WindowBoundsMemento();

        /// <summary>
        /// The view model is built before the handlers are hooked, and the ComponentManager
        /// subscription is removed again in OnClosed.
        /// </summary>
        public RibbonCustomizationDialog()
        {
            InitializeComponent();
            AppSDK.ConfigureWindowForMax(this, true);
            BuildViewModel();
            mPreviewView.SelectedItemChanged += HandlePreviewSelectionChanged;
            ComponentManager.PropertyChanged += ListenForMainRibbonChange;
            BoundsMemento.ManageWindow(this);

            SetValue(RibbonItemStyle.ItemStylePropertiesProperty, Autodesk.Internal.Windows.Themes.Light.Ribbon.ItemStyle.ItemStyleProperties);
        }

        private RibbonViewModel ViewModel { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ComponentManager.PropertyChanged -= ListenForMainRibbonChange;
        }

     
        
        /// <summary>
        /// Only update when the ribbon main changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListenForMainRibbonChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           // When the main ribbon is replaced, the user is offered a save, the dirty flag is
           // cleared, and the view model is rebuilt once the new ribbon has loaded.
           if (e.PropertyName == ComponentManager.RibbonPropertyName)
            {
                PromptForSave();

                if (IsViewModelDirty())
                {
                    ViewModel.IsDirty = false;
                }
                DetachViewModel();
                if (ComponentManager.Ribbon != null && ComponentManager.Ribbon.IsLoaded)
                {
                    // Deferring to ApplicationIdle lets the new ribbon finish its setup before the
                    // view model reads it.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new DispatcherMethod(BuildViewModel));
                }
                else
                {
                    if(ComponentManager.Ribbon != null)
                    ComponentManager.Ribbon.Loaded += HandleRibbonLoaded; 
                }
            }     
        }

        private void HandleRibbonLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so that it rebuilds only once for each ribbon change.
            ComponentManager.Ribbon.Loaded -= HandleRibbonLoaded;
            BuildViewModel();
        }

        private void BuildViewModel()
        {
            // Old handlers are detached first, so repeated builds do not stack up subscriptions.
            DetachViewModel();
            if (ComponentManager.Ribbon != null)
            {
                // Even when the ribbon has not loaded yet, a view model is still built now, and
                // another rebuild is queued for idle time.
                if (!ComponentManager.Ribbon.IsLoaded)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new DispatcherMethod(BuildViewModel));
                }
                ViewModel = new RibbonViewModel(ComponentManager.Ribbon);
                ViewModel.SelectedNodeChanged += HandleSelectionChangeInViewModel;
                ViewModel.SelectedPanelChanged += HandlePanelChanged;
            }
            // With no ribbon, DataContext gets whatever ViewModel was before; it is not cleared
            // here.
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

        /// <summary>
        /// Handles a selection change on the view model.  This typically occurs when a different panel is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void HandlePanelChanged(object sender, EventArgs args)
        {
            if (ViewModel.SelectedPanel == null)
            {
                mPreviewView.PanelSourceToPreview = null;
                return;
            }
            // The selected panel may be either a RibbonPanel or a bare RibbonPanelSource; the
            // preview always needs the source.
            if (ViewModel.SelectedPanel is RibbonPanel)
            {
                mPreviewView.PanelSourceToPreview = ((RibbonPanel)ViewModel.SelectedPanel).Source;
            }
            else if (ViewModel.SelectedPanel is RibbonPanelSource)
            {
                mPreviewView.PanelSourceToPreview = (RibbonPanelSource)ViewModel.SelectedPanel;
            }
        }

        /// <summary>
        /// Handles a selection change on the tree view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSelectionChangeInViewModel(object sender, EventArgs e)
        {
            // dont respond to changes until the view model is set up
            if (ViewModel == null)
                return;

            ViewModelNode newNode = ViewModel.SelectedNode;
            if (newNode != null)
            {
                if (newNode.SourceItem is RibbonItem)
                {
                    //Disable Notificiations from the preview.
                    try
                    {
                        // Notifications are blocked so that the preview's selection event does not
                        // feed back into ViewModel.SetSelection.
                        mPreviewView.BlockNotifications = true;
                        mPreviewView.SelectedItem = ((RibbonItem)newNode.SourceItem);
                    }
                    finally
                    {
                        mPreviewView.BlockNotifications = false;
                    }
                }
                mPropertiesView.CurrentNode = newNode;
            }
        }

        /// <summary>
        /// Handles a selection change on the preview view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandlePreviewSelectionChanged(object sender, RibbonItemSelectionChangedEventArgs e)
        {
            // dont respond to changes until the view model is set up
            if (ViewModel == null)
                return;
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
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.SelectedNode == null || !NodeDeleteValidated(viewModel.SelectedNode))
            {
                return;
            }

            ViewModelNode selectedNode = viewModel.SelectedNode;
            // Selection moves to a neighbour before the delete, so the selection does not rest on
            // a removed node: the next node for a first child, otherwise the previous one.
            if (selectedNode.IsFirstChild())
            {
                viewModel.SelectNextNode();
            }
            else
            {
                viewModel.SelectPreviousNode();
            }

            DeleteLeafNode(selectedNode);
        }

        /// <summary>
        /// Checks if we can continue with our node deletion
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool NodeDeleteValidated(ViewModelNode node)
        {
            //Confirm that the user really wants to delete a panel break
            if (!(node.SourceItem is RibbonPanelBreak))
            {
                return true;
            }
            else
            {
                return MessageBoxResult.Yes == MessageBox.Show(FindResource("DeletePanelBreakMessage").ToString(), FindResource("DeletePanelBreakTitle").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
        }

        /// <summary>
        /// Apply will force the ribbon to rebuild replacing our 'clone' with the actual items.
        /// This causes any selection to be lost as well as causing the ribbon to loose focus.
        /// 
        /// Currently we only support discarding all changes, declining to save will undo the 
        /// users work, if any.
        /// </summary>
        private void ReloadRibbonDefaults()
        {
            // The dirty flag is cleared first so that the reload does not trigger the save prompt
            // again.
            if (IsViewModelDirty())
            {
                ViewModel.IsDirty = false;
            }
            var ribbonControl = ComponentManager.Ribbon as MaxRibbonControl;
            if (ribbonControl == null || ribbonControl.HostUserControl == null)
                return;

            var ribbonUseControl = ribbonControl.HostUserControl as MaxModelingRibbonUserControl;
            if (ribbonUseControl == null)
                return;

            // The auto-hide modes are saved before the reload, because ReloadRibbon creates a new
            // ribbon instance that starts with its own defaults.
            var currentAutoHideMode = ribbonControl.AutoHideMode;
            var currentUserHorizontalAutoHideMode = ribbonControl.UserHorizontalAutoHideMode;
            var currentUserVerticalAutoHideMode = ribbonControl.UserVerticalAutoHideMode;

            ribbonUseControl.ReloadRibbon();

            // ComponentManger.Ribbon now references the new re-instantiated Ribbon. 
            ribbonControl = ComponentManager.Ribbon as MaxRibbonControl;
            if (ribbonControl == null)
                return;

            ribbonControl.UserHorizontalAutoHideMode = currentUserHorizontalAutoHideMode;
            ribbonControl.UserVerticalAutoHideMode = currentUserVerticalAutoHideMode;

            // We don't want to reset the AutoHideMode here, but rather leave the Ribbon
            // in its current state, potentially user currently in "Never" mode.  That will
            // cause the Ribbon to stay expanded even though the cursor is located outside the Ribbon.
            ribbonControl.AutoHideMode = currentAutoHideMode;
        }

        private void HandleDiscard(object sender, RoutedEventArgs e)
        {
            ReloadRibbonDefaults();
        }

        private bool IsViewModelDirty()
        {
            return ViewModel != null && ViewModel.IsDirty;
        }

        private void HandleWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PromptForSave();

            // If the user declined to save, the ribbon is reloaded from the file so that unsaved
            // edits do not stay on screen.
            if (IsViewModelDirty())
            {
                ReloadRibbonDefaults();
            }
        }

        // workaround for lack of BeginInvoke on DispatchObject
        private delegate void DispatcherMethod();
    }
}
