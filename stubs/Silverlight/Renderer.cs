// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): a plain
// renderer for WriteableBitmap. It draws an element and its visible children where the layout put
// them, with their render transforms and opacity: images, solid backgrounds and fills, the camera
// picture of a VideoBrush. Text, gradients, effects and control chrome are not drawn.
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SkiaSharp;

namespace System.Windows.Hosting
{
    /// <summary>
    /// Draws through SkiaSharp straight into the bitmap's pinned pixel array, walking the element
    /// tree recursively in ZIndex order, each child under its layout offset, render transform and
    /// opacity layer.
    /// </summary>
    internal static class Renderer
    {
        internal static void Render(WriteableBitmap target, UIElement element, Transform transform)
        {
            ((FrameworkElement)element).LayoutAlone();
            GCHandle handle = GCHandle.Alloc(target.pixels, GCHandleType.Pinned);
            try
            {
                using (SKBitmap bitmap = new SKBitmap())
                {
                    bitmap.InstallPixels(new SKImageInfo(target.PixelWidth, target.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul),
                                         handle.AddrOfPinnedObject(), target.PixelWidth * 4);
                    using (SKCanvas canvas = new SKCanvas(bitmap))
                    {
                        if (transform != null)
                        {
                            canvas.SetMatrix(transform.Matrix);
                        }
                        Draw(canvas, element, true);
                    }
                }
            }
            finally
            {
                handle.Free();
            }
        }

        static void Draw(SKCanvas canvas, UIElement element, bool root)
        {
            FrameworkElement fe = (FrameworkElement)element;
            if (element.Visibility == Visibility.Collapsed || element.Opacity <= 0)
            {
                return;
            }
            float w = (float)fe.ActualWidth, h = (float)fe.ActualHeight;
            canvas.Save();
            if (!root)
            {
                canvas.Translate((float)element.offset.X, (float)element.offset.Y);
                if (element.RenderTransform != null)
                {
                    float ox = (float)element.RenderTransformOrigin.X * w, oy = (float)element.RenderTransformOrigin.Y * h;
                    canvas.Translate(ox, oy);
                    canvas.Concat(element.RenderTransform.Matrix);
                    canvas.Translate(-ox, -oy);
                }
            }
            if (element.Opacity < 1)
            {
                using (SKPaint layer = new SKPaint { Color = new SKColor(0, 0, 0, (byte)(element.Opacity * 255)) })
                {
                    canvas.SaveLayer(layer);
                }
            }
            SKRect bounds = new SKRect(0, 0, w, h);
            // Shape strokes, Border borders and corner radii are not drawn, though Silverlight
            // draws them; only an Ellipse gets a rounded fill, and every other element gets a
            // plain rectangle.
            Fill(canvas, (element as Panel)?.Background ?? (element as Border)?.Background ?? (element as Control)?.Background ?? (element as Shape)?.Fill, bounds, element is Ellipse);
            Image image = element as Image;
            if (image != null && image.Source is BitmapSource)
            {
                DrawBitmap(canvas, (BitmapSource)image.Source, image.Stretch, bounds);
            }
            foreach (UIElement child in element.VisualChildren.OrderBy(c => (int)c.GetValue(Canvas.ZIndexProperty)))
            {
                Draw(canvas, child, false);
            }
            canvas.Restore();
        }

        static void Fill(SKCanvas canvas, Brush brush, SKRect bounds, bool ellipse)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            VideoBrush video = brush as VideoBrush;
            if (solid != null)
            {
                Color c = solid.Color;
                using (SKPaint paint = new SKPaint { Color = new SKColor(c.R, c.G, c.B, c.A), IsAntialias = ellipse })
                {
                    if (ellipse) canvas.DrawOval(bounds, paint);
                    else canvas.DrawRect(bounds, paint);
                }
            }
            else if (video != null && video.Source != null && video.Source.State == CaptureState.Started)
            {
                // Where Silverlight shows live camera frames, this reads the capture device's
                // picture file anew on every render.
                BitmapImage picture = new BitmapImage();
                using (IO.Stream stream = IO.File.OpenRead(video.Source.VideoCaptureDevice.PicturePath))
                {
                    picture.SetSource(stream);
                }
                DrawBitmap(canvas, picture, video.Stretch, bounds);
            }
        }

        static void DrawBitmap(SKCanvas canvas, BitmapSource source, Stretch stretch, SKRect bounds)
        {
            if (source.PixelWidth == 0 || source.PixelHeight == 0)
            {
                return;
            }
            float sw = source.PixelWidth, sh = source.PixelHeight;
            float sx = bounds.Width / sw, sy = bounds.Height / sh;
            float scale = stretch == Stretch.Uniform ? Math.Min(sx, sy) : stretch == Stretch.UniformToFill ? Math.Max(sx, sy) : 1;
            SKRect dest = stretch == Stretch.Fill ? bounds : stretch == Stretch.None ? new SKRect(0, 0, sw, sh)
                : SKRect.Create((bounds.Width - sw * scale) / 2, (bounds.Height - sh * scale) / 2, sw * scale, sh * scale);
            GCHandle handle;
            using (SKImage picture = source.Pin(out handle))
            {
                try
                {
                    canvas.Save();
                    canvas.ClipRect(bounds);
                    canvas.DrawImage(picture, dest, new SKSamplingOptions(SKFilterMode.Linear));
                    canvas.Restore();
                }
                finally
                {
                    handle.Free();
                }
            }
        }
    }
}
