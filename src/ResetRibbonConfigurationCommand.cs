using UiViewModels.Actions;


namespace MaxWpfContent
{
    using System.Windows;
    using System.Windows.Input;
    using Autodesk.Windows;
    using WPFCustomControls;

    /// <summary>
    /// Custom ICommand to reset the Ribbon tool pallette configuration file to its defaults
    /// </summary>
    public class ResetRibbonConfigurationCommand : CuiActionCommandAdapter
    {
        /// <summary>
        /// Resets the ribbon layout to its defaults. It does nothing when the current ribbon is not
        /// a MaxRibbonControl.
        /// </summary>
        public override void Execute(object parameter)
        {
            MaxRibbonControl ribbonControl = ComponentManager.Ribbon as MaxRibbonControl;

            // unable to obtain reference to ribbon control, don't proceed.
            if (null == ribbonControl)
            {
                return;
            }

            // Bring up confirmation dialog first
            if (null != parameter ||                    /// Allow auto confirm by setting CommandParameter
                MessageBoxResult.Yes ==
                MessageBox.Show(MaxWpfContentResources.Resources["ResetRibbonConfigurationConfirmDialogMessage"].ToString(),
                                MaxWpfContentResources.Resources["ResetRibbonConfigurationConfirmDialogTitle"].ToString(), 
                                MessageBoxButton.YesNo))
            {
                MaxBaseRibbonUserControlBuilder uiBuilder = MaxRibbonUserControlBuilder.GetInstanceOfAction();
                ShowHideRibbonCommand showHideCommand = ShowHideRibbonCommand.GetInstanceOfAction();
                // The ribbon must be destroyed before the file is deleted and the orientation
                // reset, so that the rebuild at the end reads the default layout.
                showHideCommand.DestroyCurrentRibbon();                    // this has the effect of destroying the current ribbon and allowing MB to
                                                        // reset its ribbon dock preference values to their defaults.
                // allows us to reuse the member variable.
                ribbonControl = null;

                MaxModelingRibbonUserControl.ResetRibbonConfigurationFile();
                showHideCommand.ResetOrientation();

                if (null != uiBuilder)
                {
                    uiBuilder.ResetConfiguration();
                }

                // Running the show/hide command with no parameter rebuilds the ribbon from the
                // freshly copied default file.
                showHideCommand.Execute(null);      
            }
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["ResetRibbonConfigurationActionName"].ToString(); }
        }

        public override string Category
        {
            get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
        }

        public override string ButtonText
        {
            get { return ActionText; }
        }

        public override string MenuText
        {
            get { return ActionText; }
        }

        // Note: remember to update the static casting in MaxWpfContent.cs if
        // you change the category string
        public override string InternalActionText
        {
            // This text is not localized and serves as a stable identifier for the action.
            get { return "Reset Ribbon Configuration"; }
        }

        public override string InternalCategory
        {
            get { return MaxModelingRibbonUserControl.InternalRibbonCategoryName; }
        }
    }
}
