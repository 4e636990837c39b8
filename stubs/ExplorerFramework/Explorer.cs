// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ExplorerFramework
{
    /// <summary>
    /// A view over scene nodes that commands act on.
    /// </summary>
    public interface Explorer
    {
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
    /// A node reached by a scene traversal.
    /// </summary>
    public class TraversalNode
    {
    }

    public enum FindStyle
    {
        Strict,
        RegularExpression,
        Wildcards
    }

    /// <summary>
    /// Gives an explorer its rows: the nodes of a traversal, the properties describing them, and
    /// the filter deciding which are shown.
    /// </summary>
    public class DataFacade
    {
        private readonly string mName;
        private readonly IEnumerable<TraversalNode> mTraversal;
        private readonly ITypedList mProperties;
        private List<TraversalNode> mNodes;

        public DataFacade(string name, IEnumerable<TraversalNode> traversal, ITypedList properties)
        {
            mName = name;
            mTraversal = traversal;
            mProperties = properties;
            IncludeTraversalRoot = true;
        }

        public FilterModel FilterModel { get; set; }

        public bool IncludeTraversalRoot { get; set; }

        public string KeyFieldName { get; set; }

        public string ParentFieldName { get; set; }

        public PropertyDescriptorCollection GetItemProperties()
        {
            return mProperties.GetItemProperties(null);
        }

        /// <summary>
        /// The traversal's nodes that match. The nodes are read from the traversal once and held
        /// until ReleaseTraversalNodes.
        /// </summary>
        public List<TraversalNode> FindAll(Predicate<TraversalNode> match)
        {
            if (mNodes == null)
            {
                mNodes = mTraversal.ToList();
            }

            return mNodes.FindAll(match);
        }

        public void ReleaseTraversalNodes()
        {
            mNodes = null;
        }

        public override string ToString()
        {
            return mName;
        }
    }
}
