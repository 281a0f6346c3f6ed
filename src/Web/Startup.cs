using Common;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;

namespace ZalvaTec.Web
{
    /// <summary>
    /// Web host started by WebApp.Start&lt;Startup&gt;: serves the web pads' page and the media files the
    /// hall's PCs fetch, all under Helper.wwwPath.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.UseFileServer(new FileServerOptions { FileSystem = new PhysicalFileSystem(Helper.wwwPath) });
        }
    }
}
