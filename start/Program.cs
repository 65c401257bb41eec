// The plug-in host's part for DragDropDemo: it loads DragDropDemo.App into the Silverlight stand-in,
// in the browser's language, and runs it until stopped (Ctrl+C, or after the seconds given).
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Hosting;

PluginHost host = new PluginHost { Echo = true, BrowserLanguage = CultureInfo.CurrentCulture.Name };
host.Start(() => new DragDropDemo.App());
Console.WriteLine("DragDropDemo is running; Ctrl+C stops it.");
CancellationTokenSource stop = args.Length > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(double.Parse(args[0], CultureInfo.InvariantCulture))) : new CancellationTokenSource();
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Cancel(); };
host.Run(stop.Token);
