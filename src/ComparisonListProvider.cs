using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using ExplorerFramework;
using System.ComponentModel;

namespace MaxWpfContent
{
    /// <summary>
    /// Implements the IValueConverter interface so that objects / properties may be converted
    /// to IEnumerables of IExplorerComparisons.
    /// </summary>
    public class ComparisonListProvider : MarkupExtension, IValueConverter
    {
        public static readonly ComparisonListProvider Converter = new ComparisonListProvider();

        #region IValueConverter Members

        /// <summary>
        /// Converts either a PropertyDescriptor or a Type into an IEnumerable of IExplorerComparisons.
        /// </summary>
        /// <param name="value">Can either be a PropertyDescriptor or a Type.</param>
        /// <param name="targetType">This parameter is ignored.</param>
        /// <param name="parameter">This parameter is expected to be a ComparisonRegistry.</param>
        /// <param name="culture">This parameter is ignored.</param>
        /// <returns>An IEnumerable of IExplorerComparisons</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or wrong-typed parameter falls back to the general registry rather than
            // failing.
            ComparisonRegistry registry = parameter as ComparisonRegistry;
            if (registry == null)
                registry = ComparisonRegistry.GeneralRegistry;

            // A property descriptor is tried first, so a registry entry for that specific property
            // wins over one for its type.
            PropertyDescriptor prop = value as PropertyDescriptor;
            if (prop != null)
            {
                object availableComparisons = registry.GetComparisons(prop);
                if (availableComparisons != null)
                    return availableComparisons;
                // Only when the property has no comparisons of its own are the comparisons for its
                // property type used.
                return registry.GetComparisons(prop.PropertyType);
            }

            Type type = value as Type;
            if (null != type)
                return registry.GetComparisons(type);

            // Any other value, including null, yields UnsetValue so the binding uses its fallback
            // instead of an empty list.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// No implementation exists for converting back.
        /// </summary>
        /// <exception cref="NotImplementedException"/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; bindings using this converter must not be TwoWay.
            throw new NotImplementedException();
        }

        #endregion

        #region MarkupExtension Members

        /// <summary>
        /// Provides this markupextension as value
        /// </summary>
        /// <param name="serviceProvider">Not used</param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use returns the same shared instance, so the converter must hold no
            // per-use state.
            return Converter;
        }

        #endregion
    }
}
