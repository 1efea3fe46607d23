using EasyHttpServer.Server;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EasyHttpServer.Utils
{
    /// <summary>
    /// Base class of a page built in code. HttpServer.loadPage sets httpServer, resp and path
    /// (the request url with its query string), calls init, then renders the page template
    /// between the rendered header and footer.
    /// </summary>
    public abstract class PageInterface
    {
        public HttpServer httpServer;
        public Stream resp;
        public string path;

        public virtual bool isLoginPage()
        {
            return false;
        }

        public virtual bool isLogoutPage()
        {
            return false;
        }

        /// <summary>
        /// Returns false when the page has already written the whole response.
        /// </summary>
        public virtual Task<bool> init(Dictionary<string, string> parameters, List<PostParameter> values)
        {
            return Task.FromResult(true);
        }

        public virtual Task<string> render(string filepath, string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            return Task.FromResult(html);
        }

        public virtual Task<string> renderHeader(string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            return Task.FromResult(html);
        }

        public virtual Task<string> renderFooter(string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            return Task.FromResult(html);
        }
    }
}
