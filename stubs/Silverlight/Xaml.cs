// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): the XAML
// reader that builds .xaml onto a root at run time, each load with its own name scope.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Hosting;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Turns XAML text into objects by reflection. Element names map to exported System.Windows
    /// types of the runtime assembly, and attributes become properties, attached properties or
    /// event hookups. Child elements become content or property-element values, and x:Name entries
    /// fill a per-load name scope that is set on the root.
    /// </summary>
    public static class XamlReader
    {
        public static object Load(string xaml)
        {
            return XamlLoader.Load(xaml, null);
        }
    }
}

namespace System.Windows.Hosting
{
    internal sealed class XamlLoader
    {
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Types are matched by local name alone, ignoring xmlns, whereas Silverlight resolves them
        /// by namespace, requires the default XAML namespace on the root, and can load custom types
        /// through clr-namespace mappings, which this cannot.
        /// </summary>
        static readonly Dictionary<string, Type> Types = typeof(UIElement).Assembly.GetExportedTypes()
            .Where(t => t.Namespace != null && t.Namespace.StartsWith("System.Windows", StringComparison.Ordinal) && !t.IsGenericType)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        readonly Dictionary<string, object> _scope = new Dictionary<string, object>();
        readonly Dictionary<object, object> _resources = new Dictionary<object, object>();
        object _root;

        /// <summary>Builds the XAML onto root, or onto a new object of the root element's type when root is null.</summary>
        internal static object Load(string xaml, object root)
        {
            XamlLoader loader = new XamlLoader();
            XElement element = XElement.Parse(xaml);
            loader._root = root ?? Activator.CreateInstance(TypeOf(element.Name.LocalName));
            loader.Fill(loader._root, element);
            FrameworkElement fe = loader._root as FrameworkElement;
            if (fe != null)
            {
                fe.NameScope = loader._scope;
            }
            return loader._root;
        }

        static Type TypeOf(string name)
        {
            Type type;
            if (!Types.TryGetValue(name, out type))
            {
                throw new NotSupportedException("XAML element " + name + " is not known.");
            }
            return type;
        }

        object Build(XElement element)
        {
            object obj = Activator.CreateInstance(TypeOf(element.Name.LocalName));
            Fill(obj, element);
            return obj;
        }

        void Fill(object obj, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (name == "Name")
                {
                    Register(obj, attribute.Value);
                }
                else if (attribute.Name.NamespaceName != XamlNamespace)
                {
                    SetMember(obj, name, attribute.Value);
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(obj, Build(child));
                    continue;
                }
                PropertyInfo property = obj.GetType().GetProperty(name.Substring(dot + 1));
                object current = property.GetValue(obj);
                foreach (XElement item in child.Elements())
                {
                    object value = Build(item);
                    if (current is IDictionary)
                    {
                        string itemKey = (string)item.Attribute(XName.Get("Key", XamlNamespace)) ?? (string)item.Attribute(XName.Get("Name", XamlNamespace));
                        ((IDictionary)current)[itemKey] = value;
                        _resources[itemKey] = value;
                    }
                    else if (current is IList)
                    {
                        ((IList)current).Add(value);
                    }
                    else
                    {
                        property.SetValue(obj, value);
                    }
                }
            }
        }

        void Register(object obj, string name)
        {
            _scope[name] = obj;
            FrameworkElement fe = obj as FrameworkElement;
            if (fe != null)
            {
                fe.Name = name;
            }
        }

        static void AddContent(object obj, object value)
        {
            if (obj is Panel) ((Panel)obj).Children.Add((UIElement)value);
            else if (obj is Border) ((Border)obj).Child = (UIElement)value;
            else if (obj is UserControl) ((UserControl)obj).Content = (UIElement)value;
            else if (obj is ContentControl) ((ContentControl)obj).Content = value;
            else if (obj is ItemsControl) ((ItemsControl)obj).Items.Add(value);
            else ((IList)(obj.GetType().GetProperty("Children") ?? obj.GetType().GetProperty("GradientStops")).GetValue(obj)).Add(value);
        }

        void SetMember(object obj, string name, string text)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                DependencyProperty dp = (DependencyProperty)TypeOf(name.Substring(0, dot))
                    .GetField(name.Substring(dot + 1) + "Property", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                ((DependencyObject)obj).SetValue(dp, Convert(text, dp.PropertyType));
                return;
            }
            // Silverlight's XamlReader.Load rejects event attributes, but here they are bound by
            // name to a method of the root object.
            EventInfo ev = obj.GetType().GetEvent(name);
            if (ev != null)
            {
                MethodInfo handler = _root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, _root, handler));
                return;
            }
            PropertyInfo property = obj.GetType().GetProperty(name);
            if (property == null)
            {
                throw new NotSupportedException("XAML attribute " + name + " is not known on " + obj.GetType().Name + ".");
            }
            property.SetValue(obj, Convert(text, property.PropertyType));
        }

        object Convert(string text, Type type)
        {
            // Only StaticResource is understood here; Binding, TemplateBinding and x:Null, which
            // Silverlight's parser handles, fall through to the plain conversions below.
            if (text.StartsWith("{StaticResource ", StringComparison.Ordinal))
            {
                string key = text.Substring(16).TrimEnd('}').Trim();
                object value;
                return _resources.TryGetValue(key, out value) ? value : Application.Current.Resources[key];
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            double[] n = type == typeof(string) || type == typeof(object) ? null : Numbers(text);
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(double)) return text == "Auto" ? double.NaN : n[0];
            if (type == typeof(int)) return (int)n[0];
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Thickness)) return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            if (type == typeof(CornerRadius)) return new CornerRadius(n[0]);
            if (type == typeof(Point)) return new Point(n[0], n[1]);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(Color)) return ColorOf(text);
            if (type == typeof(Brush)) return new SolidColorBrush(ColorOf(text));
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource)) return new BitmapImage { UriSource = new Uri(text, UriKind.Relative) };
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return GridLength.Auto;
                return text.EndsWith("*", StringComparison.Ordinal) ? new GridLength(text == "*" ? 1 : Numbers(text.TrimEnd('*'))[0], GridUnitType.Star) : new GridLength(n[0], GridUnitType.Pixel);
            }
            // Errors surface as NotSupportedException or as whatever reflection and parsing throw,
            // not as the XamlParseException that Silverlight's loader raises.
            throw new NotSupportedException("XAML value of type " + type.Name + " is not known.");
        }

        static double[] Numbers(string text)
        {
            double value;
            return text.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN).ToArray();
        }

        static Color ColorOf(string text)
        {
            if (!text.StartsWith("#", StringComparison.Ordinal))
            {
                return (Color)typeof(Colors).GetProperty(text).GetValue(null);
            }
            uint v = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7)
            {
                v |= 0xFF000000;
            }
            return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }
}
