// Stand-in for the OWIN self-host (Owin's IAppBuilder, Microsoft.Owin.Hosting's WebApp, and the static-file
// serving of Microsoft.Owin.StaticFiles and Microsoft.Owin.FileSystems that a Startup sets up), which no registry
// here serves; HTTP is answered by System.Net.HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>Adds a middleware; this stand-in takes the FileServerOptions that UseFileServer hands it.</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class FileServerExtensions
    {
        /// <summary>Answers GET and HEAD with the files of options.FileSystem; "/" and folders answer their index.html.</summary>
        public static IAppBuilder UseFileServer(this IAppBuilder builder, FileServerOptions options)
        {
            return builder.Use(options);
        }
    }
}

namespace Microsoft.Owin.FileSystems
{
    public interface IFileSystem
    {
    }

    /// <summary>The files under a folder of this machine.</summary>
    public class PhysicalFileSystem : IFileSystem
    {
        public PhysicalFileSystem(string root)
        {
            Root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        public string Root { get; }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    public class FileServerOptions
    {
        public IFileSystem FileSystem { get; set; }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Creates TStartup, calls its Configuration(IAppBuilder), and answers HTTP on url until the result is disposed.
        /// Throws when the url can't be listened on.
        /// </summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new AppBuilder();
            MethodInfo configuration = typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                ?? throw new MissingMethodException(typeof(TStartup).FullName, "Configuration");
            configuration.Invoke(Activator.CreateInstance<TStartup>(), new object[] { app });

            var listener = new HttpListener();
            listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            listener.Start();
            _ = ListenAsync(listener, app);
            return listener;
        }

        private static async Task ListenAsync(HttpListener listener, AppBuilder app)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => app.Answer(context));
            }
        }

        private class AppBuilder : IAppBuilder
        {
            private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" },
                { ".css", "text/css; charset=utf-8" }, { ".js", "application/javascript; charset=utf-8" },
                { ".json", "application/json; charset=utf-8" }, { ".txt", "text/plain; charset=utf-8" },
                { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
                { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" }, { ".mp4", "video/mp4" }, { ".mp3", "audio/mpeg" },
                { ".wav", "audio/wav" }, { ".pdf", "application/pdf" }
            };

            private readonly List<string> roots = new List<string>();

            public IAppBuilder Use(object middleware, params object[] args)
            {
                // Only the files of a PhysicalFileSystem are served.
                roots.Add(((PhysicalFileSystem)((FileServerOptions)middleware).FileSystem).Root);
                return this;
            }

            internal void Answer(HttpListenerContext context)
            {
                var response = context.Response;
                try
                {
                    string file = context.Request.HttpMethod == "GET" || context.Request.HttpMethod == "HEAD" ? FindFile(context.Request.Url) : null;
                    if (file == null)
                    {
                        response.StatusCode = 404;
                        return;
                    }
                    // Unknown extensions go out as application/octet-stream here, whereas Katana's
                    // static files leave them unserved (404) unless ServeUnknownFileTypes is set.
                    response.ContentType = ContentTypes.TryGetValue(Path.GetExtension(file), out var type) ? type : "application/octet-stream";
                    using (var stream = File.OpenRead(file))
                    {
                        response.ContentLength64 = stream.Length;
                        if (context.Request.HttpMethod == "GET")
                        {
                            stream.CopyTo(response.OutputStream);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is HttpListenerException || e is UnauthorizedAccessException)
                {
                    // the peer went away or the file could not be read
                }
                finally
                {
                    try
                    {
                        response.Close();
                    }
                    catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                    }
                }
            }

            private string FindFile(Uri url)
            {
                string relative = Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
                foreach (var root in roots)
                {
                    string path = Path.GetFullPath(Path.Combine(root, relative));
                    if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Only index.html is tried for a folder, and a folder asked for without a
                    // trailing slash is answered directly, unlike Katana, which has a list of
                    // default files and first redirects to the slash form.
                    if (Directory.Exists(path))
                    {
                        path = Path.Combine(path, "index.html");
                    }
                    if (File.Exists(path))
                    {
                        return path;
                    }
                }
                return null;
            }
        }
    }
}
