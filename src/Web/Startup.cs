using Common;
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
            app.UseFileServer(Helper.wwwPath);
        }
    }
}
