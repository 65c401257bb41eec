/*
 * Shows a live preview from a video capture device in a child window and lets the user grab one
 * still frame from it. On load, the capture source is created, bound to rectangle1 through a
 * VideoBrush and started. The snapshot button renders rectangle1 into a WriteableBitmap that other
 * code reads from _CameraSourcewbitmap. The Closed handler stops the capture source when the
 * window closes.
 */
namespace DragDropDemo
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Collections.ObjectModel;
    using System.Windows.Media.Animation;
    using System.Windows.Browser;
    using ViscomsoftImageExt.Utils;
    using ViscomsoftImageExt.IO.Jpeg;
    public partial class CameraForm : ChildWindow
    {
        CaptureSource Camera;    
        ReadOnlyCollection<VideoCaptureDevice> VideoDeviceNameList;
        VideoBrush videobrush;
        /// <summary>
        /// Set only by the snapshot button; it stays null if the window closes any other way.
        /// </summary>
        public WriteableBitmap _CameraSourcewbitmap;
        /// <summary>
        /// Index into the device list; only the constructor sets it, to 0, so the first reported
        /// device is used.
        /// </summary>
        int VideoDeviceCapIndex;
        public CameraForm()
        {
            InitializeComponent();
            this.Title  = (Application.Current as App).strbinding.strCamera;
            VideoDeviceCapIndex = 0;
            // Hooks cleanup so the camera is released however the dialog ends.
            this.Closed += new System.EventHandler(CameraForm_Closed);
        }

        void CameraForm_Closed(object sender, EventArgs args)
        {
            if (Camera != null)
            {
                Camera.Stop();
                Camera = null;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void BtnSnapShot_Click(object sender, RoutedEventArgs e)
        {
            // Renders the rectangle's current video frame into a bitmap; Invalidate redraws its
            // pixels before the camera is stopped.
            _CameraSourcewbitmap = new WriteableBitmap(rectangle1, null);
            _CameraSourcewbitmap.Invalidate();
            if (Camera != null)
            {
                Camera.Stop();
                Camera = null;
            }
            // The result is false here too, so the captured frame is carried only by
            // _CameraSourcewbitmap.
            this.DialogResult = false;
        }


        private void ChildWindow_Loaded(object sender, RoutedEventArgs e)
        {
            VideoDeviceNameList = CaptureDeviceConfiguration.GetAvailableVideoCaptureDevices();

            // Stops a source left running from an earlier load before its device is reassigned.
            if (Camera != null && Camera.State == CaptureState.Started)
            {
               Camera.Stop();
            }

            if (Camera == null)
            {
                Camera = new CaptureSource();
            }
            
            // With no camera attached, the list is empty: the dialog closes with no snapshot.
            if (VideoDeviceNameList.Count == 0)
            {
                this.DialogResult = false;
                return;
            }
            Camera.VideoCaptureDevice = VideoDeviceNameList[VideoDeviceCapIndex];

            if (videobrush == null)
            {
                videobrush = new VideoBrush();
            }
            // Binds the brush to the source before Start, so the preview shows as soon as frames
            // arrive.
            videobrush.SetSource(Camera);
            rectangle1.Fill = videobrush;
            if (Camera != null)
            {
                Camera.Start();
            }
        }
    }
}
