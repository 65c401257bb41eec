// Stand-in of the Silverlight 5 runtime (Silverlight cannot be had on these machines): Silverlight's
// WebClient on HttpClient, with real HTTP. It honours the standard proxy setting (http_proxy), which
// points it at the web sites' stand-in; every event is raised on the UI thread through the dispatcher.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Hosting;

namespace System.Net
{
    /// <summary>
    /// Imitates Silverlight's WebClient over one shared HttpClient per proxy setting. Each call
    /// marks the client busy, registers an operation with the plugin host, runs the request on a
    /// task, and raises its completion event through the host. CancelAsync trips the token of the
    /// latest call.
    /// </summary>
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);
    public delegate void OpenWriteCompletedEventHandler(object sender, OpenWriteCompletedEventArgs e);
    public delegate void WriteStreamClosedEventHandler(object sender, WriteStreamClosedEventArgs e);
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);
    public delegate void UploadStringCompletedEventHandler(object sender, UploadStringCompletedEventArgs e);

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly Stream _result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, bool cancelled) : base(error, cancelled, null) { _result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class OpenWriteCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly Stream _result;
        internal OpenWriteCompletedEventArgs(Stream result) : base(null, false, null) { _result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class UploadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly string _result;
        internal UploadStringCompletedEventArgs(string result, Exception error, bool cancelled) : base(error, cancelled, null) { _result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class WriteStreamClosedEventArgs : EventArgs
    {
        internal WriteStreamClosedEventArgs(Exception error) { Error = error; }
        public Exception Error { get; }
    }

    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// Only ProgressPercentage is carried here, whereas Silverlight's args also expose
        /// BytesReceived and TotalBytesToReceive, which this class lacks.
        /// </summary>
        internal DownloadProgressChangedEventArgs(long received, long total)
            : base(total > 0 ? (int)(received * 100 / total) : 0, null) { }
    }

    public class WebClient
    {
        static readonly Dictionary<string, HttpClient> Clients = new Dictionary<string, HttpClient>();
        CancellationTokenSource _cancel;
        PluginHost _host;

        public bool IsBusy { get; private set; }
        public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
        public event OpenReadCompletedEventHandler OpenReadCompleted;
        public event OpenWriteCompletedEventHandler OpenWriteCompleted;
        public event WriteStreamClosedEventHandler WriteStreamClosed;
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;
        public event UploadStringCompletedEventHandler UploadStringCompleted;

        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            lock (Clients)
            {
                HttpClient client;
                if (!Clients.TryGetValue(proxy, out client))
                {
                    HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != "", Proxy = proxy == "" ? null : new WebProxy(proxy) };
                    Clients[proxy] = client = new HttpClient(handler);
                }
                return client;
            }
        }

        CancellationToken Begin()
        {
            // Nothing checks IsBusy here, whereas Silverlight's WebClient throws
            // NotSupportedException when a call starts while another is running; in this stub a
            // new call simply replaces the token and host of the last.
            IsBusy = true;
            _cancel = new CancellationTokenSource();
            _host = PluginHost.Current;
            _host.BeginOperation();
            return _cancel.Token;
        }

        Exception Failure(Exception ex, CancellationToken token)
        {
            // An HTTP error status gives a WebException with neither a Response nor the
            // ProtocolError status, unlike the library, whose protocol errors carry the server's
            // response.
            return token.IsCancellationRequested ? new WebException("The request was canceled.", WebExceptionStatus.RequestCanceled)
                                                 : new WebException(ex.Message, ex);
        }

        public void OpenReadAsync(Uri address)
        {
            CancellationToken token = Begin();
            Task.Run(async () =>
            {
                MemoryStream body = new MemoryStream();
                Exception error = null;
                try
                {
                    // Headers are not sent with this request, whereas Silverlight's WebClient adds
                    // them; of all the calls, only UploadStringAsync reads anything from Headers,
                    // and then only Content-Type.
                    using (HttpResponseMessage response = await Client().GetAsync(address, HttpCompletionOption.ResponseHeadersRead, token))
                    using (Stream stream = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync(token))
                    {
                        long total = response.Content.Headers.ContentLength ?? -1;
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            body.Write(buffer, 0, read);
                            long received = body.Length;
                            _host.Post(() => DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(received, total)));
                        }
                    }
                    body.Position = 0;
                }
                catch (Exception ex)
                {
                    error = Failure(ex, token);
                }
                _host.EndOperation(() =>
                {
                    IsBusy = false;
                    OpenReadCompleted?.Invoke(this, new OpenReadCompletedEventArgs(error == null ? body : null, error, token.IsCancellationRequested));
                });
            });
        }

        /// <summary>Sends the string as the body of a request of that method, typed by Headers' Content-Type.</summary>
        public void UploadStringAsync(Uri address, string method, string data)
        {
            CancellationToken token = Begin();
            string type = Headers[HttpRequestHeader.ContentType] ?? "text/plain";
            Task.Run(async () =>
            {
                string result = null;
                Exception error = null;
                try
                {
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), address) { Content = new StringContent(data, Text.Encoding.UTF8, type) };
                    using (HttpResponseMessage response = await Client().SendAsync(request, token))
                    {
                        result = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync(token);
                    }
                }
                catch (Exception ex)
                {
                    error = Failure(ex, token);
                }
                _host.EndOperation(() =>
                {
                    IsBusy = false;
                    UploadStringCompleted?.Invoke(this, new UploadStringCompletedEventArgs(result, error, token.IsCancellationRequested));
                });
            });
        }

        /// <summary>POSTs what the app writes to the stream once it closes it, then raises WriteStreamClosed.</summary>
        public void OpenWriteAsync(Uri address)
        {
            CancellationToken token = Begin();
            RequestStream stream = new RequestStream();
            stream.Closed = body => Task.Run(async () =>
            {
                Exception error = null;
                try
                {
                    using (HttpResponseMessage response = await Client().PostAsync(address, new ByteArrayContent(body), token))
                    {
                        response.EnsureSuccessStatusCode();
                    }
                }
                catch (Exception ex)
                {
                    error = Failure(ex, token);
                }
                _host.EndOperation(() =>
                {
                    IsBusy = false;
                    WriteStreamClosed?.Invoke(this, new WriteStreamClosedEventArgs(error));
                });
            });
            _host.Post(() => OpenWriteCompleted?.Invoke(this, new OpenWriteCompletedEventArgs(stream)));
        }

        public void CancelAsync()
        {
            _cancel?.Cancel();
        }

        sealed class RequestStream : MemoryStream
        {
            internal Action<byte[]> Closed;

            protected override void Dispose(bool disposing)
            {
                Action<byte[]> closed = Closed;
                Closed = null;
                closed?.Invoke(ToArray());
                base.Dispose(disposing);
            }
        }
    }
}
