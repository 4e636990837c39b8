using ExplorerFramework;
using SceneExplorer;

namespace MaxWpfContent
{
    /// <summary>
    /// Wraps existing ScahrCommands in ExplorerCommands.
    /// </summary>
    public class SceneExplorerCommands
    {
        Explorer mExplorer;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SceneExplorerCommands()
        {
            // Every wrapper is created here, so the Explorer setter can assume none of the
            // properties is null.
            DisplayInTrackView = new ExplorerCommand { Command = DisplayNodeInTrackViewCommand.Create() };
            CopyNodes = new ExplorerCommand { Command = CopyNodesCommand.Create() };
            CutNodes = new ExplorerCommand { Command = CutNodesCommand.Create() };
            PasteNodes = new ExplorerCommand { Command = PasteNodesCommand.Create() };
            SelectInScene = new ExplorerCommand { Command = SelectInSceneCommand.Create() };
            PullSelection = new ExplorerCommand { Command = PullSelectionCommand.Create() };
            DeleteFromScene = new ExplorerCommand { Command = DeleteFromSceneCommand.Create() };
            Unlink = new ExplorerCommand { Command = UnlinkNodesCommand.Create() };
            CreateGroup = new ExplorerCommand { Command = CreateGroupCommand.Create() };
            OpenGroup = new ExplorerCommand { Command = OpenGroupCommand.Create() };
            CloseGroup = new ExplorerCommand { Command = CloseGroupCommand.Create() };
            Ungroup = new ExplorerCommand { Command = UnGroupGroupCommand.Create() };
            RemoveFromGroup = new ExplorerCommand { Command = ExcludeFromGroupCommand.Create() };
        }

        /// <summary>
        /// Implements the DisplayNodeInTrackViewCommand
        /// </summary>
        public ExplorerCommand DisplayInTrackView { get; private set; }

        /// <summary>
        /// Implements the CopyNodesCommand
        /// </summary>
        public ExplorerCommand CopyNodes { get; private set; }

        /// <summary>
        /// Implements the CutNodesCommand
        /// </summary>
        public ExplorerCommand CutNodes { get; private set; }

        /// <summary>
        /// Implements the PasteNodesCommand
        /// </summary>
        public ExplorerCommand PasteNodes { get; private set; }

        /// <summary>
        /// Implements the SelectInSceneCommand
        /// </summary>
        public ExplorerCommand SelectInScene { get; private set; }

        /// <summary>
        /// Implements the PullSelectionCommand
        /// </summary>
        public ExplorerCommand PullSelection { get; private set; }

        /// <summary>
        /// Implements the DeleteFromSceneCommand
        /// </summary>
        public ExplorerCommand DeleteFromScene { get; private set; }

        /// <summary>
        /// Implements the UnlinkNodesCommand
        /// </summary>
        public ExplorerCommand Unlink { get; private set; }

        /// <summary>
        /// Implements the CreateGroupCommand
        /// </summary>
        public ExplorerCommand CreateGroup { get; private set; }

        /// <summary>
        /// Implements the OpenGroupCommand
        /// </summary>
        public ExplorerCommand OpenGroup { get; private set; }

        /// <summary>
        /// Implements the CloseGroupCommand
        /// </summary>
        public ExplorerCommand CloseGroup { get; private set; }

        /// <summary>
        /// Implements the UnGroupGroupCommand
        /// </summary>
        public ExplorerCommand Ungroup { get; private set; }

        /// <summary>
        /// Implements the ExcludeFromGroupCommand
        /// </summary>
        public ExplorerCommand RemoveFromGroup { get; private set; }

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
                DisplayInTrackView.Explorer = value;
                CopyNodes.Explorer = value;
                CutNodes.Explorer = value;
                PasteNodes.Explorer = value;
                SelectInScene.Explorer = value;
                PullSelection.Explorer = value;
                DeleteFromScene.Explorer = value;
                Unlink.Explorer = value;
                CreateGroup.Explorer = value;
                OpenGroup.Explorer = value;
                CloseGroup.Explorer = value;
                Ungroup.Explorer = value;
                RemoveFromGroup.Explorer = value;
            }
        }
    }
}
