/*
 * Describes a dockable Scene Explorer panel for the Customize User Interface dialog. Its labels
 * come from the assigned configuration's name, and CreateDockableContent builds a new
 * SceneExplorerControl bound to that configuration each time it is called.
 */
using ManagedServices;
using SceneExplorer;
using System;
using UiViewModels.Actions;
using UiViewModels.Actions.DockStates;


namespace MaxWpfContent
{
    /// <summary>
    /// Custom command for generating Customize User Interface dialog actions that
    /// create a dockable Scene Explorer for a configuration.
    /// </summary>
    internal class SceneExplorerControlBuilder : CuiDockableContentAdapter
    {
        /// <summary>
        /// Must be assigned before any label is read or content is created, because ActionText
        /// reads its Name and ButtonText, WindowTitle and InternalActionText all return ActionText.
        /// </summary>
        public SceneExplorerConfiguration Configuration { get; set; }
        public override string ActionText
        {
            get { return Configuration.Name; }
        }

        public override string ButtonText
        {
            get { return ActionText; }
        }

        public override string ObjectName
        {
            get { return "Scene Exlporer"; }
        }

        public override string WindowTitle
        {
            get { return ActionText; }
        }

        public override string Category
        {
            get { return MaxWpfContentResources.Resources["SceneExplorerCategory"].ToString(); }
        }

        public override Type ContentType
		{
			get { return typeof(SceneExplorerControl); }
		}
        
        public override object CreateDockableContent()
        {
            var control = new SceneExplorerControl();
            // The data facade is named after the configuration, walks nodes with a new
            // INodeTraversal and reads node properties from the shared NodePropertyRegistry
            // instance.
            control.DataFacade = new ExplorerFramework.DataFacade(Configuration.Name, new INodeTraversal(), NodePropertyRegistry.GetInstance());
            control.DataFacade.FilterModel = new SceneExplorerFilterModel();
            control.DataFacade.IncludeTraversalRoot = false;
            // The configuration object itself is handed to the control as its view, not a copy of
            // it.
            control.View = Configuration;
            return control;
        }

        public override Dock DockingModes
        {
            // The flags are combined so the panel can dock on any of the four sides.
            get { return Dock.Left | Dock.Right | Dock.Top | Dock.Bottom; }
        }

        public override string InternalActionText
        {
            get { return ActionText; }
        }

        public override string InternalCategory
        {
            get { return "Scene Explorer"; }
        }
    }
}
