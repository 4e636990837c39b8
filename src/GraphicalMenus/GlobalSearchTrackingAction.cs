using System;
using UiViewModels;

using WPFCustomControls;



using UiViewModels.Actions;

namespace MaxWpfContent.GraphicalMenus
{
    /// <summary>
    /// This class is used to Track which command was the most used.
    /// </summary>
    class GlobalSearchTrackingAction : MaxCuiCommand
    {
        /// <summary>
        /// Constructor of GlobalSearchTrackingAction class.
        /// </summary>
        /// <param name="searchCommand"> Command used.</param>
        /// <param name="action">Action item.</param>
        public GlobalSearchTrackingAction(LaunchGlobalSearchCommand searchCommand, ManagedServices.MaxActionItem action) :
            base(action)
        {
            // Check if searchCommand is null.
            if (searchCommand == null)
            {
                // The string overload takes a parameter name, so this text ends up in ParamName
                // rather than in the message.
                throw new ArgumentNullException("search command is null");
            }
            // Check if action  is null.
            if (action == null)
            {
                throw new ArgumentNullException("wrapped action is null");
            }

            // Store searchCommand reference.
            SearchCommand = searchCommand;
        }

        /// <summary>
        /// Track the search command that was executed.
        /// </summary>
        public LaunchGlobalSearchCommand SearchCommand
        {
            // The setter is public, but Execute reads it without a null check, so setting it to
            // null after construction makes Execute throw.
            get; set;
        }

        /// <summary>
        /// Execute the command and Track the Number of clicks of each command.
        /// </summary>
        /// <param name="parameter">Object parameter given as argument to the command.</param>
        public override void Execute(object parameter)
        {
            // The first run stores 1 and each later run adds one, e.g. a third run stores 3. The
            // count is taken before base.Execute, so a run where the wrapped action throws is
            // still counted.
            int clickCount = 0;
            // Track and increment the number of clicks.
            if (SearchCommand.FrequencyCountMap.TryGetValue(this, out clickCount))
            {
                // If element already exists, increment the value by 1.
                clickCount++;
                SearchCommand.FrequencyCountMap[this] = clickCount;
            }
            else
            {
                // Else, create a new element for the map.
                SearchCommand.FrequencyCountMap[this] = 1;
            }

            // Call parent method.
            base.Execute(parameter);
        }
    }
}
