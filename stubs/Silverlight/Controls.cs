// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): panels and
// controls with the plain layout of each and the events that they raise when their values change.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Hosting;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement _owner;
        internal UIElementCollection(UIElement owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); _owner.Adopt(item); }
        protected override void RemoveItem(int index) { UIElement.Orphan(this[index]); base.RemoveItem(index); }
        protected override void SetItem(int index, UIElement item) { UIElement.Orphan(this[index]); base.SetItem(index, item); _owner.Adopt(item); }
        protected override void ClearItems() { foreach (UIElement e in this) UIElement.Orphan(e); base.ClearItems(); }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList RemovedItems { get; }
        public IList AddedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }
        public Brush Background { get; set; }
        public UIElementCollection Children { get; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class RowDefinition { public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star); }
    public class ColumnDefinition { public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star); }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.Register("Row", typeof(int), 0);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(int), 0);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Register("RowSpan", typeof(int), 1);
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Register("ColumnSpan", typeof(int), 1);

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        protected override Size MeasureOverride(Size available)
        {
            double[] cols, rows;
            Resolve(available, out cols, out rows);
            return new Size(double.IsInfinity(available.Width) || !ColumnDefinitions.Any(c => c.Width.GridUnitType == GridUnitType.Star) ? cols.Sum() : available.Width,
                            double.IsInfinity(available.Height) || !RowDefinitions.Any(r => r.Height.GridUnitType == GridUnitType.Star) ? rows.Sum() : available.Height);
        }

        protected override void ArrangeOverride(Size size)
        {
            double[] cols, rows;
            Resolve(size, out cols, out rows);
            foreach (UIElement child in Children)
            {
                int c, r, cs, rs;
                Cell(child, cols.Length, rows.Length, out c, out r, out cs, out rs);
                child.Arrange(new Rect(cols.Take(c).Sum(), rows.Take(r).Sum(), cols.Skip(c).Take(cs).Sum(), rows.Skip(r).Take(rs).Sum()));
            }
        }

        void Cell(UIElement child, int colCount, int rowCount, out int c, out int r, out int cs, out int rs)
        {
            c = Math.Min((int)child.GetValue(ColumnProperty), colCount - 1);
            r = Math.Min((int)child.GetValue(RowProperty), rowCount - 1);
            cs = Math.Max(1, Math.Min((int)child.GetValue(ColumnSpanProperty), colCount - c));
            rs = Math.Max(1, Math.Min((int)child.GetValue(RowSpanProperty), rowCount - r));
        }

        /// <summary>Pixel, auto and star sizes of the columns and rows, measuring the children in their cells.</summary>
        void Resolve(Size available, out double[] cols, out double[] rows)
        {
            GridLength[] cl = ColumnDefinitions.Count == 0 ? new[] { new GridLength(1, GridUnitType.Star) } : ColumnDefinitions.Select(d => d.Width).ToArray();
            GridLength[] rl = RowDefinitions.Count == 0 ? new[] { new GridLength(1, GridUnitType.Star) } : RowDefinitions.Select(d => d.Height).ToArray();
            cols = new double[cl.Length];
            rows = new double[rl.Length];
            for (int pass = 0; pass < 2; pass++)
            {
                double[] cw = Sizes(cl, available.Width, cols), rh = Sizes(rl, available.Height, rows);
                double[] autoW = new double[cl.Length], autoH = new double[rl.Length];
                foreach (UIElement child in Children)
                {
                    int c, r, cs, rs;
                    Cell(child, cl.Length, rl.Length, out c, out r, out cs, out rs);
                    double w = cl[c].GridUnitType == GridUnitType.Auto && cs == 1 ? double.PositiveInfinity : cw.Skip(c).Take(cs).Sum();
                    double h = rl[r].GridUnitType == GridUnitType.Auto && rs == 1 ? double.PositiveInfinity : rh.Skip(r).Take(rs).Sum();
                    child.Measure(new Size(w, h));
                    // A child that spans several columns or rows adds nothing to the auto sizes
                    // here. Silverlight's Grid would spread that child's size over the auto tracks
                    // it spans.
                    if (cs == 1) autoW[c] = Math.Max(autoW[c], child.DesiredSize.Width);
                    if (rs == 1) autoH[r] = Math.Max(autoH[r], child.DesiredSize.Height);
                }
                cols = autoW;
                rows = autoH;
            }
            cols = Sizes(cl, available.Width, cols);
            rows = Sizes(rl, available.Height, rows);
        }

        static double[] Sizes(GridLength[] lengths, double available, double[] content)
        {
            double[] sizes = new double[lengths.Length];
            double used = 0, stars = 0;
            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Pixel) sizes[i] = lengths[i].Value;
                else if (lengths[i].GridUnitType == GridUnitType.Auto) sizes[i] = content[i];
                else stars += lengths[i].Value;
                if (lengths[i].GridUnitType != GridUnitType.Star) used += sizes[i];
            }
            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Star)
                {
                    sizes[i] = double.IsInfinity(available) ? content[i] : Math.Max(0, available - used) * lengths[i].Value / stars;
                }
            }
            return sizes;
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }

        protected override Size MeasureOverride(Size available)
        {
            return Measure(Children, available, Orientation);
        }

        protected override void ArrangeOverride(Size size)
        {
            Arrange(Children, size, Orientation);
        }

        internal static Size Measure(IEnumerable<UIElement> children, Size available, Orientation orientation)
        {
            double w = 0, h = 0;
            foreach (UIElement child in children)
            {
                if (orientation == Orientation.Vertical)
                {
                    child.Measure(new Size(available.Width, double.PositiveInfinity));
                    w = Math.Max(w, child.DesiredSize.Width);
                    h += child.DesiredSize.Height;
                }
                else
                {
                    child.Measure(new Size(double.PositiveInfinity, available.Height));
                    w += child.DesiredSize.Width;
                    h = Math.Max(h, child.DesiredSize.Height);
                }
            }
            return new Size(w, h);
        }

        internal static void Arrange(IEnumerable<UIElement> children, Size size, Orientation orientation)
        {
            double at = 0;
            foreach (UIElement child in children)
            {
                if (orientation == Orientation.Vertical)
                {
                    child.Arrange(new Rect(0, at, size.Width, child.DesiredSize.Height));
                    at += child.DesiredSize.Height;
                }
                else
                {
                    child.Arrange(new Rect(at, 0, child.DesiredSize.Width, size.Height));
                    at += child.DesiredSize.Width;
                }
            }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), 0.0);
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), 0.0);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register("ZIndex", typeof(int), 0);

        protected override Size MeasureOverride(Size available)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size(0, 0);
        }

        protected override void ArrangeOverride(Size size)
        {
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect((double)child.GetValue(LeftProperty), (double)child.GetValue(TopProperty), child.DesiredSize.Width, child.DesiredSize.Height));
            }
        }
    }

    public class Border : FrameworkElement
    {
        UIElement _child;
        public Brush Background { get; set; }
        public Thickness Padding { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public UIElement Child { get { return _child; } set { if (_child != null) Orphan(_child); _child = value; Adopt(value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return _child == null ? Enumerable.Empty<UIElement>() : new[] { _child }; } }

        protected override Size MeasureOverride(Size available)
        {
            double dx = Padding.Left + Padding.Right, dy = Padding.Top + Padding.Bottom;
            if (_child == null)
            {
                return new Size(dx, dy);
            }
            _child.Measure(new Size(Math.Max(0, available.Width - dx), Math.Max(0, available.Height - dy)));
            return new Size(_child.DesiredSize.Width + dx, _child.DesiredSize.Height + dy);
        }

        protected override void ArrangeOverride(Size size)
        {
            _child?.Arrange(new Rect(Padding.Left, Padding.Top, Math.Max(0, size.Width - Padding.Left - Padding.Right),
                                     Math.Max(0, size.Height - Padding.Top - Padding.Bottom)));
        }
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public Thickness BorderThickness { get; set; }
        public double FontSize { get; set; } = 11;
        public FontFamily FontFamily { get; set; }
        public bool IsEnabled { get; set; } = true;

        public bool Focus()
        {
            return PluginHost.Current.SetFocus(this);
        }
    }

    public class ContentControl : Control
    {
        object _content;
        public object Content { get { return _content; } set { Orphan(_content); _content = value; Adopt(value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return _content is UIElement ? new[] { (UIElement)_content } : Enumerable.Empty<UIElement>(); } }

        protected override Size MeasureOverride(Size available)
        {
            string text = _content as string;
            return text != null ? MeasureText(text, FontSize, available.Width, TextWrapping.NoWrap) : base.MeasureOverride(available);
        }
    }

    public class UserControl : Control
    {
        UIElement _content;
        public UIElement Content { get { return _content; } set { Orphan(_content); _content = value; Adopt(value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return _content == null ? Enumerable.Empty<UIElement>() : new[] { _content }; } }
    }

    public class Label : ContentControl { }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }

        /// <summary>
        /// Unlike Silverlight, which navigates the browser to NavigateUri in the frame or window
        /// named by TargetName, this stub only raises Click and then prints the address and target
        /// through the host.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            if (NavigateUri != null)
            {
                PluginHost.Current.Print("Navigate: " + NavigateUri + " " + TargetName);
            }
        }
    }

    public class CheckBox : ToggleButton { }

    public class TextBox : Control
    {
        string _text = "";
        public string Text
        {
            get { return _text; }
            set
            {
                string text = value ?? "";
                if (text != _text)
                {
                    _text = text;
                    Revision++;
                    TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
                }
            }
        }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public event TextChangedEventHandler TextChanged;

        protected override Size MeasureOverride(Size available)
        {
            return MeasureText(_text, FontSize, available.Width, TextWrapping);
        }
    }

    public class PasswordBox : Control
    {
        public string Password { get; set; } = "";
    }

    public class TextBlock : FrameworkElement
    {
        string _text = "";
        public string Text { get { return _text; } set { _text = value ?? ""; Revision++; } }
        public double FontSize { get; set; } = 11;
        public Brush Foreground { get; set; }
        public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public double LineHeight { get; set; }
        public TextWrapping TextWrapping { get; set; }

        protected override Size MeasureOverride(Size available)
        {
            return MeasureText(_text, FontSize, available.Width, TextWrapping);
        }
    }

    public class Slider : RangeBase
    {
        public Slider() { Maximum = 10; }
    }

    public class ProgressBar : RangeBase
    {
        public ProgressBar() { Maximum = 100; }
    }

    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            Items = new ObservableCollection<object>();
            Items.CollectionChanged += OnItemsChanged;
        }

        public ObservableCollection<object> Items { get; }
        /// <summary>
        /// Only items that are themselves UIElements take part in layout here, so string or data
        /// items are not shown. Silverlight's ListBox would wrap such items in ListBoxItem
        /// containers and display them.
        /// </summary>
        internal override IEnumerable<UIElement> VisualChildren { get { return Items.OfType<UIElement>(); } }

        internal virtual void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (object item in e.OldItems ?? new object[0]) Orphan(item);
            foreach (object item in e.NewItems ?? new object[0]) Adopt(item);
        }
    }

    public class ListBox : Selector
    {
        protected override Size MeasureOverride(Size available)
        {
            return StackPanel.Measure(VisualChildren, available, Orientation.Vertical);
        }

        protected override void ArrangeOverride(Size size)
        {
            StackPanel.Arrange(VisualChildren, size, Orientation.Vertical);
        }
    }

    /// <summary>A closed drop-down: its items are not shown.</summary>
    public class ComboBox : Selector
    {
        internal override IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        protected override Size MeasureOverride(Size available)
        {
            return MeasureText(SelectedItem?.ToString(), FontSize, available.Width, TextWrapping.NoWrap);
        }
    }

    public class ComboBoxItem : ContentControl
    {
        public override string ToString() { return Content?.ToString() ?? ""; }
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        /// <summary>
        /// Silverlight's ScrollViewer asks for its content's size, up to the space offered. This
        /// stub asks for none, so it gets only the room its parent arranges for it. It also has no
        /// scroll offset: the child is arranged at 0,0 at its full desired height.
        /// </summary>
        protected override Size MeasureOverride(Size available)
        {
            foreach (UIElement child in VisualChildren)
            {
                child.Measure(new Size(available.Width, double.PositiveInfinity));
            }
            return new Size(0, 0);
        }

        protected override void ArrangeOverride(Size size)
        {
            foreach (UIElement child in VisualChildren)
            {
                child.Arrange(new Rect(0, 0, size.Width, Math.Max(size.Height, child.DesiredSize.Height)));
            }
        }
    }

    /// <summary>HTML content is not shown by the stand-in.</summary>
    public class WebBrowser : FrameworkElement { }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        protected override Size MeasureOverride(Size available)
        {
            BitmapSource source = Source as BitmapSource;
            if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
            {
                return new Size(0, 0);
            }
            double sw = source.PixelWidth, sh = source.PixelHeight;
            double scale = Math.Min(available.Width / sw, available.Height / sh);
            if (Stretch == Stretch.None || double.IsInfinity(scale))
            {
                return new Size(double.IsInfinity(available.Width) || Stretch == Stretch.None ? sw : available.Width,
                                double.IsInfinity(available.Height) || Stretch == Stretch.None ? sh : available.Height);
            }
            return Stretch == Stretch.Fill || Stretch == Stretch.UniformToFill ? available : new Size(sw * scale, sh * scale);
        }
    }

    public class ChildWindow : ContentControl
    {
        bool? _dialogResult;
        public object Title { get; set; }
        public event EventHandler Closed;
        public event EventHandler<CancelEventArgs> Closing;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; Close(); }
        }

        public void Show()
        {
            PluginHost.Current.Open(this);
        }

        public void Close()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel || !PluginHost.Current.Windows.Remove(this))
            {
                return;
            }
            Revision++;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            Closed?.Invoke(this, e);
        }
    }

    public sealed class OpenFileDialog
    {
        public string Filter { get; set; }
        public FileInfo File { get; private set; }

        /// <summary>
        /// Silverlight throws a SecurityException when the dialog is not opened from a
        /// user-initiated handler such as a click. This stub asks the host for an answer in any
        /// case. A null answer counts as a cancel: File becomes null and the result is false.
        /// </summary>
        public bool? ShowDialog()
        {
            string path = PluginHost.Current.TakeFileDialogAnswer("Open", Filter);
            File = path == null ? null : new FileInfo(path);
            return path != null;
        }
    }

    public sealed class SaveFileDialog
    {
        string _path;
        public string Filter { get; set; }

        public bool? ShowDialog()
        {
            _path = PluginHost.Current.TakeFileDialogAnswer("Save", Filter);
            return _path != null;
        }

        /// <summary>
        /// Silverlight throws InvalidOperationException when no file was chosen. This stub hands
        /// the stored path to FileStream without that check, and with FileMode.Create it creates
        /// the file or empties an existing one.
        /// </summary>
        public Stream OpenFile()
        {
            return new FileStream(_path, FileMode.Create, FileAccess.ReadWrite);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void PerformClick() { OnClick(); }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public abstract class RangeBase : Control
    {
        double _value, _minimum, _maximum = 1;
        public double SmallChange { get; set; } = 0.1;
        public double LargeChange { get; set; } = 1;
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Minimum
        {
            get { return _minimum; }
            set { _minimum = value; Maximum = Math.Max(_maximum, value); }
        }

        public double Maximum
        {
            get { return _maximum; }
            set { _maximum = Math.Max(value, _minimum); Value = _value; }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                double old = _value;
                _value = Math.Min(Math.Max(value, _minimum), _maximum);
                if (old != _value)
                {
                    Revision++;
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, _value) { OriginalSource = this });
                }
            }
        }
    }

    public class Selector : ItemsControl
    {
        int _selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < Items.Count ? Items[_selectedIndex] : null; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                int index = value >= 0 && value < Items.Count ? value : -1;
                if (index != _selectedIndex)
                {
                    object old = SelectedItem;
                    _selectedIndex = index;
                    Revision++;
                    // Silverlight leaves RemovedItems or AddedItems empty when there was no
                    // selection before or after the change. This stub always passes one-element
                    // arrays, which hold null in that case. For example, a first selection of item
                    // 0 gives RemovedItems containing a single null.
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new[] { old }, new[] { SelectedItem }) { OriginalSource = this });
                }
            }
        }

        /// <summary>
        /// Only a Reset clears the selection here, and it raises no SelectionChanged. Inserting or
        /// removing items ahead of the selection leaves the index as it was, so SelectedItem can
        /// then name a different item. Silverlight keeps the selected item itself and raises
        /// SelectionChanged when that item is removed.
        /// </summary>
        internal override void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(sender, e);
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _selectedIndex = -1;
            }
        }
    }
}
