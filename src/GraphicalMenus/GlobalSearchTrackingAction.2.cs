using System;
using ManagedServices;
using UiViewModels.Actions;
using WPFCustomControls;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// This action command wraps an action item and counts every execution of it
    /// in the frequency map of the global search command.
    /// </summary>
    internal class GlobalSearchTrackingAction : MaxCuiCommand
    {
        #region Constructor(s)
        /// <summary>
        /// Constructor, this creates a new instance of this action command.
        /// </summary>
        /// <param name="searchCommand">The instance of the search command which tracks ALL usage
        /// of this command.</param>
        /// <param name="action">The action item instance object to be wrapped. This action 
        /// command's parameters will be passed onto the wrapped action object.</param>
        public GlobalSearchTrackingAction(LaunchGlobalSearchCommand searchCommand, MaxActionItem action)
            : base(action)
        {
            // Both arguments are required, since Execute uses SearchCommand without a check.
            if (searchCommand == null)
                throw new ArgumentNullException("search command is null");
            if (action == null)
                throw new ArgumentNullException("wrapped action is null");

            SearchCommand = searchCommand;
        }
        #endregion

        #region Public Field(s)/Propert(ies)
        /// <summary>
        /// Property, this holds onto a reference to the search command which tracks ALL usage
        /// of this command.
        /// </summary>
        public LaunchGlobalSearchCommand SearchCommand { get; set; }
        #endregion

        #region Public Method(s)
        /// <summary>
        /// This method is called when this action is to be executed.
        /// </summary>
        /// <param name="parameter">The parameters for this action are been specified.</param>
        public override void Execute(object parameter)
        {
            // got the new value if there is one
            int val;
            // True when this wrapper already has a count; the third execution, for example, stores
            // 3.
            bool newItem = SearchCommand.FrequencyCountMap.TryGetValue(this, out val);
            if (newItem)
            {
                val++;
                SearchCommand.FrequencyCountMap[this] = val;
            }
            else
            {
                // The first execution of this wrapper stores 1.
                SearchCommand.FrequencyCountMap[this] = 1;
            }
            
            // Counted before the wrapped action runs, so an execution that throws is still
            // counted.
            base.Execute(parameter);
        }
        #endregion
    }
}
