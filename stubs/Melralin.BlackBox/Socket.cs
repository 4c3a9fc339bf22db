// Stand-in for the maker's Melralin.BlackBox.Socket library, which can't be had: a blocking
// HTTP GET through the framework's client, with only the members that lordaTor calls.
using System;
using System.IO;
using System.Net;

namespace Melralin.BlackBox.Socket
{
    public interface IHttpResult
    {
        string GetStringData();
        MemoryStream GetStreamData();
        string GetHeader(string name);
    }

    public interface IHttpWrapper
    {
        IHttpResult Connect(string url, IWebProxy proxy, int timeout);
        void Abort();
    }

    public class HttpNeedProxyException : Exception
    {
        public HttpNeedProxyException(string message, Exception inner) : base(message, inner) { }
    }

    public class HttpConnectionTimeout : Exception
    {
        public HttpConnectionTimeout(string message, Exception inner) : base(message, inner) { }
    }

    public class DotNetHttpWrapper : IHttpWrapper
    {
        private volatile HttpWebRequest current;

        private class Result : IHttpResult
        {
            public byte[] Body;
            public WebHeaderCollection Headers;

            public string GetStringData()
            {
                return System.Text.Encoding.Default.GetString(Body);
            }

            public MemoryStream GetStreamData()
            {
                return new MemoryStream(Body);
            }

            public string GetHeader(string name)
            {
                return Headers[name];
            }
        }

        public IHttpResult Connect(string url, IWebProxy proxy, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = proxy;
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            current = request;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream body = response.GetResponseStream())
                {
                    MemoryStream copy = new MemoryStream();
                    body.CopyTo(copy);
                    return new Result { Body = copy.ToArray(), Headers = response.Headers };
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new HttpNeedProxyException(url, e);
                }
                // a recorder that refuses the connection can't be reached, as one that never answers
                if (e.Status == WebExceptionStatus.Timeout || e.Status == WebExceptionStatus.ConnectFailure)
                {
                    throw new HttpConnectionTimeout(url, e);
                }
                throw;
            }
            finally
            {
                current = null;
            }
        }

        public void Abort()
        {
            HttpWebRequest request = current;
            if (request != null)
            {
                request.Abort();
            }
        }
    }
}
