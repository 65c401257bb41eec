using System;
using System.Reflection;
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

            adver.DialogResult = true;
            app.Host.Focus(adver.webBrowser1);
            app.Host.Advance(TimeSpan.FromSeconds(2));
            Assert.False(closed);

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
            adver._bForeverNotClose = true;
            app.Host.MouseEnter(adver.rectangle1);
            app.Host.Focus(adver.webBrowser1);
            app.Host.Advance(TimeSpan.FromSeconds(5));
            Assert.Contains(adver, app.Host.OpenWindows);
            Assert.Equal(Visibility.Visible, adver.rectangle1.Visibility);
        }

        static void ShowMessage(MainPage page, string text)
        {
            typeof(MainPage).GetMethod("showMessageBox", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { text });
        }

        [Fact]
        public void MessageOverlayHidesOnAClickOrAfterTenSeconds()
        {
            Harness app = new Harness();
            ShowMessage(app.Page, "Hello there");
            Assert.Equal(Visibility.Visible, app.Page.StackMessageBox.Visibility);
            Assert.Equal("Hello there", app.Page.MessageBoxEx.Text);

            Border border = (Border)app.Page.StackMessageBox.Children[0];
            app.Host.MouseDown(app.Page.MessageBoxEx, app.Host.PointOf(app.Page.MessageBoxEx, 1, 1));
            app.Host.MouseUp(app.Page.MessageBoxEx, app.Host.PointOf(app.Page.MessageBoxEx, 1, 1));
            Assert.Equal(Visibility.Collapsed, app.Page.StackMessageBox.Visibility);
            Assert.Empty(app.Host.OpenWindows);

            ShowMessage(app.Page, "Again");
            app.Host.Advance(TimeSpan.FromSeconds(9));
            Assert.Equal(Visibility.Visible, app.Page.StackMessageBox.Visibility);
            Harness.Set(app.Page, "_bIsNeedLogin", true);
            app.Host.Advance(TimeSpan.FromSeconds(1));
            Assert.Equal(Visibility.Collapsed, app.Page.StackMessageBox.Visibility);
            Assert.NotNull(app.Window<Login>());
        }

        [Fact]
        public void AnErrorInAHandlerIsReportedToThePageAndTheAppGoesOn()
        {
            Harness app = new Harness().Licensed();
            app.Host.Click(app.Page.btnCamera);
            Assert.Contains(app.Host.Output, l => l.StartsWith("Eval: throw new Error(\"Unhandled Error in Silverlight 2 Application ", StringComparison.Ordinal));

            app.Host.Click(app.Page.btnColor);
            Assert.NotNull(app.Window<ColorsDialog>());
        }
    }
}
