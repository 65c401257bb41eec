// Stand-in of the web sites www.collage-host.example and www.galleries.example (one social-galleries
// service behind both names), which cannot be had here: the licence check (it always refuses), the
// sign-in against a plain user list in appsettings.json, the gallery uploads, and the background
// lists made from the contents of www/testing.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace GalleryStandIn
{
    public static class GalleryServer
    {
        /// <summary>Each request as "METHOD path", in the order they came.</summary>
        public static readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public static WebApplication Create(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            IConfiguration settings = app.Configuration;
            string site = Path.Combine(AppContext.BaseDirectory, "www", "testing");
            string galleries = Path.GetFullPath(settings["Galleries"], AppContext.BaseDirectory);
            Func<string, string[]> names = folder => Directory.GetFiles(Path.Combine(site, folder)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();

            app.Use(async (context, next) =>
            {
                Requests.Enqueue(context.Request.Method + " " + context.Request.Path);
                await next();
            });
            app.MapGet("/myoindex.php", () => "This copy is not registered.");
            app.MapPost("/social-galleries/index.php/login2/", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string password = settings["Users:" + form["username"]];
                return password != null && password == form["password"] ? "success" : "failed";
            });
            app.MapPost("/social-galleries/index.php/uploader/{user}/", async (string user, HttpRequest request) =>
            {
                string folder = Path.Combine(galleries, Path.GetFileName(user));
                Directory.CreateDirectory(folder);
                using (FileStream file = File.Create(Path.Combine(folder, Path.GetFileName(request.Query["filename"].ToString()))))
                {
                    await request.Body.CopyToAsync(file);
                }
                return "ok";
            });
            app.MapGet("/social-galleries/index.php/{user}", (string user) =>
            {
                string folder = Path.Combine(galleries, Path.GetFileName(user));
                string[] uploads = Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
                return Results.Content("<html><body><h1>" + WebUtility.HtmlEncode(user) + "</h1><ul>"
                    + string.Concat(uploads.Select(u => "<li>" + WebUtility.HtmlEncode(u) + "</li>")) + "</ul></body></html>", "text/html");
            });
            app.MapGet("/testing/Thumbnail/Thumbnail.txt", () =>
                "File Folder:" + settings["StripFolder"] + "\r\n" + string.Concat(names(settings["StripFolder"]).Select(n => "File Name:" + n + "\r\n")));
            app.MapGet("/testing/Thumbnail/Page.txt", () => string.Concat(names(settings["PageFolder"]).Select(n => n + "\r\n")));
            app.MapGet("/testing/{folder}/{name}", (string folder, string name) =>
            {
                string path = Path.Combine(site, Path.GetFileName(folder), Path.GetFileName(name));
                return File.Exists(path) ? Results.File(path, name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg") : Results.NotFound();
            });
            return app;
        }
    }
}
