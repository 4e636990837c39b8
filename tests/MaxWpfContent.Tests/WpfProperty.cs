using System.Windows;

namespace MaxWpfContent.Tests
{
    /// <summary>
    /// Sets a dependency property and calls the property-changed callback that the class
    /// registered for it, as WPF does; Mono's DependencyObject keeps the value but never calls
    /// the callback.
    /// </summary>
    static class WpfProperty
    {
        public static void Set(DependencyObject target, DependencyProperty property, object value)
        {
            object oldValue = target.GetValue(property);
            target.SetValue(property, value);
            PropertyChangedCallback callback = property.GetMetadata(target).PropertyChangedCallback;
            if (callback != null && !Equals(oldValue, value))
            {
                callback(target, new DependencyPropertyChangedEventArgs(property, oldValue, value));
            }
        }
    }
}
