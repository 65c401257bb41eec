/*
 * A modal color picker. Three sliders drive the red, green and blue channels; each change updates
 * the public R, G and B fields and repaints a preview rectangle. OK or Cancel closes the dialog
 * with a true or false result, and the caller then reads the fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DragDropDemo
{

    /// <summary>
    /// Allows the user to change the color.
    /// </summary>
    public partial class ColorsDialog
    {
        public byte R;
        public byte G;
        public byte B;

        public ColorsDialog()
        {

            InitializeComponent();
            Title = (Application.Current as App).strbinding.strColor;
            // R, G and B are still zero here, so the preview starts opaque black. A caller that
            // sets the fields afterwards must call SetRectangleColor to bring the display in line.
            SetRectangleColor(R, G, B);
            slider1.Minimum = 0;
            slider1.Maximum = 255;
            slider2.Minimum = 0;
            slider2.Maximum = 255;
            slider3.Minimum = 0;
            slider3.Maximum = 255;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider range is 0 to 255, so the value fits in a byte. Convert.ToByte rounds, so
            // 127.6 becomes 128.
            R = System.Convert.ToByte(e.NewValue);
            SetRectangleColor(R, G, B);
        }

        private void slider2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            G = System.Convert.ToByte(e.NewValue);
            SetRectangleColor(R, G, B);
        }

        private void slider3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            B = System.Convert.ToByte(e.NewValue);
            SetRectangleColor(R, G, B);
        }

        public void SetRectangleColor(byte r, byte g, byte b)
        {
            SolidColorBrush mybrush = new SolidColorBrush(new Color()
            {
                A = 255,
                R = r,
                G = g,
                B = b
            });

            rectangle1.Fill = mybrush;
            // Writing the channels back into the sliders keeps them in step when this method is
            // called from outside the dialog.
            slider1.Value = Convert.ToInt32(r);
            slider2.Value = Convert.ToInt32(g);
            slider3.Value = Convert.ToInt32(b);
        }

    }
}
