// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): geometry,
// dependency properties, the element tree, a plain layout and the routed input events.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Hosting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool Contains(Point p) { return p.X >= X && p.X <= X + Width && p.Y >= Y && p.Y <= Y + Height; }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct CornerRadius
    {
        /// <summary>
        /// Silverlight's uniform constructor sets all four corners. This stub has only TopLeft and
        /// sets only that one.
        /// </summary>
        public CornerRadius(double uniformRadius) { TopLeft = uniformRadius; }
        public double TopLeft { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum MessageBoxResult { None, OK }

    public struct FontWeight { internal int Weight; }
    public static class FontWeights { public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } } }
    public struct FontStyle { internal bool Italic; }
    public static class FontStyles { public static FontStyle Italic { get { return new FontStyle { Italic = true }; } } }

    /// <summary>Out-of-browser window settings; nothing reads them in the browser.</summary>
    public class WindowSettings { }

    public class RoutedEventArgs : EventArgs
    {
        internal bool handled;
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previous, Size size) { PreviousSize = previous; NewSize = size; }
        public Size PreviousSize { get; }
        public Size NewSize { get; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs { }

    public struct DependencyPropertyChangedEventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public interface IDataObject
    {
        object GetData(string format);
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }

    public class DragEventArgs : RoutedEventArgs
    {
        public IDataObject Data { get; internal set; }
        public bool Handled { get { return handled; } set { handled = value; } }
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public class StartupEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool isTerminating) { ExceptionObject = ex; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Silverlight shows a modal dialog and waits until the user closes it. This stub prints
        /// the text through the host and returns OK at once.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            PluginHost.Current.Print("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get { return PluginHost.Current.Dispatcher; } }
    }

    public class DependencyProperty
    {
        internal string Name;
        internal Type PropertyType;
        internal object DefaultValue;

        internal static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return new DependencyProperty { Name = name, PropertyType = type, DefaultValue = defaultValue };
        }
    }

    public class DependencyObject
    {
        /// <summary>Counts every change of the tree, so the host can tell a busy frame from an idle one.</summary>
        internal static int Revision;
        readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            // Silverlight rejects a value whose type does not match the property. This stub
            // converts any non-double given to a double property, so an int 5 is stored as 5.0,
            // and it stores values for all other properties without checking them.
            if (value != null && dp.PropertyType == typeof(double) && !(value is double))
            {
                value = Convert.ToDouble(value);
            }
            _values[dp] = value;
            Revision++;
        }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public abstract class UIElement : DependencyObject
    {
        Visibility _visibility;
        internal DependencyObject parent;
        internal Point offset;
        internal bool loaded;

        public Visibility Visibility { get { return _visibility; } set { _visibility = value; Revision++; } }
        public double Opacity { get; set; } = 1;
        public Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public bool AllowDrop { get; set; }
        public Effect Effect { get; set; }
        public Size DesiredSize { get; internal set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event DragEventHandler Drop;

        public bool CaptureMouse()
        {
            // As in Silverlight, the mouse can be captured only while the left button is down.
            if (!PluginHost.Current.LeftButtonDown)
            {
                return false;
            }
            PluginHost.Current.Captured = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (PluginHost.Current.Captured == this)
            {
                PluginHost.Current.Captured = null;
            }
        }

        internal void Fire(string name, RoutedEventArgs e)
        {
            switch (name)
            {
                case "MouseLeftButtonDown": MouseLeftButtonDown?.Invoke(this, (MouseButtonEventArgs)e); break;
                case "MouseLeftButtonUp": MouseLeftButtonUp?.Invoke(this, (MouseButtonEventArgs)e); break;
                case "MouseMove": MouseMove?.Invoke(this, (MouseEventArgs)e); break;
                case "MouseEnter": MouseEnter?.Invoke(this, (MouseEventArgs)e); break;
                case "MouseLeave": MouseLeave?.Invoke(this, (MouseEventArgs)e); break;
                case "KeyDown": KeyDown?.Invoke(this, (KeyEventArgs)e); break;
                case "GotFocus": GotFocus?.Invoke(this, e); break;
                case "LostFocus": LostFocus?.Invoke(this, e); break;
                case "Drop": Drop?.Invoke(this, (DragEventArgs)e); break;
            }
        }

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        internal void Adopt(object child)
        {
            UIElement element = child as UIElement;
            if (element != null)
            {
                element.parent = this;
            }
            Revision++;
        }

        internal static void Orphan(object child)
        {
            UIElement element = child as UIElement;
            if (element != null)
            {
                element.parent = null;
            }
            Revision++;
        }

        /// <summary>The element's top-left corner in the coordinates of the browser window.</summary>
        internal Point WindowPosition()
        {
            double x = 0, y = 0;
            // Only layout offsets are summed, so RenderTransform is ignored here. Silverlight's
            // GetPosition relative to an element also takes that element's render transforms into
            // account.
            for (UIElement e = this; e != null; e = e.parent as UIElement)
            {
                x += e.offset.X;
                y += e.offset.Y;
            }
            return new Point(x, y);
        }

        public abstract void Measure(Size availableSize);
        public abstract void Arrange(Rect finalRect);
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), double.NaN);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), double.NaN);
        internal Dictionary<string, object> NameScope;

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public string Name { get; set; }
        public Cursor Cursor { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public double ActualWidth { get; private set; }
        public double ActualHeight { get; private set; }
        public DependencyObject Parent { get { return parent; } }

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            for (DependencyObject e = this; e != null; e = (e as UIElement)?.parent)
            {
                object found;
                Dictionary<string, object> scope = (e as FrameworkElement)?.NameScope;
                if (scope != null && scope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return null;
        }

        internal void RaiseLoaded()
        {
            if (!loaded)
            {
                loaded = true;
                Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public override void Measure(Size available)
        {
            if (Visibility == Visibility.Collapsed)
            {
                DesiredSize = new Size(0, 0);
                return;
            }
            Thickness m = Margin;
            double w = double.IsNaN(Width) ? Math.Max(0, available.Width - m.Left - m.Right) : Width;
            double h = double.IsNaN(Height) ? Math.Max(0, available.Height - m.Top - m.Bottom) : Height;
            Size s = MeasureOverride(new Size(w, h));
            DesiredSize = new Size((double.IsNaN(Width) ? s.Width : Width) + m.Left + m.Right,
                                   (double.IsNaN(Height) ? s.Height : Height) + m.Top + m.Bottom);
        }

        public override void Arrange(Rect r)
        {
            if (Visibility == Visibility.Collapsed)
            {
                return;
            }
            Thickness m = Margin;
            double aw = Math.Max(0, r.Width - m.Left - m.Right), ah = Math.Max(0, r.Height - m.Top - m.Bottom);
            double dw = Math.Max(0, DesiredSize.Width - m.Left - m.Right), dh = Math.Max(0, DesiredSize.Height - m.Top - m.Bottom);
            double w = !double.IsNaN(Width) ? Width : HorizontalAlignment == HorizontalAlignment.Stretch && !double.IsInfinity(aw) ? aw : Math.Min(aw, dw);
            double h = !double.IsNaN(Height) ? Height : VerticalAlignment == VerticalAlignment.Stretch && !double.IsInfinity(ah) ? ah : Math.Min(ah, dh);
            double x = r.X + m.Left + (HorizontalAlignment == HorizontalAlignment.Center ? (aw - w) / 2 : HorizontalAlignment == HorizontalAlignment.Right ? aw - w : 0);
            double y = r.Y + m.Top + (VerticalAlignment == VerticalAlignment.Center ? (ah - h) / 2 : VerticalAlignment == VerticalAlignment.Bottom ? ah - h : 0);
            offset = new Point(x, y);
            ArrangeOverride(new Size(w, h));
            // Silverlight raises SizeChanged asynchronously after the layout pass. This stub
            // raises it synchronously, from inside Arrange, as soon as the arranged size differs
            // from the previous ActualWidth or ActualHeight.
            if (w != ActualWidth || h != ActualHeight)
            {
                Size previous = new Size(ActualWidth, ActualHeight);
                ActualWidth = w;
                ActualHeight = h;
                SizeChanged?.Invoke(this, new SizeChangedEventArgs(previous, new Size(w, h)) { OriginalSource = this });
            }
        }

        /// <summary>Measures the element alone when it is not in a shown tree (Render of a loose element).</summary>
        internal void LayoutAlone()
        {
            if (parent == null && !loaded)
            {
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Arrange(new Rect(0, 0, DesiredSize.Width, DesiredSize.Height));
                offset = new Point(0, 0);
            }
        }

        protected virtual Size MeasureOverride(Size available)
        {
            double w = 0, h = 0;
            foreach (UIElement child in VisualChildren)
            {
                child.Measure(available);
                w = Math.Max(w, child.DesiredSize.Width);
                h = Math.Max(h, child.DesiredSize.Height);
            }
            return new Size(w, h);
        }

        protected virtual void ArrangeOverride(Size size)
        {
            foreach (UIElement child in VisualChildren)
            {
                child.Arrange(new Rect(0, 0, size.Width, size.Height));
            }
        }

        internal static Size MeasureText(string text, double fontSize, double availableWidth, TextWrapping wrapping)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new Size(0, 0);
            }
            string[] lines = text.Split('\n');
            // Text is not shaped: each character counts as 0.55 of the font size wide, and each
            // line as 1.3 font sizes high. For example, 10 characters at size 11 measure 60.5 by
            // 14.3. With wrapping, that same text in a width of 30 takes ceil(60.5 / 30) = 3
            // lines, giving 30 by 42.9. Silverlight measures the real glyphs instead.
            double w = lines.Max(l => l.Length) * fontSize * 0.55;
            int count = lines.Length;
            if (wrapping == TextWrapping.Wrap && w > availableWidth && availableWidth > 0)
            {
                count = (int)Math.Ceiling(w / availableWidth) + lines.Length - 1;
                w = availableWidth;
            }
            return new Size(w, count * fontSize * 1.3);
        }
    }
}

namespace System.Windows.Input
{
    public enum Key { None, Enter, Delete }

    public sealed class Cursor
    {
        internal Cursor(string name) { Name = name; }
        internal string Name;
        public override string ToString() { return Name; }
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor("Hand");
        public static Cursor SizeNWSE { get; } = new Cursor("SizeNWSE");
        public static Cursor SizeNESW { get; } = new Cursor("SizeNESW");
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point position;
        public bool Handled { get { return handled; } set { handled = value; } }

        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null)
            {
                return position;
            }
            Point origin = relativeTo.WindowPosition();
            return new Point(position.X - origin.X, position.Y - origin.Y);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public int ClickCount { get; internal set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
        public bool Handled { get { return handled; } set { handled = value; } }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// Silverlight's StreamResourceInfo keeps the content type and exposes it as ContentType.
        /// This stub drops that argument and keeps only the stream.
        /// </summary>
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }
        public Stream Stream { get; }
    }
}

namespace System.Windows.Ink
{
    /// <summary>Ink is not used by the app; the type keeps its namespace.</summary>
    public class Stroke { }
}

namespace System.Windows.Documents
{
    /// <summary>Rich text is not used by the app; the type keeps its namespace.</summary>
    public class Run { }
}
