/*
 * Code-behind for the ribbon customization dialog: it removes nodes from the ribbon view model and
 * saves the live ribbon. Deleting a node clears its reverse bindings before the view model drops
 * it. The Apply button and the close-time prompt both save through SaveRibbonToDefaults, which
 * writes the ribbon config file and clears the view model's dirty flag.
 */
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
        private void DeleteLeafNode(ViewModelNode nodeToDelete)
        {
            // A node without a parent is the root, so it is never deleted.
            if (nodeToDelete.Parent == null) return;
            RibbonViewModel ViewModel = DataContext as RibbonViewModel;

            if (ViewModel == null) return;
            // Reverse bindings are cleared while the node is still in the view model.
            RibbonUtilities.ClearReverseBindings(nodeToDelete.SourceItem, (ViewModel.RibbonControl as MaxRibbonControl).ReverseBindingStorage);
            ViewModel.RemoveItem(nodeToDelete);
        }

        private void HandleApply(object sender, RoutedEventArgs e)
        {
            // Apply saves the global ribbon from ComponentManager, not the view model's own
            // RibbonControl.
            SaveRibbonToDefaults(ComponentManager.Ribbon as MaxRibbonControl);
        }

        /// <summary>
        /// Saves to the per-user file that Discard reloads from, and clears the dirty flag so that
        /// closing the dialog does not revert what was just saved.
        /// </summary>
        private void SaveRibbonToDefaults(MaxRibbonControl control)
        {
            if (control == null) return;
            control.Save(MaxModelingRibbonUserControl.GetRibbonConfigFullPath());
            if (IsViewModelDirty())
                ViewModel.IsDirty = false;
        }

        private void PromptForSave()
        {
            MaxRibbonControl control = ViewModel != null ? ViewModel.RibbonControl as MaxRibbonControl : null;
            // The prompt appears only when there are unsaved edits, a ribbon control exists and
            // its SaveOnUnload flag is set.
            if (IsViewModelDirty() && control != null && control.SaveOnUnload)  
            {

                MessageBoxResult saveResult =
                        MessageBox.Show(this.FindResource("OnCloseDialogMessage").ToString(),
                                                    this.FindResource("OnCloseDialogTitle").ToString(),
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question);

                // If the user answers No, nothing is saved and the dirty flag stays set.
                if (MessageBoxResult.Yes == saveResult)
                    SaveRibbonToDefaults(control);
            }
        }
    }
}
