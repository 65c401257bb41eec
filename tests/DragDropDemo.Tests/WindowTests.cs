/*
 * Checks the page's windows. The ad closes only when its browser gets focus after the mouse
 * entered its cover rectangle, unless it is marked forever. The message overlay gives way to login
 * on a click, and an error thrown on the dispatcher reaches the error report while the app goes
 * on. The save options keep the aspect ratio and clamp the size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace DragDropDemo.Tests
{
    public class WindowTests
    {
        [Fact]
        public void AdCloses_OnlyAfterTheMouseEnteredAndTheBrowserIsClicked()
        {
            Harness app = new Harness();
            Adver adver = new Adver();
            bool closed = false;
            adver.Closed += (s, e) => closed = true;
            adver.Show();
            app.Host.RunUntilIdle();

            // Setting DialogResult and focusing the browser before the mouse has entered leave the
            // ad open for 2 seconds.
            adver.DialogResult = true;
            app.Host.Focus(adver.webBrowser1);
            app.Host.Advance(TimeSpan.FromSeconds(2));
            Assert.False(closed);

            // Entering the cover rectangle hides it. The next browser focus then closes the ad
            // within a second and removes it from the host's open windows.
            app.Host.MouseEnter(adver.rectangle1);
            Assert.Equal(Visibility.Collapsed, adver.rectangle1.Visibility);
            app.Host.Focus(adver.webBrowser1);
            app.Host.Advance(TimeSpan.FromSeconds(1));
            Assert.True(closed);
            Assert.DoesNotContain(adver, app.Host.OpenWindows);
        }

        [Fact]
        public void AdMarkedForeverStaysOpen()
        {
            Harness app = new Harness();
            Adver adver = new Adver();
            adver.Show();
            // Although the flag is set after Show, it still keeps the ad open and the rectangle
            // visible through the same steps.
            adver._bForeverNotClose = true;
            app.Host.MouseEnter(adver.rectangle1);
            app.Host.Focus(adver.webBrowser1);
            app.Host.Advance(TimeSpan.FromSeconds(5));
            Assert.Contains(adver, app.Host.OpenWindows);
            Assert.Equal(Visibility.Visible, adver.rectangle1.Visibility);
        }

        [Fact]
        public void MessageOverlayHidesOnAClickAndGoesOnToLogIn()
        {
            Harness app = new Harness().Licensed();
            app.Host.DropFiles(app.Page.PhotoBoard, Harness.Picture(80, 60, SkiaSharp.SKColors.Red));
            app.Host.Click(app.Page.btnSave);
            Assert.Equal(Visibility.Visible, app.Page.StackMessageBox.Visibility);

            Point at = app.Host.PointOf(app.Page.MessageBoxEx, 1, 1);
            // A click on the message text closes the overlay at once and opens the login. After
            // the 10-second timeout only that one window is open, so the timeout opens no second
            // login.
            app.Host.MouseDown(app.Page.MessageBoxEx, at);
            app.Host.MouseUp(app.Page.MessageBoxEx, at);
            Assert.Equal(Visibility.Collapsed, app.Page.StackMessageBox.Visibility);
            Assert.NotNull(app.Window<Login>());
            app.Host.Advance(TimeSpan.FromSeconds(10));
            Assert.Single(app.Host.OpenWindows);
        }

        [Fact]
        public void AnErrorInAHandlerIsReportedToThePageAndTheAppGoesOn()
        {
            Harness app = new Harness().Licensed();
            // The throw runs on the dispatcher, outside any test call, when RunUntilIdle drains
            // the queue. The page reports it through a script evaluation, and the colour button
            // still works afterwards.
            Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("A handler failed."));
            app.Host.RunUntilIdle();
            Assert.Contains(app.Host.Output, l => l.StartsWith("Eval: throw new Error(\"Unhandled Error in Silverlight 2 Application ", StringComparison.Ordinal));

            app.Host.Click(app.Page.btnColor);
            Assert.NotNull(app.Window<ColorsDialog>());
        }

        [Fact]
        public void SaveOptionsKeepTheAspectRatioAndClampTheSize()
        {
            Harness app = new Harness();
            // The window keeps a width-to-height ratio of 1.6 once checkBox3 is clicked: 500 wide
            // gives 312 (500 / 1.6 = 312.5, truncated), and 600 gives 375.
            FunctionSetWindow options = new FunctionSetWindow(1.6);
            options.Show();
            app.Host.Click(options.checkBox1);
            app.Host.Focus(options.textBox2);
            options.textBox2.Text = "500";
            app.Host.Click(options.checkBox3);
            Assert.Equal(new[] { 500, 312 }, new[] { options.iWidth, options.iHeight });
            Assert.Equal("312", options.textBox3.Text);

            app.Host.Focus(options.textBox2);
            options.textBox2.Text = "600";
            Assert.Equal(new[] { 600, 375 }, new[] { options.iWidth, options.iHeight });
            Assert.Equal("375", options.textBox3.Text);
            app.Host.Focus(options.textBox3);
            // An unreadable height falls back to 768x480. A height of 2000 is clamped on OK to
            // 2592x1620, which is still 1.6.
            options.textBox3.Text = "x";
            Assert.Equal(new[] { 768, 480 }, new[] { options.iWidth, options.iHeight });
            options.textBox3.Text = "2000";
            app.Host.Click(options.OKButton);
            Assert.Equal(new[] { 2592, 1620 }, new[] { options.iWidth, options.iHeight });
            Assert.True(options.DialogResult);
        }
    }
}
