// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ExplorerFramework
{
    /// <summary>
    /// A view over scene nodes that commands act on, through the nodes of its selected rows.
    /// </summary>
    public interface Explorer
    {
        List<TraversalNode> GetSelectedNodes();

        void SetSelectedNodes(List<TraversalNode> nodes);
    }

    /// <summary>
    /// An action on an explorer. Callers set Explorer before asking IsValid or calling Execute.
    /// </summary>
    public abstract class Command
    {
        public Explorer Explorer { get; set; }

        /// <summary>
        /// A command can run only once it has an explorer to act on.
        /// </summary>
        public virtual bool IsValid()
        {
            return Explorer != null;
        }

        public abstract void Execute();
    }

    /// <summary>
    /// A node reached by a scene traversal; Parent is the node it hangs under, null for the root.
    /// </summary>
    public class TraversalNode
    {
        public TraversalNode Parent { get; protected set; }
    }

    public enum FindStyle
    {
        Strict,
        RegularExpression,
        Wildcards
    }

    /// <summary>
    /// Gives an explorer its rows: the nodes of a traversal (its first node is the traversal
    /// root), the properties describing them, and the filter deciding which are shown.
    /// FilterChanged is raised when the filter model is replaced or changes, and when the root is
    /// included or left out.
    /// </summary>
    public class DataFacade
    {
        private readonly IEnumerable<TraversalNode> mTraversal;
        private readonly ITypedList mProperties;
        private List<TraversalNode> mNodes;
        private FilterModel mFilterModel;
        private bool mIncludeTraversalRoot = true;

        public DataFacade(string name, IEnumerable<TraversalNode> traversal, ITypedList properties)
        {
            mTraversal = traversal;
            mProperties = properties;
        }

        public event EventHandler FilterChanged;

        public FilterModel FilterModel
        {
            get { return mFilterModel; }
            set
            {
                if (mFilterModel != null)
                {
                    mFilterModel.PropertyChanged -= HandleFilterModelChanged;
                }

                mFilterModel = value;
                if (mFilterModel != null)
                {
                    mFilterModel.PropertyChanged += HandleFilterModelChanged;
                }

                OnFilterChanged();
            }
        }

        public bool IncludeTraversalRoot
        {
            get { return mIncludeTraversalRoot; }
            set
            {
                mIncludeTraversalRoot = value;
                OnFilterChanged();
            }
        }

        public string KeyFieldName { get; private set; }

        public string ParentFieldName { get; private set; }

        public PropertyDescriptorCollection GetItemProperties()
        {
            return mProperties.GetItemProperties(null);
        }

        /// <summary>
        /// The traversal's nodes that match, the root left out unless IncludeTraversalRoot. The
        /// nodes are read from the traversal once and held until ReleaseTraversalNodes.
        /// </summary>
        public List<TraversalNode> FindAll(Predicate<TraversalNode> match)
        {
            if (mNodes == null)
            {
                mNodes = mTraversal.ToList();
            }

            return mNodes.Skip(IncludeTraversalRoot ? 0 : 1).Where(node => match(node)).ToList();
        }

        public void ReleaseTraversalNodes()
        {
            mNodes = null;
        }

        private void HandleFilterModelChanged(object sender, PropertyChangedEventArgs e)
        {
            OnFilterChanged();
        }

        private void OnFilterChanged()
        {
            var handler = FilterChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
