// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ExplorerFramework;

namespace SceneExplorer
{
    /// <summary>
    /// Walks the nodes of the host scene. The stand-in has no scene, so the walk yields nothing.
    /// </summary>
    public class INodeTraversal : IEnumerable<TraversalNode>
    {
        public IEnumerator<TraversalNode> GetEnumerator()
        {
            return Enumerable.Empty<TraversalNode>().GetEnumerator();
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
            mProperties.Add(new NodePropertyDescriptor(NameProperty.GetName(), typeof(string)));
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
        /// A property of scene nodes. Its values live in the host scene, which the stand-in does
        /// not have, so a node reads as having no value.
        /// </summary>
        private class NodePropertyDescriptor : PropertyDescriptor
        {
            private readonly Type mPropertyType;

            public NodePropertyDescriptor(string name, Type propertyType)
                : base(name, null)
            {
                mPropertyType = propertyType;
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
                return null;
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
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

        private RegisteredObjectType(string objectTypeName)
        {
            UnderlyingValue = new ObjectType(objectTypeName);
        }

        public static RegisteredObjectType Geometry
        {
            get { return sGeometry; }
        }

        public ObjectType UnderlyingValue { get; private set; }

        internal static IEnumerable<RegisteredObjectType> All
        {
            get { return new[] { Geometry }; }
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
    /// The filters of a scene explorer: its display filter list plus a model of user conditions,
    /// which filters only while enabled.
    /// </summary>
    public class SceneExplorerFilterModel : FilterModel
    {
        public SceneExplorerFilterModel()
        {
            ConditionFilterModel = new FilterModel { Enabled = false };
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
    /// A filter that keeps only the members of a named selection set of the scene.
    /// </summary>
    public class NamedSelectionSetFilterItem : IFilterItem
    {
        private readonly HashSet<TraversalNode> mMembers = new HashSet<TraversalNode>();
        private bool mEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    var handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("Enabled"));
                    }
                }
            }
        }

        public bool Filter(TraversalNode node)
        {
            return !mMembers.Contains(node);
        }
    }

    /// <summary>
    /// The named selection sets of the scene; the stand-in scene has none.
    /// </summary>
    public class NamedSelectionSetFilterItemList : ObservableCollection<NamedSelectionSetFilterItem>
    {
    }
}
