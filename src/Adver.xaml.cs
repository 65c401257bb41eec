/*
 * Shows a child window that refuses to close until the pointer has entered a covering rectangle
 * and the web browser has then taken focus. Entering the rectangle collapses it and records the
 * entry. The browser's GotFocus then sets the click flag and starts a one-second timer whose tick
 * sets DialogResult, which raises OnClosing. OnClosing cancels any close while the click flag is
 * false, and the browser losing focus clears that flag again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DragDropDemo
{
    public partial class Adver : ChildWindow
    {
        Rect rect = new Rect(47, 30, 0, 0);
        /// <summary>
        /// Fires at most once per start, because the tick handler stops it before setting
        /// DialogResult.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();
        bool _bIsClickAdver = false;
        bool _bIsMouseEnter = false;

        public bool _bForeverNotClose = false;

        public Adver()
        {
            InitializeComponent();
            _timer.Interval = new TimeSpan(0, 0, 0, 1);
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        void _timer_Tick(object sender, EventArgs args)
        {
            _timer.Stop();
            this.DialogResult = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (_bForeverNotClose)
            {
                e.Cancel = true;
            }

            if (!_bIsClickAdver)
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
        }

        private void webBrowser1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the size follows the browser; the 47,30 origin set above stays fixed.
            rect.Width = e.NewSize.Width;
            rect.Height = e.NewSize.Height;
        }

        private void webBrowser1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_bIsMouseEnter)
            {
                _bIsClickAdver = true;
                _timer.Start();
            }
        }

        private void webBrowser1_LostFocus(object sender, RoutedEventArgs e)
        {
            _bIsClickAdver = false;
        }

        private void rectangle1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
           if (_bForeverNotClose)
            {
                return;
            }

           // Moving focus to button1 first means the browser is not already focused, so a later
           // click into it can raise GotFocus.
           button1.Focus();
            _bIsMouseEnter = true;
            (sender as System.Windows.Shapes.Rectangle).Visibility = Visibility.Collapsed;
        }
    }
}
