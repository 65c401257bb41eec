// Stand-in for the image library that the app imports (it cannot be had here): the called members
// only. An ExtendedImage holds a bitmap's pixels; the JpegEncoder writes a real JPEG at its Quality
// through SkiaSharp.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using SkiaSharp;

namespace ViscomsoftImageExt
{
    public class ExtendedImage
    {
        internal int[] Pixels;
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }
    }
}

namespace ViscomsoftImageExt.Utils
{
    public static class ImageExtensions
    {
        public static ExtendedImage ToImage(this WriteableBitmap bitmap)
        {
            return new ExtendedImage { Pixels = (int[])bitmap.Pixels.Clone(), PixelWidth = bitmap.PixelWidth, PixelHeight = bitmap.PixelHeight };
        }
    }
}

namespace ViscomsoftImageExt.IO.Jpeg
{
    using ViscomsoftImageExt.Utils;

    public class JpegEncoder
    {
        /// <summary>1 to 100.</summary>
        public int Quality { get; set; } = 100;

        public void Encode(ExtendedImage image, Stream stream)
        {
            byte[] jpeg = Jpeg(image);
            stream.Write(jpeg, 0, jpeg.Length);
        }

        /// <summary>The JPEG as base64.</summary>
        public string EncodeToString(WriteableBitmap image)
        {
            return Convert.ToBase64String(Jpeg(image.ToImage()));
        }

        byte[] Jpeg(ExtendedImage image)
        {
            GCHandle handle = GCHandle.Alloc(image.Pixels, GCHandleType.Pinned);
            try
            {
                SKImageInfo info = new SKImageInfo(image.PixelWidth, image.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul);
                using (SKImage picture = SKImage.FromPixels(info, handle.AddrOfPinnedObject(), image.PixelWidth * 4))
                using (SKData data = picture.Encode(SKEncodedImageFormat.Jpeg, Math.Max(1, Math.Min(100, Quality))))
                {
                    return data.ToArray();
                }
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
