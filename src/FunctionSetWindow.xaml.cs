/*
 * Collects save settings in a child window and leaves them in public fields for the caller to read
 * after DialogResult is set: JPEG quality, the upload and custom-size switches, a final name, and
 * a target width and height. While checkBox3 is checked, editing either size box recomputes the
 * other from the ratio given to the constructor and writes it into that box. The focus handlers
 * set the two _bIsChanged flags so the written value is not parsed back by the other box's
 * handler. OK pulls a width above 2592 or a height above 1944 back to that limit before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace DragDropDemo
{
    public partial class FunctionSetWindow : ChildWindow
    {
        public int _iJPEGQuality = 100;
        public int iWidth = 640;
        public int iHeight = 357;

        /// <summary>
        /// While one size box is being edited its flag is set, and the other box's TextChanged
        /// handler returns at once, so a value written into that box does not feed back into the
        /// first.
        /// </summary>
        bool _bIsChangedWidthValue;
        bool _bIsChangedHeightValue;

        public bool _bIsUpload = true;
        public bool _bIsCustomSize;
        /// <summary>
        /// Width divided by height; the constructor overwrites this default.
        /// </summary>
        double _dAspectRatio = 1.618;

        public string _strFinalName = "";

        public FunctionSetWindow(double AspectRatio)
        {
            InitializeComponent();
            Title = (Application.Current as App).strbinding.strSave;
            slider1.Value = 100;

            _dAspectRatio = AspectRatio;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // With Keep Aspect Ratio on, a clamped side takes the other along: width 3000 at 1.618
            // drops to 2592 with height 1601.
            if (iWidth > 2592)
            {
                iWidth = 2592;
                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    iHeight = (int)(iWidth / _dAspectRatio);
                }
            }

            // Runs after the width clamp, so a height derived there is checked as well: at ratio
            // 1.0, width 3000 becomes 2592 with height 2592, then height 1944 with width 1944.
            if (iHeight > 1944)
            {
                iHeight = 1944;
                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    iWidth = (int)(iHeight * _dAspectRatio);
                }
            }
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            textBox1.Text = ((int)e.NewValue).ToString();

            _iJPEGQuality = (int)e.NewValue;
        }

        private void checkBox1_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox1.IsChecked.GetValueOrDefault() && checkBox1.IsChecked != null)
            {
                textBox2.IsEnabled = true;
                textBox3.IsEnabled = true;
                _bIsCustomSize = true;
            }
            else
            {
                textBox2.IsEnabled = false;
                textBox3.IsEnabled = false;
                _bIsCustomSize = false;
            }
        }

        private void checkBox2_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox2.IsChecked.GetValueOrDefault() && checkBox2.IsChecked != null)
            {
                _bIsUpload = true;
            }
            else
            {
                _bIsUpload = false;
            }
        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_bIsChangedHeightValue)
            {
                return;
            }
            try
            {
                // Empty, non-numeric or out-of-range text makes Convert.ToInt32 throw and lands in
                // the catch below.
                iWidth = Convert.ToInt32(textBox2.Text);

                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    // The cast truncates: width 1000 at 1.618 gives 618.05, stored as 618.
                    iHeight = (int)(iWidth / _dAspectRatio);

                    textBox3.Text = iHeight.ToString();
                }
            }
            catch
            {
                // Bad input falls back to width 640 while textBox2 keeps its text; at 1.618 the
                // height becomes 395, from 395.55 truncated.
                iWidth = 640;
                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    iHeight = (int)(640 / _dAspectRatio);

                    textBox3.Text = iHeight.ToString();
                }
            }
        }

        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_bIsChangedWidthValue)
            {
                return;
            }
            try
            {
                iHeight = Convert.ToInt32(textBox3.Text);

                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    iWidth = (int)(iHeight * _dAspectRatio);

                    textBox2.Text = iWidth.ToString();
                }
            }
            catch
            {
                // Same fallback for height: 480 at 1.618 gives width 776, from 776.64 truncated.
                iHeight = 480;
                if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
                {
                    iWidth = (int)(480 * _dAspectRatio);

                    textBox2.Text = iWidth.ToString();
                }
            }
        }

        private void checkBox3_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox3.IsChecked.GetValueOrDefault() && checkBox3.IsChecked != null)
            {
                try
                {
                    // Both guards are set so writing textBox3 below does not start the height
                    // handler and recompute the width; the text boxes' focus handlers clear them
                    // again.
                    _bIsChangedWidthValue = true;
                    _bIsChangedHeightValue = true;

                    // Width is kept as typed and the height is derived from it; unchecking the box
                    // changes nothing.
                    iWidth = Convert.ToInt32(textBox2.Text);
                    iHeight = (int)(iWidth / _dAspectRatio);

                    textBox3.Text = iHeight.ToString();
                }
                catch
                {
                    iWidth = 640;
                    iHeight = (int)(640 / _dAspectRatio);

                    textBox3.Text = iHeight.ToString();
                    textBox2.Text = iWidth.ToString();
                }
            }
        }

        private void textBox2_GotFocus(object sender, RoutedEventArgs e)
        {
            // Blocks the height box's handler while the width is typed, and lets this box's own
            // handler run.
            _bIsChangedWidthValue = true;
            _bIsChangedHeightValue = false;
        }

        private void textBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedWidthValue = false;
        }

        private void textBox3_GotFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedHeightValue = true;
            _bIsChangedWidthValue = false;
        }

        private void textBox3_LostFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedHeightValue = false;
        }

        private void textBox4_TextChanged(object sender, TextChangedEventArgs e)
        {
            _strFinalName = textBox4.Text;
        }
    }
}
