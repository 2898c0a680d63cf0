// Stand-in of the Android platform (Android.Net, Java.Net) for running the app here: URL
// connections are made with .NET's HttpClient, so the HTTP_PROXY/HTTPS_PROXY setting applies.
using System;
using System.IO;
using System.Net.Http;

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// A null string gives a Uri here, where Android throws NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Java.Net
{
    public enum HttpStatus { Ok = 200 }

    public class URL
    {
        readonly string spec;

        public URL(string spec)
        {
            this.spec = spec;
        }

        public URLConnection OpenConnection() => new HttpURLConnection(spec);

        public override string ToString() => spec;
    }

    public abstract class URLConnection : IDisposable
    {
        public abstract Stream InputStream { get; }

        public virtual void Dispose()
        {
        }
    }

    public class HttpURLConnection : URLConnection
    {
        static readonly HttpClient Client = new HttpClient();
        readonly string url;
        HttpResponseMessage response;
        MemoryStream body;

        internal HttpURLConnection(string url)
        {
            this.url = url;
        }

        public HttpStatus ResponseCode => (HttpStatus)(int)Connect().StatusCode;

        public override Stream InputStream
        {
            get
            {
                if ((int)Connect().StatusCode >= 400)
                {
                    throw new IOException("HTTP " + (int)response.StatusCode + " for " + url);
                }
                return body;
            }
        }

        HttpResponseMessage Connect()
        {
            if (response == null)
            {
                if (Android.OS.Looper.MainLooper.IsCurrentThread)
                {
                    throw new Android.OS.NetworkOnMainThreadException();
                }
                // Every connection here sends a GET.
                response = Client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                body.Position = 0;
            }
            return response;
        }

        public void Disconnect()
        {
            response?.Dispose();
        }

        public override void Dispose() => Disconnect();
    }
}
