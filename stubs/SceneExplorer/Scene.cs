// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ExplorerFramework;
using ManagedServices;

namespace SceneExplorer
{
    /// <summary>
    /// The host's scene, which a run fills: a root, the nodes under it (each added after its
    /// parent), the named selection sets and the selected nodes. Changing the selection raises SceneSelectionChanged, as
    /// the host does.
    /// </summary>
    public static class Scene
    {
        private static readonly SceneNode sRoot = new SceneNode("Scene Root", null, null);
        private static readonly List<SceneNode> sNodes = new List<SceneNode>();
        private static List<SceneNode> sSelection = new List<SceneNode>();
        private static readonly List<KeyValuePair<string, List<SceneNode>>> sSelectionSets = new List<KeyValuePair<string, List<SceneNode>>>();

        internal static SceneNode Root
        {
            get { return sRoot; }
        }

        public static IEnumerable<SceneNode> Nodes
        {
            get { return sNodes.ToList(); }
        }

        public static List<SceneNode> Selection
        {
            get { return sSelection.ToList(); }
        }

        /// <summary>
        /// Adds a node under parent, or under the root when parent is null.
        /// </summary>
        public static SceneNode AddNode(string name, RegisteredObjectType type, SceneNode parent)
        {
            var node = new SceneNode(name, type.UnderlyingValue, parent ?? sRoot);
            sNodes.Add(node);
            return node;
        }

        internal static IEnumerable<KeyValuePair<string, List<SceneNode>>> SelectionSets
        {
            get { return sSelectionSets.ToList(); }
        }

        /// <summary>
        /// Adds a named selection set holding the given nodes.
        /// </summary>
        public static void AddSelectionSet(string name, IEnumerable<SceneNode> members)
        {
            sSelectionSets.Add(new KeyValuePair<string, List<SceneNode>>(name, members.ToList()));
        }

        public static void Select(IEnumerable<TraversalNode> nodes)
        {
            sSelection = nodes.OfType<SceneNode>().Distinct().ToList();
            MaxNotificationListener.Raise(MaxNotificationCodes.SceneSelectionChanged);
        }

        /// <summary>
        /// Leaves only the root, with nothing selected and no selection sets.
        /// </summary>
        public static void Clear()
        {
            sNodes.Clear();
            sSelectionSets.Clear();
            sSelection.Clear();
        }
    }

    /// <summary>
    /// A node of the scene: its name and object type (none for the root).
    /// </summary>
    public class SceneNode : TraversalNode
    {
        internal SceneNode(string name, ObjectType objectType, SceneNode parent)
        {
            Name = name;
            ObjectType = objectType;
            Parent = parent;
        }

        public string Name { get; set; }

        public ObjectType ObjectType { get; private set; }
    }

