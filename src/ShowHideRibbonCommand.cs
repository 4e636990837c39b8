using System.Linq;
using Autodesk.Windows;
using ManagedServices;
using WPFCustomControls;
using System.Windows.Controls;

namespace MaxWpfContent
{
    /// <summary>
    /// This is the action for toggling the modeling ribbon.
    /// </summary>
    public class ShowHideRibbonCommand : RibbonActionController
    {
        #region Private Fields
        /// <summary>
        /// Static, this holds onto the instance for this ribbon action command.
        /// There is no point in having multiple instances of this action command.
        /// </summary>
        static readonly ShowHideRibbonCommand sInstance = new ShowHideRibbonCommand();

        /// <summary>
        /// If the user explicitly changed the horizontal/vertical orientation setting
        /// this stores their setting.
        /// </summary>
        Orientation mLastOrientation = RibbonConfigurationHelper.GetCurrentRibbonOrientationSetting();
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructor, this creates a new instance of this action command.
        /// Note, this command is private and needs to be accessed via the GetInstanceOfAction method.
        /// </summary>
        private ShowHideRibbonCommand()
        {}
        #endregion

        #region Public Methods
        /// <summary>
        /// Method, this method is responsible for getting an instance object for this action command.
        /// </summary>
        /// <returns>This method returns an instance object for this action command.</returns>
        public static ShowHideRibbonCommand GetInstanceOfAction()
        {
            // The one shared instance. The constructor is private, so the remembered orientation
            // lives in a single place.
            return sInstance;
        }
        /// <summary>
        /// Property, this specifies the last ribbon orientation selected by the user.
        /// </summary>
        public Orientation LastRibbonOrientation
        {
            get { return mLastOrientation; }
            set
            {
                // Unchanged values return early, so the setting is only written when the
                // orientation really changes.
                if (value == mLastOrientation)
                    return;

                // save to properties
                mLastOrientation = value;
                // Persisted through the helper. The field initializer reads it back when the
                // instance is created.
                RibbonConfigurationHelper.SetCurrentRibbonOrientationSetting(value);
            }
        }
        /// <summary>
        /// Method, this method is responsible for resetting the orientation back to the 
        /// rules specified in the ui-config.
        /// </summary>
        public void ResetOrientation()
        {
            // reset orientation to be like the ui-config file
            RibbonConfigurationHelper.ResetOrientation();

            // add the current value to restore it next login
            mLastOrientation = RibbonConfigurationHelper.GetCurrentRibbonOrientationSetting();
        }
        /// <summary>
        /// Method, this method is responsible for destroying the current ribbon.
        /// We do this specifically during shutdown with 3rd party plugins. They
        /// know they saved their configuration and we don't want to save ours here.
        /// </summary>
        public void DestroyCurrentRibbon()
        {
            // make sure there is nothing to do
            MaxRibbonControl ribbon = ComponentManager.Ribbon as MaxRibbonControl;
            // Only a MaxRibbonControl carries the save and main-ribbon flags. Any other ribbon, or
            // no ribbon, is left alone.
            if (ribbon == null)
                return;

            // stop Max from calling ComponentManager.SaveRibbonConfig
            ribbon.SaveOnUnload = false;
            // Both flags are cleared before any Execute below, so closing the ribbon here does not
            // write its configuration.
            ribbon.IsMainRibbon = false;

            // get the creator
            MaxBaseRibbonUserControlBuilder result = MaxRibbonUserControlBuilder.GetInstanceOfAction();
            if(result == null)
                return;

            // force-destroy the root ribbon control
            if (result.LastContentCreated != null && IsShowing() == false)
            {
                // Execute toggles the ribbon. When content exists but is hidden, this call shows
                // it, so the toggle below can close it with DestroyOnClose set.
                Execute(null);
            }
            else if (result.LastContentCreated == null && IsShowing() == false)
            {
                // Hidden with no content created: there is nothing to destroy.
                return;
            }
            try
            {
                // DestroyOnClose is set only around this one toggle. The finally block clears it
                // even if Execute throws, so later ordinary hides keep the content.
                result.DestroyOnClose = true;
                Execute(null);
            }
            finally
            {
                result.DestroyOnClose = false;
            }
        }

        /// <summary>
        /// This method returns a value indicating whether or not this command can execute. This value 
        /// can be evaluated at any time based on anyone's specifications or we can also specify an 
        /// event in the ICuiActionHandler to evaluate this command's state.
        /// </summary>
        /// <param name="parameter">The parameter for this action instance can be any object.</param>
        /// <returns>The method returns a value indicating whether or not this command can execute.</returns>
        public override bool CanExecute(object parameter)
        {
            // Resolved on every call, so the command follows the ribbon action even if that action
            // is registered after this instance was created.
            ResolveRibbonLaunchActionItems();
            return RibbonAction != null;
        }
        /// <summary>
        /// This method performs the task for this command.
        /// </summary>
        /// <param name="parameter">The parameter for this action instance can be any object.</param>
        public override void Execute(object parameter)
        {
            // Goes through CanExecute so RibbonAction is resolved first; a missing ribbon action
            // makes this a no-op.
            if (CanExecute(parameter))
            {
                RibbonAction.Execute();
                // Shown through the launch action: the ribbon of the content it created is the
                // main ribbon.
                MaxRibbonUserControlBuilder builder = MaxRibbonUserControlBuilder.GetInstanceOfAction();
                if (IsShowing() && builder.LastContentCreated != null)
                    EnsureMainRibbon(builder);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["LaunchModelingRibbonActionName"].ToString();
            }
        }
        /// <summary>
        /// Property, this returns the category for this action item.
        /// </summary>
        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }
        /// <summary>
        /// Property, this returns the InternalActionText for this action item.
        /// </summary>
        public override string InternalActionText
        {
            get
            {
                // Unlocalized data name; unlike ActionText it does not come from resources.
                return "Carbon Modeling Tools...";
            }
        }
        /// <summary>
        /// Property, this returns the InternalCategory for this action item.
        /// </summary>
        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
            }
        }
        /// <summary>
        /// Returns a value indicating whether or not the wrapped ribbon action
        /// is showing. If the wrapped ribbon action does not exist false is returned.
        /// No need to do a null check first.
        /// </summary>
        /// <returns>Returns true if the ribbon is showing, false if not or
        /// if the ribbon is not registered or does not exist.</returns>
        public bool IsShowing()
        {
            // Resolves only while no action has been found yet, unlike CanExecute, which resolves
            // every time.
            if (RibbonAction == null)
            {
                ResolveRibbonLaunchActionItems();
            }

            return RibbonAction != null && RibbonAction.IsChecked();
        }
        /// <summary>
        /// Property, this returns true if this action is checked.
        /// </summary>
        public override bool IsChecked
        {
            get
            {
                return IsShowing();
            }
        }

        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string ButtonText
        {
            get
            {
                return ActionText;
            }
        }
        /// <summary>
        /// Property, this returns the action text for this action item.
        /// </summary>
        public override string MenuText
        {
            get
            {
                return ActionText;
            }
        }

        #endregion
    }
}
