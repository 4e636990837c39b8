using ManagedServices;
using Autodesk.Windows;
using System.Windows.Controls;
using System.Windows;

namespace MaxWpfContent
{
    public class ShowHideRibbonCommand : RibbonActionController
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so callers go through
        /// GetInstanceOfAction.
        /// </summary>
        private static readonly ShowHideRibbonCommand sInstance = new ShowHideRibbonCommand();

        #region Retrieve Instance
        private ShowHideRibbonCommand() 
        { 
        }

        public static ShowHideRibbonCommand GetInstanceOfAction()
        {
			return sInstance; 
         }

        #endregion

        #region Orientation
        /// <summary>
        /// Read from the stored setting once, when the singleton is created.
        /// </summary>
        private Orientation mLastOrientation = RibbonConfigurationHelper.GetCurrentRibbonOrientationSetting();

        public Orientation LastRibbonOrientation
        {
            get { return mLastOrientation; }
            //once the ribbon is first shown, guarantee that the next time the show is called the orientation is chosen automatically
            set 
            { 
                // An unchanged value is ignored so the setting is not written again.
                if (value == mLastOrientation) return;
                mLastOrientation = value;
                RibbonConfigurationHelper.SetCurrentRibbonOrientationSetting(value);
            }
        }

        public void ResetOrientation()
        {
            RibbonConfigurationHelper.ResetOrientation();
            // Re-read after the reset so the cached value matches the stored setting.
            mLastOrientation = RibbonConfigurationHelper.GetCurrentRibbonOrientationSetting();
        }

        #endregion

        #region Ribbon Construction
        public void DestroyCurrentRibbon()
        {
            MaxRibbonControl control = Autodesk.Windows.ComponentManager.Ribbon as MaxRibbonControl;
            if (control == null) return;

            // The ribbon being destroyed must not save itself on unload or stay the main ribbon.
            control.SaveOnUnload = false;
            control.IsMainRibbon = false;
            MaxBaseRibbonUserControlBuilder reloader = MaxRibbonUserControlBuilder.GetInstanceOfAction();
            if (reloader == null) return;

            // A hidden but built ribbon is first brought up by Execute, so the call made with
            // DestroyOnClose set closes and destroys it. Hidden with nothing built means there is
            // nothing to destroy.
            if (reloader.LastContentCreated != null && !IsShowing())
            {
                Execute(null);
            }
            else if (reloader.LastContentCreated == null && !IsShowing())
            {
                return;
            } 

            try
            {
                reloader.DestroyOnClose = true;
                Execute(null);
            }
            finally
            {
                // Reset in finally so later hides do not also destroy the ribbon.
                reloader.DestroyOnClose = false;
            }            
        }

        #endregion

        #region ActionItem Methods
        public override bool CanExecute(object parameter)
        {
            // The launch action items are resolved on every query; Execute goes through
            // CanExecute, so RibbonAction is resolved before use.
            ResolveRibbonLaunchActionItems();
            return RibbonAction != null;
        }

        public override void Execute(object parameter)
        {

            if (!CanExecute(parameter)) return;

            RibbonAction.Execute();
        }

        public override string ActionText
        {
            get
            {
                return MaxWpfContentResources.Resources["LaunchModelingRibbonActionName"].ToString();
            }
        }

        public override string Category
        {
            get
            {
                return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString();
            }
        }

        public override string InternalActionText
        {
            get
            {
                return "Carbon Modeling Tools...";
            }
        }

        public override string InternalCategory
        {
            get
            {
                return MaxModelingRibbonUserControl.InternalRibbonCategoryName;
            }
        }

        public bool IsShowing()
        {
            // Resolved only when still missing; with no action the ribbon counts as not showing.
            if (RibbonAction == null)
                ResolveRibbonLaunchActionItems();
            return RibbonAction != null && RibbonAction.IsChecked();
        }
        public override bool IsChecked
        {
            get
            {
                return IsShowing();
            }
        }

        public override string ButtonText
        {
            get
            {
                return ActionText;
            }
        }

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
