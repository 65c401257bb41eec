/*
 * Checks the page just after start: the layout size, the board width, a side list of three items
 * with its overlay and browsers hidden, and how the browser language maps to the UI culture.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using GalleryStandIn;
using Xunit;

namespace DragDropDemo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLaidOutPageWithItsSideList()
        {
            Harness app = new Harness();
            MainPage page = app.Page;
            Assert.True(page.LayoutRoot.ActualWidth == 1024 && page.LayoutRoot.ActualHeight == 768);
            Assert.Equal(824, page.PhotoImage.ActualWidth);
            Assert.Equal(3, page.listBox1.Items.Count);
            Assert.Equal(Visibility.Collapsed, page.StackMessageBox.Visibility);
            Assert.Equal(Visibility.Collapsed, page.webBrowser1.Visibility);
            app.NoErrors();
        }

        [Theory]
        [InlineData("de-AT", "de-DE")]
        [InlineData("zh-CN", "zh-CN")]
        [InlineData("zh-HK", "zh-TW")]
        [InlineData("nl-NL", "en-US")]
        public void UiCultureFollowsTheBrowserLanguage(string browser, string expected)
        {
            // Languages fall back within their family: Austrian German gives de-DE and Hong Kong
            // Chinese gives zh-TW. An unsupported language such as Dutch gives en-US.
            new Harness(browser);
            Assert.Equal(expected, Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
