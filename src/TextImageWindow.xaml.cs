/*
 * Lets the user choose overlay text, its opacity, font size, font family and an RGB colour in a
 * child window, keeping each choice in a public field for the caller to read once DialogResult is
 * set. Each colour slider stores its channel and calls SetColor, which rebuilds the opaque preview
 * brush on rectangle1 from the three bytes. SetParam works the other way: it writes the stored
 * fields back into the controls, whose change handlers then refresh the fields and the preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DragDropDemo
{
    public partial class TextImageWindow : ChildWindow
    {
        public SolidColorBrush _solidBrush;
        public byte R = 255;
        public byte G = 255;
        public byte B = 255;
        Color colorFont = Color.FromArgb(155, 255, 255, 255);

        public string _strText = "Enter your Text ....";
        public double _dAlpha = 1;
        public int _iFontSize = 14;
        public string _strFontFamily = "Arial";

        public TextImageWindow()
        {
            InitializeComponent();
            Title = (Application.Current as App).strbinding.strText;

            comboBox1.Items.Clear();
            // Lists sizes 8 through 99, so a list index plus 8 is the font size.
            for (int i = 8; i < 100; i++)
            {
                this.comboBox1.Items.Add(i.ToString());
            }
            // Index 17 selects size 25, and the selection handler then stores 25 in place of the
            // default 14.
            comboBox1.SelectedIndex = 17;

            comboBox2.Items.Clear();
            this.comboBox2.Items.Add("Arial");
            this.comboBox2.Items.Add("Arial Black");
            this.comboBox2.Items.Add("Arial Unicode MS");
            this.comboBox2.Items.Add("Calibri");
            this.comboBox2.Items.Add("Cambria");
            this.comboBox2.Items.Add("Cambria Math");
            this.comboBox2.Items.Add("Comic Sans MS");
            this.comboBox2.Items.Add("Candara");
            this.comboBox2.Items.Add("Consolas");
            this.comboBox2.Items.Add("Times New Roman");
            comboBox2.SelectedIndex = 0;

            slider1.Value = 255;
            slider2.Value = 255;
            slider3.Value = 255;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void slider4_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _dAlpha = e.NewValue;
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToByte rounds the slider value to the nearest whole number.
            R = Convert.ToByte(e.NewValue);
            colorFont.R = R;

            SetColor();
        }

        private void slider3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            G = Convert.ToByte(e.NewValue);
            colorFont.G = G;

            SetColor();
        }

        private void slider2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            B = Convert.ToByte(e.NewValue);
            colorFont.B = B;

            SetColor();
        }

        void SetColor()
        {
            // Alpha is always 255 here; the opacity from slider4 is kept separately in _dAlpha.
            _solidBrush = new SolidColorBrush(Color.FromArgb(255, R, G, B));

            rectangle1.Fill = _solidBrush;
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            _strText = textBox1.Text;
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _iFontSize = comboBox1.SelectedIndex + 8;
        }

        public void SetParam()
        {
            textBox1.Text = _strText;
            slider4.Value = _dAlpha;

            SetRectangleColor(R, G, B);
            // Reads _solidBrush, which SetColor builds whenever a colour slider's value changes.
            colorFont = _solidBrush.Color;

            // Maps a size back to its index, such as 14 to 6; this holds only for sizes 8 through
            // 99.
            comboBox1.SelectedIndex = _iFontSize - 8;

            SetColor();

            // A name not in the list leaves the current selection unchanged.
            for (int i = 0; i < comboBox2.Items.Count; i++)
            {
                if (comboBox2.Items[i].ToString() == _strFontFamily)
                {
                    comboBox2.SelectedIndex = i;
                }
            }
        }

        private void comboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _strFontFamily = comboBox2.SelectedItem.ToString();
        }

        public void SetRectangleColor(byte r, byte g, byte b)
        {
            Brush brush = new SolidColorBrush(new Color { A = 255, R = r, G = g, B = b });
            rectangle1.Fill = brush;

            // slider3 carries green and slider2 blue, matching their ValueChanged handlers.
            slider1.Value = Convert.ToInt32(r);
            slider3.Value = Convert.ToInt32(g);
            slider2.Value = Convert.ToInt32(b);
        }
    }
}