    /// <summary>
    /// Walks the scene: its root first, then its nodes, parents before their children.
    /// </summary>
    public class INodeTraversal : IEnumerable<TraversalNode>
    {
        public IEnumerator<TraversalNode> GetEnumerator()
        {
            return new[] { Scene.Root }.Concat(Scene.Nodes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The node properties a scene explorer can show as columns and filter on.
    /// </summary>
    public class NodePropertyRegistry : ITypedList
    {
        private static readonly NodePropertyRegistry sInstance = new NodePropertyRegistry();

        private readonly List<PropertyDescriptor> mProperties = new List<PropertyDescriptor>();

        private NodePropertyRegistry()
        {
            mProperties.Add(new NodePropertyDescriptor(NameProperty.GetName(), typeof(string),
                node => node.Name, (node, value) => node.Name = (string)value));
        }

        public static NodePropertyRegistry GetInstance()
        {
            return sInstance;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return new PropertyDescriptorCollection(mProperties.ToArray(), true);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return typeof(TraversalNode).Name;
        }

        /// <summary>
        /// A property of scene nodes, read and written on the node.
        /// </summary>
        private class NodePropertyDescriptor : PropertyDescriptor
        {
            private readonly Type mPropertyType;
            private readonly Func<SceneNode, object> mGetValue;
            private readonly Action<SceneNode, object> mSetValue;

            public NodePropertyDescriptor(string name, Type propertyType, Func<SceneNode, object> getValue, Action<SceneNode, object> setValue)
                : base(name, null)
            {
                mPropertyType = propertyType;
                mGetValue = getValue;
                mSetValue = setValue;
            }

            public override Type ComponentType
            {
                get { return typeof(TraversalNode); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return mPropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return mGetValue((SceneNode)component);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                mSetValue((SceneNode)component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }

    public static class NameProperty
    {
        /// <summary>
        /// The key of the node name property, also the field name of the name column.
        /// </summary>
        public static string GetName()
        {
            return "Name";
        }
    }

    /// <summary>
    /// A kind of scene object, such as geometry.
    /// </summary>
    public class ObjectType
    {
        internal ObjectType(string objectTypeName)
        {
            ObjectTypeName = objectTypeName;
        }

        public string ObjectTypeName { get; private set; }

        public override string ToString()
        {
            return ObjectTypeName;
        }
    }

    /// <summary>
    /// The object types registered with the scene explorer.
    /// </summary>
    public class RegisteredObjectType
    {
        private static readonly RegisteredObjectType sGeometry = new RegisteredObjectType("Geometry");
        private static readonly RegisteredObjectType sHelper = new RegisteredObjectType("Helper");

        private RegisteredObjectType(string objectTypeName)
        {
            UnderlyingValue = new ObjectType(objectTypeName);
        }

        public static RegisteredObjectType Geometry
        {
            get { return sGeometry; }
        }

        public static RegisteredObjectType Helper
        {
            get { return sHelper; }
        }

        public ObjectType UnderlyingValue { get; private set; }

        internal static IEnumerable<RegisteredObjectType> All
        {
            get { return new[] { Geometry, Helper }; }
        }
    }

    public static class ObjectTypeProperty
    {
        public static IEnumerable<ObjectType> GetRegisteredObjectTypeCollection()
        {
            return RegisteredObjectType.All.Select(t => t.UnderlyingValue).ToList();
        }
    }

    /// <summary>
    /// The filters of a scene explorer: its display filter list (one item per registered object
    /// type) plus a model of user conditions, which filters only while enabled. A change of the
    /// condition model is a change of this model.
    /// </summary>
    public class SceneExplorerFilterModel : FilterModel
    {
        public SceneExplorerFilterModel()
        {
            ConditionFilterModel = new FilterModel { Enabled = false };
            ConditionFilterModel.PropertyChanged += (sender, e) => OnPropertyChanged("ConditionFilterModel");
            foreach (ObjectType type in ObjectTypeProperty.GetRegisteredObjectTypeCollection())
            {
                AddFilter(new ObjectTypeFilterItem(type));
            }
        }

        public FilterModel ConditionFilterModel { get; private set; }

        public override bool Filter(TraversalNode node)
        {
            return base.Filter(node) || ConditionFilterModel.Filter(node);
        }

        /// <summary>
        /// A copy of the current state: which list items are enabled, and the condition model
        /// with its conditions.
        /// </summary>
        public SceneExplorerFilterConfiguration CreateConfiguration()
        {
            return new SceneExplorerFilterConfiguration(
                FilterList.Select(item => item.Enabled).ToList(),
                ConditionFilterModel.Enabled,
                ConditionFilterModel.FilterList.Select(Copy).ToList());
        }

        /// <summary>
        /// Restores a state written by CreateConfiguration. A null configuration leaves the filters
        /// as they are.
        /// </summary>
        public void ApplyConfiguration(SceneExplorerFilterConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            for (int i = 0; i < FilterList.Count && i < configuration.ItemsEnabled.Count; ++i)
            {
                FilterList[i].Enabled = configuration.ItemsEnabled[i];
            }

            ConditionFilterModel.FilterList.Clear();
            foreach (IFilterItem item in configuration.Conditions)
            {
                ConditionFilterModel.AddFilter(Copy(item));
            }

            ConditionFilterModel.Enabled = configuration.ConditionsEnabled;
        }

        private static IFilterItem Copy(IFilterItem item)
        {
            var condition = item as ConditionFilterItem;
            if (condition != null)
            {
                return new ConditionFilterItem
                {
                    Property = condition.Property,
                    Comparison = condition.Comparison,
                    ReferenceValue = condition.ReferenceValue,
                    Enabled = condition.Enabled
                };
            }

            var model = item as FilterModel;
            if (model != null)
            {
                var copy = new FilterModel { Enabled = model.Enabled };
                foreach (IFilterItem child in model.FilterList)
                {
                    copy.AddFilter(Copy(child));
                }

                return copy;
            }

            return item;
        }
    }

    /// <summary>
    /// Saved state of a SceneExplorerFilterModel.
    /// </summary>
    public class SceneExplorerFilterConfiguration
    {
        internal SceneExplorerFilterConfiguration(List<bool> itemsEnabled, bool conditionsEnabled, List<IFilterItem> conditions)
        {
            ItemsEnabled = itemsEnabled;
            ConditionsEnabled = conditionsEnabled;
            Conditions = conditions;
        }

        internal List<bool> ItemsEnabled { get; private set; }

        internal bool ConditionsEnabled { get; private set; }

        internal List<IFilterItem> Conditions { get; private set; }
    }

    /// <summary>
    /// A display filter: while enabled, it hides the nodes of one object type.
    /// </summary>
    public class ObjectTypeFilterItem : FilterItem
    {
        private readonly ObjectType mObjectType;

        internal ObjectTypeFilterItem(ObjectType objectType)
        {
            mObjectType = objectType;
        }

        public override bool Filter(TraversalNode node)
        {
            var sceneNode = node as SceneNode;
            return sceneNode != null && sceneNode.ObjectType == mObjectType;
        }
    }

    /// <summary>
    /// A named selection set of the scene, as a filter that keeps only its members. It shows
    /// its name.
    /// </summary>
    public class NamedSelectionSetFilterItem : FilterItem
    {
        private readonly string mName;
        private readonly List<SceneNode> mMembers;

        internal NamedSelectionSetFilterItem(string name, List<SceneNode> members)
        {
            mName = name;
            mMembers = members;
        }

        public override bool Filter(TraversalNode node)
        {
            return !mMembers.Contains(node);
        }

        public override string ToString()
        {
            return mName;
        }
    }

    /// <summary>
    /// The named selection sets of the scene, one item per set.
    /// </summary>
    public class NamedSelectionSetFilterItemList : ObservableCollection<NamedSelectionSetFilterItem>
    {
        public NamedSelectionSetFilterItemList()
            : base(Scene.SelectionSets.Select(set => new NamedSelectionSetFilterItem(set.Key, set.Value)))
        {
        }
    }
}
