using ExplorerFramework;
using SceneExplorer;

namespace MaxWpfContent
{
    /// <summary>
    /// Wraps existing ScahrCommands in ExplorerCommands.
    /// </summary>
    public class ContainerCommands
    {
        /// <summary>
        /// Backing field for the Explorer property, which also pushes its value into every wrapped
        /// command.
        /// </summary>
        Explorer mExplorer;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ContainerCommands()
        {
            // Every wrapper is created here, so the Explorer setter can assume none of the
            // properties is null.
            Inherit = new ExplorerCommand { Command = InheritContainerCommand.Create() };
            CreateFromSelection = new ExplorerCommand { Command = CreateContainerFromSelectionCommand.Create() };
            AddSelected = new ExplorerCommand { Command = AddToContainerCommand.Create() };
            RemoveSelected = new ExplorerCommand { Command = RemoveFromContainerCommand.Create() };
            Unload = new ExplorerCommand { Command = UnloadContainerCommand.Create() };
            Load = new ExplorerCommand { Command = LoadContainerCommand.Create() };
            Close = new ExplorerCommand { Command = OpenContainerCommand.CreateCloseContainerCommand() };
            Open = new ExplorerCommand { Command = OpenContainerCommand.CreateOpenContainerCommand() };
            Save = new ExplorerCommand { Command = SaveContainerCommand.Create() };
            Update = new ExplorerCommand { Command = UpdateContainerCommand.Create() };
            Reload = new ExplorerCommand { Command = ReloadContainerCommand.Create() };
            MakeUnique = new ExplorerCommand { Command = MakeUniqueContainerCommand.Create() };
            Merge = new ExplorerCommand { Command = MergeLastContainerCommand.Create() };
            Edit = new ExplorerCommand { Command = EditContainerCommand.Create() } ;
        }

        /// <summary>
        /// Implements the InheritContainer command
        /// </summary>
        public ExplorerCommand Inherit { get; private set; }

        /// <summary>
        /// Implements the CreateContainerFromSelection command
        /// </summary>
        public ExplorerCommand CreateFromSelection { get; private set; }

        /// <summary>
        /// Implements the AddSelected command
        /// </summary>
        public ExplorerCommand AddSelected { get; private set; }

        /// <summary>
        /// Implements the RemoveSelected command
        /// </summary>
        public ExplorerCommand RemoveSelected { get; private set; }

        /// <summary>
        /// Implements the Unload command
        /// </summary>
        public ExplorerCommand Unload { get; private set; }

        /// <summary>
        /// Implements the Load command
        /// </summary>
        public ExplorerCommand Load { get; private set; }

        /// <summary>
        /// Implements the Close command
        /// </summary>
        public ExplorerCommand Close { get; private set; }

        /// <summary>
        /// Implements the Open command
        /// </summary>
        public ExplorerCommand Open { get; private set; }

        /// <summary>
        /// Implements the Save command
        /// </summary>
        public ExplorerCommand Save { get; private set; }

        /// <summary>
        /// Implements the Update command
        /// </summary>
        public ExplorerCommand Update { get; private set; }

        /// <summary>
        /// Implements the Reload command
        /// </summary>
        public ExplorerCommand Reload { get; private set; }

        /// <summary>
        /// Implements the MakeUnique command
        /// </summary>
        public ExplorerCommand MakeUnique { get; private set; }

        /// <summary>
        /// Implements the MergeLast command
        /// </summary>
        public ExplorerCommand Merge { get; private set; }

        /// <summary>
        /// Implements the Edit command
        /// </summary>
        public ExplorerCommand Edit { get; private set; }

        /// <summary>
        /// Set the Explorer in all of the commands.
        /// </summary>
        public Explorer Explorer
        {
            get { return mExplorer; }
            // Each command added in the constructor must also be listed here, or it keeps acting
            // on the previous explorer.
            set
            {
                mExplorer = value;
                Inherit.Explorer = value;
                CreateFromSelection.Explorer = value;
                AddSelected.Explorer = value;
                RemoveSelected.Explorer = value;
                Unload.Explorer = value;
                Load.Explorer = value;
                Close.Explorer = value;
                Open.Explorer = value;
                Save.Explorer = value;
                Update.Explorer = value;
                Reload.Explorer = value;
                MakeUnique.Explorer = value;
                Merge.Explorer = value;
                Edit.Explorer = value;
            }
        }
    }
}
