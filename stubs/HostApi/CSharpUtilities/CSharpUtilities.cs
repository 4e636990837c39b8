// Stand-in for the host's API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace CSharpUtilities
{
    /// <summary>
    /// Raises events: each call invokes the handler when it is not null.
    /// </summary>
    public static class DelegateCaller
    {
        public static void Call<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void Call(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }

        public static void Call(this DependencyPropertyChangedEventHandler handler, object sender, DependencyPropertyChangedEventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }

    /// <summary>
    /// File helpers.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// Copies source over destination and clears the destination's read-only flag. Does
        /// nothing when source does not exist.
        /// </summary>
        public static void CopyAndMakeWriteable(string source, string destination)
        {
            if (!File.Exists(source))
                return;

            // A read-only destination could not be overwritten.
            if (File.Exists(destination))
                ClearReadOnly(destination);

            File.Copy(source, destination, true);
            ClearReadOnly(destination);
        }

        /// <summary>
        /// Writes an XML file through an XmlWriter made with the given settings. The content is
        /// written to a temporary file next to path first and moved over path only once
        /// writeAction has finished, so a failure leaves an existing file untouched.
        /// </summary>
        public static void SafeWriteXml(string path, Action<XmlWriter> writeAction, XmlWriterSettings settings)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (writeAction == null)
                throw new ArgumentNullException("writeAction");

            string fullPath = Path.GetFullPath(path);
            string tempPath = fullPath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            try
            {
                using (XmlWriter writer = XmlWriter.Create(tempPath, settings))
                {
                    writeAction(writer);
                }

                if (File.Exists(fullPath))
                    ClearReadOnly(fullPath);
                File.Copy(tempPath, fullPath, true);
            }
            finally
            {
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }

        private static void ClearReadOnly(string path)
        {
            FileAttributes attributes = File.GetAttributes(path);
            if ((attributes & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
        }
    }

    /// <summary>
    /// Two values held together.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }
    }

    /// <summary>
    /// Wraps each value of an enum type T.
    /// </summary>
    public class ExtendedEnum<T>
    {
        private static readonly IList<ExtendedEnum<T>> sValues =
            Enum.GetValues(typeof(T)).Cast<T>().Distinct().Select(v => new ExtendedEnum<T>(v)).ToList().AsReadOnly();

        private ExtendedEnum(T value)
        {
            UnderlyingValue = value;
        }

        /// <summary>Every value of T, in ascending order of value.</summary>
        public static IList<ExtendedEnum<T>> Values
        {
            get { return sValues; }
        }

        public T UnderlyingValue { get; private set; }
    }

    /// <summary>
    /// Base of a command that can always execute.
    /// </summary>
    public abstract class SimpleCommand : ICommand
    {
        /// <summary>Never raised: the command can always execute.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// Conversions between device pixels and WPF units.
    /// </summary>
    public static class WpfUtilities
    {
        /// <summary>
        /// Converts a point in device pixels to device independent units of the visual's
        /// presentation source; unchanged when the visual is not shown.
        /// </summary>
        public static Point ConvertToDeviceIndependentUnits(Point point, Visual visual)
        {
            Matrix? transform = GetTransformFromDevice(visual);
            return transform.HasValue ? transform.Value.Transform(point) : point;
        }

        /// <summary>
        /// Converts a rectangle in device pixels to device independent units of the visual's
        /// presentation source; unchanged when the visual is not shown.
        /// </summary>
        public static Rect ConvertToDeviceIndependentUnits(Rect rect, Visual visual)
        {
            Matrix? transform = GetTransformFromDevice(visual);
            if (transform.HasValue)
                rect.Transform(transform.Value);
            return rect;
        }

        private static Matrix? GetTransformFromDevice(Visual visual)
        {
            if (visual == null)
                throw new ArgumentNullException("visual");

            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source == null || source.CompositionTarget == null)
                return null;
            return source.CompositionTarget.TransformFromDevice;
        }
    }

    /// <summary>
    /// Binding helpers.
    /// </summary>
    public static class MaxBindingOperations
    {
        /// <summary>
        /// Binds the target's dependency property two-way to the named property of source, so
        /// each follows the other.
        /// </summary>
        public static void CreateBinding(object source, string sourcePropertyName, DependencyObject target, DependencyProperty targetProperty)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");

            Binding binding = new Binding(sourcePropertyName)
            {
                Source = source,
                Mode = BindingMode.TwoWay
            };
            BindingOperations.SetBinding(target, targetProperty, binding);
        }
    }
}

namespace CSharpUtilities.Wpf
{
    /// <summary>
    /// Mouse helpers.
    /// </summary>
    public static class MouseUtils
    {
        /// <summary>Cursor position in screen pixels.</summary>
        public static Point GetMouseAbsoluteScreenPositionNative()
        {
            System.Drawing.Point position = System.Windows.Forms.Cursor.Position;
            return new Point(position.X, position.Y);
        }
    }
}
