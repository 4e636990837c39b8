using System;
using System.ComponentModel;
using WPFCustomControls;
using UiViewModels.Actions;
using System.Collections.Generic;

namespace MaxWpfContent
{
	using MS=ManagedServices;

	/// <summary>
	/// A command that changes between Object and sub-object mode using Max's
	/// current sub-object level sdk function.  The command can optionally use
	/// this in a toggling fashion so that it can move between object mode and
	/// one of the sub-object modes.
	/// </summary>
	class ToggleSubObjectModeCommand : CuiActionCommandAdapter
	{
		/// <summary>
		/// Text displayed for the command.
		/// </summary>
		public override string ActionText
		{
			// The mode's enum name fills the localized format, so renaming enum members changes
			// the displayed text.
			get { return string.Format(MaxWpfContentResources.Resources["ToggleSubObjectModeFormat"].ToString(), Mode.ToString()); }
		}

		public override string Category
		{
			get { return MaxWpfContentResources.Resources["RibbonCategoryName"].ToString(); }
		}

		/// <summary>
		/// The constraint level that will be toggled on or off.  This value
		/// shouldn't be explicitly set on a command created for XamlReader, but
		/// should instead be created with the appropriate value.
		/// </summary>
		[DefaultValue(MaxRibbonControl.SubobjectModeEnum.INVALID)]
		public MaxRibbonControl.SubobjectModeEnum Mode { get; set; }

        public override bool CanExecute(object parameter)
        {
            // Only a single editable poly object or a single Edit Poly modifier qualifies.
            bool canExecute = MS.SceneUtilities.IsSingleEditablePolyObjectSelected() 
				|| MS.SceneUtilities.IsSingleEditPolyModifierSelected();
            // CanExecuteChanged is raised only when the result differs from the previous query,
            // which avoids a change event on every poll.
            if (canExecute != LastCanExecute)
            {
                LastCanExecute = canExecute;
                OnCanExecuteChanged(EventArgs.Empty);
            }
            return canExecute;
        }
        
        public override void Execute(object parameter)
		{			
			// When the command's mode is already active, it toggles back to object level, which is
			// level 0.
			if( IsChecked )
			{
				MS.AppSDK.SetCurrentSubObjectLevel(0);
			}
			else
			{
				MS.AppSDK.SetCurrentSubObjectLevel((int)Mode);
			}
		}

        public override bool IsChecked
        {
            get { return MS.AppSDK.GetCurrentSubObjectLevel() == (int)Mode; }
        }
		
		/// <summary>
		/// Unique identification of the custom UI command.
		/// </summary>
		public override string InternalActionText
		{ 
			// The internal text comes from the mode, so each mode gives a distinct identity;
			// commands left at INVALID all share one.
			get { return "Toggle " + Mode.ToString(); }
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
        
		public ToggleSubObjectModeCommand()
		{
			Mode = MaxRibbonControl.SubobjectModeEnum.INVALID;
		}

		private bool LastCanExecute { get; set; }
	}
    
	/// <summary>
	/// A custom command creator used to support batch registration of the
	/// sub-object toggle commands.  This allows commands to be referenced by the
	/// name originally used to define the command rather than the type used to
	/// create the command.
	/// </summary>
	public class ToggleSubObjectModeCommandCreator : ICuiActionCreator
	{
		/// <summary>
		/// Accessor that returns commands able to toggle each possible sub-object
		/// state.
		/// </summary>
		public IEnumerable<UiViewModels.Actions.ICuiAction> BatchCreateActionItems()
		{
			// One command per editable sub-object mode; each mode value is cast to the sub-object
			// level passed to Max.
			return new ICuiActionCommand[]
			           {
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.VERTEX},
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.EDGE},
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.BORDER},
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.FACE},
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.ELEMENT},
			           	new ToggleSubObjectModeCommand() {Mode = MaxRibbonControl.SubobjectModeEnum.POLYGON},
			           };
		}
	}
}
