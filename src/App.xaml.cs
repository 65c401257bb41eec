/*
 * Sets up the application. The constructor wires the startup, exit and unhandled-exception
 * handlers before loading the XAML. Startup picks a UI culture from the thread's current culture
 * and then shows MainPage as the root visual. The strbinding instance and _AppMessageContent are
 * shared state: dialogs reach them through Application.Current to read localized text and to pass
 * a status message back. Outside a debugger, unhandled exceptions are marked handled and reported
 * later to the hosting page as a script error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Browser;

namespace DragDropDemo
{
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }
        /// <summary>
        /// Holds the latest status message. Login writes a localized success or failure string here
        /// before raising its MessageBoxChange event.
        /// </summary>
        public String _AppMessageContent { get; set; }
        /// <summary>
        /// One shared instance of the localized string resources. Dialogs cast Application.Current
        /// to App and read their titles and messages from it.
        /// </summary>
        public DragDropDemo.Resources.Strings strbinding = new DragDropDemo.Resources.Strings();
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Lower-casing lets the comparisons below match names such as "de-AT" or "zh-TW"
            // whatever their case.
            string strCulture = Thread.CurrentThread.CurrentCulture.Name.ToLower();
            // An empty name, as the invariant culture has, skips the whole mapping and leaves the
            // UI culture as it is.
            if (strCulture.Length > 0)
            {
                // Only the two-letter language prefix is compared, so every regional variant maps
                // to one resource culture. For example, "de-at" and "de-ch" both become "de-de".
                if (strCulture.Substring(0, 2) == "de")
                {
                    CultureInfo mycult = new CultureInfo("de-de");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "fr")
                {
                    CultureInfo mycult = new CultureInfo("fr-fr");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "es")
                {
                    CultureInfo mycult = new CultureInfo("es-es");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "pt")
                {
                    CultureInfo mycult = new CultureInfo("pt-pt");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "tr")
                {
                    CultureInfo mycult = new CultureInfo("tr-tr");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "hu")
                {
                    CultureInfo mycult = new CultureInfo("hu-hu");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture.Substring(0, 2) == "ru")
                {
                    CultureInfo mycult = new CultureInfo("ru-ru");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture == "zh-cn")
                {
                    CultureInfo mycult = new CultureInfo("zh-cn");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else if (strCulture == "zh-tw" || strCulture == "zh-hk")
                {
                    CultureInfo mycult = new CultureInfo("zh-tw");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
                else
                {
                    // Every language not listed above falls back to US English resources.
                    CultureInfo mycult = new CultureInfo("en-us");
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mycult;
                }
            }
            // This is set after the UI culture so that MainPage loads its resources in the chosen
            // language.
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!Debugger.IsAttached)
            {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                // For production applications this error handling should be replaced with something that will 
                // report the error to the website and stop the application.
                e.Handled = true;
                // Reporting is deferred through the dispatcher, so this handler returns first; the
                // delegate captures the args object for later use.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any exception raised while building or evaluating the script is swallowed, so
            // reporting cannot itself raise a new unhandled exception.
            try
            {
                // The message and the stack trace are joined without a separator.
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes, and CRLF pairs become the two characters
                // backslash and n. This lets the text sit inside the double-quoted JavaScript
                // string literal built below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // Evaluating a throw statement in the page makes the browser report the error
                // through its own script-error mechanism.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
