/*
 * Pairs a page path with a PageInterface instance; the constructor sets both, and either can be
 * replaced through its public setter.
 */
using EasyHttpServer.Utils;
 
namespace EasyHttpServer.Server
{
    public class HttpServerPage
    {
        public  HttpServerPage(string pagePath, PageInterface pageClass)
        {
            this.pagePath = pagePath;
            this.pageClass = pageClass;
        }
        public string pagePath { get; set; }
        public PageInterface pageClass { get; set; }        
    }
}
