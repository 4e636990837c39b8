/*
 * Edits a tree of filter items, where a FilterModel holds a FilterList of conditions and nested
 * FilterModels. The add buttons and RemoveConditionCommand act on the item in the DataContext of
 * the element that raised them, and find that item's parent model by a recursive search from the
 * root. New conditions and models start disabled and turn enabled on their first property change.
 * On load, an empty root gets a default condition and disabled items get this one-shot handler,
 * which is detached again on unload. Picking a condition's property swaps the reference value
 * control's template and coerces the stored reference value to a matching type.
 */
using CSharpUtilities;
using ExplorerFramework;
using ManagedServices;
using SceneExplorer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrawingColor = System.Drawing.Color;

namespace MaxWpfContent
{
    /// <summary>
    /// A window for editing filter rules and filter models.
    /// </summary>
    public partial class SceneExplorerFilterWindow : Window
    {
        /// <summary>
        /// Command to remove a condition from a model.
        /// </summary>
        public static readonly RoutedCommand RemoveConditionCommand = new RoutedCommand();

        /// <summary>
        /// Dependency property for filter model displayed by window.
        /// </summary>
        public static readonly DependencyProperty FilterModelProperty =
            DependencyProperty.Register("FilterModel", typeof(FilterModel), typeof(SceneExplorerFilterWindow));

        /// <summary>
        /// Dependency property for properties displayed by window.
        /// 
        /// These properties should match those that will be passed to a <see cref="SceneExplorer.SceneExplorerFilterModel"/>.
        /// </summary>
        public static readonly DependencyProperty PropertiesProperty =
            DependencyProperty.Register("Properties", typeof(IEnumerable<PropertyDescriptor>), typeof(SceneExplorerFilterWindow));

        public SceneExplorerFilterWindow()
        {
            // The command binding and the two collections are plain members without change
            // notification, so they are filled before ContentGrid's DataContext is set to the
            // window and its bindings first read them.
            CommandBindings.Add(new CommandBinding(RemoveConditionCommand, HandleRemoveConditionExecuted, HandleRemoveConditionCanExecute));
            // Object types are sorted by name for display.
            ObjectTypeCollection = ObjectTypeProperty.GetRegisteredObjectTypeCollection().OrderBy(t => t.ObjectTypeName).ToArray();
            // Lists every shadow type in the order ExtendedEnum gives them;
            // ApplyReferenceValueTemplate falls back to the first of these.
            ShadowTypeCollection = ExtendedEnum<ManagedShadowType>.Values.Select(t => t.UnderlyingValue).ToArray();
            Loaded += HandleLoaded;
            Unloaded += HandleUnloaded;
            InitializeComponent();
            ContentGrid.DataContext = this;
        }

        /// <summary>
        /// The filter model edited by the window.
        /// </summary>
        public FilterModel FilterModel
        {
            get { return (FilterModel)GetValue(FilterModelProperty); }
            set { SetValue(FilterModelProperty, value); }
        }

        /// <summary>
        /// Properties supported by filter conditions.
        /// </summary>
        public IEnumerable<PropertyDescriptor> Properties
        {
            get { return (IEnumerable<PropertyDescriptor>)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }

        /// <summary>
        /// Types of objects supported by scene explorer.
        /// </summary>
        public ObjectType[] ObjectTypeCollection { get; private set; }

        /// <summary>
        /// Types of shadows supported by scene explorer.
        /// </summary>
        public ManagedShadowType[] ShadowTypeCollection { get; private set; }


        /// <summary>
        /// Adds a default condition to an empty filter model and watches disabled
        /// items for their first change.
        /// </summary>
        public void InitializeFilterModel()
        {
            // A null model is skipped.
            if (FilterModel != null && FilterModel.FilterList.Count == 0)
            {
                // An empty root gets one disabled condition on the node name, so the editor has a
                // row to start from.
                FilterModel.AddFilter(CreateDefaultCondition());
            }
            // AddEnableHandlers removes each handler before adding it, so the condition just
            // created here, which already has one, still ends up with a single subscription after
            // repeated loads.
            if (FilterModel != null)
                AddEnableHandlers(FilterModel);
        }


        private void HandleLoaded(object sender, EventArgs e)
        {
            InitializeFilterModel();
        }
        
        private void HandleUnloaded(object sender, EventArgs e)
        {
            // Only items that are still disabled lose the handler; items that were enabled in the
            // meantime already dropped it in HandleItemChanged.
            if (FilterModel != null)
                RemoveEnableHandlers(FilterModel);
        }

        private void HandleRemoveConditionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The DataContext of the element that raised the command is the item being removed.
            IFilterItem condition = (IFilterItem)((FrameworkElement)e.OriginalSource).DataContext;
            FilterModel model = FindFilterModel(condition, FilterModel);
            model.RemoveFilter(condition);
            // After the removal, each nested model that is left empty is removed from its own
            // parent, walking upward until a non-empty model or the root is reached; the root is
            // never removed. Example: for root [A, M[B]], removing B empties M, so M is removed
            // and the root becomes [A].
            while (model != FilterModel && model.FilterList.Count == 0)
            {
                FilterModel owner = FindFilterModel(model, FilterModel);
                owner.RemoveFilter(model);
                model = owner;
            }
            e.Handled = true;
        }

