/*
 * Uploads a photo to the user's gallery. The constructor re-encodes the given image stream as a
 * JPEG, scaled down when large. When the layout loads, the window builds a time-based file name,
 * opens a write stream to the server and copies the JPEG bytes into it. A timer moves the progress
 * bar on its own estimate, independent of the bytes actually sent. Closing the write stream fills
 * the bar, shows the gallery address and enables the button that opens it; an error at either step
 * stops the timer and shows a message box.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Browser;
using ViscomsoftImageExt.IO.Jpeg;
namespace DragDropDemo
{
    public partial class UploadImageWindow : ChildWindow
    {
        /// <summary>
        /// Ticks every 300 ms from UploadFile onward, until the bar is full or an error stops it.
        /// </summary>
        private DispatcherTimer _Progressbartimer = new DispatcherTimer();
        private double _ProBarCurValue = 0;
        string _strFileName = "";
        string _strFinalName = "";
        /// <summary>
        /// Seeded from the caller's value, so the same seed yields the same three letters in the
        /// file name.
        /// </summary>
        System.Random rand;
        Stream _streamData; 


        public string _strUserName = "";
        public string _strPassword = "";

        public UploadImageWindow(int irand, Stream stream, string Tag, string strUserName, string strPassword)
        {
            InitializeComponent();
            Title = (Application.Current as App).strbinding.strUpload;
            this._Progressbartimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            this._Progressbartimer.Tick += new EventHandler(_Progressbartimer_Tick);
            this.rand = new Random(irand);
            // The source stream is read here and replaced by a new in-memory JPEG stream.
            this._streamData = this.setBitmap(stream);
            // Tag becomes the file name suffix; an empty Tag adds no suffix.
            this._strFinalName = Tag;
            this._strUserName = strUserName;
            this._strPassword = strPassword;
        }
        void _Progressbartimer_Tick(object sender, EventArgs args)
        {
            // Once the estimate reaches the byte count, the timer stops itself. The completion
            // handler also sets the bar to full.
            if (_ProBarCurValue >= progressBar1.Maximum)
            {
                this._Progressbartimer.Stop();
                return;
            }
            // The estimate grows by 1024 per tick, then slows to 256 within the last 35840 units.
            // For 100,000 bytes the threshold is 64,160: it climbs in steps of 1024 to 64,512,
            // then in steps of 256. For a 10,000-byte image the threshold is negative, so every
            // tick adds 256.
            if (_ProBarCurValue > progressBar1.Maximum - 35840)
                _ProBarCurValue += 256;
            else
                _ProBarCurValue += 1024;

            progressBar1.Value = _ProBarCurValue;
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // The result panel stays hidden until the write stream closes without an error.
            stackPanel1.Visibility = Visibility.Collapsed;
            this.SetRandName();
            this.UploadFile(this._strFileName, this._streamData);
            // The bar's maximum is the JPEG's byte length, so the timer's estimate is measured in
            // bytes.
            this.progressBar1.Maximum = this._streamData.Length;
            this._ProBarCurValue = 0;
            this.progressBar1.Value = this._ProBarCurValue;
        }
        void UploadFile(string fileName, Stream data)
        {
            // The user name goes into the path, and the generated file name goes into the query.
            string strUrl = "http://www.galleries.example/social-galleries/index.php/uploader/" + _strUserName + "/?";
            UriBuilder builder = new UriBuilder(strUrl);
            // Setting Query replaces whatever query the base string carried, leaving only
            // "filename=" followed by the escaped name.
            builder.Query = string.Format("filename={0}", Uri.EscapeDataString(fileName));

            // Set up the asynchronous request to the server
            WebClient c = new WebClient();
            // Runs once the request stream is open. On failure it closes the source stream and
            // stops the timer, so the bar freezes where it is.
            c.OpenWriteCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    data.Close();
                    _Progressbartimer.Stop();
                    MessageBox.Show(e.Error.Message);
                    return;
                }
                // Closing the request stream ends the upload body and raises WriteStreamClosed.
                // The source stream is closed after the copy.
                PushData(data, e.Result); e.Result.Close(); data.Close();
            };
            c.WriteStreamClosed += new WriteStreamClosedEventHandler(c_WriteStreamClosed);
            c.OpenWriteAsync(builder.Uri);
            _Progressbartimer.Start();
        }
        void c_WriteStreamClosed(object sender, WriteStreamClosedEventArgs args)
        {
            (sender as WebClient).CancelAsync();
            if (args.Error != null)
            {
                _Progressbartimer.Stop();
                MessageBox.Show(args.Error.Message);
                return;
            }
            this.stackPanel1.Visibility = Visibility.Visible;
            // Forces the bar to full, however far the timed estimate had got.
            this._ProBarCurValue = progressBar1.Maximum;
            this.progressBar1.Value = this._ProBarCurValue;
            // The address shown is the user's gallery page, not the uploaded file itself.
            string strUrl = "http://www.galleries.example/social-galleries/index.php/" + _strUserName;
            this.textBox1.Text = strUrl;
            this.button1.IsEnabled = true;
        }

        private void PushData(Stream input, Stream output)
        {
            // The buffer is as long as the whole input, so a MemoryStream at position 0 is
            // normally copied in a single read. An empty input gives a zero-length buffer; Read
            // then returns 0 and nothing is written.
            byte[] buffer = new byte[input.Length];
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) != 0)
                output.Write(buffer, 0, bytesRead);
        }

        void SetRandName()
        {

            _strFileName = "";


            int Millisecond, Second, Minute, Hour, Month, Year, Day;

            Millisecond = DateTime.Now.Millisecond;
            Second = DateTime.Now.Second;
            Minute = DateTime.Now.Minute;
            Hour = DateTime.Now.Hour;
            Month = DateTime.Now.Month;
            Year = DateTime.Now.Year;
            Day = DateTime.Now.Day;


            // The date and time parts are joined without zero padding, so the number of digits
            // varies with the moment.
            _strFileName = Year.ToString() + Month.ToString() + Day.ToString() + Hour.ToString() + Minute.ToString() + Second.ToString() + Millisecond.ToString();

            // Each call appends one letter for a random index from 1 through 9. For example,
            // indices 1, 2 and 3 append "a", "c" and "d" in that order.
            FindWord(rand.Next(1, 10));
            FindWord(rand.Next(1, 10));
            FindWord(rand.Next(1, 10));
            // A Tag of "beach" ends the name with "-beach.jpg"; an empty Tag ends it with ".jpg"
            // alone.
            if (_strFinalName.Length <= 0)
                _strFileName += ".jpg";
            else
                _strFileName += "-" + _strFinalName + ".jpg";
        }
        private void FindWord(int iIndex)
        {
            // A value with no matching case leaves the name unchanged.
            switch (iIndex)
            {

                case 1:
                    _strFileName += "a";
                    break;
                case 2:
                    _strFileName += "c";
                    break;
                case 3:
                    _strFileName += "d";
                    break;
                case 4:
                    _strFileName += "e";
                    break;
                case 5:
                    _strFileName += "f";
                    break;
                case 6:
                    _strFileName += "g";
                    break;
                case 7:
                    _strFileName += "h";
                    break;
                case 8:
                    _strFileName += "i";
                    break;
                case 9:
                    _strFileName += "j";
                    break;
                case 10:
                    _strFileName += "k";
                    break;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Out of browser, the address opens through the click of a code-created hyperlink
            // button with target "_blank". In the browser, the hosting page's window navigates to
            // it instead.
            if (Application.Current.IsRunningOutOfBrowser)
            {
                MyHyperlinkButton myButton = new MyHyperlinkButton();
                myButton.NavigateUri = new Uri(textBox1.Text);
                myButton.TargetName = "_blank";
                myButton.ClickMe();
            }
            else
                HtmlPage.Window.Navigate(new Uri(textBox1.Text), "_blank");
            // The dialog closes with a true result after either path.
            DialogResult = true;
        }
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            return;
        }
        private Stream setBitmap(Stream stream)
        {
            BitmapImage retVal = new BitmapImage();
            // Decoding reads the caller's stream; from here on the window works only with the
            // returned JPEG stream.
            retVal.SetSource(stream);

            int iWidth1 = retVal.PixelWidth;
            int iHeight1 = retVal.PixelHeight;

            double dblWidth = 0, dblHeight = 0;
            // Images no larger than 1000 pixels on both sides keep their size. Otherwise the
            // longer side is scaled to 60% if it is above 2000 pixels, or to 40% if not, and the
            // other side follows the aspect ratio.
            if (iWidth1 > 1000 || iHeight1 > 1000)
            {
                if (iWidth1 >= iHeight1)
                {
                    if (iWidth1 > 2000)
                    {
                        // For example, a 3000 x 2000 image has ratio 1.5 and becomes 1800 x 1200.
                        // A 1500 x 900 image takes the 40% branch and becomes 600 x 360.
                        double dblRatio = (double)iWidth1 / (double)iHeight1;
                        dblWidth = iWidth1 * 0.6;
                        dblHeight = dblWidth / dblRatio;
                    }
                    else
                    {
                        double dblRatio = (double)iWidth1 / (double)iHeight1;
                        dblWidth = iWidth1 * 0.4;
                        dblHeight = dblWidth / dblRatio;
                    }
                }
                else
                {

                    if (iHeight1 > 2000)
                    {
                        double dblRatio = (double)iWidth1 / (double)iHeight1;
                        dblHeight = iHeight1 * 0.6;
                        dblWidth = dblHeight * dblRatio;
                    }
                    else
                    {
                        // For example, a portrait 1200 x 1800 image lands here: height 720 and
                        // width 720 x (1200/1800) = 480.
                        double dblRatio = (double)iWidth1 / (double)iHeight1;
                        dblHeight = iHeight1 * 0.4;
                        dblWidth = dblHeight * dblRatio;
                    }
                }
            }
            // Both values are still zero only when no scaling branch ran, so the original size is
            // used.
            if (dblWidth == 0 && dblHeight == 0)
            {
                dblWidth = iWidth1;
                dblHeight = iHeight1;

            }

            Image image = new Image();
            // Stretch.Fill draws the decoded bitmap at exactly the target size, which is how the
            // scaling takes effect when it is rendered below.
            image.Stretch = Stretch.Fill;
            image.Width = Convert.ToInt32(dblWidth);
            image.Height = Convert.ToInt32(dblHeight);
            image.Source = retVal;


            // Convert.ToInt32 rounds to the nearest whole pixel, matching the size given to the
            // Image above.
            WriteableBitmap mSnapshotBmp = new WriteableBitmap(Convert.ToInt32(dblWidth), Convert.ToInt32(dblHeight));
            mSnapshotBmp.Render(image, null);
            mSnapshotBmp.Invalidate();


            JpegEncoder encoder = new JpegEncoder();
            // The encoder returns the JPEG as base64 text, which is decoded back to raw bytes
            // below.
            string strImageBase64Data = encoder.EncodeToString(mSnapshotBmp);

            byte[] byteTemp = Convert.FromBase64String(strImageBase64Data);
            // The new stream starts at position 0, which PushData and the progress maximum rely
            // on.
            System.IO.Stream streamData = new MemoryStream(byteTemp);
            return streamData;
        }
    }
}
