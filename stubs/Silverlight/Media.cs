// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): brushes,
// transforms, shapes, bitmaps (decoded by SkiaSharp), storyboards, effects and the camera device.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Hosting;
using SkiaSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    /// <summary>Gradients are not drawn by the stand-in's renderer.</summary>
    public sealed class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public sealed class VideoBrush : Brush
    {
        internal CaptureSource Source;
        public Stretch Stretch { get; set; } = Stretch.Fill;
        public void SetSource(CaptureSource source) { Source = source; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
    }

    public abstract class Transform : DependencyObject
    {
        internal abstract SKMatrix Matrix { get; }
    }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override SKMatrix Matrix { get { return SKMatrix.CreateRotationDegrees((float)Angle, (float)CenterX, (float)CenterY); } }
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override SKMatrix Matrix { get { return SKMatrix.CreateScale((float)ScaleX, (float)ScaleY, (float)CenterX, (float)CenterY); } }
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
        internal override SKMatrix Matrix { get { return SKMatrix.CreateTranslation((float)X, (float)Y); } }
    }

    public abstract class ImageSource : DependencyObject { }

    public static class CompositionTarget
    {
        public static event EventHandler Rendering;
        internal static void RaiseRendering() { Rendering?.Invoke(null, EventArgs.Empty); }
        internal static void Reset() { Rendering = null; }
    }

    public enum CaptureState { Stopped, Started, Failed }

    /// <summary>The camera is a device: the host's camera picture (an image file) stands for its video.</summary>
    public sealed class VideoCaptureDevice
    {
        internal string PicturePath;
    }

    public sealed class CaptureSource : DependencyObject
    {
        public VideoCaptureDevice VideoCaptureDevice { get; set; }
        public CaptureState State { get; private set; }
        /// <summary>
        /// Start and Stop only set State here, and no video is captured.
        /// </summary>
        public void Start() { State = CaptureState.Started; }
        public void Stop() { State = CaptureState.Stopped; }
    }

    public static class CaptureDeviceConfiguration
    {
        /// <summary>
        /// Grants access at once without asking the user; Silverlight shows a consent prompt, only
        /// when called from a user-initiated event, and returns the user's answer.
        /// </summary>
        public static bool RequestDeviceAccess() { return true; }

        public static ReadOnlyCollection<VideoCaptureDevice> GetAvailableVideoCaptureDevices()
        {
            List<VideoCaptureDevice> devices = new List<VideoCaptureDevice>();
            if (PluginHost.Current.CameraPicture != null)
            {
                devices.Add(new VideoCaptureDevice { PicturePath = PluginHost.Current.CameraPicture });
            }
            return devices.AsReadOnly();
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal int[] pixels = new int[0];
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        /// <summary>Decodes a JPEG or PNG; a second call replaces the picture.</summary>
        public void SetSource(Stream streamSource)
        {
            using (SKCodec codec = SKCodec.Create(streamSource))
            {
                if (codec == null)
                {
                    throw new Exception("Image format not recognized.");
                }
                SKImageInfo info = codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Premul);
                using (SKBitmap bitmap = SKBitmap.Decode(codec, info))
                {
                    PixelWidth = bitmap.Width;
                    PixelHeight = bitmap.Height;
                    pixels = MemoryMarshal.Cast<byte, int>(bitmap.GetPixelSpan()).ToArray();
                }
            }
            Revision++;
        }

        /// <summary>The pixels as a Skia image, without a copy, while the returned handle is alive.</summary>
        internal SKImage Pin(out GCHandle handle)
        {
            handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            SKImageInfo info = new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul);
            return SKImage.FromPixels(info, handle.AddrOfPinnedObject(), PixelWidth * 4);
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        Uri _uriSource;

        /// <summary>Loads the picture from the application's resources.</summary>
        public Uri UriSource
        {
            get { return _uriSource; }
            set
            {
                _uriSource = value;
                // Loads at once and only from the app's resources. A resource that is not found
                // makes GetResourceStream return null, so this line throws, while Silverlight
                // reports the failure through ImageFailed.
                using (Stream stream = Application.GetResourceStream(value).Stream)
                {
                    SetSource(stream);
                }
            }
        }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source) : this(source.PixelWidth, source.PixelHeight)
        {
            Array.Copy(source.pixels, pixels, pixels.Length);
        }

        public WriteableBitmap(UIElement element, Transform transform) : this(Size(element))
        {
            Render(element, transform);
        }

        WriteableBitmap(Size size) : this((int)Math.Round(size.Width), (int)Math.Round(size.Height)) { }

        static Size Size(UIElement element)
        {
            FrameworkElement fe = (FrameworkElement)element;
            fe.LayoutAlone();
            return new Size(fe.ActualWidth, fe.ActualHeight);
        }

        /// <summary>Premultiplied ARGB, row after row.</summary>
        public int[] Pixels { get { return pixels; } }

        public void Render(UIElement element, Transform transform)
        {
            Renderer.Render(this, element, transform);
        }

        public void Invalidate() { Revision++; }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Animations are not played by the stand-in.</summary>
    public abstract class Timeline : DependencyObject
    {
        public TimeSpan? BeginTime { get; set; }
        /// <summary>
        /// Duration and RepeatBehavior are a plain TimeSpan and string here, not Silverlight's
        /// Duration and RepeatBehavior structures.
        /// </summary>
        public TimeSpan Duration { get; set; }
        public bool AutoReverse { get; set; }
        public string RepeatBehavior { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Register("TargetProperty", typeof(string), null);
        public List<Timeline> Children { get; } = new List<Timeline>();
        public void Begin() { }
        public void Stop() { }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }
}

namespace System.Windows.Media.Effects
{
    /// <summary>Effects are not drawn by the stand-in.</summary>
    public abstract class Effect : DependencyObject { }

    public sealed class DropShadowEffect : Effect
    {
        public double ShadowDepth { get; set; } = 5;
        /// <summary>
        /// Defaults to a color with every channel zero, alpha included; Silverlight's default
        /// shadow color is opaque black.
        /// </summary>
        public Color Color { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
    }

    public sealed class Rectangle : Shape { }
    public sealed class Ellipse : Shape { }
}
