// Stand-in for the host's API, written from this project's calls.
using System.Linq;
using ExplorerFramework;

namespace SceneExplorer
{
    // The scene commands act on the scene through their Explorer; IsValid is the base rule (an
    // explorer is set). Pull and select-in-scene move the selection between the explorer and the
    // stand-in scene. The others change the host's 3D scene (containers, groups, links, copies,
    // deletion, the track view), which is not rebuilt: their Execute stays empty.

    /// <summary>
    /// Selects in the explorer the nodes selected in the scene.
    /// </summary>
    public class PullSelectionCommand : Command
    {
        public static Command Create()
        {
            return new PullSelectionCommand();
        }

        public override void Execute()
        {
            Explorer.SetSelectedNodes(Scene.Selection.Cast<TraversalNode>().ToList());
        }
    }

    /// <summary>
    /// Selects in the scene the nodes selected in the explorer.
    /// </summary>
    public class SelectInSceneCommand : Command
    {
        public static Command Create()
        {
            return new SelectInSceneCommand();
        }

        public override void Execute()
        {
            Scene.Select(Explorer.GetSelectedNodes());
        }
    }

    /// <summary>
    /// Inherits a container into the scene.
    /// </summary>
    public class InheritContainerCommand : Command
    {
        public static Command Create()
        {
            return new InheritContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Creates a container holding the selected nodes.
    /// </summary>
    public class CreateContainerFromSelectionCommand : Command
    {
        public static Command Create()
        {
            return new CreateContainerFromSelectionCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Adds the selected nodes to a container.
    /// </summary>
    public class AddToContainerCommand : Command
    {
        public static Command Create()
        {
            return new AddToContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Removes the selected nodes from their container.
    /// </summary>
    public class RemoveFromContainerCommand : Command
    {
        public static Command Create()
        {
            return new RemoveFromContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Unloads the selected containers.
    /// </summary>
    public class UnloadContainerCommand : Command
    {
        public static Command Create()
        {
            return new UnloadContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Loads the selected containers.
    /// </summary>
    public class LoadContainerCommand : Command
    {
        public static Command Create()
        {
            return new LoadContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Saves the selected containers.
    /// </summary>
    public class SaveContainerCommand : Command
    {
        public static Command Create()
        {
            return new SaveContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Updates the selected containers from their source.
    /// </summary>
    public class UpdateContainerCommand : Command
    {
        public static Command Create()
        {
            return new UpdateContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Reloads the selected containers.
    /// </summary>
    public class ReloadContainerCommand : Command
    {
        public static Command Create()
        {
            return new ReloadContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Makes the selected containers unique.
    /// </summary>
    public class MakeUniqueContainerCommand : Command
    {
        public static Command Create()
        {
            return new MakeUniqueContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Merges the last source of the selected containers.
    /// </summary>
    public class MergeLastContainerCommand : Command
    {
        public static Command Create()
        {
            return new MergeLastContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Makes the selected containers editable.
    /// </summary>
    public class EditContainerCommand : Command
    {
        public static Command Create()
        {
            return new EditContainerCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Shows the selected nodes in the track view.
    /// </summary>
    public class DisplayNodeInTrackViewCommand : Command
    {
        public static Command Create()
        {
            return new DisplayNodeInTrackViewCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Copies the selected nodes.
    /// </summary>
    public class CopyNodesCommand : Command
    {
        public static Command Create()
        {
            return new CopyNodesCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Cuts the selected nodes.
    /// </summary>
    public class CutNodesCommand : Command
    {
        public static Command Create()
        {
            return new CutNodesCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Pastes the copied or cut nodes.
    /// </summary>
    public class PasteNodesCommand : Command
    {
        public static Command Create()
        {
            return new PasteNodesCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Deletes the selected nodes from the scene.
    /// </summary>
    public class DeleteFromSceneCommand : Command
    {
        public static Command Create()
        {
            return new DeleteFromSceneCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Unlinks the selected nodes from their parents.
    /// </summary>
    public class UnlinkNodesCommand : Command
    {
        public static Command Create()
        {
            return new UnlinkNodesCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Groups the selected nodes.
    /// </summary>
    public class CreateGroupCommand : Command
    {
        public static Command Create()
        {
            return new CreateGroupCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Opens the selected groups.
    /// </summary>
    public class OpenGroupCommand : Command
    {
        public static Command Create()
        {
            return new OpenGroupCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Closes the selected groups.
    /// </summary>
    public class CloseGroupCommand : Command
    {
        public static Command Create()
        {
            return new CloseGroupCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Ungroups the selected groups.
    /// </summary>
    public class UnGroupGroupCommand : Command
    {
        public static Command Create()
        {
            return new UnGroupGroupCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Removes the selected nodes from their group.
    /// </summary>
    public class ExcludeFromGroupCommand : Command
    {
        public static Command Create()
        {
            return new ExcludeFromGroupCommand();
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Opens the selected containers, or closes them.
    /// </summary>
    public class OpenContainerCommand : Command
    {
        public static Command CreateOpenContainerCommand()
        {
            return new OpenContainerCommand();
        }

        public static Command CreateCloseContainerCommand()
        {
            return new OpenContainerCommand();
        }

        public override void Execute()
        {
        }
    }
}
