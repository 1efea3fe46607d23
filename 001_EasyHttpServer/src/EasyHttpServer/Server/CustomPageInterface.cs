using EasyHttpServer;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EasyHttpServer.Server
{
    /// <summary>
    /// Interface for hook to intercept requests
    /// </summary>
    public abstract class CustomPageInterface
    {
        /// <summary>
        /// A link to the http server
        /// </summary>
        public HttpServer server;

        /// <summary>
        /// Hook to intercept and replace requests
        /// </summary>
        /// <param name="resp">Response Stream</param>
        /// <param name="path">Url</param>
        /// <param name="parameters">GET values</param>
        /// <param name="values">POST values</param>
        /// <returns>change the response</returns>
        public abstract Task<bool> rewrite(Stream resp, string path, Dictionary<string, string> parameters, List<PostParameter> values);
    }
}
