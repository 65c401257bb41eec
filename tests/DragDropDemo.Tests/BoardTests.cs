/*
 * Drives the board tools on the main page through the harness: the colours dialog sets the board
 * background, and the text dialog adds a text block that the mouse can drag, modify and delete. A
 * page without the licence opens no window for these buttons. Each test builds a fresh harness and
 * acts through the host's simulated clicks and mouse events. It then checks page state and, in
 * some tests, that no error reached the unhandled-error report.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;

namespace DragDropDemo.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Finds a button by its content. Single throws if no button or more than one in the grid
        /// carries that text, so a duplicated label fails the test.
        /// </summary>
        static Button Labelled(Grid grid, string content)
        {
            return grid.Children.OfType<Button>().Single(b => (string)b.Content == content);
        }

        [Fact]
        public void BackgroundColourComesFromTheColoursDialog()
        {
            // Licensed sets the page's private licence flag. Without it the colour button opens
            // nothing, as the second test shows.
            Harness app = new Harness().Licensed();
            app.Host.Click(app.Page.btnColor);
            ColorsDialog dialog = app.Window<ColorsDialog>();
            dialog.slider1.Value = 200;
            dialog.slider2.Value = 100;
            dialog.slider3.Value = 50;
            app.Host.Click(Labelled(dialog.LayoutRoot, "OK"));

            // OK must close the dialog. The three slider values become R, G and B of an opaque
            // brush, and the background image is hidden.
            Assert.Null(app.Window<ColorsDialog>());
            Color c = ((SolidColorBrush)app.Page.PhotoImage.Background).Color;
            Assert.Equal(new[] { 255, 200, 100, 50 }, new int[] { c.A, c.R, c.G, c.B });
            Assert.Equal(Visibility.Collapsed, app.Page.image2.Visibility);
            app.NoErrors();
        }

        [Fact]
        public void EditingButtonsDoNothingOutsideTheLicence()
        {
            Harness app = new Harness();
            app.Host.Click(app.Page.btnColor);
            app.Host.Click(app.Page.BtnText);
            Assert.Empty(app.Host.OpenWindows);
        }

        [Fact]
        public void TextIsAddedDraggedModifiedAndDeleted()
        {
            Harness app = new Harness().Licensed();
            app.Host.Click(app.Page.BtnText);
            TextImageWindow add = app.Window<TextImageWindow>();
            add.textBox1.Text = "Hello";
            // The font size 18, the pure red and the opacity 0.5 asserted below are what the app
            // derives from this combo index and these slider values.
            add.comboBox1.SelectedIndex = 10;
            add.slider3.Value = 0;
            add.slider2.Value = 0;
            add.slider4.Value = 0.5;
            app.Host.Click(add.OKButton);

            TextBlock text = app.Page.PhotoBoard.Children.OfType<TextBlock>().Single();
            Assert.Equal("Hello", text.Text);
            Assert.Equal(18, text.FontSize);
            Assert.Equal(0.5, text.Opacity);
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), ((SolidColorBrush)text.Foreground).Color);

            // The drag starts 2,2 inside the block, and a move of 30 by 20 must land it at Left 30
            // and Top 20, so the block starts at the canvas origin.
            Point at = app.Host.PointOf(text, 2, 2);
            app.Host.MouseDown(text, at);
            app.Host.MouseMove(text, new Point(at.X + 30, at.Y + 20));
            app.Host.MouseUp(text, new Point(at.X + 30, at.Y + 20));
            Assert.Equal(30.0, (double)text.GetValue(Canvas.LeftProperty));
            Assert.Equal(20.0, (double)text.GetValue(Canvas.TopProperty));

            app.Host.Click(app.Page.BtnModifyText);
            // Modify opens the same dialog filled from the existing block. Only the text changes
            // here, so the font size must stay 18.
            TextImageWindow modify = app.Window<TextImageWindow>();
            Assert.Equal("Hello", modify.textBox1.Text);
            modify.textBox1.Text = "World";
            app.Host.Click(modify.OKButton);
            Assert.Equal("World", text.Text);
            Assert.Equal(18, text.FontSize);

            // Deleting removes the only text block from the board.
            app.Host.Click(app.Page.btnDelText);
            Assert.Empty(app.Page.PhotoBoard.Children.OfType<TextBlock>());
            app.NoErrors();
        }

        [Fact]
        public void ACancelledTextDialogAddsNothing()
        {
            // Cancel must close the dialog without adding anything, so the board stays with no
            // children at all.
            Harness app = new Harness().Licensed();
            app.Host.Click(app.Page.BtnText);
            app.Host.Click(Labelled(app.Window<TextImageWindow>().LayoutRoot, "Cancel"));
            Assert.Empty(app.Page.PhotoBoard.Children);
        }
    }
}