        private void HandleRemoveConditionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If the root holds two or more items, removal is always allowed. Otherwise the item's
            // own model must hold more than one: with root [A], A can't be removed; with root
            // [M[B]], B can't be removed; with root [M[B, C]], B can.
            if (1 < FilterModel.FilterList.Count)
            {
                e.CanExecute = true;
            }
            else
            {
                IFilterItem condition = (IFilterItem)((FrameworkElement)e.OriginalSource).DataContext;
                FilterModel owner = FindFilterModel(condition, FilterModel);
                e.CanExecute = 1 < owner.FilterList.Count;
            }
        }

        private void HandleAddConditionClicked(object sender, RoutedEventArgs e)
        {
            IFilterItem condition = (IFilterItem)((FrameworkElement)sender).DataContext;
            FilterModel owner = FindFilterModel(condition, FilterModel);
            // FindFilterModel returned the model that directly contains the item, so the index is
            // valid. The new condition goes right after the clicked item: clicking B in [A, B, C]
            // gives [A, B, new, C].
            int conditionIndex = owner.FilterList.IndexOf(condition);
            owner.FilterList.Insert(conditionIndex + 1, CreateDefaultCondition());
            e.Handled = true;
        }

        private void HandleAddModelClicked(object sender, RoutedEventArgs e)
        {
            IFilterItem condition = (IFilterItem)((FrameworkElement)sender).DataContext;
            FilterModel owner = FindFilterModel(condition, FilterModel);
            int conditionIndex = owner.FilterList.IndexOf(condition);
            // Inserts a nested model, which already holds its own default condition, right after
            // the clicked item in the same list.
            owner.FilterList.Insert(conditionIndex + 1, CreateModel());
            e.Handled = true;
        }

        private ConditionFilterItem CreateDefaultCondition()
        {
            // First throws if no descriptor is named like the node name property, so Properties
            // must be set and contain it before any default condition is made.
            PropertyDescriptor property = Properties.First(p => p.Name == SceneExplorer.NameProperty.GetName());
            ConditionFilterItem result = new ConditionFilterItem()
            {
                Property = property,
                Comparison = new StringContainsComparison(),
                ReferenceValue = string.Empty
            };
            // Starts disabled; HandleItemChanged turns it on at the first property change, for
            // example when the user edits the row.
            result.Enabled = false;
            result.PropertyChanged += HandleItemChanged;
            return result;
        }

        /// <summary>
        /// Enables a newly created or disabled item on its first change and stops
        /// listening for further changes.
        /// </summary>
        private void HandleItemChanged(object sender, EventArgs e)
        {
            IFilterItem item = (IFilterItem)sender;
            item.Enabled = true;
            // Detaching after enabling makes the handler act only once per item.
            item.PropertyChanged -= HandleItemChanged;
        }
        
        private void AddEnableHandlers(FilterModel model)
        {
            // Recurses into nested models before handling the model item itself. Only disabled
            // items are watched, because an enabled item has nothing left for the handler to
            // switch on.
            foreach (IFilterItem item in model.FilterList)
            {
                FilterModel subModel = item as FilterModel;
                if (subModel != null)
                {
                    AddEnableHandlers(subModel);
                }
                if (!item.Enabled)
                {
                    // Removing before adding keeps exactly one subscription, even for items
                    // already watched since CreateDefaultCondition or CreateModel made them.
                    item.PropertyChanged -= HandleItemChanged;
                    item.PropertyChanged += HandleItemChanged;
                }
            }
        }
        
        private void RemoveEnableHandlers(FilterModel model)
        {
            // Walks the same tree as AddEnableHandlers and detaches only from items that are still
            // disabled.
            foreach (IFilterItem item in model.FilterList)
            {
                FilterModel subModel = item as FilterModel;
                if (subModel != null)
                {
                    RemoveEnableHandlers(subModel);
                }
                if (!item.Enabled)
                {
                    item.PropertyChanged -= HandleItemChanged;
                }
            }
        }

        private FilterModel CreateModel()
        {
            var result = new FilterModel();
            result.Enabled = false;
            result.AddFilter(CreateDefaultCondition());
            // The model and its default condition each start disabled and each get their own
            // one-shot enable handler, so each is enabled by its own first change.
            result.PropertyChanged += HandleItemChanged;
            return result;
        }

        private FilterModel FindFilterModel(IFilterItem item, FilterModel current)
        {
            // Depth-first search that checks the current level before descending and returns the
            // model whose own FilterList directly contains the item, or null if none in this
            // subtree does. Example: in root [A, M[B]], B resolves to M and M resolves to the
            // root.
            if( current.FilterList.Contains(item) )
            {
                return current;
            }
            foreach( FilterModel model in current.FilterList.OfType<FilterModel>() )
            {
                FilterModel owner = FindFilterModel(item, model);
                if( owner != null )
                {
                    return owner;
                }
            }
            return null;
        }


