/*
 * Wraps one HttpWebRequest created from a URL and forwards header properties and calls to it. The
 * request-stream and response steps are offered both as Begin/End pairs and as WinRT
 * IAsyncOperation objects. The usual order is to set Method, ContentType and Accept, then get and
 * write the request stream if there is a body, then get the response.
 */
using System;
using Windows.Foundation;
using System.IO;
using System.Net;

namespace RennoNo
{
    internal class HTTPRequest
    {
        public HttpWebRequest Request { get; private set; }

        public String ContentType { get { return Request.ContentType; } set { Request.ContentType = value; } }
        public String Method { get { return Request.Method; } set { Request.Method = value; } }
        public String Accept { get { return Request.Accept; } set { Request.Accept = value; } }

        public System.Uri RequestUri { get { return Request.RequestUri; } }

        public HTTPRequest(String url)
        {
            // The as cast leaves Request null when the URL yields a WebRequest that is not an
            // HttpWebRequest, and every member here then throws on use.
            Request = WebRequest.Create(url) as HttpWebRequest;
        }

        public IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            return Request.BeginGetRequestStream(callback, state);
        }

        public System.IO.Stream EndGetRequestStream(IAsyncResult asyncResult)
        {
            return Request.EndGetRequestStream(asyncResult);
        }

        public IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            return Request.BeginGetResponse(callback, state);
        }

        public HttpWebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            // Because of the as cast, a response that is not an HttpWebResponse comes back as null
            // instead of throwing.
            return Request.EndGetResponse(asyncResult) as HttpWebResponse;
        }

        public IAsyncOperation<Stream> GetRequestStreamAsync()
        {
            return Request.GetRequestStreamAsync().AsAsyncOperation<Stream>();
        }

        public IAsyncOperation<WebResponse> GetResponseAsync()
        {
            return Request.GetResponseAsync().AsAsyncOperation<WebResponse>();
        }
    }
}
