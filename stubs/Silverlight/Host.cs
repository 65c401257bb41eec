// Stand-in of the Silverlight 5 runtime and of the browser plug-in host that loads an app
// (Silverlight cannot be had on these machines). The host creates the App, raises Startup, shows
// RootVisual at a browser-window size and runs the loop on its one UI thread: posted work, rendering
// frames, timers and layout. Callers (a test, the start) deliver the user's input through it; what the
// browser would show or open is printed, one line each.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Hosting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        /// <summary>
        /// Always false in this stub; in Silverlight it is true when the app has been installed and
        /// runs out of the browser.
        /// </summary>
        public bool IsRunningOutOfBrowser { get { return false; } }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }
        internal void RaiseExit() { Exit?.Invoke(this, EventArgs.Empty); }
        internal void RaiseUnhandled(ApplicationUnhandledExceptionEventArgs e) { UnhandledException?.Invoke(this, e); }

        /// <summary>A resource of the app's assembly: "Frame/X.txt" or "/Assembly;component/X".</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream stream = ResourceStream(uriResource.OriginalString);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            using (StreamReader reader = new StreamReader(ResourceStream(resourceLocator.OriginalString)))
            {
                XamlLoader.Load(reader.ReadToEnd(), component);
            }
        }

        static Stream ResourceStream(string path)
        {
            Reflection.Assembly assembly = Current.GetType().Assembly;
            path = path.TrimStart('/');
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                string name = path.Substring(0, component);
                assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == name);
                path = path.Substring(component + ";component/".Length);
            }
            // Reads a manifest resource of the assembly, using the trimmed path as its name,
            // whereas Silverlight looks the URI up among the assembly's compiled Resource items or
            // the package's content files.
            return assembly.GetManifestResourceStream(path);
        }
    }
}

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        readonly PluginHost _host;
        internal Dispatcher(PluginHost host) { _host = host; }
        /// <summary>
        /// Returns nothing here and only queues the action for the host's loop; Silverlight's
        /// BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a) { _host.Post(a); }
    }

    public class DispatcherTimer
    {
        internal TimeSpan Due;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Due = PluginHost.Current.Clock + Interval;
            if (!PluginHost.Current.Timers.Contains(this))
            {
                PluginHost.Current.Timers.Add(this);
            }
        }

        public void Stop() { IsEnabled = false; }
        internal void RaiseTick() { Tick?.Invoke(this, EventArgs.Empty); }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public sealed class HtmlWindow
    {
        public object Eval(string code)
        {
            // Only prints the script and returns null; Silverlight runs it in the browser page and
            // returns its result.
            PluginHost.Current.Print("Eval: " + code);
            return null;
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            // Only prints the address and target; Silverlight opens the address in the browser.
            PluginHost.Current.Print("Navigate: " + navigateToUri + " " + target);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>Plain in-memory application settings.</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        /// <summary>
        /// The settings live in memory only and are lost when the process ends; Silverlight keeps
        /// them in isolated storage across runs and offers a Save method, which this stub lacks.
        /// </summary>
        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();
    }
}

namespace System.Windows.Hosting
{
    sealed class FileDropData : IDataObject
    {
        readonly FileInfo[] _files;
        internal FileDropData(string[] paths) { _files = paths.Select(p => new FileInfo(p)).ToArray(); }
        public object GetData(string format) { return format == DataFormats.FileDrop ? _files : null; }
    }

    public sealed class PluginHost
    {
        readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        readonly SemaphoreSlim _signal = new SemaphoreSlim(0);
        readonly Queue<string> _fileAnswers = new Queue<string>();
        int _pending;
        UIElement _focused;

        public PluginHost()
        {
            Current = this;
            Dispatcher = new Dispatcher(this);
            CompositionTarget.Reset();
        }

        public static PluginHost Current { get; private set; }
        public double WindowWidth { get; set; } = 1024;
        public double WindowHeight { get; set; } = 768;
        /// <summary>The browser's language, which the plug-in hands to the app as its culture.</summary>
        public string BrowserLanguage { get; set; } = "en-US";
        /// <summary>An image file that stands for the camera's video; no camera when null.</summary>
        public string CameraPicture { get; set; }
        /// <summary>Also write each printed line to the console.</summary>
        public bool Echo { get; set; }
        public List<string> Output { get; } = new List<string>();
        public Application Application { get; private set; }
        public TimeSpan Clock { get; private set; }
        public IReadOnlyList<ChildWindow> OpenWindows { get { return Windows; } }

        internal Dispatcher Dispatcher;
        internal List<ChildWindow> Windows = new List<ChildWindow>();
        internal List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal UIElement Captured;
        internal bool LeftButtonDown;

        public void Start(Func<Application> createApplication)
        {
            CultureInfo culture = new CultureInfo(BrowserLanguage);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Application = createApplication();
            Invoke(Application.RaiseStartup);
            RunUntilIdle();
        }

        /// <summary>Runs the loop in real time until the token is cancelled, then raises Exit.</summary>
        public void Run(CancellationToken token)
        {
            Stopwatch watch = Stopwatch.StartNew();
            TimeSpan start = Clock;
            while (!token.IsCancellationRequested)
            {
                FireTimers(start + watch.Elapsed);
                Frame();
                _signal.Wait(16);
            }
            Invoke(Application.RaiseExit);
        }

