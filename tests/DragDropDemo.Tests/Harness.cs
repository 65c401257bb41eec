// Starts the app in the plug-in host stand-in as the start does, and reaches the page's own state.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using System.Windows.Hosting;
using GalleryStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DragDropDemo.Tests
{
    sealed class Harness
    {
        public readonly PluginHost Host;
        public readonly MainPage Page;

        /// <summary>The web sites' stand-in, one for the run, in a gallery folder of its own; the app reaches it as its proxy.</summary>
        public static readonly string Galleries = Path.Combine(Path.GetTempPath(), "ddd-galleries-" + Guid.NewGuid().ToString("N"));
        static readonly Lazy<WebApplication> Server = new Lazy<WebApplication>(() =>
        {
            WebApplication server = GalleryServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Galleries", Galleries });
            server.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.Urls.First());
            return server;
        });

        public Harness(string language = "en-US", string camera = null)
        {
            Server.Value.ToString();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists("Data.txt")) store.DeleteFile("Data.txt");
            }
            GalleryServer.Requests.Clear();
            Host = new PluginHost { BrowserLanguage = language, CameraPicture = camera };
            Host.Start(() => new App());
            Page = (MainPage)Host.Application.RootVisual;
        }

        /// <summary>A test begins behind the licence check: it lets itself in on the page, as nothing else may.</summary>
        public Harness Licensed()
        {
            Set(Page, "_bIsUse", true);
            return this;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public T Window<T>() where T : class
        {
            return Host.OpenWindows.OfType<T>().SingleOrDefault();
        }

        /// <summary>Runs what a user does while the app reaches the web through this proxy.</summary>
        public static void Through(string proxy, Action action)
        {
            string before = Environment.GetEnvironmentVariable("http_proxy");
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", before);
            }
        }

        /// <summary>Runs what a user does while the web sites cannot be reached: nothing listens at the proxy.</summary>
        public static void Offline(Action action)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Through("http://127.0.0.1:" + port, action);
        }

        /// <summary>A picture file of one colour, as a user would drop or open it.</summary>
        public static string Picture(int width, int height, SKColor color, string extension = ".png")
        {
            string path = Path.Combine(Path.GetTempPath(), "ddd-" + Guid.NewGuid().ToString("N") + extension);
            using (SKBitmap bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(color);
                using (FileStream file = File.Create(path))
                {
                    bitmap.Encode(file, extension == ".jpg" ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100);
                }
            }
            return path;
        }

        /// <summary>No error reached the unhandled-error report.</summary>
        public void NoErrors()
        {
            Assert.DoesNotContain(Host.Output, l => l.StartsWith("Eval: throw", StringComparison.Ordinal));
        }
    }
}
