/*
 * Exercises the web side through the gallery server, which the app reaches as its proxy. It covers
 * the licence request at start, the login flow started by Save, the save options that write a JPEG
 * and upload it to the user's gallery, and the paged background gallery. Harness.Offline points
 * the proxy at a port where nothing listens, and each such failure must end in a single message
 * box, never an unhandled error. The login is kept in isolated storage as Data.txt, which each new
 * harness deletes.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalleryStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using SkiaSharp;
using Xunit;

namespace DragDropDemo.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Reads the stored login straight from isolated storage. It returns null when the file is
        /// missing, so a test can tell an empty file from no file.
        /// </summary>
        static string StoredLogin()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists("Data.txt")) return null;
                using (StreamReader reader = new StreamReader(store.OpenFile("Data.txt", FileMode.Open)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns a licensed page with one 800x600 red photo, which Save needs.
        /// </summary>
        static Harness WithAPhoto()
        {
            Harness app = new Harness().Licensed();
            app.Host.DropFiles(app.Page.PhotoBoard, Harness.Picture(800, 600, SKColors.Red));
            return app;
        }

        /// <summary>
        /// Fills and submits whichever login window is open. If none is open, Window returns null
        /// and filling it throws.
        /// </summary>
        static Login LogIn(Harness app, string user, string password)
        {
            Login login = app.Window<Login>();
            login.txtUser.Text = user;
            login.txtPass.Password = password;
            app.Host.Click(login.OKButton);
            return login;
        }

        [Fact]
        public void TheLicenceCheckIsAskedAndRefused_EditingStaysLocked()
        {
            Harness app = new Harness();
            // At start the page asks the server for the licence. The server refuses, so the flag
            // stays false and a later drop adds nothing.
            Assert.Contains("GET /myoindex.php", GalleryServer.Requests);
            Assert.False(Harness.Get<bool>(app.Page, "_bIsUse"));
            Assert.Equal(Visibility.Collapsed, app.Page.webBrowser1.Visibility);
            Assert.Equal(Visibility.Collapsed, app.Page.webBrowser2.Visibility);

            app.Host.DropFiles(app.Page.PhotoBoard, Harness.Picture(80, 60, SKColors.Red));
            Assert.Empty(app.Page.PhotoBoard.Children);
            app.NoErrors();
        }

        [Fact]
        public void SavingWithNoStoredLoginAsksForOne_ThenLogsIn()
        {
            Harness app = WithAPhoto();
            app.Host.Click(app.Page.btnSave);
            Assert.Equal(Visibility.Visible, app.Page.StackMessageBox.Visibility);
            Assert.Equal("Please log in to save and upload your photo.", app.Page.MessageBoxEx.Text);

            // After the 10 seconds the overlay hides, the signup page opens in a new browser
            // window and the login window appears.
            app.Host.Advance(TimeSpan.FromSeconds(10));
            Assert.Equal(Visibility.Collapsed, app.Page.StackMessageBox.Visibility);
            Assert.Contains("Navigate: http://www.collage-host.example/social-galleries/index.php/signup _blank", app.Host.Output);
            Assert.NotNull(app.Window<Login>());

            // An empty user name or password is rejected locally with a message box, nothing is
            // stored and the window stays open for another try.
            LogIn(app, "", "demo");
            Assert.Contains("MessageBox: Please enter your user name.", app.Host.Output);
            LogIn(app, "demo", "");
            Assert.Contains("MessageBox: Please enter your password.", app.Host.Output);
            Assert.True(string.IsNullOrEmpty(StoredLogin()));

            // A wrong password closes the window and shows the refusal in the overlay, and still
            // nothing is stored.
            LogIn(app, "demo", "wrong");
            Assert.Null(app.Window<Login>());
            Assert.StartsWith("Username and/or password is wrong.", app.Page.MessageBoxEx.Text);
            Assert.True(string.IsNullOrEmpty(StoredLogin()));

            app.Host.Advance(TimeSpan.FromSeconds(10));
            int shown = app.Host.Output.Count;
            // Offline, the attempt yields exactly one message box and leaves the login window
            // open.
            Harness.Offline(() => LogIn(app, "demo", "demo"));
            Assert.StartsWith("MessageBox: ", app.Host.Output.Skip(shown).Single());
            Assert.NotNull(app.Window<Login>());

            // Success stores user and password as a semicolon-separated record in Data.txt and
            // posts to the login endpoint.
            LogIn(app, "demo", "demo");
            Assert.Null(app.Window<Login>());
            Assert.StartsWith("Login Successful", app.Page.MessageBoxEx.Text);
            Assert.Equal("UserName:demo;Password:demo;", StoredLogin().TrimEnd());
            Assert.Contains("POST /social-galleries/index.php/login2/", GalleryServer.Requests);
            app.NoErrors();
        }

        [Fact]
        public void SavingWritesTheJpegAndUploadsItToTheGallery()
        {
            Harness app = WithAPhoto();
            app.Host.Click(app.Page.btnSave);
            app.Host.Advance(TimeSpan.FromSeconds(10));
            LogIn(app, "demo", "demo");
            app.Host.Advance(TimeSpan.FromSeconds(10));

            app.Host.Click(app.Page.btnSave);
            FunctionSetWindow options = app.Window<FunctionSetWindow>();
            // The quality slider is mirrored into textBox1 as text. Each size box is focused
            // before its text changes, as a user typing would do.
            options.slider1.Value = 80;
            Assert.Equal("80", options.textBox1.Text);
            app.Host.Click(options.checkBox1);
            app.Host.Focus(options.textBox2);
            options.textBox2.Text = "320";
            app.Host.Focus(options.textBox3);
            options.textBox3.Text = "200";
            options.textBox4.Text = "My Collage";
            string saved = Path.Combine(Path.GetTempPath(), "ddd-" + Guid.NewGuid().ToString("N") + ".jpg");
            // The save dialog gets a fresh temp path. OK writes a 320x200 JPEG there and uploads a
            // copy.
            app.Host.AnswerFileDialog(saved);
            app.Host.Click(options.OKButton);

            using (SKBitmap jpeg = SKBitmap.Decode(saved))
            {
                Assert.Equal(new[] { 320, 200 }, new[] { jpeg.Width, jpeg.Height });
            }
            UploadImageWindow upload = app.Window<UploadImageWindow>();
            Assert.Equal("http://www.galleries.example/social-galleries/index.php/demo", upload.textBox1.Text);
            Assert.True(upload.button1.IsEnabled);
            // The uploaded copy lands in the user's gallery folder, and the file name ends with
            // the title with its space turned to a hyphen.
            string uploaded = Directory.GetFiles(Path.Combine(Harness.Galleries, "demo")).Single(f => f.EndsWith("-My-Collage.jpg", StringComparison.Ordinal));
            using (SKBitmap jpeg = SKBitmap.Decode(uploaded))
            {
                Assert.Equal(new[] { 320, 200 }, new[] { jpeg.Width, jpeg.Height });
            }

            app.Host.Click(upload.button1);
            Assert.Contains("Navigate: http://www.galleries.example/social-galleries/index.php/demo _blank", app.Host.Output);
            Assert.Null(app.Window<UploadImageWindow>());
            // A count of three login posts at this point fixes how often the stored login is sent
            // during save and upload.
            Assert.Equal(3, GalleryServer.Requests.Count(r => r == "POST /social-galleries/index.php/login2/"));

            int shown = app.Host.Output.Count;
            // Offline, Save itself fails with one message box and no options window opens.
            Harness.Offline(() => app.Host.Click(app.Page.btnSave));
            Assert.StartsWith("MessageBox: ", app.Host.Output.Skip(shown).Single());
            Assert.Null(app.Window<FunctionSetWindow>());

            app.Host.Click(app.Page.btnSave);
            app.Host.AnswerFileDialog(Path.Combine(Path.GetTempPath(), "ddd-" + Guid.NewGuid().ToString("N") + ".jpg"));
            shown = app.Host.Output.Count;
            // Only the OK step is offline here. The last message is the failure, and the upload
            // window shows no gallery address and a disabled visit button.
            Harness.Offline(() => app.Host.Click(app.Window<FunctionSetWindow>().OKButton));
            upload = app.Window<UploadImageWindow>();
            Assert.StartsWith("MessageBox: ", app.Host.Output.Skip(shown).Last());
            Assert.Equal("", upload.textBox1.Text);
            Assert.False(upload.button1.IsEnabled);
            app.NoErrors();
        }

        [Fact]
        public void TheBackgroundGalleryPagesThroughThumbnailsAndLoadsOne()
        {
            Harness app = new Harness();
            // Thumbnails are read from the page's private panel, and each is 60 pixels wide.
            Image[] thumbnails = Harness.Get<StackPanel>(app.Page, "_stackPanelImgListDisplay").Children.Cast<Image>().ToArray();
            Assert.All(thumbnails, t => Assert.Equal(60, ((BitmapSource)t.Source).PixelWidth));

            // Page 2 fills two thumbnails and page 1 fills ten, so the gallery holds twelve, with
            // bg12 requested for page 2.
            app.Host.Click(Harness.Get<Button>(app.Page, "_btnNext"));
            Assert.Equal("2", Harness.Get<TextBlock>(app.Page, "textPage").Text);
            Assert.Equal(2, thumbnails.Count(t => t.Source != null));
            Assert.Contains("GET /testing/Thumbnail/bg12.png", GalleryServer.Requests);

            app.Host.Click(Harness.Get<Button>(app.Page, "_btnPrev"));
            Assert.Equal(10, thumbnails.Count(t => t.Source != null));

            Point at = app.Host.PointOf(thumbnails[3], 5, 5);
            // Double clicking the fourth thumbnail loads bg04 as the 640-wide background and
            // brings the progress to 100%.
            app.Host.MouseDown(thumbnails[3], at, 2);
            Assert.Equal(640, ((BitmapSource)app.Page.image2.Source).PixelWidth);
            Assert.Equal(Visibility.Visible, app.Page.image2.Visibility);
            Assert.Equal("100%", app.Page.ProgressText.Text);
            Assert.Contains("GET /testing/background/bg04.png", GalleryServer.Requests);
            app.NoErrors();

            // A second server on its own port serves the strip folder as the gallery, and a
            // harness started through it fills six thumbnails. Through restores the proxy
            // afterwards, and the using block stops this server.
            using (WebApplication six = GalleryServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Galleries", Harness.Galleries, "--PageFolder", "strip" }))
            {
                six.Start();
                Harness.Through(six.Urls.First(), () => app = new Harness());
            }
            thumbnails = Harness.Get<StackPanel>(app.Page, "_stackPanelImgListDisplay").Children.Cast<Image>().ToArray();
            Assert.Equal(6, thumbnails.Count(t => t.Source != null));
            app.NoErrors();
        }
    }
}