        /// <summary>Runs frames until no work is posted, no request is under way and nothing changes.</summary>
        public void RunUntilIdle()
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            for (int idle = 0; idle < 2;)
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The app is still busy.");
                }
                int revision = DependencyObject.Revision;
                bool worked = Frame();
                if (worked || revision != DependencyObject.Revision)
                {
                    idle = 0;
                }
                else if (Volatile.Read(ref _pending) > 0)
                {
                    _signal.Wait(50);
                    idle = 0;
                }
                else
                {
                    idle++;
                }
            }
        }

        /// <summary>Moves the timers' clock on without waiting in real time.</summary>
        public void Advance(TimeSpan span)
        {
            TimeSpan end = Clock + span;
            FireTimers(end);
            RunUntilIdle();
        }

        void FireTimers(TimeSpan end)
        {
            for (;;)
            {
                DispatcherTimer next = Timers.Where(t => t.IsEnabled && t.Due <= end).OrderBy(t => t.Due).FirstOrDefault();
                if (next == null)
                {
                    break;
                }
                Clock = next.Due;
                next.Due += next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1);
                Invoke(next.RaiseTick);
                Frame();
            }
            Clock = end;
        }

        bool Frame()
        {
            bool worked = false;
            Action action;
            while (_posted.TryDequeue(out action))
            {
                Invoke(action);
                worked = true;
            }
            Invoke(CompositionTarget.RaiseRendering);
            Invoke(Layout);
            return worked;
        }

        void Layout()
        {
            FrameworkElement root = Application?.RootVisual as FrameworkElement;
            if (root != null)
            {
                root.Measure(new Size(WindowWidth, WindowHeight));
                root.Arrange(new Rect(0, 0, WindowWidth, WindowHeight));
                RaiseLoaded(root);
            }
            foreach (ChildWindow window in Windows.ToList())
            {
                window.Measure(new Size(WindowWidth, WindowHeight));
                Size s = window.DesiredSize;
                window.Arrange(new Rect((WindowWidth - s.Width) / 2, (WindowHeight - s.Height) / 2, s.Width, s.Height));
                RaiseLoaded(window);
            }
        }

        static void RaiseLoaded(UIElement element)
        {
            (element as FrameworkElement)?.RaiseLoaded();
            foreach (UIElement child in element.VisualChildren.ToList())
            {
                RaiseLoaded(child);
            }
        }

        /// <summary>Runs app code; an exception reaches Application.UnhandledException, and goes on only when handled.</summary>
        internal void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
                Application?.RaiseUnhandled(e);
                if (!e.Handled)
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }
            }
        }

        internal void Post(Action action)
        {
            _posted.Enqueue(action);
            _signal.Release();
        }

        internal void BeginOperation() { Interlocked.Increment(ref _pending); }

        /// <summary>Ends a request under way: its completion runs on the UI thread.</summary>
        internal void EndOperation(Action completion)
        {
            Post(() => { Interlocked.Decrement(ref _pending); completion(); });
        }

        internal void Open(ChildWindow window)
        {
            Windows.Add(window);
            DependencyObject.Revision++;
        }

        internal void Print(string line)
        {
            Output.Add(line);
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }

        internal string TakeFileDialogAnswer(string kind, string filter)
        {
            string answer = _fileAnswers.Count > 0 ? _fileAnswers.Dequeue() : null;
            Print(kind + "FileDialog: " + (answer ?? "cancelled"));
            return answer;
        }

        internal bool SetFocus(UIElement element)
        {
            if (_focused != element)
            {
                UIElement old = _focused;
                _focused = element;
                if (old != null)
                {
                    Route(old, "LostFocus", new RoutedEventArgs());
                }
                Route(element, "GotFocus", new RoutedEventArgs());
            }
            return true;
        }

        void Route(UIElement target, string name, RoutedEventArgs e)
        {
            e.OriginalSource = target;
            for (UIElement element = target; element != null && !e.handled; element = element.parent as UIElement)
            {
                element.Fire(name, e);
            }
        }

        void Deliver(Action action)
        {
            Invoke(action);
            RunUntilIdle();
        }

        /// <summary>The next open or save file dialog is answered with this path; null cancels it.</summary>
        public void AnswerFileDialog(string path) { _fileAnswers.Enqueue(path); }

        /// <summary>A point of the element, in the browser window's coordinates.</summary>
        public Point PointOf(UIElement element, double x, double y)
        {
            Point origin = element.WindowPosition();
            return new Point(origin.X + x, origin.Y + y);
        }

        /// <summary>Pressing a button focuses it, as Silverlight does, then it clicks.</summary>
        public void Click(ButtonBase button)
        {
            if (button.IsEnabled)
            {
                Deliver(() => { SetFocus(button); button.PerformClick(); });
            }
        }

        public void Focus(UIElement element) { Deliver(() => SetFocus(element)); }
        public void Key(UIElement target, Key key) { Deliver(() => Route(target, "KeyDown", new KeyEventArgs { Key = key })); }
        public void DropFiles(UIElement target, params string[] paths) { Deliver(() => Route(target, "Drop", new DragEventArgs { Data = new FileDropData(paths) })); }
        public void MouseEnter(UIElement element) { Deliver(() => element.Fire("MouseEnter", new MouseEventArgs { OriginalSource = element })); }
        public void MouseLeave(UIElement element) { Deliver(() => element.Fire("MouseLeave", new MouseEventArgs { OriginalSource = element })); }

        public void MouseDown(UIElement target, Point point, int clickCount = 1)
        {
            LeftButtonDown = true;
            Deliver(() => Route(target, "MouseLeftButtonDown", new MouseButtonEventArgs { position = point, ClickCount = clickCount }));
        }

        public void MouseMove(UIElement target, Point point)
        {
            Deliver(() => Route(Captured ?? target, "MouseMove", new MouseEventArgs { position = point }));
        }

        public void MouseUp(UIElement target, Point point)
        {
            Deliver(() => Route(Captured ?? target, "MouseLeftButtonUp", new MouseButtonEventArgs { position = point, ClickCount = 1 }));
            LeftButtonDown = false;
            Captured = null;
        }
    }
}
