using UiViewModels.Actions;
using Autodesk.Windows;
using Autodesk.Internal.Windows;


namespace MaxWpfContent
{
    /// <summary>
    /// A custom command that produces an action item that allows a user to adjust the
    /// theme color scheme used by Max.  There are only two modes, light and dark, and in
    /// a customization dialog, they'll be represented by checkboxes (not radio buttons).
    /// </summary>
    public abstract class ThemeColorSelectorCommand : CuiActionCommandAdapter
    {
        /// <summary>
        /// Indication of which ribbon category the item belongs to.
        /// </summary>
        public override string Category
        {
            get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
        }

        /// <summary>
        /// Applies the command's theme to Max.
        /// </summary>
        public override void Execute(object parameter)
        {
            // Setting the shared current theme affects the whole application, not just this item.
            ComponentManager.CurrentTheme = Theme;
        }

        /// <summary>
        /// Unique identification of the custom UI command.
        /// </summary>
        public override string InternalActionText
        {
            // Light and dark commands share this internal text and are told apart only by their
            // action text.
            get { return "Theme Color Selector"; }
        }

        /// <summary>
        /// Unique identification of the category within which the command will be
        /// located.  Note that this is a key even though it effectively acts like
        /// a category name since this works with a hidden menu that is located using
        /// a key.
        /// </summary>
        public override string InternalCategory
        {
            get { return MaxModelingRibbonUserControl.InternalRibbonCategoryName; }
        }


        /// <summary>
        /// The theme that will be applied to Max.
        /// </summary>
        public Theme Theme { get; set; }
        
        /// <summary>
        /// Report theme selection to UI.
        /// </summary>
        public override bool IsChecked
        {
            // The check state is read from the current theme every time, so both commands stay
            // correct when the theme is changed elsewhere.
            get { return ComponentManager.CurrentTheme == Theme; }
        }


        protected ThemeColorSelectorCommand() { }
    }


    public class LightThemeSelectorCommand : ThemeColorSelectorCommand
    {
        public LightThemeSelectorCommand()
        {
            Theme = Themes.Light;
        }
        
        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["LightThemeSelectorName"].ToString(); }
        }
    }


    public class DarkThemeSelectorCommand : ThemeColorSelectorCommand
    {
        public DarkThemeSelectorCommand()
        {
            Theme = Themes.Dark;
        }

        public override string ActionText
        {
            get { return MaxWpfContentResources.Resources["DarkThemeSelectorName"].ToString(); }
        }
    }
}
