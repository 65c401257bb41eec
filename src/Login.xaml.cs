/*
 * A login dialog. OK checks that both fields are filled, then Connect posts the credentials as a
 * form body, and the asynchronous completion handler decides the outcome from the response text.
 * On a "success" reply the dialog closes with true, sets a localized message on App, raises
 * MessageBoxChange and saves the user name and password to isolated storage. Any other reply sends
 * the same notification and then closes the dialog with false. A network error only shows a
 * message box and leaves the dialog open.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace DragDropDemo
{
    public partial class Login : ChildWindow
    {
        /// <summary>
        /// Raised once per server reply, after App._AppMessageContent has been set, so subscribers
        /// can read the new message.
        /// </summary>
        public event EventHandler<EventArgs> MessageBoxChange;
        bool _bIsConnectHttp;

        //Get the App Settings File
        IsolatedStorageSettings appSettings = IsolatedStorageSettings.ApplicationSettings;

        EventArgs e2 = new EventArgs();

        /// <summary>
        /// True after a rejected login and false after a successful one; a network error leaves it
        /// unchanged.
        /// </summary>
        public bool _bIsNeedResetLogin { get; set; }
        public String strValue = "";

        public Login()
        {
            InitializeComponent();
            Title = (Application.Current as App).strbinding.strLogin;
        }
        //fuctions to LogIn 
        public void Connect(string strUserName, string strUserPassword)
        {
            // EscapeDataString percent-encodes each value, so characters such as '&' or '=' cannot
            // split the form fields. For example, a password "a&b" is sent as "a%26b".
            string strData = string.Format("username={0}&password={1}", Uri.EscapeDataString(strUserName), Uri.EscapeDataString(strUserPassword));
            string strUrl1 = "http://www.galleries.example/social-galleries/index.php/login2/";
            // Create the request and get the response asynchronously; the credentials go in the body, not the URL
            WebClient webClient = new WebClient();
            // The form content type tells the server to parse the body as URL-encoded fields.
            webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

            webClient.UploadStringCompleted +=
                                new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);

            // This call returns at once; the outcome arrives later in
            // webClient_UploadStringCompleted.
            webClient.UploadStringAsync(new Uri(strUrl1, UriKind.Absolute), "POST", strData);
        }
        void webClient_UploadStringCompleted(object sender,
                                 UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string strStatus = e.Result;

                // Only the exact response text "success" counts as a login. Anything else,
                // including the same word with extra whitespace, is treated as a failure.
                if (strStatus == "success")
                {
                    // The values are read from the controls here, before DialogResult is set,
                    // because the file write below needs them.
                    string sUser = txtUser.Text;
                    string sPwd = txtPass.Password;
                    _bIsNeedResetLogin = false;
                    DialogResult = true;
                    _bIsConnectHttp = false;
                    strValue = "Login Successful, You may click save \nbutton to save your photo.";
                    (Application.Current as App)._AppMessageContent = (Application.Current as App).strbinding.strLoginSuccess;
                    MessageBoxChange(this, e2);


                    // Get isolated storage file for the currently signed in user

                    using (IsolatedStorageFile storFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {//Create the file
                        // FileMode.Create overwrites any earlier Data.txt, so only the latest
                        // login is kept, as one line of the form "UserName:x;Password:y;".
                        using (IsolatedStorageFileStream st = new IsolatedStorageFileStream("Data.txt",
                            System.IO.FileMode.Create, storFile))
                        {
                            // Use StreamWriter to write text to IsolatedStorageFileStream using UTF8 Encoding.
                            using (StreamWriter writer = new StreamWriter(st))
                            {
                                // Add items text
                                string strLog = "UserName:" + sUser + ";" + "Password:" + sPwd + ";";
                                writer.WriteLine(strLog);
                                writer.Close();
                                storFile.Dispose();
                            }
                        }
                    }
            

                }
                else
                {
                    _bIsNeedResetLogin = true;
                    _bIsConnectHttp = false;
                    strValue = "Username and/or password is wrong.\nmake sure you received your email \nand activate your account.";
                    (Application.Current as App)._AppMessageContent = (Application.Current as App).strbinding.strLoginFailed;
                    MessageBoxChange(this, e2);
                    DialogResult = false;
                }
            }
            else
            {
                // No DialogResult is set on this path, so the dialog stays open and the user can
                // try again.
                MessageBox.Show(e.Error.Message);
            }
        }

        // Executes when the user clicks OK button from login window.
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The user name is checked before the password, so only one error message appears per
            // click. No request is sent until both fields are filled.
            if (txtUser.Text == "")
            {
                string strer = (Application.Current as App).strbinding.strUserNameError;
                MessageBox.Show(strer);
                return;
            }
            if (txtPass.Password == "")
            {
                string strer = (Application.Current as App).strbinding.strUserPasswordError;
                MessageBox.Show(strer);
                return;
            }
            Connect(txtUser.Text, txtPass.Password);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
