using System;
using System.Collections.Generic;
using System.Linq;
using CSharpUtilities;
using SceneExplorer;
using UiViewModels.Actions;

namespace MaxWpfContent
{
    /// <summary>
    /// Builds one Scene Explorer action for each configuration, both in a batch and on demand.
    /// </summary>
    class SceneExplorerActionItemCreator : ICuiActionCreator, IDynamicActionCreator
    {
        #region Construction, Destruction, Initialization

        //
        // Singleton pattern
        //

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static SceneExplorerActionItemCreator Instance { get; private set; }

        /// <summary>
        /// Static ctor
        /// </summary>
        static SceneExplorerActionItemCreator()
        {
            Instance = new SceneExplorerActionItemCreator();
        }

        #endregion

        #region ICuiActionCreator Members

        /// <summary>
        /// Create a new action item for each Scene Explorer configuration.
        /// </summary>
        /// <returns> An enumerable of Scene Explorer control builders. </returns>
        public IEnumerable<ICuiAction> BatchCreateActionItems()
        {
            // The query is evaluated lazily, so it uses the configurations that exist when it is
            // enumerated.
            return ConfigurationManager.Instance.Configurations.Select(c => (ICuiAction)new SceneExplorerControlBuilder { Configuration = c });
        }

        /// <summary>
        /// An event fired when an action item is created.
        /// </summary>
        public event EventHandler<ActionItemEventArgs> ActionItemCreated;

        #endregion

        #region IDynamicActionCreator

        /// <summary>
        /// Create an action item for a configuration
        /// </summary>
        public void CreateActionItem(SceneExplorerConfiguration configuration)
        {
            // Configurations added later are announced through the event instead of being returned
            // by BatchCreateActionItems.
            var eventArgs = new ActionItemEventArgs { Action = new SceneExplorerControlBuilder { Configuration = configuration} };
            OnActionItemCreated(eventArgs);
        }

        /// <summary>
        /// Event dispatch method. 
        /// </summary>
        /// <param name="e">
        /// Event arguements for the ActionItemCreated event.
        /// </param>
        protected virtual void OnActionItemCreated(ActionItemEventArgs e)
        {
            DelegateCaller.Call(ActionItemCreated, this, e);
        }

        #endregion
    }
}
