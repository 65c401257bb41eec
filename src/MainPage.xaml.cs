/*
 * Implements the main page of a Silverlight photo-collage editor. Images come from drag-and-drop,
 * from a double-click file dialog or from a camera window; each is scaled down and wrapped in a
 * tilted Border on PhotoBoard. A photo can then be dragged, resized by its corners, rotated with
 * slider1, framed with tiled artwork cut from resource pictures, or deleted. The background can be
 * a local file, a solid colour, a five-slot carousel or a paged list of ten per page, and the
 * per-frame CompositionTarget.Rendering handler fetches their thumbnails one request at a time,
 * steered by flags that each completion handler resets. The drop, save, background, camera, text
 * and double-click handlers do nothing until FindTitle accepts the authorisation reply, and saving
 * first posts stored credentials to a login endpoint. Shared fields such as element (the selected
 * photo), the two parallel bitmap lists and the page counters tie these handlers together.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Collections;
using System.Windows.Markup;
using ViscomsoftImageExt;
using ViscomsoftImageExt.IO.Jpeg;
using System.Runtime.InteropServices;
using System.IO.IsolatedStorage;
using System.Net;
using ViscomsoftImageExt.Utils;
using System.Windows.Resources;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace DragDropDemo
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Reads the message text kept on the App instance, so showMessageBox(MessageContent) shows
        /// whatever was stored there last, for example by the login reply handler below.
        /// </summary>
        public string MessageContent
        {
            get
            {
                return (Application.Current as App)._AppMessageContent;
            }
        }       
        /// <summary>
        /// Extra size added to each photo Border beyond its Image in AddBorderItem; at 0 the Border
        /// and Image are the same size and the rotation centre is the image centre.
        /// </summary>
        private const int _border = 0;
        /// <summary>
        /// Maximum tilt in degrees; AddBorderItem picks an angle above -30 and up to 30 from it.
        /// </summary>
        private const int _angle = 30;
        private WindowSettings setApplicationName=new WindowSettings();
        /// <summary>
        /// Seeded from the current millisecond, so placement and tilt differ from run to run.
        /// </summary>
        private Random _rand = new Random(DateTime.Now.Millisecond);
        /// <summary>
        /// Ever-growing Canvas.ZIndex handed out with _zindex++, so whichever element was pressed,
        /// added or hovered last is drawn above the others.
        /// </summary>
        private int _zindex = 100;
        /// <summary>
        /// Dropped files wait here; CompositionTarget_Rendering turns at most one of them into a
        /// photo per rendered frame, so a large drop does not stall a single frame.
        /// </summary>
        private Queue<FileInfo> _files = new Queue<FileInfo>();
        /// <summary>
        /// XAML for one photo: {0} name suffix, {1},{2} Canvas position, {3},{4} Border size,
        /// {5},{6} rotation centre, {7},{8} Image size. The RotateTransform is named SpinTransform
        /// so that slider1_ValueChanged and AddBorderItem can find it with FindName, and the Border
        /// starts collapsed until it has been positioned.
        /// </summary>
        private const string _template = "<Border Name=\"Photo_{0}\" Canvas.Left=\"{1}\" Canvas.Top=\"{2}\" Width=\"{3}\" Height=\"{4}\"  Visibility=\"Collapsed\" xmlns=\"http://schemas.microsoft.com/client/2007\"><Border.RenderTransform><RotateTransform Name=\"SpinTransform\" CenterX=\"{5}\" CenterY=\"{6}\" /></Border.RenderTransform><Image Width=\"{7}\" Height=\"{8}\" Stretch=\"UniformToFill\" /> </Border>";        
        /// <summary>
        /// Size changes computed during a corner drag in PhotoImage_MouseMove; pOriPosX and
        /// pOriPosY hold the pointer position at the press, relative to PhotoImage.
        /// </summary>
        double plusWidth = 1;
        double pOriPosX=1;
        double pOriPosY = 1;
        double plusHeight = 1;
        /// <summary>
        /// Corner points and hit rectangles of the photo under the pointer, rebuilt by OnMouseMove
        /// and tested by PhotoImage_MouseMove to choose a resize cursor; the 35x35 sizes set in the
        /// constructor are replaced by 20x20 on the first rebuild.
        /// </summary>
        Point pLeftTop = new Point(0, 0);
        Point pRightTop = new Point(0, 0);
        Point pLeftBottom = new Point(0, 0);
        Point pRightBottom = new Point(0, 0);
        Rect rectLeftTop = new Rect();
        Rect rectRightTop = new Rect();
        Rect rectLeftBottom = new Rect();
        Rect rectRightBottom = new Rect();
        /// <summary>
        /// Side length of each corner hit rectangle.
        /// </summary>
        Size size = new Size(20, 20);
        Size size1 = new Size(1, 1);//最小尺寸
        /// <summary>
        /// When filled, holds the corner rectangles in the order top-left, top-right, bottom-left,
        /// bottom-right; PhotoImage_MouseMove relies on this order when it maps indexes 0 and 3 to
        /// one diagonal cursor and 1 and 2 to the other.
        /// </summary>
        List<Rect> pRectangleList = new List<Rect>();
        /// <summary>
        /// Background colour picked in ColorsDialog; its channels seed the dialog the next time it
        /// opens.
        /// </summary>
        Color BgColor = new Color();        
        Rect NextImageRect = new Rect(0, 0, 30, 100);
        Rect PrevImageRect = new Rect(0, 0, 30, 100);
        /// <summary>
        /// Lower bound in pixels for width and height while a photo is resized by a corner drag.
        /// </summary>
        int _iLowerSize=50;//限制小于50像素        
        
        /// <summary>
        /// The ten Image slots of the paged download list, in slot order; slot i on page p stands
        /// for list entry (p-1)*10+i.
        /// </summary>
        List<Image> ImageElementList = new List<Image>();
        DateTime _DoubleClickTime=new DateTime();        
        string _strTitle = "";
        /// <summary>
        /// Set by FindTitle from the authorisation reply; while false, the drop, save, colour,
        /// background image, camera, text and double-click handlers return at once.
        /// </summary>
        bool _bIsUse;//是否为授权客户
        /// <summary>
        /// Whether the two advertising web browsers are shown; decided in FindTitle.
        /// </summary>
        bool _bIsDisplayAdver;
        /// <summary>
        /// Name for the exported image, taken from FunctionSetWindow and passed through
        /// CheckFinalName.
        /// </summary>
        string _strFinalName = "";
        /// <summary>
        /// Credentials read from isolated storage by btnSave_Click and posted by Connect; when the
        /// stored text does not match the expected layout they keep their earlier values, initially
        /// empty.
        /// </summary>
        string strUserName = "";
        string strPassword = "";

        /// <summary>
        /// Pairs a photo Border with width and height ratios; AddBorderItem stores both ratios as
        /// 1.
        /// </summary>
        struct FrameworkElementInfo
        {
            public FrameworkElement element;            
            public double UseWidthoffsetRatio;
            public double UseHeightoffsetRatio;            
        }
        /// <summary>
        /// One entry per image photo, appended together with elementWBitmapList, so the index
        /// OnButtonDown finds for a Border here also picks that photo's unframed bitmap in
        /// ReadSourceImage. Text items go into neither list.
        /// </summary>
        List<FrameworkElementInfo> elementList = new List<FrameworkElementInfo>();
        //Draw Frame
        double _UseWidthoffsetRatio = 0;
        /// <summary>
        /// Divisor used by ComputeNewWidthHeight to derive a width from a clamped height.
        /// </summary>
        double _UseHeightoffsetRatio = 0;
        bool _bIsFirstDelThumbnailList = true;
        /// <summary>
        /// Reused as the loop counter by OnButtonDown and OnButtonUp, so after either of them it
        /// equals elementList.Count.
        /// </summary>
        int iIndex2 = 0;                
        //绘制边框
        int _iRowFrameWidth = 0;
        /// <summary>
        /// Frame geometry parsed by FindData: the size of the top and bottom strips, the size of
        /// the side strips, and the x of the right column and the y of the bottom row inside the
        /// frame picture. ShowImageFrame cuts the frame picture along these values.
        /// </summary>
        int _iRowFrameHeight = 0;
        int _iColumnFrameWidth = 0;
        int _iColumnFrameHeight = 0;
        int _iFrameRight = 0;
        int _iFrameBottom = 0;
        //draw text
        TextBlock textPage = new TextBlock();
        /// <summary>
        /// Last settings accepted in TextImageWindow; BtnText_Click uses them to prefill the next
        /// dialog, and a non-null brush shows that text was added before.
        /// </summary>
        int _iFontImageSize = 0;
        string _strFontImage = "";
        double _dFontImageAlpha = 0;
        SolidColorBrush _solidbrushFontImage=null;
        string _strFontFamily = "";
        //撤销相应图片的设置        
        List<WriteableBitmap> elementWBitmapList = new List<WriteableBitmap>();
        /// <summary>
        /// Index of the selected photo in elementWBitmapList and elementList, or -1 when
        /// OnButtonDown finds no entry. The bitmap list keeps each photo as it was first added,
        /// before any frame, so a new frame is always drawn around the original.
        /// </summary>
        int _ielementWBitmapList = 0;

        //拖动与缩放
        bool _dragging;
        /// <summary>
        /// Pointer position at the previous move, relative to PhotoImage; each move adds only the
        /// difference to Canvas.Left and Canvas.Top. The _dragging flag above is shared with text
        /// dragging.
        /// </summary>
        double _lastx;
        double _lasty;
        /// <summary>
        /// Suffix counter for the Photo_{n} names; each new Border takes the next value.
        /// </summary>
        int _count;
        /// <summary>
        /// Geometry of the selected Border at the moment it was pressed or added; the corner
        /// resizing in PhotoImage_MouseMove works from these values, not from the size that changes
        /// during the drag.
        /// </summary>
        double ImageOriWidth;
        double ImageOriHeight;
        double ImageOriLeft;
        double ImageOriTop;
        /// <summary>
        /// Current size of the selected photo's Image. ShowImageFrame sizes its output from
        /// _dCurImgCtrl* and tiles the frame edges over _dCurElementSour*, and the frame buttons do
        /// nothing while _dCurImgCtrlWidth is 0.
        /// </summary>
        double _dCurElementSourWidth;
        double _dCurElementSourHeight;
        double _dCurImgCtrlWidth;
        double _dCurImgCtrlHeight;
        /// <summary>
        /// Subtracted from the Border width to get the Image width in PhotoImage_MouseMove, and
        /// from the Border height in ComputeNewWidthHeight.
        /// </summary>
        int _BorderNewWidth;
        /// <summary>
        /// Last pointer position over PhotoImage, recorded only while a photo is selected; the
        /// corner hit test uses it.
        /// </summary>
        Point _pPoint;
        bool m_bZoomBorder;
        /// <summary>
        /// Edges used to place the corner hit rectangles; right and bottom are moved in by 20 so
        /// that each 20x20 rectangle lies inside the photo.
        /// </summary>
        double iLeft;
        double iTop;
        double iRight;
        double iBottom;
        /// <summary>
        /// The currently selected photo Border, the target of rotation, resizing, framing and the
        /// Delete key.
        /// </summary>
        FrameworkElement element;
        FrameworkElement element2;
        /// <summary>
        /// Corner the pointer was last over: 0 top-left, 1 top-right, 2 bottom-left, 3
        /// bottom-right, matching pRectangleList.
        /// </summary>
        int _iMouseDirectionIndex;
        /// <summary>
        /// When true, the next AddBorderItem call treats the item as text: no bitmap entry, text
        /// drag handlers and no tilt. AddBorderItem sets it back to false at the end.
        /// </summary>
        bool _bIsText;
        double _dDisplayDownloadStackPanelX;
        double _dDisplayDownloadStackPanelY;
        int _iDoubleClickTime;
        int _iCurDoubleClickTime;

        //相框图片
        WriteableBitmap _FrameWbitmap;
        /// <summary>
        /// Frame pieces: the whole frame picture loaded by ShowImageFrame, its four corners, top
        /// and bottom strips and left and right strips cut out by GetFrame, and the output bitmap
        /// that receives photo and frame together.
        /// </summary>
        WriteableBitmap _FrameCornerWbitmap;
        WriteableBitmap _RightTopFrameCornerWbitmap;
        WriteableBitmap _RightBottomFrameCornerWbitmap;
        WriteableBitmap _LeftBottomFrameCornerWbitmap;
        WriteableBitmap _FrameRowWbitmap;
        WriteableBitmap _FrameColumnWbitmap;
        WriteableBitmap _FrameBottomRowWbitmap;
        WriteableBitmap _FrameRightColumnWbitmap;
        WriteableBitmap _LoadImageWaitWbitmap;
        WriteableBitmap _BorderImageSourWbitmap;
        WriteableBitmap _BorderImageSourWbitmapAddFrame;

        //下载列表
        StackPanel _stackPanelImgListDisplay = new StackPanel();
        /// <summary>
        /// Paged-list UI built in AddListDisplay: a panel of ten Image slots and a row with the
        /// previous and next buttons and the page number, plus the parts used by
        /// AddDownloadStackPanel.
        /// </summary>
        StackPanel _stackPanelBtnListDisplay = new StackPanel();
        StackPanel _stackPanelDownload = new StackPanel();
        Button _btnPrev = new Button();
        Button _btnNext = new Button();
        Button _btnDownload = new Button();
        TextBlock _downloadstateText = new TextBlock();
        /// <summary>
        /// Five-second timer that limits how long a full background download from the paged list
        /// may take; see timer_Tick.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Set while the current page still needs thumbnails. CompositionTarget_Rendering clears it
        /// before each request and loadThumbnail_OpenReadCompleted2 sets it again until the page is
        /// full, so only one request is out at a time.
        /// </summary>
        bool _bIsDownloadListThumbnail;
        /// <summary>
        /// True while a full-size background from the paged list is downloading; starting another
        /// one is blocked until then.
        /// </summary>
        bool _bIsDownloadListOriginalSource;
        /// <summary>
        /// BitmapImage that receives a full carousel image. When a download starts it is the centre
        /// entry's own object, so loading into it updates every Image that shows that thumbnail.
        /// </summary>
        BitmapImage bitmapimagebackground;
        /// <summary>
        /// 100x100 bitmap with a 'loading...' caption, shown over the centre carousel slot while
        /// its full image downloads.
        /// </summary>
        WriteableBitmap _wbitmapDownLoad;
        TextBlock textWait = new TextBlock();
        string _strWaitValue = "";

        /// <summary>
        /// Drops the references to all registered photo Borders when the application exits.
        /// </summary>
        void Current_Exit(object sender, EventArgs args)
        {
            if (elementList.Count > 0)
            {
                elementList.Clear();
            }
        }
        public MainPage()
        {
            InitializeComponent();            
            labtext.FontSize = 13;
            labtext.SizeChanged += new SizeChangedEventHandler(labtext_SizeChanged);
            // timer_Tick counts these five-second ticks to time out a background download.
            timer.Interval = new TimeSpan(0, 0, 0, 5);
            timer.Tick += new EventHandler(timer_Tick);
            rectLeftTop.Width = 35;
            rectLeftTop.Height = 35;
            rectRightTop.Width = 35;
            rectRightTop.Height = 35;
            rectLeftBottom.Width = 35;
            rectLeftBottom.Height = 35;
            rectRightBottom.Width = 35;
            rectRightBottom.Height = 35;           

            // The rotation slider covers a full turn in degrees.
            slider1.Minimum = 0;
            slider1.Maximum = 360;            

            // Index 0 makes SetStretch use Stretch.Uniform for the background image.
            comboBox1.SelectedIndex = 0;
            // Runs on every rendered frame; see CompositionTarget_Rendering for the queued work it
            // drives.
            CompositionTarget.Rendering += CompositionTarget_Rendering;

            LayoutRoot.Drop += new DragEventHandler(LayoutRoot_Drop);

            Application.Current.Exit += Current_Exit;

            LayoutRoot.MouseLeftButtonDown += OnLayoutButtonDown;

            // Draws the caption once into a bitmap, offset 30 pixels down and 2 across, so the
            // carousel can show it as an image source.
            _wbitmapDownLoad = new WriteableBitmap(100, 100);
            TextBlock textBlock = new TextBlock();
            textBlock.FontSize = 20;
            textBlock.Foreground = new SolidColorBrush(Colors.White);            
            textBlock.Text = "loading...\n";
            textBlock.FontWeight = FontWeights.Bold;
            DropShadowEffect myDropShadowEffect = new DropShadowEffect();
            myDropShadowEffect.ShadowDepth = 10;
            textBlock.Effect = myDropShadowEffect;
            textBlock.FontStyle = FontStyles.Italic;
            textBlock.LineHeight = 30;
            
            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.Y = 30;
            translateTransform.X = 2;
            _wbitmapDownLoad.Render(textBlock, translateTransform);
            _wbitmapDownLoad.Invalidate();                            

            textWait.FontSize = 30;
            textWait.Foreground = new SolidColorBrush(Colors.White);
            _strWaitValue = "loading background image,Please wait......";
            textWait.Text =_strWaitValue;             
            textWait.FontWeight = FontWeights.Bold;
            // The same DropShadowEffect instance goes to textWait; its colour changes only after
            // the loading bitmap above was rendered and invalidated.
            myDropShadowEffect.Color = Colors.Orange;            
            textWait.Effect = myDropShadowEffect;            
            textWait.FontStyle = FontStyles.Italic;

            StackMessageBox.Visibility = System.Windows.Visibility.Collapsed;

            // The message banner hides itself after ten seconds and then opens the login flow; see
            // _TimerShowMessage_Tick.
            _TimerShowMessage.Interval = new TimeSpan(0, 0, 0, 10);
            _TimerShowMessage.Tick += new EventHandler(_TimerShowMessage_Tick);
            
        }

        /// <summary>
        /// Only queues the dropped files and does not decode them; CompositionTarget_Rendering
        /// turns them into photos one per frame. Save becomes available as soon as anything is
        /// queued.
        /// </summary>
        void LayoutRoot_Drop(object sender, DragEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            Instructions.Visibility = System.Windows.Visibility.Collapsed;            
            if (e.Data != null)
            {                
                FileInfo[] droppedFiles = e.Data.GetData(DataFormats.FileDrop) as FileInfo[];
                foreach (var drop in droppedFiles)
                {
                    _files.Enqueue(drop);
                }
            }
            if (_files.Count > 0)
            {
                btnSave.IsEnabled = true;  
            }
        }

        /// <summary>
        /// Does three separate jobs on each frame: it decodes one queued file, advances the
        /// carousel thumbnail downloads and advances the paged-list thumbnail downloads. Each
        /// download job issues at most one request and then waits for its completion handler to
        /// reset its flag, so downloads run strictly one after another.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // One file per frame, so a drop of many files spreads the decoding over many frames.
            if (_files.Count != 0)
            {
                FileInfo FileFullPath = _files.Dequeue();                
                CreatePhoto(FileFullPath);                
            }

            //Thumbnail.txt 读完后逐个下载背景条缩略图，全部下载后显示前五个
            if (_bIsDownloadText && !_bIsDownloadThumbnailFromWeb && !_bIsUseThumbnail)
            {
                // Carousel: once Thumbnail.txt is parsed, thumbnails are requested in name order;
                // the flag set here is cleared by loadThumbnail_OpenReadCompleted.
                if (_iDownloadIndex < LoadThumbnailFromWebList.Count)
                {
                    _bIsDownloadThumbnailFromWeb = true;
                    DownloadThumbnail(_iDownloadIndex++);
                }
                else
                {
                    // After the last thumbnail has arrived, the first five fill the five slots, so
                    // at least five names are needed. Setting _bIsUseThumbnail ends this block and
                    // enables the Next and Prev buttons.
                    Thumbnail1.Source = LoadThumbnailBitmapImageFromWebList[0].bitmapimage;
                    Thumbnail2.Source = LoadThumbnailBitmapImageFromWebList[1].bitmapimage;
                    Thumbnail3.Source = LoadThumbnailBitmapImageFromWebList[2].bitmapimage;
                    Thumbnail4.Source = LoadThumbnailBitmapImageFromWebList[3].bitmapimage;
                    Thumbnail5.Source = LoadThumbnailBitmapImageFromWebList[4].bitmapimage;
                    _bIsUseThumbnail = true;
                }
            }

            //自动下载模式的话
            if (LoadThumbnailFromWebList2.Count >= 4 && _bIsDownloadListThumbnail && _iCurPageImageCount != 0)
            {
                _bIsDownloadListThumbnail = false;
                // Past the last item of the page the counter is reset and nothing is requested;
                // with the flag already cleared, loading stays idle until paging sets it again.
                if (_iCurDownloadListIndex > _iCurPageImageCount-1)
                {
                    _iCurDownloadListIndex = 0;
                    return;
                }
                // Absolute entry = slot + (page-1)*10; for example page 2, slot 3 requests entry
                // 13.
                DownloadThumbnail2(_iCurDownloadListIndex + (_iCurPage-1)*10);
                _iCurDownloadListIndex++;
            }
        }
        /// <summary>
        /// Decodes a file, scales it to 400 pixels wide for landscape or square images and 300 wide
        /// for portrait ones, keeping the aspect ratio, renders it into a WriteableBitmap of that
        /// size and adds it as a photo. An OutOfMemoryException drops the whole queue and reports
        /// it; any other decoding error skips just this file; later failures are swallowed.
        /// </summary>
        void CreatePhoto(FileInfo fi)
        {
            using (Stream file = fi.OpenRead())
            {
                try
                {
                    BitmapImage imageBitmap = null;
                    try
                    {
                        imageBitmap = new BitmapImage();
                        imageBitmap.SetSource(file);
                    }
                    catch (OutOfMemoryException)
                    {
                        _files.Clear();
                        MessageBox.Show("Out of memory");
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    
                    double _cx = imageBitmap.PixelWidth;
                    double _cy = imageBitmap.PixelHeight;

                    // Examples: 1200x800 gives 400x266.67 and a 400x266 bitmap; 600x800 gives
                    // 300x400.
                    if (_cx >= _cy)
                    {
                        _cy *= 400.0 / _cx;
                        _cx = 400;
                    }
                    else
                    {
                        _cy *= 300.0 / _cx;
                        _cx = 300;
                    }

                    // Rendering through a ScaleTransform samples the full image down to the target
                    // size, so the stored bitmap holds only the reduced pixels.
                    Image wbitmapImage = new Image();
                    wbitmapImage.Source = imageBitmap;

                    WriteableBitmap wb = new WriteableBitmap((int)_cx,(int)_cy );
					ScaleTransform scaleTransform = new ScaleTransform();
					scaleTransform.ScaleX = _cx / imageBitmap.PixelWidth;
					scaleTransform.ScaleY = _cy / imageBitmap.PixelHeight;
                    wb.Render(wbitmapImage, scaleTransform);
                    wb.Invalidate();

                    // The pixels are copied one by one into a second bitmap of the same size, and
                    // that copy is the one the photo uses.
                    WriteableBitmap wb2 = new WriteableBitmap((int)_cx,(int)_cy );

					for (int i = 0; i < wb2.Pixels.Length; i++)
					{
						wb2.Pixels[i] = wb.Pixels[i];
					}
					wb2.Invalidate();	

                    AddBorderItem(wb2, _cx, _cy);                                   
                }
                catch (Exception)
                {
                    
                }
            }
        }        
        /// <summary>
        /// A right-click selects the element without starting a drag.
        /// </summary>
        void item_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            element = (FrameworkElement)sender;
        }
        /// <summary>
        /// Selects the pressed photo, brings it to the front, captures the mouse and records the
        /// press point and the original geometry. Whether the press resizes or moves the photo
        /// depends on the cursor PhotoImage_MouseMove set: a diagonal resize cursor means the
        /// pointer is over a corner rectangle.
        /// </summary>
        private void OnButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.SetValue(Canvas.ZIndexProperty, _zindex++);
            _lastx = e.GetPosition(PhotoImage).X;
            _lasty = e.GetPosition(PhotoImage).Y;
            element.CaptureMouse();
            this.element = element;            
            pOriPosX = e.GetPosition(PhotoImage).X;
            pOriPosY = e.GetPosition(PhotoImage).Y;
            ImageOriWidth = (double)element.GetValue(Border.WidthProperty);
            ImageOriHeight = (double)element.GetValue(Border.HeightProperty);
            ImageOriLeft = (double)element.GetValue(Canvas.LeftProperty);
            ImageOriTop = (double)element.GetValue(Canvas.TopProperty);
            
            //获得wbitmap 集合对应的索引
            _ielementWBitmapList = -1;
            // Linear search that keeps the last matching index; it stays -1 for a Border that is
            // not registered, such as a text item.
            int _countElementList=elementList.Count;            
            for (iIndex2 = 0; iIndex2 < _countElementList; iIndex2++)
            {
                if (elementList[iIndex2].element == element)
                {
                    _ielementWBitmapList = iIndex2;
                }
            }
            //是否可以移动
            if (PhotoImage.Cursor == Cursors.SizeNWSE || PhotoImage.Cursor == Cursors.SizeNESW)
            {
                m_bZoomBorder = true;
            }
            else
            {
                _dragging = true;
            }
            
            //初始化各种变量
            //缩放边框
            _dCurElementSourWidth = ((Image)(((Border)element).Child)).Width;
            _dCurElementSourHeight = ((Image)(((Border)element).Child)).Height;
            _dCurImgCtrlWidth = ((Image)(((Border)element).Child)).Width;
            _dCurImgCtrlHeight = ((Image)(((Border)element).Child)).Height;
        }        
        /// <summary>
        /// Advances the shared loop counter iIndex2 by one.
        /// </summary>
        void AutoAddIndexValue()
        {
            iIndex2++;
        }
        /// <summary>
        /// On every move over a photo, rebuilds its four corner rectangles, moves it while dragging
        /// and refreshes the current-size fields. Example: Left 100, Top 50, Width 400, Height 300
        /// gives 20x20 rectangles at (100,50), (480,50), (100,330) and (480,330).
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {            
            FrameworkElement element = (FrameworkElement)sender;
            // The mouse is captured on every move over the photo, not only after a press.
            element.CaptureMouse();

            iLeft = (double)element.GetValue(Canvas.LeftProperty);            
            iTop = (double)element.GetValue(Canvas.TopProperty);
            iRight = (double)element.GetValue(Border.WidthProperty)-20 +iLeft;
            iBottom = (double)element.GetValue(Border.HeightProperty) -20 +iTop;
            // If any edge is exactly 0, the previous rectangles are kept.
            if (iLeft != 0 && iTop != 0 && iRight != 0 && iBottom != 0)
            {
                pRectangleList.Clear();
                pLeftTop = new Point(iLeft, iTop);
                pRightTop = new Point(iRight, iTop);
                pLeftBottom = new Point(iLeft, iBottom);
                pRightBottom = new Point(iRight, iBottom);

                rectLeftTop = new Rect(pLeftTop, size);
                rectRightTop = new Rect(pRightTop, size);
                rectLeftBottom = new Rect(pLeftBottom, size);
                rectRightBottom = new Rect(pRightBottom, size);

                pRectangleList.Add(rectLeftTop);
                pRectangleList.Add(rectRightTop);
                pRectangleList.Add(rectLeftBottom);
                pRectangleList.Add(rectRightBottom);
            }


            // Only the change since the previous event is added, so the photo keeps its offset
            // from the pointer.
            if (_dragging)
            {
                double x = e.GetPosition(PhotoImage).X;
                double y = e.GetPosition(PhotoImage).Y;
                double dx = x - _lastx;
                double dy = y - _lasty;

                _lastx = x;
                _lasty = y;

                element.SetValue(Canvas.LeftProperty, (double)element.GetValue(Canvas.LeftProperty) + dx);
                element.SetValue(Canvas.TopProperty, (double)element.GetValue(Canvas.TopProperty) + dy);


            }

            // Uses the selected photo in the field, which can differ from the sender.
            if (this.element != null)
            {
                _dCurImgCtrlWidth =((Image)(((Border)this.element).Child)).Width;
                _dCurImgCtrlHeight = ((Image)(((Border)this.element).Child)).Height;
                _dCurElementSourWidth = ((Image)(((Border)this.element).Child)).Width;
                _dCurElementSourHeight = ((Image)(((Border)this.element).Child)).Height;
            }                   
        }       
        /// <summary>
        /// Ends both dragging and resizing, then looks up the index of the selected photo (the
        /// field, not the sender) in elementList again.
        /// </summary>
        private void OnButtonUp(object sender, MouseButtonEventArgs e)
        {            
            FrameworkElement element = (FrameworkElement)sender;
            element.ReleaseMouseCapture();            
            _dragging = false;
            m_bZoomBorder = false;
            //重新获得_ielementWBitmapList
            int _countElementList = elementList.Count;
            for (iIndex2 = 0; iIndex2 < _countElementList; iIndex2++)
            {
                if (elementList[iIndex2].element == this.element)
                {
                    _ielementWBitmapList = iIndex2;
                }
            }
        }
        /// <summary>
        /// Snapshots PhotoImage and writes it as a JPEG at quality 100 with the imported encoder.
        /// The list box is collapsed for the snapshot and shown again at 0.1 opacity after a file
        /// has been written.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            listBox1.Visibility = System.Windows.Visibility.Collapsed;
            listBox1.Opacity = 0.0001d;
            WriteableBitmap wb = new WriteableBitmap(PhotoImage, null);
            wb.Invalidate();
            if (wb == null)
            {
                return;
            }
            var s = new SaveFileDialog();
            s.Filter = "Jpeg File(*.jpg)|*.jpg";
            if (s.ShowDialog() == true)
            {
                using (var ss = s.OpenFile())
                {
                    JpegEncoder je = new JpegEncoder();
                    je.Quality = 100;
                    ExtendedImage ei = ImageExtensions.ToImage(wb);
                    je.Encode(ei, ss);
                    ss.Close();
                    listBox1.Visibility = System.Windows.Visibility.Visible;
                    listBox1.Opacity = 0.1d;
                }
            }
        }
        /// <summary>
        /// Opens the colour dialog preset to the current background colour; colorsdialog_Closed
        /// applies the choice.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            ColorsDialog colorsdialog = new ColorsDialog();
            colorsdialog.SetRectangleColor(BgColor.R, BgColor.G, BgColor.B);
            colorsdialog.Show();
            colorsdialog.Closed += new EventHandler(colorsdialog_Closed);            
        }
        /// <summary>
        /// Applies the dialog's channels as an opaque solid background and hides the image
        /// background; the dialog result is not checked.
        /// </summary>
        void colorsdialog_Closed(object sender, EventArgs args)
        {
            BgColor.A = 255;
            BgColor.R = ((ColorsDialog)sender).R;
            BgColor.G = ((ColorsDialog)sender).G;
            BgColor.B = ((ColorsDialog)sender).B;
            image2.Visibility = System.Windows.Visibility.Collapsed;
            Brush brush = new SolidColorBrush(BgColor);
            PhotoImage.Background = brush;
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
        }
        private void ImageRectangle_MouseMove(object sender, MouseEventArgs e)
        {
        }

        void ComputeBorderSize()
        {
            
        }
        /// <summary>
        /// Sets the selected photo's Image size. A height above the Border height is replaced by
        /// the Border height minus _BorderNewWidth, and the width is derived by dividing by
        /// _UseHeightoffsetRatio: Border height 300, border width 0 and ratio 0.75 give 300 and
        /// 400. If both values are zero or negative, nothing changes.
        /// </summary>
        void ComputeNewWidthHeight(double NewWidth, double NewHeight)
        {
            if (NewHeight > element.Height)
            {
                NewHeight = element.Height - _BorderNewWidth;
                NewWidth = NewHeight / _UseHeightoffsetRatio;
                if (NewWidth <= 0 && NewHeight <= 0)
                {
                    return;
                }
                ((Image)(((Border)element).Child)).Width = NewWidth;
                ((Image)(((Border)element).Child)).Height = NewHeight;
            }
            else
            {
                if (NewWidth <= 0 && NewHeight <= 0)
                {
                    return;
                }
                ((Image)(((Border)element).Child)).Width = NewWidth;
                ((Image)(((Border)element).Child)).Height = NewHeight;
            }
            
            _dCurImgCtrlWidth = NewWidth;
            _dCurImgCtrlHeight = NewHeight;
        }
        /// <summary>
        /// Turns the selected photo about its own centre to the slider angle; a 400x300 photo turns
        /// about (200,150).
        /// </summary>
        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (element != null)
            {
                (((Border)element).FindName("SpinTransform") as RotateTransform).CenterX = element.Width / 2;
                (((Border)element).FindName("SpinTransform") as RotateTransform).CenterY = element.Height / 2;
                (((Border)element).FindName("SpinTransform") as RotateTransform).Angle = e.NewValue;
            }
        }
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetStretch();
        }

        /// <summary>
        /// Index 0 gives Uniform, 1 gives Fill and 2 gives UniformToFill for background image2; any
        /// other index leaves it unchanged.
        /// </summary>
        void SetStretch()
        {            
            if (comboBox1.SelectedIndex == 1)
                image2.Stretch = Stretch.Fill;
            else if (comboBox1.SelectedIndex == 0)
                image2.Stretch = Stretch.Uniform;
            else if (comboBox1.SelectedIndex == 2)
                image2.Stretch = Stretch.UniformToFill;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
        }
        //检查名字是否为非法字符
        bool IsCheckNumber(char char1)
        {
            // True only for the characters '0' to '9', codes 48 to 57.
            int iCharCode = Convert.ToInt32(char1);
            if (iCharCode >= 48 && iCharCode <= 57)
            {
                return true;
            }
            return false;
        }
        bool IsCheckLetter(char char1)
        {
            // True only for lower-case 'a' to 'z', codes 97 to 122; CheckFinalName lower-cases
            // before testing.
            int iCharCode = Convert.ToInt32(char1);
            if (iCharCode >= 97 && iCharCode <= 122)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps at most the first 20 characters and replaces every one that is not an ASCII digit
        /// or letter with '-'. The test runs on a lower-cased copy, but the appended character
        /// comes from the original string, so case is kept: "My Photo!" becomes "My-Photo-". An
        /// empty name gives an empty string.
        /// </summary>
        string CheckFinalName(string FinalName)
        {
            string strValue = "";
            if (FinalName.Length > 20)
            {
                strValue = FinalName.Substring(0, 20).ToLower();
            }
            else
            {
                strValue=FinalName.ToLower();
            }
            int iLength= strValue.Length;
            string strResult = "";
            for (int i = 0; i < iLength; i++)
            {
                char innerchar = Convert.ToChar(strValue.Substring(i, 1));
                if (IsCheckNumber(innerchar))
                {
                    strResult += FinalName.Substring(i, 1);
                }
                else if (IsCheckLetter(innerchar))
                {
                    strResult += FinalName.Substring(i, 1);
                }
                else
                {
                    strResult += "-";
                }
            }
            return strResult;
        }
        /// <summary>
        /// Runs only after OK in FunctionSetWindow. Builds the export bitmap, either PhotoImage as
        /// it is or stretched to a custom size, offers to save it as a JPEG at the chosen quality,
        /// then encodes it again and, if upload was chosen, hands the bytes, name, credentials and
        /// current second to UploadImageWindow. The upload step runs whether or not the save dialog
        /// was confirmed.
        /// </summary>
        void functionDialog_Closed(object sender, EventArgs args)
        {
            if (((FunctionSetWindow)sender).DialogResult == true)
            {
                _strFinalName = ((FunctionSetWindow)sender)._strFinalName;
                _strFinalName = CheckFinalName(_strFinalName);

                //function
                int _jpegQuality = ((FunctionSetWindow)sender)._iJPEGQuality;
                int _iCustomSizeWidth = ((FunctionSetWindow)sender).iWidth;
                int _iCustomSizeHeight = ((FunctionSetWindow)sender).iHeight;
                bool _bIsUpload = ((FunctionSetWindow)sender)._bIsUpload;


                // The list box and download animation are dimmed almost to invisible while
                // PhotoImage is captured, and restored after the save step.
                listBox1.Opacity = 0.001;
                AnimationDownload.Opacity = 0.001;
                WriteableBitmap wb = null;
                if (((FunctionSetWindow)sender)._bIsCustomSize)
                {//自定义大小
                    // Custom size: the page snapshot is put in an Image with Stretch.Fill at the
                    // requested size and rendered from there, so the output takes the requested
                    // width and height even if the aspect ratio differs.
                    Image ImageElement = new Image();
                    ImageElement.Width = _iCustomSizeWidth;
                    ImageElement.Height = _iCustomSizeHeight;
                    ImageElement.Stretch = Stretch.Fill;
                    WriteableBitmap PhotoImage_wb = new WriteableBitmap(PhotoImage, null);
                    PhotoImage_wb.Invalidate();
                    ImageElement.Source = PhotoImage_wb;
                    wb = new WriteableBitmap(_iCustomSizeWidth, _iCustomSizeHeight);
                    wb.Render(ImageElement, null);
                    wb.Invalidate();
                }
                else
                {
                    wb = new WriteableBitmap(PhotoImage, null);
                    wb.Invalidate();
                }
                if (wb == null)
                {
                    return;
                }

                var s = new SaveFileDialog();
                s.Filter = "Jpeg File(*.jpg)|*.jpg";
                Stream MyStream=null;
                if (s.ShowDialog() == true)
                {

                    MyStream = s.OpenFile();
                    JpegEncoder je = new JpegEncoder();
                    je.Quality = _jpegQuality;
                    ExtendedImage ei = ImageExtensions.ToImage(wb);
                    je.Encode(ei, MyStream);
                    MyStream.Close();
                    MyStream.Dispose();
                    
                }
                listBox1.Opacity = 0.1d;
                AnimationDownload.Opacity = 1d;
                // Only the seconds field of the current time, 0 to 59, is passed on.
                int iTime = DateTime.Now.Second;
                JpegEncoder jpeg = new JpegEncoder();

                // EncodeToString returns Base64 text; decoding it gives the JPEG bytes for the
                // upload stream.
                string strEncoder = jpeg.EncodeToString(wb);
                byte[] byteArray = System.Convert.FromBase64String(strEncoder);
                MemoryStream ms = new MemoryStream(byteArray);
                if (ms != null)
                {
                    if (ms.Length > 0)
                    {
                        if (_bIsUpload)
                        {
                            UploadImageWindow upload = new UploadImageWindow(iTime, ms, _strFinalName,strUserName,strPassword);
                            upload.Show();                            
                        }
                    }
                }                               
            }
        }
        /// <summary>
        /// Posts the URL-escaped credentials as a form body to the remote login endpoint; null
        /// becomes an empty value, and "a b&amp;c" is sent as "a%20b%26c". The reply arrives in
        /// webClient_UploadStringCompleted2, so Connect returns before the outcome is known.
        /// </summary>
        public void Connect(string strUserName,string strUserPassword)
        {
            string strUser = Uri.EscapeDataString(strUserName ?? "");
            string strPwd = Uri.EscapeDataString(strUserPassword ?? "");
            string strdata = string.Format("username={0}&password={1}", strUser, strPwd);
            string weburl = "http://www.collage-host.example/social-galleries/index.php/login2/";            
            WebClient webClient = new WebClient();
            webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted2);
            webClient.UploadStringAsync(new Uri(weburl, UriKind.Absolute), "POST", strdata);
        }
        /// <summary>
        /// A reply of exactly "success" goes on to SaveSource. Any other reply marks that login is
        /// needed: while _bIsConnectHttp is still true a timed banner is shown, whose timeout or
        /// click later calls ShowLoginUI; after that the login window opens directly. Transport
        /// errors are shown in a message box.
        /// </summary>
        void webClient_UploadStringCompleted2(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string strText = e.Result;
                if (strText == "success")
                {
                    SaveSource();
                }
                else
                {
                    _bIsNeedLogin = true;
                    if (_bIsConnectHttp)
                    {
                        (Application.Current as App)._AppMessageContent = (Application.Current as App).strbinding.strNeedLogin;
                        showMessageBox(MessageContent);
                    }
                    else
                    {
                        ShowLoginUI();
                    }                    
                }
            }
            else
            {
                MessageBox.Show(e.Error.Message);
            }
        }
        /// <summary>
        /// Passes the board's width-to-height ratio to the export options, for example 800x600
        /// gives 1.333; the export continues in functionDialog_Closed.
        /// </summary>
        void SaveSource()
        {
            double fSourceWidthHeightProportion = (double)_iImageRectangleGridWidth / _iImageRectangleGridHeight;
            FunctionSetWindow functiondialog = new FunctionSetWindow(fSourceWidthHeightProportion);
            functiondialog.Show();
            functiondialog.Closed += new EventHandler(functionDialog_Closed);
        }
        bool _bIsNeedLogin=false;

        /// <summary>
        /// A login closed with OK clears the need-login flag; any other close keeps login required
        /// for the next save.
        /// </summary>
        void loginDialog_Closed(object sender, EventArgs args)
        {
            if ((sender as Login).DialogResult == true)
            {
                _bIsNeedLogin = false;
            }
            else
            {
                _bIsNeedLogin = true;
            }
        }
        /// <summary>
        /// Clicking the banner dismisses it early and goes straight to the login flow.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _TimerShowMessage.Stop();
            StackMessageBox.Visibility = System.Windows.Visibility.Collapsed;
            ShowLoginUI();
        }
        /// <summary>
        /// Does nothing unless login is needed. On the first such call it also opens the sign-up
        /// page through MyHyperlinkButton with target _blank and clears _bIsConnectHttp, so later
        /// calls skip that step; every such call then opens a Login window whose events feed back
        /// into _bIsNeedLogin.
        /// </summary>
        void ShowLoginUI()
        {
            if (_bIsNeedLogin)
            {
                if (_bIsConnectHttp)
                {
                    _bIsConnectHttp = false;
                    MyHyperlinkButton hpbtnSignUp = new MyHyperlinkButton() { NavigateUri = new Uri("http://www.collage-host.example/social-galleries/index.php/signup"), TargetName = "_blank" };
                    hpbtnSignUp.ClickMe();
                }
                {
                    // This block is not tied to the if above; it runs on every call that passed
                    // the outer check.
                    Login loginform = new Login();
                    loginform.MessageBoxChange += new EventHandler<EventArgs>(loginDialog_MessageBoxChange);
                    loginform.Show();
                    loginform.Closed += new EventHandler(loginDialog_Closed);
                }
            }
        }
        /// <summary>
        /// Timeout of the ten-second banner; same effect as clicking it.
        /// </summary>
        void _TimerShowMessage_Tick(object sender, EventArgs e)
        {
            _TimerShowMessage.Stop();
            StackMessageBox.Visibility = System.Windows.Visibility.Collapsed;
            ShowLoginUI();
        }        
        /// <summary>
        /// Takes the login window's word on whether login must be redone and shows the stored App
        /// message in the banner.
        /// </summary>
        void loginDialog_MessageBoxChange(object sender, EventArgs e)
        {
            _bIsNeedLogin=((Login)sender)._bIsNeedResetLogin;            
            showMessageBox(MessageContent);            
        }
        int _iWidth = 300;
        /// <summary>
        /// Label used to measure the banner text; setting its Content triggers labtext_SizeChanged,
        /// which does the wrapping.
        /// </summary>
        Label labtext = new Label();

        void ComputeReturn()
        {                                   
            string strValue = MessageBoxEx.Text;
            this.labtext.Content = strValue;            
        }      
        /// <summary>
        /// Inserts one line break when the measured text is wider than 260 pixels, at a position
        /// scaled by 260/width and moved 2 characters earlier. Example: 40 characters measuring 520
        /// give 0.5*40-2 = 18, so the break comes before the 19th character. A computed position of
        /// 0 leaves the text unchanged.
        /// </summary>
        void labtext_SizeChanged(object sender, SizeChangedEventArgs e)
        {                        
            string strValue = MessageBoxEx.Text;
            double _widthtemp = labtext.ActualWidth;
            int _strtextcount = strValue.Length;

            int _useindex = 0;
            if (_widthtemp > 260)
            {
                double Ratioed = 260 / _widthtemp;
                _useindex = (int)(Ratioed * _strtextcount) - 2;
                if (_useindex != 0)
                {
                    string _newstrvalue = strValue.Substring(0, _useindex) + "\n" + strValue.Substring(_useindex);
                    this.MessageBoxEx.Text = _newstrvalue;
                }
            }
        }
        DispatcherTimer _TimerShowMessage = new DispatcherTimer();
        /// <summary>
        /// Starts the ten-second timer, shows the banner and passes the text to the measuring label
        /// so that long messages are wrapped.
        /// </summary>
        void showMessageBox(string strValue)
        {
            _TimerShowMessage.Start();
            StackMessageBox.Visibility = System.Windows.Visibility.Visible;                                
            MessageBoxEx.Text = strValue;
            ComputeReturn();
        }
        /// <summary>
        /// Reads Data.txt from isolated storage, which OpenOrCreate creates empty if missing, and
        /// pulls out the credentials. Each field has a nine-character prefix and ends with ';':
        /// "PPPPPPPPPann;QQQQQQQQQpw;" gives user "ann" and password "pw". A missing second ';'
        /// sends the new user name with the previous password. Every path ends in Connect, even
        /// with empty credentials, and the actual export happens only after the login reply.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            //加载配置文件
            IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("Data.txt", FileMode.OpenOrCreate, file);
            StreamReader sr = new StreamReader(isfs);
            string strValue = sr.ReadToEnd();
            int _count = strValue.Length;
            // At least ten characters are needed before the first field is read.
            if (_count > 9)
            {
                int ipostion = strValue.IndexOf(';');
                if (ipostion != -1)
                {
                    strUserName = strValue.Substring(9, ipostion - 9);
                    string strtemp = strValue.Substring(ipostion + 1);
                    int ipostion2 = strtemp.IndexOf(';');
                    if (ipostion2 != -1)
                    {
                        strPassword = strtemp.Substring(9, ipostion2 - 9);
                    }
                    else
                    {
                        Connect(strUserName, strPassword);
                        isfs.Dispose();
                        isfs.Close();
                        file.Dispose();
                        return;
                    }
                }
                else
                {
                    Connect(strUserName, strPassword);
                    isfs.Dispose();
                    isfs.Close();
                    file.Dispose();
                    return;
                }
            }
            else
            {
                Connect(strUserName, strPassword);
                isfs.Dispose();
                isfs.Close();
                file.Dispose();
                return;
            }
            isfs.Dispose();
            isfs.Close();
            file.Dispose();            
            
            Connect(strUserName, strPassword);
        }
        /// <summary>
        /// Same as button2_Click, but only once use is authorised.
        /// </summary>
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            ColorsDialog colorsdialog = new ColorsDialog();
            colorsdialog.SetRectangleColor(BgColor.R, BgColor.G, BgColor.B);
            colorsdialog.Show();
            colorsdialog.Closed += new EventHandler(colorsdialog_Closed);            
        }       
        /// <summary>
        /// Loads a local JPEG or PNG as the background, applying the combo box's stretch mode with
        /// the same mapping as SetStretch; the file stream is closed right after SetSource.
        /// </summary>
        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            OpenFileDialog Open_Image_Dialog = new OpenFileDialog();
            Open_Image_Dialog.Filter = "Jpeg File(*.jpg)|*.jpg" + "|Png File(*.Png)|*.Png" + "||";
            if (Open_Image_Dialog.ShowDialog() == true)
            {
                var stream = Open_Image_Dialog.File.OpenRead();
                BitmapImage source = new BitmapImage();
                source.SetSource(stream);
                stream.Close();
                image2.Visibility = System.Windows.Visibility.Visible;
                if (comboBox1.SelectedIndex == 1)
                    image2.Stretch = Stretch.Fill;
                else if (comboBox1.SelectedIndex == 0)
                    image2.Stretch = Stretch.Uniform;
                else if (comboBox1.SelectedIndex == 2)
                    image2.Stretch = Stretch.UniformToFill;
                image2.Source = source;
            }
        }        
        private void PhotoBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void PhotoBoard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// A double-click anywhere on the layout root opens a file dialog and adds the chosen image
        /// at once, without going through the drop queue.
        /// </summary>
        private void OnLayoutButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            int iCount = e.ClickCount;
            if (iCount == 2)
            {
                OpenFileDialog Open_Image_Dialog = new OpenFileDialog();
                Open_Image_Dialog.Filter = "Jpeg File(*.jpg)|*.jpg" + "|Png File(*.Png)|*.Png" + "||";
                if (Open_Image_Dialog.ShowDialog() == true)
                {
                    FileInfo FileFullPath = Open_Image_Dialog.File;                    
                    CreatePhoto(FileFullPath);
                    Instructions.Visibility = System.Windows.Visibility.Collapsed;
                    btnSave.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Asks for camera access first; the camera window opens only if access is granted.
        /// </summary>
        private void btnCamera_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            bool bRet = CaptureDeviceConfiguration.RequestDeviceAccess();
            if (bRet)
            {
                CameraForm cameraform = new CameraForm();
                cameraform.Show();
                cameraform.Closed += new EventHandler(cameraform_Closed);
            }            
        }
        /// <summary>
        /// Works out the target size with the same 400/300 rule as CreatePhoto but passes the
        /// camera bitmap on unscaled; the Stretch.Fill that AddBorderItem sets shows it at the
        /// reduced size. A null bitmap adds nothing.
        /// </summary>
        void cameraform_Closed(object sender, EventArgs args)
        {            
            if (((CameraForm)sender)._CameraSourcewbitmap != null)
            {
                Instructions.Visibility = System.Windows.Visibility.Collapsed;
                double _cx = ((CameraForm)sender)._CameraSourcewbitmap.PixelWidth;
                double _cy = ((CameraForm)sender)._CameraSourcewbitmap.PixelHeight;

                if (_cx >= _cy)
                {
                    _cy *= 400.0 / _cx;
                    _cx = 400;
                }
                else
                {
                    _cy *= 300.0 / _cx;
                    _cx = 300;
                }
                AddBorderItem(((CameraForm)sender)._CameraSourcewbitmap, _cx, _cy);
            }
        }

        /// <summary>
        /// Creates a photo Border from _template. Formatting with the invariant culture keeps '.'
        /// as the decimal separator in the generated XAML whatever the user's locale. Image photos
        /// are registered at the same index in elementWBitmapList and elementList and get the move
        /// and resize handlers; text items get the text handlers instead. The new item is then
        /// placed at random, becomes the selection or the selected text, and is brought to the
        /// front.
        /// </summary>
        void AddBorderItem(WriteableBitmap wb2,double cx,double cy)
        {
            CultureInfo info = CultureInfo.InvariantCulture;
            Border border = (Border)XamlReader.Load(
                    string.Format(info, _template, _count++,
					((PhotoBoard.ActualWidth - cx) / 2),
                    ((PhotoBoard.ActualHeight - cy) / 2),
                    cx + _border,
                    cy + _border,
                    (cx + _border) / 2, (cy + _border) / 2, 
                        cx, cy));

            ((border.Child as Image)).Stretch = Stretch.Fill;            
            ((border.Child as Image)).Source = wb2;
            
            if (!_bIsText)
            {
                elementWBitmapList.Add(wb2);
                // The new bitmap's index becomes the current one, so a frame can be applied
                // straight after adding.
                _ielementWBitmapList = elementWBitmapList.Count - 1;
            }
            FrameworkElementInfo fElementInfo = new FrameworkElementInfo();
            if (!_bIsText)
            {
                
                fElementInfo.element = border;
                fElementInfo.UseWidthoffsetRatio = 1;
                fElementInfo.UseHeightoffsetRatio = 1;
                elementList.Add(fElementInfo);
            }                        
            
            PhotoBoard.Children.Add(border);
            if (_bIsText)
            {
                border.MouseLeftButtonDown += new MouseButtonEventHandler(OnButtonDownText);
                border.MouseMove += new MouseEventHandler(OnMouseMoveText);
                border.MouseLeftButtonUp += new MouseButtonEventHandler(OnButtonUpText);
            }
            else
            {                
                border.MouseLeftButtonDown += OnButtonDown;
                border.MouseMove += OnMouseMove;
                border.MouseLeftButtonUp += OnButtonUp;
            }
            double lx, ly, la;
			// Left lies in [0, board width - cx) and top in [0, board height - cy); the tilt is 30
			// - r*60 degrees, so r = 0.25 gives 15. Text is kept upright further down.
			lx = _rand.NextDouble() * (PhotoBoard.ActualWidth - cx);
            ly = _rand.NextDouble() * (PhotoBoard.ActualHeight - cy);
            la = _angle - _rand.NextDouble() * _angle * 2;

            // Caps the left edge at 250 pixels short of the board width, for example 650 on a
            // 900-wide board.
            if (lx > (_iImageRectangleGridWidth - 250))
            {
                lx = _iImageRectangleGridWidth - 250;
            }

            border.SetValue(Canvas.LeftProperty, lx);
            border.SetValue(Canvas.TopProperty, ly);
            if (_bIsText)
            {
                la = 0;
            }
            (border.FindName("SpinTransform") as RotateTransform).Angle = la;
            border.Visibility = System.Windows.Visibility.Visible;            
            
            if (_bIsText)
            {
                elementText = border;
                elementText.SetValue(Canvas.ZIndexProperty, _zindex++);
            }
            else
            {
                // Records the new photo's geometry and size as if it had been pressed, so resize
                // and frame commands apply to it at once.
                element = border;
                ImageOriWidth = (double)element.GetValue(Border.WidthProperty);
                ImageOriHeight = (double)element.GetValue(Border.HeightProperty);
                ImageOriLeft = (double)element.GetValue(Canvas.LeftProperty);
                ImageOriTop = (double)element.GetValue(Canvas.TopProperty);

                _dCurImgCtrlWidth = ((Image)(((Border)element).Child)).Width;
                _dCurImgCtrlHeight = ((Image)(((Border)element).Child)).Height;
                _dCurElementSourWidth = ((Image)(((Border)element).Child)).Width;
                _dCurElementSourHeight = ((Image)(((Border)element).Child)).Height;

                element.SetValue(Canvas.ZIndexProperty, _zindex++);
            }
            
            _bIsText = false;
        }
        void button1_Click_1(object sender, RoutedEventArgs e)
        {            
        }   
        /// <summary>
        /// Draws the unframed bitmap into the inner area of a new bitmap the size of the current
        /// Image, cuts eight pieces out of the frame picture along the values FindData parsed,
        /// tiles the strips along the edges and draws the corners last so that they cover the strip
        /// ends. UpdateFrameData for the same frame must run first. The result replaces the Image's
        /// source, while elementWBitmapList keeps the original, so a second frame replaces the
        /// first instead of stacking on it.
        /// </summary>
        void ShowImageFrame(string strFramePath)
        {            
            StreamResourceInfo ImageStream = System.Windows.Application.GetResourceStream(new Uri(strFramePath, UriKind.RelativeOrAbsolute));
                        
            BitmapImage imageBitmap = new BitmapImage();
            imageBitmap.SetSource(ImageStream.Stream);            
            _FrameWbitmap = new WriteableBitmap(imageBitmap);
            _FrameWbitmap.Invalidate();

            // Convert.ToInt32 rounds the size to the nearest integer, with halves going to the
            // even number; 266.67 becomes 267.
            _BorderImageSourWbitmapAddFrame = new WriteableBitmap(Convert.ToInt32(_dCurImgCtrlWidth), Convert.ToInt32(_dCurImgCtrlHeight));
            ReadSourceImage();

            // Piece layout in the frame picture: top-left corner at (0,0) measuring column width
            // by row height, top strip to its right, left strip below it, bottom strip at y =
            // Bottom, right strip at x = Right, and the other corners at (Right,0), (Right,Bottom)
            // and (0,Bottom).
            ReadCornerFrameImage(0, 0, _iColumnFrameWidth, _iRowFrameHeight);
            ReadRowFrameImage(_iColumnFrameWidth, 0, _iRowFrameWidth, _iRowFrameHeight);            
            ReadColumnFrameImage(0, _iRowFrameHeight, _iColumnFrameWidth, _iColumnFrameHeight);
            ReadBottomRowFrameImage(_iColumnFrameWidth, _iFrameBottom, _iRowFrameWidth, _iRowFrameHeight);
            ReadRightColumnFrameImage(_iFrameRight, _iRowFrameHeight, _iColumnFrameWidth, _iColumnFrameHeight);
            ReadRightTopCornerFrameImage(_iFrameRight, 0, _iColumnFrameWidth, _iRowFrameHeight);
            ReadRightBottomCornerFrameImage(_iFrameRight, _iFrameBottom, _iColumnFrameWidth, _iRowFrameHeight);
            ReadLeftBottomCornerFrameImage(0, _iFrameBottom, _iColumnFrameWidth, _iRowFrameHeight);            

            AddRowFrameToSourceInTop();
            AddRowFrameToSourceInBottom();
            AddColumnFrameToSourceInLeft();
            AddColumnFrameToSourceInRight();
            AddLeftTopCornerFrameToSource();
            AddRightTopCornerFrameToSource();
            AddRightBottomCornerFrameToSource();
            AddLeftBottomCornerFrameToSource();

            ((Image)(((Border)element).Child)).Source = _BorderImageSourWbitmapAddFrame;
            ImageStream.Stream.Dispose();
            ImageStream.Stream.Close();            
        }
        /// <summary>
        /// 读取相框图片
        /// </summary>
        void GetFrame(int iLeft, int iTop, int iWidth, int iHeight, out WriteableBitmap wbitmap)
        {            
            // Copies an iWidth by iHeight rectangle starting at (iLeft,iTop) out of the frame
            // picture, keeps the colour bytes and forces alpha to full, so 0x80102030 becomes
            // 0xFF102030. The rectangle must lie inside the picture, or the pixel index runs out
            // of range.
            wbitmap = new WriteableBitmap(iWidth, iHeight);

            int startY = iTop;
            int endY = iTop + iHeight;
            for (int row = startY; row < endY; row++)
            {
                for (int col = iLeft; col < iLeft + iWidth; col++)
                {
                    // Pixels are stored row by row, so (col,row) sits at row*PixelWidth+col.
                    int pixel = _FrameWbitmap.Pixels[row * _FrameWbitmap.PixelWidth + col];
                    int B = pixel & 0xFF;
                    pixel >>= 8;
                    int G = pixel & 0xFF;
                    pixel >>= 8;
                    int R = pixel & 0xFF;
                    pixel >>= 8;
                    int A = unchecked((int)0xFF000000);

                    wbitmap.Pixels[(row - iTop) * iWidth + col - iLeft] = (B << 0) | (G << 8) | (R << 16) | A;
                    
                }
            }
            wbitmap.Invalidate();
        }

        /// <summary>
        /// Number of tiles needed across the photo width, rounded up: 400 pixels with 64-pixel
        /// tiles gives 6.25 and so 7, while 384 gives exactly 6.
        /// </summary>
        int ComputeReadRowFrameTime(int iSingleFrameWidth)
        {
            int iTimes = 0;
            if (_dCurElementSourWidth % iSingleFrameWidth == 0)
            {
                iTimes = (int)(_dCurElementSourWidth / iSingleFrameWidth);
            }
            else
            {
                iTimes = (int)(_dCurElementSourWidth / iSingleFrameWidth)+1;
            }            
            return iTimes;
        }
        /// <summary>
        /// Same rounded-up count over the photo height.
        /// </summary>
        int ComputeReadColumnFrameTime(int iSingleFrameHeight)
        {
            int iTimes=0;
            if (_dCurElementSourHeight % iSingleFrameHeight == 0)
            {
                iTimes = (int)(_dCurElementSourHeight / iSingleFrameHeight);
            }
            else
            {
                iTimes = (int)(_dCurElementSourHeight / iSingleFrameHeight)+1;
            }
            return iTimes;
        }
        /// <summary>
        /// 获得角落图片
        /// </summary>
        void ReadCornerFrameImage(int iLeft,int iTop,int iWidth,int iHeight)
        {            
            // Each Read* helper stores one piece in its own field for the Add* helpers that draw
            // it.
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameCornerWbitmap);
        }
        /// <summary>
        /// 获得角落图片
        /// </summary>
        void ReadRightTopCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _RightTopFrameCornerWbitmap);
        }
        /// <summary>
        /// 获得角落图片
        /// </summary>
        void ReadRightBottomCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _RightBottomFrameCornerWbitmap);
        }
        /// <summary>
        /// 获得角落图片
        /// </summary>
        void ReadLeftBottomCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _LeftBottomFrameCornerWbitmap);
        }

        /// <summary>
        /// 获得相框上方和底部块
        /// </summary>
        void ReadRowFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameRowWbitmap);
        }
        void ReadBottomRowFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameBottomRowWbitmap);
        }
        /// <summary>
        /// 获得相框左边和右边块
        /// </summary>
        void ReadColumnFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameColumnWbitmap);
        }
        void ReadRightColumnFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameRightColumnWbitmap);
        }        
        /// <summary>
        /// 添加角落
        /// </summary>
        void AddLeftTopCornerFrameToSource()
        {
            // No transform, so this corner lands at (0,0).
            Image ImageElementTemp = new Image();
            ImageElementTemp.Source = _FrameCornerWbitmap;
            _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, null);
            _BorderImageSourWbitmapAddFrame.Invalidate();            
        }
        void AddRightTopCornerFrameToSource()
        {
            Image ImageElementTemp = new Image();

            ImageElementTemp.Source = _RightTopFrameCornerWbitmap;
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            // Right-hand corners sit one column width in from the right edge, for example at x 380
            // for a 400-wide photo with 20-pixel columns.
            ImageTranslateTransform.X = _dCurElementSourWidth - _iColumnFrameWidth;
            _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();            
        }
        void AddRightBottomCornerFrameToSource()
        {
            Image ImageElementTemp = new Image();

            ImageElementTemp.Source = _RightBottomFrameCornerWbitmap;
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            ImageTranslateTransform.X = _dCurElementSourWidth - _iColumnFrameWidth;
            ImageTranslateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight;
            _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();            
        }
        void AddLeftBottomCornerFrameToSource()
        {
            Image ImageElementTemp = new Image();

            ImageElementTemp.Source = _LeftBottomFrameCornerWbitmap;
            TranslateTransform ImageTranslateTransform = new TranslateTransform();           
            ImageTranslateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight;
            _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();            
        }
        /// <summary>
        /// Tiles the left strip down the photo. Tile i goes to i*strip height + row height, just
        /// below the top corner, while the last tile goes to i*strip height - row height. Example:
        /// height 300, strip 64, row 15 gives 5 tiles at 15, 79, 143, 207 and 241, and the bottom
        /// corner drawn later covers the end.
        /// </summary>
        void AddColumnFrameToSourceInLeft()
        {
            Image ImageElementTemp = new Image();
            ImageElementTemp.Source = _FrameColumnWbitmap;
            int iTimes = ComputeReadColumnFrameTime(_iColumnFrameHeight);
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            // One TranslateTransform is reused, and each Render call uses the value it has at that
            // moment.
            for (int i = 0; i < iTimes; i++)
            {
                double offset = 0;
                if (i == iTimes-1)
                {
                    offset = i * _iColumnFrameHeight-_iRowFrameHeight;
                }
                else
                {
                    offset = i * _iColumnFrameHeight + _iRowFrameHeight;
                }                
                ImageTranslateTransform.Y = offset;
                _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
        }
        /// <summary>
        /// Same tiling as the left side, shifted one column width in from the right edge.
        /// </summary>
        void AddColumnFrameToSourceInRight()
        {
            Image ImageElementTemp = new Image();
            ImageElementTemp.Source = _FrameRightColumnWbitmap;
            int iTimes = ComputeReadColumnFrameTime(_iColumnFrameHeight);
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            ImageTranslateTransform.X = _dCurElementSourWidth - _iColumnFrameWidth;
            for (int i = 0; i < iTimes; i++)
            {
                double offset = 0;
                if (i == iTimes-1)
                {
                    offset = i * _iColumnFrameHeight-_iRowFrameHeight;
                }
                else
                {
                    offset = i * _iColumnFrameHeight + _iRowFrameHeight;
                }
                ImageTranslateTransform.Y = offset;
                _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
        }
        /// <summary>
        /// Tiles the top strip across the photo. Example: width 400, strip 64, column 20 gives 7
        /// tiles at 20, 84, 148, 212, 276, 340 and 384-20 = 364; the part past 400 falls outside
        /// the bitmap and the right corner covers the rest.
        /// </summary>
        void AddRowFrameToSourceInTop()
        {
            Image ImageElementTemp = new Image();
            ImageElementTemp.Source = _FrameRowWbitmap;
            int iTimes = ComputeReadRowFrameTime(_iRowFrameWidth);
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            for (int i = 0; i < iTimes; i++)
            {
                double offset = 0;
                if (i == iTimes-1)
                {
                    offset = i * _iRowFrameWidth-_iColumnFrameWidth;
                }
                else
                {
                    offset = i * _iRowFrameWidth + _iColumnFrameWidth;
                }
                ImageTranslateTransform.X = offset;
                _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
        }
        /// <summary>
        /// Same tiling along the bottom, at y = height - row height.
        /// </summary>
        void AddRowFrameToSourceInBottom()
        {
            Image ImageElementTemp = new Image();
            ImageElementTemp.Source = _FrameBottomRowWbitmap;
            int iTimes = ComputeReadRowFrameTime(_iRowFrameWidth);
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            ImageTranslateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight;
            for (int i = 0; i < iTimes; i++)
            {
                double offset = 0;
                if (i == iTimes-1)
                {
                    offset = i * _iRowFrameWidth-_iColumnFrameWidth;
                }
                else
                {
                    offset = i * _iRowFrameWidth + _iColumnFrameWidth;
                }
                ImageTranslateTransform.X = offset;
                _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
        }
        /// <summary>
        /// Draws the photo's original bitmap stretched into the area inside the frame: a 400x300
        /// output with 20-pixel columns and 15-pixel rows gives 360x270 placed at (20,15).
        /// _ielementWBitmapList must point at the selected photo.
        /// </summary>
        void ReadSourceImage()
        {
            Image ImageElementTemp = new Image();
            ImageElementTemp.Stretch = Stretch.Fill;
            ImageElementTemp.Source = elementWBitmapList[_ielementWBitmapList];
            TranslateTransform ImageTranslateTransform = new TranslateTransform();
            ImageElementTemp.Width = _BorderImageSourWbitmapAddFrame.PixelWidth-_iColumnFrameWidth*2;
            ImageElementTemp.Height = _BorderImageSourWbitmapAddFrame.PixelHeight-_iRowFrameHeight*2;
            ImageTranslateTransform.X = _iColumnFrameWidth;
            ImageTranslateTransform.Y = _iRowFrameHeight;
            _BorderImageSourWbitmapAddFrame.Render(ImageElementTemp, ImageTranslateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();
        }
        void button2_Click_1(object sender, RoutedEventArgs e)
        {
            UpdateFrameData("sss");
        }
        /// <summary>
        /// Sets all six frame values to 0 first, because FindData puts each parsed number into the
        /// first value that is still 0; then reads the frame's text resource and parses it.
        /// </summary>
        void UpdateFrameData(string strFramePath)
        {
            _iRowFrameWidth = 0;
            _iRowFrameHeight = 0;
            _iColumnFrameWidth = 0;
            _iColumnFrameHeight = 0;
            _iFrameRight = 0;
            _iFrameBottom = 0;

            //把相框的有用数据初始化了            
            StreamResourceInfo ImageStream = System.Windows.Application.GetResourceStream(new Uri(strFramePath, UriKind.RelativeOrAbsolute));
            StreamReader streamReader= new StreamReader(ImageStream.Stream);
            string strTextData = streamReader.ReadToEnd();
            FindData(strTextData);
            
            ImageStream.Stream.Dispose();
            ImageStream.Stream.Close();
        }
        /// <summary>
        /// Reads the text one character at a time. A label such as "RowWidth=" is dropped when the
        /// buffer equals it exactly, so it must start a line. At each '\n' the buffer minus its
        /// last three characters is parsed, so "64ab\n" gives 64, and stored in the first value
        /// still at 0, in the order RowWidth, RowHeight, ColumnWidth, ColumnHeight, Right, Bottom.
        /// The line order decides the assignment, not the label names, and text after the last line
        /// break is ignored.
        /// </summary>
        void FindData(string strTextData)
        {
            int count = strTextData.Length;
            string strValue = "";
            for (int i = 0; i < count; i++)
            {
                strValue += strTextData.Substring(i, 1);
                if (strValue == "RowWidth=")
                {
                    strValue = "";
                }
                if (strValue == "RowHeight=")
                {
                    strValue = "";
                }
                if (strValue == "ColumnWidth=")
                {
                    strValue = "";
                }
                if (strValue == "ColumnHeight=")
                {
                    strValue = "";
                }
                if (strValue == "Right=")
                {
                    strValue = "";
                }
                if (strValue == "Bottom=")
                {
                    strValue = "";
                }
                if (strValue.Length > 0)
                {

                    if (strValue.Substring(strValue.Length - 1, 1) == "\n")
                    {
                        if (_iRowFrameWidth == 0)
                        {
                            _iRowFrameWidth = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                        if (_iRowFrameHeight == 0)
                        {
                            _iRowFrameHeight = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                        if (_iColumnFrameWidth == 0)
                        {
                            _iColumnFrameWidth = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                        if (_iColumnFrameHeight == 0)
                        {
                            _iColumnFrameHeight = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                        if (_iFrameRight == 0)
                        {
                            _iFrameRight = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                        if (_iFrameBottom == 0)
                        {
                            _iFrameBottom = Convert.ToInt32(strValue.Substring(0, strValue.Length - 3));
                            strValue = "";
                            continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Frame buttons need at least one photo and a selected photo with a non-zero width; Delete
        /// sets it to 0. Each button loads the frame's numbers and then its picture from resources;
        /// the handlers below differ only in the frame name.
        /// </summary>
        private void Btnpaper01_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/paper01.txt");
            ShowImageFrame("Frame/paper01.png");
        }

        private void Btnpattern06_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern06.txt");
            ShowImageFrame("Frame/pattern06.png");
        }
        private void Btnpattern07_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern07.txt");
            ShowImageFrame("Frame/pattern07.png");
        }
        private void Btnpattern04_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern04.txt");
            ShowImageFrame("Frame/pattern04.png");
        }
        private void Btnpattern06_Click_1(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            // Same steps as Btnpattern06_Click, with the same frame.
            UpdateFrameData("Frame/pattern06.txt");
            ShowImageFrame("Frame/pattern06.png");
        }
        private void Btnpattern08_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern08.txt");
            ShowImageFrame("Frame/pattern08.png");
        }
        private void Btnpattern14_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern14.txt");
            ShowImageFrame("Frame/pattern14.png");
        }
        private void Btnpattern15_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern15.txt");
            ShowImageFrame("Frame/pattern15.png");
        }
        private void Btnpattern01_png_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern01.txt");
            ShowImageFrame("Frame/pattern01.png");
        }
        private void Btnpattern16_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern16.txt");
            ShowImageFrame("Frame/pattern16.png");
        }
        private void Btnpattern02_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/pattern02.txt");
            ShowImageFrame("Frame/pattern02.png");
        }
        private void Btnstamp_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/stamp.txt");
            ShowImageFrame("Frame/stamp.png");
        }
        private void BtnWhite_Click(object sender, RoutedEventArgs e)
        {
            if (elementWBitmapList.Count == 0 || _dCurImgCtrlWidth == 0)
            {
                return;
            }
            UpdateFrameData("Frame/White.txt");
            ShowImageFrame("Frame/White.png");
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
        }        

        #region Download
        bool _bIsFirstChangeBgImage=false;
        /// <summary>
        /// Moves the carousel one step forward; it is blocked until the five slots are filled and
        /// while a full image is downloading.
        /// </summary>
        private void NextBgImage_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUseThumbnail)
            {
                return;
            }
            if (_bIsDownLoad)
            {
                return;
            }
            // _iThumbnailIndex2 is the entry for the slot that enters at the edge. After a
            // backward step it points at the left edge (centre-2); the new right edge is
            // (centre+1)+2, five entries further on, so it jumps by 5 instead of 1.
            if (_bIsSpanFiveImage == false && _bIsFirstChangeBgImage == true)
            {
                _iThumbnailIndex2 += 5;
                if (_iThumbnailIndex2 > LoadThumbnailBitmapImageFromWebList.Count - 1)
                {
                    _iThumbnailIndex2 = _iThumbnailIndex2 - (LoadThumbnailBitmapImageFromWebList.Count - 1);
                }
            }
            else
            {
                _iThumbnailIndex2++;
                if (_iThumbnailIndex2 > LoadThumbnailBitmapImageFromWebList.Count - 1)
                {
                    _iThumbnailIndex2 = 0;
                }
            }            
            // _iThumbnailIndex is the centre entry and wraps to 0 after the last one.
            _iThumbnailIndex++;
            if (_iThumbnailIndex > LoadThumbnailBitmapImageFromWebList.Count-1)
            {
                _iThumbnailIndex = 0;
            }

            SetNextThumbnail();
            _bIsSpanFiveImage = true;           
            _bIsFirstChangeBgImage = true;
        }
        /// <summary>
        /// Moves the carousel one step back under the same locks as NextBgImage_Click.
        /// </summary>
        void PrvBgImage_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUseThumbnail)
            {
                return;
            }
            if (_bIsDownLoad)
            {
                return;
            }
            // After a forward step the edge index points at the right edge (centre+2); the new
            // left edge (centre-1)-2 is five lower. Negative results wrap by adding the entry
            // count.
            if (_bIsSpanFiveImage && _bIsFirstChangeBgImage == true)
            {
                _iThumbnailIndex2 -= 5;
                if (_iThumbnailIndex2 < 0)
                {
                    _iThumbnailIndex2 =  LoadThumbnailBitmapImageFromWebList.Count+_iThumbnailIndex2;
                }
            }
            else
            {
                _iThumbnailIndex2--;
                if (_iThumbnailIndex2 < 0)
                {
                    _iThumbnailIndex2 = LoadThumbnailBitmapImageFromWebList.Count-1;
                }
            }
            
            _iThumbnailIndex--;
            if (_iThumbnailIndex < 0)
            {
                _iThumbnailIndex = LoadThumbnailBitmapImageFromWebList.Count - 1;
            }

            SetPrevThumbnail();
            _bIsSpanFiveImage = false;            
            _bIsFirstChangeBgImage = true;
        }
        bool _bIsNextBgImage=false;
        /// <summary>
        /// Hovering over either arrow shows the thumbnail strip at full opacity; leaving hides it
        /// and fades the arrow to 0.3.
        /// </summary>
        private void NextBgImage_MouseEnter(object sender, MouseEventArgs e)
        {
            NextBgImage.Opacity = 1;
            ImageThumbnailCanvas.Visibility = System.Windows.Visibility.Visible;
        }

        private void NextBgImage_MouseLeave(object sender, MouseEventArgs e)
        {
            NextBgImage.Opacity = 0.3d;
            ImageThumbnailCanvas.Visibility = System.Windows.Visibility.Collapsed;
        }

        void PrvBgImage_MouseEnter(object sender, MouseEventArgs e)
        {
            PrvBgImage.Opacity = 1;
            ImageThumbnailCanvas.Visibility = System.Windows.Visibility.Visible;
        }

        void PrvBgImage_MouseLeave(object sender, MouseEventArgs e)
        {
            PrvBgImage.Opacity = 0.3d;
            ImageThumbnailCanvas.Visibility = System.Windows.Visibility.Collapsed;
        }       
        /// <summary>
        /// Shifts the five thumbnails one slot left and fills slot 5 with the edge entry; image3
        /// always shows entry 1. If the new centre entry already has its full image, the background
        /// follows slot 3 at once. Otherwise its full image is requested from _strFileFolder,
        /// navigation locks, and the loading caption covers slot 3 until
        /// webclient_OpenReadCompleted loads the image into the centre entry's own BitmapImage.
        /// </summary>
        void SetNextThumbnail()
        {
            //设置ImageThumbnailGrid的缩略图
            image3.Source = LoadThumbnailBitmapImageFromWebList[1].bitmapimage;            
            Thumbnail1.Source = Thumbnail2.Source;
            Thumbnail2.Source = Thumbnail3.Source;
            Thumbnail3.Source = Thumbnail4.Source;
            Thumbnail4.Source = Thumbnail5.Source;
                        
            if (LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex].bIsDownLoad)
            {
                bitmapimagebackground = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex2].bitmapimage;
                Thumbnail5.Source = bitmapimagebackground;
                image2.Source = Thumbnail3.Source;
            }
            else
            {
                _bIsDownLoad = true;
                string strFilePath = "http://www.collage-host.example/testing/" + _strFileFolder + "/" + LoadThumbnailFromWebList[_iThumbnailIndex];
                _bIsNextBgImage = true;
                DownLoadResource(strFilePath);
                bitmapimagebackground = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex].bitmapimage;
                _iDownLoadBitmapImageListIndex = _iThumbnailIndex;

                Thumbnail5.Source = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex2].bitmapimage;                
                Thumbnail3Copy.Source = _wbitmapDownLoad;
                image2.Source = Thumbnail3.Source;
            }
        }
        /// <summary>
        /// Mirror of SetNextThumbnail: shifts the thumbnails one slot right and fills slot 1 with
        /// the edge entry.
        /// </summary>
        void SetPrevThumbnail()
        {
            image3.Source = LoadThumbnailBitmapImageFromWebList[1].bitmapimage;
            Thumbnail5.Source = Thumbnail4.Source; 
            Thumbnail4.Source = Thumbnail3.Source;
            Thumbnail3.Source = Thumbnail2.Source;
            Thumbnail2.Source = Thumbnail1.Source;
                                    
            if (LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex].bIsDownLoad)
            {
                bitmapimagebackground = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex2].bitmapimage;
                Thumbnail1.Source = bitmapimagebackground;
                image2.Source = Thumbnail3.Source;
            }
            else
            {
                _bIsDownLoad = true;
                string strFilePath = "http://www.collage-host.example/testing/" + _strFileFolder + "/" + LoadThumbnailFromWebList[_iThumbnailIndex];
                _bIsNextBgImage = false;
                DownLoadResource(strFilePath);
                bitmapimagebackground = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex].bitmapimage;
                _iDownLoadBitmapImageListIndex = _iThumbnailIndex;
                Thumbnail1.Source = LoadThumbnailBitmapImageFromWebList[_iThumbnailIndex2].bitmapimage;
                Thumbnail3Copy.Source = _wbitmapDownLoad;
                image2.Source = Thumbnail3.Source;
            }
        }        
        private void ImageRectangle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion
        /// <summary>
        /// Loads the full image into bitmapimagebackground, the centre entry's own object, marks
        /// the entry as downloaded so later visits skip the request, shows it in slot 3 and as the
        /// background, removes the caption and unlocks navigation.
        /// </summary>
        private void webclient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                StreamResourceInfo imagestream = new StreamResourceInfo(e.Result, null);
                bitmapimagebackground.SetSource(imagestream.Stream);
                LoadThumbnailBitmapImageFromWebList[_iDownLoadBitmapImageListIndex].bitmapimage = bitmapimagebackground;
                LoadThumbnailBitmapImageFromWebList[_iDownLoadBitmapImageListIndex].bIsDownLoad = true;                

                Thumbnail3.Source = bitmapimagebackground;
                Thumbnail3Copy.Source = null;
                image2.Source = bitmapimagebackground;

                
                //释放流
                imagestream.Stream.Dispose();
                imagestream.Stream.Close();                
                
                //执行完毕后将state置false，以索引下一轮的下载
                _bIsDownLoad = false;
            }
        }
        /// <summary>
        /// Starts an asynchronous read of the given URL. The completion handler works from the
        /// index and BitmapImage the caller stored, so only one such download can be pending; the
        /// _bIsDownLoad lock set by the callers keeps it that way.
        /// </summary>
        void DownLoadResource(string strFilePath)
        {
            WebClient webclient = new WebClient();
            webclient.OpenReadAsync(new Uri(strFilePath, UriKind.RelativeOrAbsolute));
            webclient.OpenReadCompleted += new OpenReadCompletedEventHandler(webclient_OpenReadCompleted);
        }

        /// <summary>
        /// Builds the paged-list UI and fires three separate requests: the carousel name list, the
        /// paged name list (only while it is empty) and the authorisation check. Their replies can
        /// arrive in any order, and each handler sets only its own state.
        /// </summary>
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            _stackPanelImgListDisplay.Width = 190;
            _stackPanelImgListDisplay.Height = 350;
            _stackPanelBtnListDisplay.Width = 190;
            _stackPanelBtnListDisplay.Height = 30;
            _btnPrev.Width = 50;
            _btnPrev.Height = 30;
            _btnNext.Width = 50;
            _btnNext.Height = 30;

            AddListDisplay();

            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri("http://www.collage-host.example/testing/Thumbnail/Thumbnail.txt", UriKind.RelativeOrAbsolute));
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadThumbnailWeb_OpenReadCompleted);                      
            
            //如果列表总数为0，就自动下载缩略图名字的列表
            if (LoadThumbnailFromWebList2.Count == 0)
            {
                WebClient webClient2 = new WebClient();
                webClient2.OpenReadAsync(new Uri("http://www.collage-host.example/testing/Thumbnail/Page.txt", UriKind.RelativeOrAbsolute));
                webClient2.OpenReadCompleted += new OpenReadCompletedEventHandler(LoadListThumbnailFromWeb_OpenReadCompleted);                                
            }            

            //判断是否为授权客户
            WebClient webClient3 = new WebClient();
            webClient3.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient3.OpenReadAsync(new Uri("http://www.collage-host.example/myoindex.php?pcode=photocollage", UriKind.Absolute));
        }
        /// <summary>
        /// Passes the authorisation reply text to FindTitle; a failed request changes nothing, so
        /// _bIsUse stays false.
        /// </summary>
        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                StreamReader reader = new StreamReader(e.Result);
                string strText = reader.ReadToEnd();
                FindTitle(strText);
            }            
        }
        /// <summary>
        /// Scans the reply for the first of five seven-character markers: a six-letter marker
        /// followed by '&lt;', or the same marker followed by a digit 0 to 3. Only the last seven
        /// characters of a buffer longer than seven are compared, so a marker filling exactly the
        /// first seven characters is missed. All five allow use; '&lt;' leaves the advertising flag
        /// as it is, 0 hides the browsers, 1 shows them, and 2 and 3 open an Adver window first, 3
        /// also setting _bForeverNotClose. Without a match nothing changes.
        /// </summary>
        private void FindTitle(string strValue)
        {
            int count = strValue.Length;
            string strResult = "";
            _strTitle = "";
            for (int i = 0; i < count; i++)
            {
                strResult += strValue.Substring(i, 1);
                int _count = strResult.Length;
                string strResult2 = "";
                if (strResult.Length > 7)
                {
                    strResult2 = strResult.Substring(_count - 7, 7);
                }
                if (strResult2 == "VISCOM<")
                {
                    _strTitle = "VISCOM";
                }
                else if (strResult2 == "VISCOM0")
                {
                    _strTitle = "VISCOM0";
                }
                else if (strResult2 == "VISCOM1")
                {
                    _strTitle = "VISCOM1";
                }
                else if (strResult2 == "VISCOM2")
                {
                    _strTitle = "VISCOM2";
                }
                else if (strResult2 == "VISCOM3")
                {
                    _strTitle = "VISCOM3";
                }
                if(_strTitle.Length>5)
                {
                    if (_strTitle == "VISCOM")//是的情况
                    {                        
                        _bIsUse = true;                        
                    }
                    else if (_strTitle == "VISCOM0")//不是的情况
                    {
                        _bIsDisplayAdver = false;
                        _bIsUse = true;
                    }
                    else if (_strTitle == "VISCOM1")//不是的情况
                    {
                        _bIsUse = true;
                        _bIsDisplayAdver = true;
                    }
                    else if (_strTitle == "VISCOM2")//返回不是的情况，窗体显示并且，按关闭后还需要显示当前窗体
                    {
                        _bIsDisplayAdver = true;                        
                        _bIsUse = true;
                    }
                    else if (_strTitle == "VISCOM3")//返回不是的情况，窗体显示并且，按关闭后不再显示当前窗体
                    {
                        _bIsDisplayAdver = true;                        
                        _bIsUse = true;
                    }
                    else
                    {
                        _bIsUse = false;                        
                    }
                    if (_bIsDisplayAdver)
                    {
                        if (_strTitle != "VISCOM2" && _strTitle != "VISCOM3")
                        {
                            webBrowser1.Visibility = System.Windows.Visibility.Visible;
                            webBrowser2.Visibility = System.Windows.Visibility.Visible;
                        }

                    }
                    else
                    {                        
                        webBrowser1.Visibility = System.Windows.Visibility.Collapsed;
                        webBrowser2.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (_strTitle == "VISCOM2")
                    {
                        //显示窗体
                        Adver adver = new Adver();
                        adver.Show();
                        adver.Closed += new EventHandler(adver_Closed);
                    }
                    if (_strTitle == "VISCOM3")
                    {
                        //显示窗体
                        Adver adver = new Adver();
                        adver.Show();
                        adver._bForeverNotClose = true;
                        adver.Closed += new EventHandler(adver_Closed);
                    }
                    break;
                }
            }            
        }
        /// <summary>
        /// Shows both web browsers once the advertising window closes.
        /// </summary>
        void adver_Closed(object sender, EventArgs args) 
        {
            webBrowser1.Visibility = System.Windows.Visibility.Visible;
            webBrowser2.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Parses the carousel list and sets _bIsDownloadText, which lets
        /// CompositionTarget_Rendering start fetching the thumbnails one after another.
        /// </summary>
        private void LoadThumbnailWeb_OpenReadCompleted(object sender, OpenReadCompletedEventArgs args) 
        {
            if (args.Error == null)
            {
                StreamResourceInfo imagestream = new StreamResourceInfo(args.Result, null);
                StreamReader streamReader = new StreamReader(imagestream.Stream);
                string strTextData = streamReader.ReadToEnd();

                FindThumbnailData(strTextData);

                imagestream.Stream.Dispose();
                imagestream.Stream.Close();
                LoadImageWiat.Visibility = System.Windows.Visibility.Collapsed;
                _bIsDownloadText = true;
            }            
        }        
        /// <summary>
        /// Remote folder for the full carousel images, taken from the first line of Thumbnail.txt.
        /// </summary>
        string _strFileFolder="";
        //存储文本上的缩略图路径
        List<string> ThumbnailPathList = new List<string>();
        /// <summary>
        /// Splits the text into lines, dropping a "File Folder:" or "File Name:" label at the start
        /// of a line. The first line becomes _strFileFolder without its last two characters; each
        /// later line is added whole, line break included, to LoadThumbnailFromWebList. If the
        /// folder line leaves an empty string, the next line is taken as the folder instead, and
        /// text after the last line break is ignored.
        /// </summary>
        void FindThumbnailData(string strTextData)
        {
            int count = strTextData.Length;
            string strResult = "";
            for (int i = 0; i < count; i++)
            {
                strResult += strTextData.Substring(i, 1);
                if (strResult == "File Folder:")
                {
                    strResult = "";
                }
                if (strResult == "File Name:")
                {
                    strResult = "";
                }                
                if (strResult.Length > 0)
                {
                    
                    if (strResult.Substring(strResult.Length - 1, 1) == "\n")
                    {
                        if (_strFileFolder=="")
                        {
                            _strFileFolder = strResult.Substring(0, strResult.Length-2);
                            strResult = "";
                        }
                        if (strResult != "")
                        {
                            LoadThumbnailFromWebList.Add(strResult);
                            strResult = "";
                            continue;
                        }                        
                    }
                }
            }
        }

        List<string> LoadThumbnailFromWebList = new List<string>();//显示使用
        /// <summary>
        /// Names for the paged list, one per line of Page.txt.
        /// </summary>
        List<string> LoadThumbnailFromWebList2 = new List<string>();//显示使用
        /// <summary>
        /// One list entry: the image shown for it and whether its full-size image has already been
        /// downloaded into it.
        /// </summary>
        private class DownLoadBitmapImage
        {
            public BitmapImage bitmapimage;
            public bool bIsDownLoad;
        }
        List<DownLoadBitmapImage> DownLoadBitmapImageList = new List<DownLoadBitmapImage>();
        /// <summary>
        /// Carousel entries, appended as each thumbnail arrives; since only one thumbnail request
        /// is out at a time, their order matches the name list.
        /// </summary>
        List<DownLoadBitmapImage> LoadThumbnailBitmapImageFromWebList = new List<DownLoadBitmapImage>();
        /// <summary>
        /// Paged-list entries; a placeholder is added for each name while parsing, so indexes line
        /// up with LoadThumbnailFromWebList2.
        /// </summary>
        List<DownLoadBitmapImage> LoadThumbnailBitmapImageFromWebList2 = new List<DownLoadBitmapImage>();
        void DownloadThumbnail() 
        {
            int iCount = LoadThumbnailFromWebList.Count;
        }
        /// <summary>
        /// Requests carousel thumbnail iIndex from the thumbnail folder.
        /// </summary>
        void DownloadThumbnail(int iIndex)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri("http://www.collage-host.example/testing/Thumbnail/" + LoadThumbnailFromWebList[iIndex], UriKind.RelativeOrAbsolute));
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(loadThumbnail_OpenReadCompleted);
        }
        /// <summary>
        /// Appends the decoded thumbnail as an entry without a full image and clears the request
        /// flag, so the next frame asks for the next thumbnail.
        /// </summary>
        void loadThumbnail_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                                              
                StreamResourceInfo imagestream = new StreamResourceInfo(e.Result, null);
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.SetSource(imagestream.Stream);                 
                
                //增加到LoadThumbnailBitmapImageFromWebList集合中，并且从方法中的参数做判断，类型为bool型
                AddbackgroundResource(bitmapimage, false);
                //释放数据流
                imagestream.Stream.Dispose();
                imagestream.Stream.Close();

                _bIsDownloadThumbnailFromWeb = false;
            }
        }
        void AddbackgroundResource(BitmapImage bitmapimage,bool bIsDownLoad)
        {
            DownLoadBitmapImage downLoadBitmapImage = new DownLoadBitmapImage();
            downLoadBitmapImage.bitmapimage = bitmapimage;
            downLoadBitmapImage.bIsDownLoad = bIsDownLoad;
            LoadThumbnailBitmapImageFromWebList.Add(downLoadBitmapImage);
        }
        /// <summary>
        /// Hovering raises the list box above the other elements and makes it opaque; leaving fades
        /// it to 0.1.
        /// </summary>
        private void listBox1_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.SetValue(Canvas.ZIndexProperty, _zindex++);
            listBox1.Opacity = 1;
        }
        private void listBox1_MouseLeave(object sender, MouseEventArgs e)
        {
            listBox1.Opacity = 0.1;
        }
        
        /// <summary>
        /// Fills the list box in this order: the tooltip text, the ten-slot image panel and the row
        /// with the previous and next buttons and the page number.
        /// </summary>
        void AddListDisplay()
        {            
            Image Img_Next=new Image();
            BitmapImage ImageSourceNext = new BitmapImage();
            ImageSourceNext.UriSource = new Uri("Images/Next.png", UriKind.RelativeOrAbsolute);
            Img_Next.Source = ImageSourceNext;
            Image Img_Prev = new Image();
            BitmapImage ImageSourceNext2 = new BitmapImage();
            ImageSourceNext2.UriSource = new Uri("Images/Prev.png", UriKind.RelativeOrAbsolute);
            Img_Prev.Source = ImageSourceNext2;

            _btnPrev.HorizontalAlignment = HorizontalAlignment.Left;
            _btnNext.HorizontalAlignment = HorizontalAlignment.Left;
            _btnPrev.Margin = new Thickness(25, 0, 0, 0);            
            _btnPrev.Content = Img_Prev;
            _btnPrev.Click += new RoutedEventHandler(_btnPrev_Click);
            _stackPanelBtnListDisplay.Children.Add(_btnPrev);
            _btnNext.Margin = new Thickness(115, -30, 0, 0);            
            _btnNext.Content = Img_Next;                                    
            _btnNext.Click += new RoutedEventHandler(_btnNext_Click);
            _stackPanelBtnListDisplay.Children.Add(_btnNext); 

            textPage.Text = _iCurPage.ToString();
            textPage.Foreground = new SolidColorBrush(Colors.White);
            textPage.FontSize = 20;
            textPage.HorizontalAlignment = HorizontalAlignment.Left;
            textPage.Margin = new Thickness(90, -30, 0, 0);
            _stackPanelBtnListDisplay.Children.Add(textPage);

            //用于显示提示字符
            TextBlock tb=new TextBlock();                            
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = (Application.Current as App).strbinding.strDowloadStackTooltip;
            tb.FontSize = 11;
            tb.Foreground = new SolidColorBrush(Colors.White);
            tb.HorizontalAlignment = HorizontalAlignment.Left;
            tb.VerticalAlignment = VerticalAlignment.Top;
            if(tb.ActualWidth < 190)
            {
                tb.Margin = new Thickness((190 - tb.ActualWidth) / 2, 0, 0, 0);
            }
            listBox1.Items.Add(tb);
            //更新列表显示
            listBox1.Items.Add(_stackPanelImgListDisplay);                       
            listBox1.Items.Add(_stackPanelBtnListDisplay);                        
            
            //添加图片到列表显示集合
            AddThumbnailToStackPanel();
        }
        int _iThumbnailIndex = 2;
        int _iThumbnailIndex2 = 4;
        /// <summary>
        /// Creates the ten 60x60 slots with the double-click handler. The first five use left
        /// margin 25 and top margin 10; the last five use left margin 105 and a negative top margin
        /// that grows by 70 per slot. ImageElementList keeps them in slot order for
        /// image_MouseLeftButtonDown.
        /// </summary>
        void AddThumbnailToStackPanel()
        {
            ImageElementList.Clear();
            for (int i = 0; i < 10; i++)
            {
                Image img = new Image();
                img.HorizontalAlignment = HorizontalAlignment.Left;
                img.VerticalAlignment = VerticalAlignment.Top;
                img.Height = 60;
                img.Width = 60;
                img.Stretch = Stretch.Fill;
                img.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);
                if (i > 4)
                {
                    img.Margin = new Thickness(105, -340 + (i-5)*70, 0, 0);
                }
                else
                {
                    img.Margin = new Thickness(25, 10, 0, 0);
                }
                ImageElementList.Add(img);
                _stackPanelImgListDisplay.Children.Add(img);
            }            
        }       
        int _iPageImageTotal = 10;
        int _iCurPage=1;
        /// <summary>
        /// Number of items on the current page, between 1 and 10 once the list is parsed.
        /// </summary>
        int _iCurPageImageCount = 10;
        /// <summary>
        /// Ignored while a page is loading or before it has fully loaded. Steps back one page,
        /// never below 1, works out how many items that page holds, resets the slot counters and
        /// sets the flag that makes CompositionTarget_Rendering refill the slots. A two-digit page
        /// number moves 8 pixels left.
        /// </summary>
        void _btnPrev_Click(object sender, RoutedEventArgs args)
        {
            if (_bIsDownloadListThumbnail)
            {
                return;
            }
            if (_bIsLoadAllImage == false)
            {
                return;
            }
            //再计算一遍_iCurPageImageCount为多少
            _iCurPage--;            
            if (_iCurPage < 1)
            {                
                _iCurPage = 1;
                return; 
            }
            // If page*10 exceeds the total, the page holds the remainder: 23 names on page 3 give
            // 3; otherwise it holds 10.
            int _iCurPageImageCount2 = _iCurPage * 10;
            if(_iCurPageImageCount2 > LoadThumbnailFromWebList2.Count)
            {
                _iCurPageImageCount = LoadThumbnailFromWebList2.Count % 10;
            }
            else
            {
                _iCurPageImageCount = 10;
            }                    
            _istackPanelImgListIndex = 0;
            _iCurDownloadListIndex = 0;
            _bIsDownloadListThumbnail = true;
            
            textPage.Text = _iCurPage.ToString();
            if (textPage.Text.Length >= 2)
            {
                textPage.Margin = new Thickness(82, -30, 0, 0);
            }
            else
            {
                textPage.Margin = new Thickness(90, -30, 0, 0);
            }
            _bIsLoadAllImage = false;
        }
        /// <summary>
        /// Same steps forward, capped at _iTotalPage.
        /// </summary>
        void _btnNext_Click(object sender, RoutedEventArgs args)
        {
            if (_bIsDownloadListThumbnail)
            {
                return;
            }
            if (_bIsLoadAllImage == false)
            {
                return;
            }
            _iCurPage++;

            if (_iCurPage > _iTotalPage)
            {
                _iCurPage = _iTotalPage;
                return;
            }
            int _iCurPageImageCount2 = _iCurPage * 10;
            if (_iCurPageImageCount2 > LoadThumbnailFromWebList2.Count)
            {
                _iCurPageImageCount = LoadThumbnailFromWebList2.Count % 10;
            }
            else
            {
                _iCurPageImageCount = 10;
            }
            _istackPanelImgListIndex = 0;
            _iCurDownloadListIndex = 0;
            _bIsDownloadListThumbnail = true;
            textPage.Text = _iCurPage.ToString();
            if (textPage.Text.Length >= 2)
            {
                textPage.Margin = new Thickness(82, -30, 0, 0);
            }
            else
            {
                textPage.Margin = new Thickness(90, -30, 0, 0);
            }
            _bIsLoadAllImage = false;
        }

        void DownLoadToList()
        {                                   
        }
        /// <summary>
        /// A double-click on slot i downloads the full background for entry (page-1)*10+i, so slot
        /// 4 on page 3 gives entry 24. The thumbnail becomes the background at once, the progress
        /// animation starts, and the timeout timer restarts with its counter at 0. Paging and
        /// further requests stay locked until the download completes or times out.
        /// </summary>
        void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            if (args.ClickCount == 2)
            {
                if (_bIsDownloadListOriginalSource)
                {
                    return;
                }
                for (int i = 0; i < 10; i++)
                {
                    if ((Image)sender == ImageElementList[i])
                    {
                        int index = (_iCurPage-1) * 10 + i;

                        _bIsDownloadListOriginalSource = true;                        
                        image2.Source = ((Image)sender).Source;                        
                        _iDownloadtimer = 0;
                        timer.Start();                        
                        ProgressText.Text = "0%";
                        
                        AnimationScale.Stop();
                        AnimationScale.Begin();

                        AnimationDownload.SetValue(Canvas.ZIndexProperty, _zindex++);
                        AnimationDownload.Visibility = System.Windows.Visibility.Visible;
                        image2.Visibility = System.Windows.Visibility.Visible;
                        _bIsLoadAllImage = false;
                        DownloadBackgroundImage(index);
                        break;
                    }
                }                                
            }
        }

        int _iTotalPage = 0;        
        /// <summary>
        /// Parses the paged name list and computes the page count, rounded up: 23 names give 3
        /// pages and 20 give 2. With fewer than 10 names the first page holds them all. Setting the
        /// flag starts loading the thumbnails of page 1.
        /// </summary>
        void LoadListThumbnailFromWeb_OpenReadCompleted(object sender, OpenReadCompletedEventArgs args)
        {
            if (args.Error == null)
            {                 
                StreamResourceInfo imagestream = new StreamResourceInfo(args.Result, null);
                StreamReader streamReader = new StreamReader(imagestream.Stream);                                
                string strTextData = streamReader.ReadToEnd();                                               
                FindThumbnailData2(strTextData);

                imagestream.Stream.Dispose();
                imagestream.Stream.Close();
                //总页数计算
                _iTotalPage = LoadThumbnailFromWebList2.Count % 10;
                if (_iTotalPage == 0)
                {
                    _iTotalPage = LoadThumbnailFromWebList2.Count / 10;
                }
                else
                {
                    _iTotalPage = LoadThumbnailFromWebList2.Count / 10+1;
                }
                if (LoadThumbnailFromWebList2.Count < 10)
                {
                    _iCurPageImageCount = LoadThumbnailFromWebList2.Count;
                }
                _bIsDownloadListThumbnail = true;
            }
        }        
        /// <summary>
        /// Each line, line break included, becomes a name, and a placeholder entry is added with it
        /// so that both lists keep the same indexes; text after the last line break is ignored.
        /// </summary>
        void FindThumbnailData2(string strTextData)
        {
            int count = strTextData.Length;
            string strResult = "";
            for (int i = 0; i < count; i++)
            {
                strResult += strTextData.Substring(i, 1);                
                if (strResult.Length > 0)
                {

                    if (strResult.Substring(strResult.Length - 1, 1) == "\n")
                    {
                        if (strResult != "")
                        {
                            LoadThumbnailFromWebList2.Add(strResult);
                            AddbackgroundResource2(null, false);
                            strResult = "";
                            continue;
                        }
                    }
                }
            }
        }
        //实际是影响大缩略图下载是否完整
        bool _bIsDownLoad = false;        
        /// <summary>
        /// Stores the absolute index for the completion handler, which relies on only one thumbnail
        /// request being out at a time.
        /// </summary>
        void DownloadThumbnail2(int iIndex)
        {
            WebClient webClient = new WebClient();
            _iCurThumIndex = iIndex;
            webClient.OpenReadAsync(new Uri("http://www.collage-host.example/testing/Thumbnail/" + LoadThumbnailFromWebList2[iIndex], UriKind.RelativeOrAbsolute));            
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(loadThumbnail_OpenReadCompleted2);
        }
        //Add_LoadThumbnail
        int _istackPanelImgListIndex = 0;        
        int _iCurThumIndex = 0;        
        /// <summary>
        /// Puts the thumbnail into the next slot, dimmed to 0.3 unless its full image was already
        /// downloaded, and clears every later slot so images from the previous page disappear as
        /// the new page fills.
        /// </summary>
        void loadThumbnail_OpenReadCompleted2(object sender, OpenReadCompletedEventArgs e)
        {            
            if (e.Error == null)
            {

                StreamResourceInfo imagestream = new StreamResourceInfo(e.Result, null);
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.SetSource(imagestream.Stream);                
                
                if (LoadThumbnailBitmapImageFromWebList2[_iCurThumIndex].bIsDownLoad)
                {
                    ((Image)_stackPanelImgListDisplay.Children[_istackPanelImgListIndex]).Opacity = 1;
                }
                else
                {
                    ((Image)_stackPanelImgListDisplay.Children[_istackPanelImgListIndex]).Opacity = 0.3;
                }
                ((Image)_stackPanelImgListDisplay.Children[_istackPanelImgListIndex]).Source = bitmapimage;                                                                        
                //清空剩余源
                for (int i = (_istackPanelImgListIndex + 1); i < 10; i++)
                {                    
                    ((Image)_stackPanelImgListDisplay.Children[i]).Source = null;
                }
                _istackPanelImgListIndex++;
                // With 3 items, the slot index becomes 3 after slots 0 to 2, which is past 2, so
                // the page is complete and paging unlocks; otherwise the flag asks for the next
                // thumbnail.
                if (_istackPanelImgListIndex > (_iCurPageImageCount-1))
                {
                    _istackPanelImgListIndex = 0;
                    _bIsDownloadListThumbnail = false;
                    _bIsLoadAllImage = true;
                }
                else
                {
                    _bIsDownloadListThumbnail = true;
                }

                //释放大缩略图的图片流
                imagestream.Stream.Dispose();
                imagestream.Stream.Close();                

                _iDownloadThumbnailTimer++;
            }
        }
        void AddbackgroundResource2(BitmapImage bitmapimage, bool bIsDownLoad)
        {
            DownLoadBitmapImage downLoadBitmapImage = new DownLoadBitmapImage();

            downLoadBitmapImage.bitmapimage = bitmapimage;
            downLoadBitmapImage.bIsDownLoad = bIsDownLoad;
            LoadThumbnailBitmapImageFromWebList2.Add(downLoadBitmapImage);
        }

        //动画锁定逻辑
        int _iWaitAnimationTime = 0;
        bool _bIsDownloadThumbnailFromWeb=false;
        /// <summary>
        /// Opens the text dialog, prefilled with the last accepted settings if text was added
        /// before; textimage_Closed handles the result.
        /// </summary>
        private void BtnText_Click(object sender, RoutedEventArgs e)
        {
            if (!_bIsUse)
            {
                return;
            }
            TextImageWindow textimagewindow = new TextImageWindow();
            textimagewindow.Show();
            if (_solidbrushFontImage != null)
            {
                textimagewindow._solidBrush = _solidbrushFontImage;
                textimagewindow._iFontSize = _iFontImageSize;
                textimagewindow._strText = _strFontImage;
                textimagewindow._dAlpha = _dFontImageAlpha;
                textimagewindow._strFontFamily = _strFontFamily;
                textimagewindow.R = _solidbrushFontImage.Color.R;
                textimagewindow.G = _solidbrushFontImage.Color.G;
                textimagewindow.B = _solidbrushFontImage.Color.B;

                textimagewindow.SetParam();
            }
            textimagewindow.Closed += new EventHandler(textimage_Closed);
        }
        /// <summary>
        /// On OK, stores the settings and adds a new TextBlock with them and the text drag
        /// handlers; no Canvas position is set, so it starts at the default 0,0.
        /// </summary>
        void textimage_Closed(object sender, EventArgs args)
        {
            if (((TextImageWindow)sender).DialogResult == true)
            {
                TextBlock tbb = new TextBlock();

                _solidbrushFontImage = ((TextImageWindow)sender)._solidBrush;
                _iFontImageSize = ((TextImageWindow)sender)._iFontSize;
                _strFontImage = ((TextImageWindow)sender)._strText;
                _dFontImageAlpha = ((TextImageWindow)sender)._dAlpha;
                _strFontFamily = ((TextImageWindow)sender)._strFontFamily;

                tbb.FontFamily = new FontFamily(_strFontFamily);
                tbb.Text = ((TextImageWindow)sender)._strText;
                tbb.FontSize = ((TextImageWindow)sender)._iFontSize;
                tbb.Opacity = ((TextImageWindow)sender)._dAlpha;
                tbb.Foreground = ((TextImageWindow)sender)._solidBrush;
                Instructions.Visibility = System.Windows.Visibility.Collapsed;

                tbb.MouseLeftButtonDown += new MouseButtonEventHandler(OnButtonDownText);
                tbb.MouseMove += new MouseEventHandler(OnMouseMoveText);
                tbb.MouseLeftButtonUp += new MouseButtonEventHandler(OnButtonUpText);

                PhotoBoard.Children.Add(tbb);
            }
        }
        FrameworkElement elementText=null;
        /// <summary>
        /// Removes the text item pressed last.
        /// </summary>
        private void btnDelText_Click(object sender, RoutedEventArgs e)
        {
            if (elementText != null)
            {
                PhotoBoard.Children.Remove(elementText);
                elementText = null;
            }            
        }                
        /// <summary>
        /// Text dragging measures positions from the root (GetPosition(null)), not from PhotoImage
        /// as photo dragging does; only differences are applied, so the origin does not matter.
        /// _dragging is shared with photo dragging.
        /// </summary>
        void OnButtonDownText(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.SetValue(Canvas.ZIndexProperty, _zindex++);
            elementText = element;
            _lastxText = e.GetPosition(null).X;
            _lastyText = e.GetPosition(null).Y;
            element.CaptureMouse();
            _dragging = true;
        }
        double _lastxText;
        double _lastyText;
        
        void OnMouseMoveText(object sender, MouseEventArgs e)
        {

            if (_dragging)
            {
                double x = e.GetPosition(null).X;
                double y = e.GetPosition(null).Y;
                double dx = x - _lastxText;
                double dy = y - _lastyText;

                _lastxText = x;
                _lastyText = y;

                FrameworkElement element = (FrameworkElement)sender;
                element.SetValue(Canvas.LeftProperty, (double)element.GetValue(Canvas.LeftProperty) + dx);
                element.SetValue(Canvas.TopProperty, (double)element.GetValue(Canvas.TopProperty) + dy);
            }
        }
        void OnButtonUpText(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.ReleaseMouseCapture();
            _dragging = false;
        }        
        /// <summary>
        /// Prefills the dialog from the selected text's current properties, but only if any text
        /// settings exist; the casts assume the selected text is a TextBlock.
        /// </summary>
        private void BtnModifyText_Click(object sender, RoutedEventArgs e)
        {
            if (elementText != null)
            {
                TextImageWindow textimagewindow = new TextImageWindow();
                textimagewindow.Show();
                if (_solidbrushFontImage != null)
                {
                    textimagewindow._solidBrush = (SolidColorBrush)((TextBlock)elementText).Foreground;
                    textimagewindow._iFontSize = (int)((TextBlock)elementText).FontSize;
                    textimagewindow._strText = ((TextBlock)elementText).Text;
                    textimagewindow._dAlpha = ((TextBlock)elementText).Opacity;
                    textimagewindow._strFontFamily = ((TextBlock)elementText).FontFamily.Source;
                    textimagewindow.R = ((SolidColorBrush)((TextBlock)elementText).Foreground).Color.R;
                    textimagewindow.G = ((SolidColorBrush)((TextBlock)elementText).Foreground).Color.G;
                    textimagewindow.B = ((SolidColorBrush)((TextBlock)elementText).Foreground).Color.B;

                    textimagewindow.SetParam();
                }
                textimagewindow.Closed += new EventHandler(textimage_Closed2);
            }
        }
        /// <summary>
        /// On OK, applies the settings to the selected text and keeps them as the latest ones.
        /// </summary>
        void textimage_Closed2(object sender, EventArgs args)
        {
            if (((TextImageWindow)sender).DialogResult == true)
            {                
                _solidbrushFontImage = ((TextImageWindow)sender)._solidBrush;
                _iFontImageSize = ((TextImageWindow)sender)._iFontSize;
                _strFontImage = ((TextImageWindow)sender)._strText;
                _dFontImageAlpha = ((TextImageWindow)sender)._dAlpha;
                _strFontFamily = ((TextImageWindow)sender)._strFontFamily;

                ((TextBlock)elementText).FontFamily = new FontFamily(_strFontFamily);
                ((TextBlock)elementText).Text = ((TextImageWindow)sender)._strText;
                ((TextBlock)elementText).FontSize = ((TextImageWindow)sender)._iFontSize;
                ((TextBlock)elementText).Opacity = ((TextImageWindow)sender)._dAlpha;
                ((TextBlock)elementText).Foreground = ((TextImageWindow)sender)._solidBrush;                
            }
        }
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Stores the board size, truncated to whole pixels; AddBorderItem uses the width to cap
        /// placement and SaveSource uses both for the export ratio.
        /// </summary>
        private void PhotoImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _iImageRectangleGridWidth = (int)e.NewSize.Width;
            _iImageRectangleGridHeight = (int)e.NewSize.Height;
        }                        
        /// <summary>
        /// Records the pointer while a photo is selected, picks the cursor from the corner
        /// rectangles (top-left and bottom-right give NWSE, the other two NESW, elsewhere Hand) and
        /// applies the corner drag while resizing. The cursor chosen here decides in OnButtonDown
        /// whether a press resizes or moves.
        /// </summary>
        private void PhotoImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (element != null)
            {
                _pPoint = e.GetPosition(PhotoImage);
                _dDisplayDownloadStackPanelX = _pPoint.X;
                _dDisplayDownloadStackPanelY = _pPoint.Y;
            }
            //根据鼠标所在的角落设置光标
            for (int i = 0; i < pRectangleList.Count; i++)
            {
                if (pRectangleList[i].Contains(_pPoint))
                {
                    if (i == 0 || i == 3)
                    {
                        PhotoImage.Cursor = Cursors.SizeNWSE;
                    }
                    else
                    {
                        PhotoImage.Cursor = Cursors.SizeNESW;
                    }
                    _iMouseDirectionIndex = i;
                    break;
                }
                // Hand is set after each rectangle that misses; a hit breaks out first, so the
                // resize cursor stays. With no rectangles the cursor is left unchanged.
                PhotoImage.Cursor = Cursors.Hand;
            }
            //缩放边框
            if (m_bZoomBorder)
            {
                try
                {
                    // Top-left: the size grows by how far the pointer is left of and above the
                    // original left and top, and the photo moves to the pointer. Left 100, width
                    // 400 and pointer at x 80 give width 420 at left 80; each side is at least 50.
                    if (_iMouseDirectionIndex == 0)
                    {
                        plusWidth = ImageOriLeft - _pPoint.X;
                        plusHeight = ImageOriTop - _pPoint.Y;
                        element.SetValue(Canvas.LeftProperty, _pPoint.X);
                        element.SetValue(Canvas.TopProperty, _pPoint.Y);
                        element.Width = Math.Max(ImageOriWidth + plusWidth, _iLowerSize);
                        element.Height = Math.Max(ImageOriHeight + plusHeight, _iLowerSize);
                    }
                    else if (_iMouseDirectionIndex == 1)
                    {
                        // Top-right: the width follows horizontal motion from the press point, the
                        // height shrinks as the pointer moves down, and the top follows the
                        // pointer.
                        plusWidth = _pPoint.X - pOriPosX;
                        plusHeight = _pPoint.Y - pOriPosY;
                        element.SetValue(Canvas.TopProperty, _pPoint.Y);
                        element.Width = Math.Max(ImageOriWidth + plusWidth, _iLowerSize);
                        element.Height = Math.Max(ImageOriHeight - plusHeight, _iLowerSize);
                    }
                    else if (_iMouseDirectionIndex == 2)
                    {
                        // Bottom-left: the width shrinks as the pointer moves right, the height
                        // grows as it moves down, and the left edge follows the pointer.
                        plusWidth = _pPoint.X - pOriPosX;
                        plusHeight = _pPoint.Y - pOriPosY;
                        element.SetValue(Canvas.LeftProperty, _pPoint.X);
                        element.Width = Math.Max(ImageOriWidth - plusWidth, _iLowerSize);
                        element.Height = Math.Max(ImageOriHeight + plusHeight, _iLowerSize);
                    }
                    else if (_iMouseDirectionIndex == 3)
                    {
                        // Bottom-right: both sides grow with the motion from the press point; 30
                        // pixels to the right gives width 430 from 400.
                        plusWidth = _pPoint.X - pOriPosX;
                        plusHeight = _pPoint.Y - pOriPosY;
                        element.Width = Math.Max(ImageOriWidth + plusWidth, _iLowerSize);
                        element.Height = Math.Max(ImageOriHeight + plusHeight, _iLowerSize);
                    }
                    ((Image)(((Border)element).Child)).Width = element.Width - _BorderNewWidth;
                    ((Image)(((Border)element).Child)).Height = element.Height;
                }
                catch
                {
                }
            }
            // Keeps the current-size fields in step so that a frame applied next fits the new
            // size.
            if (element != null)
            {
                _dCurImgCtrlWidth = ((Image)(((Border)element).Child)).Width;
                _dCurImgCtrlHeight = ((Image)(((Border)element).Child)).Height;
            }
        }

        int _iDownLoadBitmapImageListIndex = 0;

        int _iDownloadtimer = 0;

        bool _bIsLoadAllImage = false;

        int _iCurDownloadListIndex = 0;
        int _iDownloadIndex = 0;        
        int _iDownloadThumbnailTimer = 0;        
        int _iCurDownloadThumbnailTotalIndex=0;
        bool _bIsFirstDownloadthumbnail = true;
        
        #region 控制上层下下载时操作的锁定        
        bool _bIsWaitLoadThumbnail = true;
        /// <summary>
        /// Fires every five seconds. While the request is busy the counter grows; the first tick
        /// that sees 30 or more, the 31st at about 155 seconds, cancels the download, hides the
        /// animation and releases the locks. Once the request is no longer busy the timer stops and
        /// the locks are released, leaving the animation to the completion handler.
        /// </summary>
        void timer_Tick(object sender, EventArgs args)
        {            
            //超时则中断下载
            if (_CurWebClient.IsBusy)
            {
                if (_iDownloadtimer >= 30)
                {
                    _iDownloadtimer = 0;
                    AnimationScale.Stop();
                    AnimationDownload.Visibility = System.Windows.Visibility.Collapsed;
                    ((DispatcherTimer)sender).Stop();
                    _bIsDownloadListOriginalSource = false;
                    _bIsLoadAllImage = true;
                    _CurWebClient.CancelAsync();
                }
            }
            else
            {
                ((DispatcherTimer)sender).Stop();
                _bIsDownloadListOriginalSource = false;
                _bIsLoadAllImage = true;
                _CurWebClient.CancelAsync();                                
            }

            _iDownloadtimer++;
        }

        WebClient _CurWebClient;
        /// <summary>
        /// Stores the absolute index and the client so that the completion handler and timer_Tick
        /// can reach them; the full image comes from the background folder.
        /// </summary>
        void DownloadBackgroundImage(int iIndex)
        {            
            _iCurDownloadThumbnailTotalIndex = iIndex;
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(new Uri("http://www.collage-host.example/testing/background/" + LoadThumbnailFromWebList2[iIndex], UriKind.RelativeOrAbsolute));                        
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(loadBackgroundImage_OpenReadCompleted);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(loadBackgroundImage_DownloadProgressChanged);
            _CurWebClient = webClient;
        }
        void loadBackgroundImage_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            ProgressText.Text = args.ProgressPercentage.ToString() + "%";
        }
        /// <summary>
        /// On success, shows the image as the background, caches it in its entry, marks the entry
        /// as downloaded, brightens the slot at index % 10 (entry 23 is slot 3), then releases the
        /// locks and stops the animation and timer.
        /// </summary>
        void loadBackgroundImage_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                StreamResourceInfo imagestream = new StreamResourceInfo(e.Result, null);
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.SetSource(imagestream.Stream);
                image2.Source = bitmapimage;
                LoadThumbnailBitmapImageFromWebList2[_iCurDownloadThumbnailTotalIndex].bitmapimage = bitmapimage;
                LoadThumbnailBitmapImageFromWebList2[_iCurDownloadThumbnailTotalIndex].bIsDownLoad = true;
                ((Image)_stackPanelImgListDisplay.Children[_iCurDownloadThumbnailTotalIndex % 10]).Opacity = 1;

                imagestream.Stream.Dispose();
                imagestream.Stream.Close();

                _bIsLoadAllImage = true;
                _bIsDownloadListOriginalSource = false;
                _iDownloadtimer = 0;
                AnimationScale.Stop();
                AnimationDownload.Visibility = System.Windows.Visibility.Collapsed;
                timer.Stop();
            }
        }
        /// <summary>
        /// Builds a download button and a state label and adds them to the board; hovering over
        /// them makes the list box opaque.
        /// </summary>
        void AddDownloadStackPanel()
        {
            _btnDownload.Width = 80;
            _btnDownload.Height = 30;
            _btnDownload.Content = "Download";
            _btnDownload.HorizontalAlignment = HorizontalAlignment.Left;
            _btnDownload.VerticalAlignment = VerticalAlignment.Top;
            _downloadstateText.Width = 80;
            _downloadstateText.Height = 30;
            _downloadstateText.HorizontalAlignment = HorizontalAlignment.Left;
            _downloadstateText.VerticalAlignment = VerticalAlignment.Top;
            _downloadstateText.Margin = new Thickness(0, 10, 0, 0);
            _downloadstateText.Text = "State";
            _downloadstateText.FontSize = 25;
            _btnDownload.Click += new RoutedEventHandler(_btnDownload_Click);
            _stackPanelDownload.Children.Add(_btnDownload);
            _stackPanelDownload.MouseEnter += new MouseEventHandler(_stackPanelDownload_MouseEnter);
            _stackPanelDownload.Children.Add(_downloadstateText);
            PhotoBoard.Children.Add(_stackPanelDownload);
        }
        void _stackPanelDownload_MouseEnter(object sender, MouseEventArgs args)
        {
            listBox1.Opacity = 1;
        }
        void _btnDownload_Click(object sender, RoutedEventArgs args)
        {
        }
        bool _bIsSpanFiveImage=false;

        bool _bIsUseThumbnail = false;
        bool _bIsDownloadText = false;
        /// <summary>
        /// Delete removes the selected photo from the board and clears the selection; setting the
        /// width to 0 disables the frame buttons. Its list entries are kept, so the indexes of the
        /// other photos stay valid.
        /// </summary>
        private void LayoutRoot_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (element!=null)
                {
                    PhotoBoard.Children.Remove(element);
                    element = null;
                    _dCurImgCtrlWidth = 0;
                }
            }
        }

        int _iImageRectangleGridWidth = 0;
        int _iImageRectangleGridHeight=0;
        #endregion

        /// <summary>
        /// True until the sign-up page has been opened once; the login reply handler also uses it
        /// to choose between the banner and the login window.
        /// </summary>
        bool _bIsConnectHttp = true;
        private void MessageBoxEx_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
