// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ExplorerFramework
{
    /// <summary>
    /// A rule on nodes. Filter returns true for a node the rule excludes.
    /// </summary>
    public interface IFilterItem : INotifyPropertyChanged
    {
        bool Enabled { get; set; }

        bool Filter(TraversalNode node);
    }

    /// <summary>
    /// A list of filter items that is itself a filter item. An enabled model excludes a node that
    /// any of its enabled items excludes. PropertyChanged is raised for the model's own changes,
    /// for changes of the list and for changes of any item in it.
    /// </summary>
    public class FilterModel : IFilterItem
    {
        private bool mEnabled = true;

        public FilterModel()
        {
            FilterList = new ObservableCollection<IFilterItem>();
            FilterList.CollectionChanged += HandleFilterListChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<IFilterItem> FilterList { get; private set; }

        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public void AddFilter(IFilterItem item)
        {
            FilterList.Add(item);
        }

        public void RemoveFilter(IFilterItem item)
        {
            FilterList.Remove(item);
        }

        public virtual bool Filter(TraversalNode node)
        {
            return Enabled && FilterList.Any(item => item.Enabled && item.Filter(node));
        }

        /// <summary>
        /// True when some enabled item would take part in filtering (for a nested model, when it
        /// has an enabled item itself).
        /// </summary>
        public bool IsAnyFilterEnabled()
        {
            return FilterList.Any(item =>
            {
                var model = item as FilterModel;
                return item.Enabled && (model == null || model.IsAnyFilterEnabled());
            });
        }

        public void EnableFilterList(IEnumerable<IFilterItem> items)
        {
            foreach (IFilterItem item in items.ToList())
            {
                item.Enabled = true;
            }
        }

        public void DisableFilterList(IEnumerable<IFilterItem> items)
        {
            foreach (IFilterItem item in items.ToList())
            {
                item.Enabled = false;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void HandleFilterListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IFilterItem item in e.OldItems)
                {
                    item.PropertyChanged -= HandleItemChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (IFilterItem item in e.NewItems)
                {
                    item.PropertyChanged += HandleItemChanged;
                }
            }

            OnPropertyChanged("FilterList");
        }

        private void HandleItemChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FilterList");
        }
    }

    /// <summary>
    /// A filter item whose properties report their changes.
    /// </summary>
    public abstract class FilterItem : IFilterItem
    {
        private bool mEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Enabled
        {
            get { return mEnabled; }
            set { Set(ref mEnabled, value, "Enabled"); }
        }

        public abstract bool Filter(TraversalNode node);

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Compares a node's property value with a reference value; the node is excluded when the
    /// comparison fails. A new condition is enabled.
    /// </summary>
    public class ConditionFilterItem : FilterItem
    {
        private PropertyDescriptor mProperty;
        private IExplorerComparison mComparison;
        private object mReferenceValue;

        public ConditionFilterItem()
        {
            Enabled = true;
        }

        public PropertyDescriptor Property
        {
            get { return mProperty; }
            set { Set(ref mProperty, value, "Property"); }
        }

        public IExplorerComparison Comparison
        {
            get { return mComparison; }
            set { Set(ref mComparison, value, "Comparison"); }
        }

        public object ReferenceValue
        {
            get { return mReferenceValue; }
            set { Set(ref mReferenceValue, value, "ReferenceValue"); }
        }

        public override bool Filter(TraversalNode node)
        {
            if (Property == null || Comparison == null)
            {
                return false;
            }

            return !Comparison.Compare(Property.GetValue(node), ReferenceValue);
        }
    }

    /// <summary>
    /// A test of a property value against a reference value.
    /// </summary>
    public interface IExplorerComparison
    {
        bool Compare(object value, object referenceValue);
    }

    /// <summary>
    /// The value's text contains the reference text, ignoring case.
    /// </summary>
    public class StringContainsComparison : IExplorerComparison
    {
        public bool Compare(object value, object referenceValue)
        {
            string text = value == null ? string.Empty : value.ToString();
            string part = referenceValue == null ? string.Empty : referenceValue.ToString();
            return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public override string ToString()
        {
            return "contains";
        }
    }

    /// <summary>
    /// The numeric value lies within the reference DecimalRange, ends included.
    /// </summary>
    public class DecimalInRangeComparison : IExplorerComparison
    {
        public bool Compare(object value, object referenceValue)
        {
            var range = referenceValue as DecimalRange;
            if (range == null || value == null || !ComparisonRegistry.NumericTypes.Contains(value.GetType()))
            {
                return false;
            }

            decimal number = Convert.ToDecimal(value);
            return range.Minimum <= number && number <= range.Maximum;
        }

        public override string ToString()
        {
            return "in range";
        }
    }

    public class DecimalRange
    {
        public decimal Minimum { get; private set; }

        public decimal Maximum { get; private set; }
    }

    public class ColorTolerance
    {
    }

    /// <summary>
    /// The comparisons offered for a property, or for values of a type.
    /// </summary>
    public class ComparisonRegistry
    {
        private static readonly HashSet<Type> sNumericTypes = new HashSet<Type>
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        private static readonly ComparisonRegistry sGeneralRegistry = CreateGeneralRegistry();

        private readonly Dictionary<Type, IExplorerComparison[]> mByType = new Dictionary<Type, IExplorerComparison[]>();

        private ComparisonRegistry()
        {
        }

        /// <summary>
        /// The registry of the comparisons this framework defines, by value type.
        /// </summary>
        public static ComparisonRegistry GeneralRegistry
        {
            get { return sGeneralRegistry; }
        }

        public static ReadOnlyCollection<Type> NumericTypes
        {
            get { return new ReadOnlyCollection<Type>(sNumericTypes.ToList()); }
        }

        /// <summary>
        /// The comparisons registered for this very property, or null when there are none; this
        /// framework registers none by property.
        /// </summary>
        public IEnumerable<IExplorerComparison> GetComparisons(PropertyDescriptor property)
        {
            return null;
        }

        /// <summary>
        /// The comparisons registered for values of this type, or null when there are none.
        /// </summary>
        public IEnumerable<IExplorerComparison> GetComparisons(Type type)
        {
            IExplorerComparison[] result;
            return mByType.TryGetValue(type, out result) ? result : null;
        }

        private static ComparisonRegistry CreateGeneralRegistry()
        {
            var registry = new ComparisonRegistry();
            registry.mByType[typeof(string)] = new IExplorerComparison[] { new StringContainsComparison() };
            foreach (Type type in sNumericTypes)
            {
                registry.mByType[type] = new IExplorerComparison[] { new DecimalInRangeComparison() };
            }

            return registry;
        }
    }
}
