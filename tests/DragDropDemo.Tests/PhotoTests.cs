/*
 * Checks the photo board: dropped, opened and camera pictures each become a Border-wrapped image
 * scaled to a bound and turned by an angle within 30 degrees. The mouse moves a photo and resizes
 * it by its corner, the slider rotates it, a key deletes it and a pattern button frames it. The
 * background image follows the stretch combo. Pixels are read straight from each photo's
 * WriteableBitmap as packed ARGB ints in row-major order, so an index is y * width + x.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp;
using Xunit;

namespace DragDropDemo.Tests
{
    public class PhotoTests
    {
        /// <summary>
        /// These are packed ARGB values with full alpha, as WriteableBitmap.Pixels holds them.
        /// unchecked lets a value with the high bit set wrap to a negative int.
        /// </summary>
        const int Red = unchecked((int)0xFFFF0000);
        const int White = unchecked((int)0xFFFFFFFF);

        static Border[] Photos(Harness app)
        {
            return app.Page.PhotoBoard.Children.OfType<Border>().ToArray();
        }

        static WriteableBitmap Pixels(Border photo)
        {
            return (WriteableBitmap)((Image)photo.Child).Source;
        }

        /// <summary>
        /// Drops one red picture and returns the only photo. Single fails the test if the drop made
        /// none or several.
        /// </summary>
        static Border OnePhoto(Harness app, int width = 800, int height = 600)
        {
            app.Host.DropFiles(app.Page.PhotoBoard, Harness.Picture(width, height, SKColors.Red));
            return Photos(app).Single();
        }

        [Fact]
        public void DroppedFilesBecomeScaledTurnedPhotos()
        {
            Harness app = new Harness().Licensed();
            app.Host.DropFiles(app.Page.PhotoBoard, Harness.Picture(800, 600, SKColors.Red, ".jpg"), Harness.Picture(200, 400, SKColors.Blue));

            Border[] photos = Photos(app);
            Assert.Equal(2, photos.Length);
            // The shorter side is scaled to 300 and the aspect ratio is kept: 800x600 becomes
            // 400x300 and 200x400 becomes 300x600.
            Assert.Equal(new[] { 400.0, 300.0 }, new[] { photos[0].Width, photos[0].Height });
            Assert.Equal(new[] { 300.0, 600.0 }, new[] { photos[1].Width, photos[1].Height });
            // JPEG is lossy, so the red is checked within a tolerance, while the PNG blue is
            // checked exactly. The index 150 * 400 + 200 is row 150, column 200, the middle of the
            // 400x300 bitmap.
            Color red = ToColor(Pixels(photos[0]).Pixels[150 * 400 + 200]);
            Assert.True(red.R > 250 && red.G < 5 && red.B < 5);
            Assert.Equal(unchecked((int)0xFF0000FF), Pixels(photos[1]).Pixels[300 * 300 + 150]);
            Assert.All(photos, p => Assert.InRange(((RotateTransform)p.FindName("SpinTransform")).Angle, -30, 30));
            Assert.True(app.Page.btnSave.IsEnabled);
            Assert.Equal(Visibility.Collapsed, app.Page.Instructions.Visibility);
            app.NoErrors();
        }

        /// <summary>
        /// Unpacks ARGB by shifting and truncating to bytes. For 0xFFFF0000 this gives A 255, R
        /// 255, G 0, B 0.
        /// </summary>
        static Color ToColor(int pixel)
        {
            return Color.FromArgb((byte)(pixel >> 24), (byte)(pixel >> 16), (byte)(pixel >> 8), (byte)pixel);
        }

        [Fact]
        public void DoubleClickingThePageOpensAPhoto_ACancelledDialogAddsNone()
        {
            Harness app = new Harness().Licensed();
            Point at = app.Host.PointOf(app.Page.PhotoBoard, 100, 100);
            // A null answer cancels the file dialog that the double click opens, so no photo is
            // added and Save stays disabled.
            app.Host.AnswerFileDialog(null);
            app.Host.MouseDown(app.Page.PhotoBoard, at, 2);
            app.Host.MouseUp(app.Page.PhotoBoard, at);
            Assert.Empty(Photos(app));
            Assert.False(app.Page.btnSave.IsEnabled);

            // The third argument is the click count. A single click is sent before the answer for
            // the next double click is queued.
            app.Host.MouseDown(app.Page.PhotoBoard, at, 1);
            app.Host.MouseUp(app.Page.PhotoBoard, at);
            app.Host.AnswerFileDialog(Harness.Picture(600, 900, SKColors.Red));
            app.Host.MouseDown(app.Page.PhotoBoard, at, 2);
            app.Host.MouseUp(app.Page.PhotoBoard, at);
            Border photo = Photos(app).Single();
            // 600x900 scales by the shorter-side rule to 300x450.
            Assert.Equal(new[] { 300.0, 450.0 }, new[] { photo.Width, photo.Height });
            Assert.Equal(Red, Pixels(photo).Pixels[0]);
            Assert.True(app.Page.btnSave.IsEnabled);
        }

        [Fact]
        public void APhotoIsMovedByTheMouseAndResizedByItsCorner()
        {
            Harness app = new Harness().Licensed();
            Border photo = OnePhoto(app);
            double left = (double)photo.GetValue(Canvas.LeftProperty), top = (double)photo.GetValue(Canvas.TopProperty);

            // 100,100 is inside the photo and away from its corner, so the press and drag move the
            // photo by 25,-10 and leave its width at 400.
            Point grab = app.Host.PointOf(photo, 100, 100);
            app.Host.MouseMove(photo, grab);
            app.Host.MouseDown(photo, grab);
            app.Host.MouseMove(photo, new Point(grab.X + 25, grab.Y - 10));
            app.Host.MouseUp(photo, new Point(grab.X + 25, grab.Y - 10));
            Assert.Equal(left + 25, (double)photo.GetValue(Canvas.LeftProperty), 6);
            Assert.Equal(top - 10, (double)photo.GetValue(Canvas.TopProperty), 6);
            Assert.Equal(400.0, photo.Width);

            // 390,290 lies near the lower-right corner of the 400x300 photo, and hovering there
            // gives the board image the diagonal resize cursor.
            Point corner = app.Host.PointOf(photo, 390, 290);
            app.Host.MouseMove(photo, corner);
            Assert.Equal(Cursors.SizeNWSE, app.Page.PhotoImage.Cursor);
            app.Host.MouseDown(photo, corner);
            app.Host.MouseMove(photo, new Point(corner.X + 40, corner.Y + 30));
            // Resizing follows the pointer one to one: +40,+30 gives 440x330.
            Assert.Equal(new[] { 440.0, 330.0 }, new[] { photo.Width, photo.Height });
            app.Host.MouseMove(photo, new Point(corner.X - 500, corner.Y - 500));
            app.Host.MouseUp(photo, new Point(corner.X - 500, corner.Y - 500));
            // Dragging 500 past the top-left stops at 50 by 50, the smallest size the test
            // expects.
            Assert.Equal(new[] { 50.0, 50.0 }, new[] { photo.Width, photo.Height });
            app.NoErrors();
        }

        [Fact]
        public void TheRotateSliderTurnsAndDeleteRemovesTheSelectedPhoto()
        {
            Harness app = new Harness().Licensed();
            Border photo = OnePhoto(app);
            app.Page.slider1.Value = 90;
            RotateTransform spin = (RotateTransform)photo.FindName("SpinTransform");
            // The slider turns the photo about its centre, which is half of 400 by 300, so
            // 200,150.
            Assert.Equal(new[] { 90.0, 200.0, 150.0 }, new[] { spin.Angle, spin.CenterX, spin.CenterY });

            // Enter keeps the photo. Delete on the layout root removes the selected one, and the
            // pattern button must then raise no error with no photo left.
            app.Host.Key(app.Page.LayoutRoot, Key.Enter);
            Assert.Single(Photos(app));
            app.Host.Key(app.Page.LayoutRoot, Key.Delete);
            Assert.Empty(Photos(app));
            app.Host.Click(app.Page.Btnpattern14);
            app.NoErrors();
        }

        [Fact]
        public void AFrameIsDrawnRoundTheSelectedPhoto()
        {
            Harness app = new Harness().Licensed();
            Border photo = OnePhoto(app);
            app.Host.Click(app.Page.Btnpattern14);

            WriteableBitmap framed = Pixels(photo);
            Assert.Equal(new[] { 400, 300 }, new[] { framed.PixelWidth, framed.PixelHeight });
            // The four corner pixels and a pixel 5 in from the left at mid-height turn white,
            // while the centre stays red. The frame is drawn inside the same 400x300 bitmap, which
            // keeps its size.
            Assert.Equal(new[] { White, White, White, White }, new[] { framed.Pixels[0], framed.Pixels[399], framed.Pixels[299 * 400], framed.Pixels[299 * 400 + 399] });
            Assert.Equal(White, framed.Pixels[150 * 400 + 5]);
            Assert.Equal(Red, framed.Pixels[150 * 400 + 200]);
            app.NoErrors();
        }

        [Fact]
        public void BackgroundImageFromAFileWithTheStretchModes()
        {
            Harness app = new Harness().Licensed();
            // The file answer is queued before the click that opens the dialog.
            app.Host.AnswerFileDialog(Harness.Picture(320, 200, SKColors.Green));
            app.Host.Click(app.Page.btnImage);
            Assert.Equal(Visibility.Visible, app.Page.image2.Visibility);
            Assert.Equal(320, ((BitmapSource)app.Page.image2.Source).PixelWidth);
            Assert.Equal(Stretch.Uniform, app.Page.image2.Stretch);

            // Combo indices 0, 1 and 2 select Uniform, Fill and UniformToFill.
            app.Page.comboBox1.SelectedIndex = 1;
            Assert.Equal(Stretch.Fill, app.Page.image2.Stretch);
            app.Page.comboBox1.SelectedIndex = 2;
            Assert.Equal(Stretch.UniformToFill, app.Page.image2.Stretch);
            app.Page.comboBox1.SelectedIndex = 0;
            Assert.Equal(Stretch.Uniform, app.Page.image2.Stretch);

            // Rendering the board image captures what is shown, and its centre pixel must be the
            // packed form of the picture's green.
            WriteableBitmap board = new WriteableBitmap(app.Page.PhotoImage, null);
            Assert.Equal(unchecked((int)0xFF008000), board.Pixels[(board.PixelHeight / 2) * board.PixelWidth + board.PixelWidth / 2]);
        }

        [Fact]
        public void ACameraSnapshotBecomesAPhoto()
        {
            // With no camera picture, the camera button must open no form and add no photo.
            Harness none = new Harness().Licensed();
            none.Host.Click(none.Page.btnCamera);
            Assert.Null(none.Window<CameraForm>());
            Assert.Empty(Photos(none));
            none.NoErrors();

            // With a camera picture, the form shows a video brush and the snapshot becomes a
            // photo. 640x480 scales to 400x300 by the shorter-side rule.
            Harness app = new Harness(camera: Harness.Picture(640, 480, SKColors.Red)).Licensed();
            app.Host.Click(app.Page.btnCamera);
            CameraForm camera = app.Window<CameraForm>();
            Assert.IsType<VideoBrush>(camera.rectangle1.Fill);
            app.Host.Click(camera.BtnSnapShot);

            Assert.Null(app.Window<CameraForm>());
            Border photo = Photos(app).Single();
            Assert.Equal(400.0, photo.Width);
            // Reads row 100, column 100 using the bitmap's own width.
            Assert.Equal(Red, Pixels(photo).Pixels[100 * Pixels(photo).PixelWidth + 100]);
            app.NoErrors();
        }
    }
}