        /// <summary>
        /// Disables accelerator keys while the window has keyboard focus, so that
        /// keys typed into the text boxes are not taken as shortcuts by MAX.
        /// 
        /// <see cref="HandleEnableAccelerators"/>
        /// </summary>
        private void HandleDisableAccelerators(object sender, EventArgs e)
        {
            AppSDK.DisableAccelerators();
        }

        /// <summary>
        /// Used in concert with <see cref="HandleDisableAccelerators"/>.
        /// </summary>
        private void HandleEnableAccelerators(object sender, EventArgs e)
        {
            AppSDK.EnableAccelerators();
        }

        /// <summary>
        /// Handles when the property is changed to adjust the reference value template
        /// to one that is appropriate for the edited reference value.  Strings get a text
        /// box, numerics get a spinner or a range, colors get a color template, and object
        /// and shadow types get their own templates.  Other types can't be edited, so the
        /// reference value control is hidden.
        /// </summary>
        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            // The sender is the row element whose DataContext is the ConditionFilterItem being
            // edited.
            FrameworkElement parent = (FrameworkElement)sender;
            ApplyReferenceValueTemplate(parent);
            AdjustComparison(parent);
        }

        private void ApplyReferenceValueTemplate(FrameworkElement parent)
        {
            ConditionFilterItem condition = (ConditionFilterItem)parent.DataContext;
            // The control is looked up by name in the row's logical tree, and a row without one is
            // left unchanged.
            Control referenceValueControl = (Control)LogicalTreeHelper.FindLogicalNode(parent, ReferenceValueControlKey);
            if( referenceValueControl == null )
            {
                return;
            }
            // Branches are tested in order, so a numeric property with a DecimalInRangeComparison
            // gets the range template before the plain numeric case. In each branch, a reference
            // value of the wrong type is replaced with a default of the right type, and a matching
            // one is kept: switching a string condition holding "abc" to a numeric property stores
            // 0M.
            if( condition.Property.PropertyType == typeof(string) )
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(StringTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is string) )
                {
                    condition.ReferenceValue = string.Empty;
                }
            }
            else if( ComparisonRegistry.NumericTypes.Contains(condition.Property.PropertyType) && condition.Comparison is DecimalInRangeComparison )
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(NumericInRangeTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is DecimalRange) )
                {
                    condition.ReferenceValue = new DecimalRange();
                }
            }
            else if( ComparisonRegistry.NumericTypes.Contains(condition.Property.PropertyType) )
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(NumericTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is decimal) )
                {
                    // Plain numeric reference values are stored as decimal, whatever the
                    // property's own numeric type.
                    condition.ReferenceValue = 0M;
                }
            }
            else if( condition.Property.PropertyType == typeof(System.Drawing.Color) )
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(ColorTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is ColorTolerance) )
                {
                    condition.ReferenceValue = new ColorTolerance();
                }
            }
            else if( condition.Property.PropertyType == typeof(ObjectType))
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(ObjectTypeTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is ObjectType) )
                {
                    condition.ReferenceValue = RegisteredObjectType.Geometry.UnderlyingValue;
                }
            }
            else if( condition.Property.PropertyType == typeof(ManagedShadowType) )
            {
                referenceValueControl.Template = (ControlTemplate)referenceValueControl.FindResource(ShadowTypeTemplateName);
                referenceValueControl.Visibility = Visibility.Visible;
                if( !(condition.ReferenceValue is ManagedShadowType) )
                {
                    // Falls back to the first shadow type, which is also the first entry of
                    // ShadowTypeCollection.
                    condition.ReferenceValue = ExtendedEnum<ManagedShadowType>.Values[0].UnderlyingValue;
                }
            }
            else
            {
                // Hidden still reserves layout space for the control, and the stored reference
                // value is left as it was.
                referenceValueControl.Visibility = Visibility.Hidden;
            }
        }

        private void AdjustComparison(FrameworkElement parent)
        {
            var comparisonSelector = (ComboBox)LogicalTreeHelper.FindLogicalNode(parent, ComparisonSelectorKey);
            // Picks the first comparison only when nothing is selected, so a choice the user
            // already made survives a property change; an empty list is left alone.
            if( comparisonSelector != null && comparisonSelector.SelectedItem == null && 0 < comparisonSelector.Items.Count )
            {
                comparisonSelector.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Template keys are resolved with FindResource, which throws when a key is missing. The
        /// last two names are control names looked up in each row, where a missing control just
        /// skips that row.
        /// </summary>
        const string StringTemplateName = "TextTemplate";
        const string NumericInRangeTemplateName = "RangeTemplate";
        const string NumericTemplateName = "SpinnerTemplate";
        const string ColorTemplateName = "ColorTemplate";
        const string ObjectTypeTemplateName = "ObjectTypeTemplate";
        const string ShadowTypeTemplateName = "ShadowTypeTemplate";
        const string ComparisonSelectorKey = "ComparisonSelector";
        const string ReferenceValueControlKey = "ReferenceValueControl";
    }
}
