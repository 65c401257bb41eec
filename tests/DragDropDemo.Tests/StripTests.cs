/*
 * Checks the background strip: the arrows step through big images fetched from the gallery server,
 * and a thumbnail shows the loaded image. Stepping back reuses the image already held rather than
 * asking the server again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using GalleryStandIn;
using Xunit;

namespace DragDropDemo.Tests
{
    public class StripTests
    {
        static int Width(Harness app)
        {
            return ((BitmapSource)app.Page.image2.Source).PixelWidth;
        }

        [Fact]
        public void NextAndPrevMoveThroughTheStrip_DownloadingEachBigImageOnce()
        {
            Harness app = new Harness();
            Assert.Equal(64, ((BitmapSource)app.Page.Thumbnail5.Source).PixelWidth);
            app.Host.MouseEnter(app.Page.NextBgImage);
            Assert.Equal(Visibility.Visible, app.Page.ImageThumbnailCanvas.Visibility);

            app.Host.Click(app.Page.NextBgImage);
            BitmapSource fourth = (BitmapSource)app.Page.image2.Source;
            Assert.Equal(800, fourth.PixelWidth);
            Assert.Same(fourth, app.Page.Thumbnail3.Source);
            app.Host.Click(app.Page.NextBgImage);
            Assert.Equal(800, Width(app));
            Assert.NotSame(fourth, app.Page.image2.Source);

            // Counting requests before Prev shows that the step back is served from memory, so
            // strip04 is fetched exactly once.
            int asked = GalleryServer.Requests.Count;
            app.Host.Click(app.Page.PrvBgImage);
            Assert.Same(fourth, app.Page.image2.Source);
            Assert.Equal(asked, GalleryServer.Requests.Count);
            Assert.Single(GalleryServer.Requests, "GET /testing/strip/strip04.png");
            app.NoErrors();
        }
    }
}
