// Stand-in for the embedded browser CefSharp (CefSharp, CefSharp.Handler, CefSharp.Wpf), which is
// not served here. Only what AuthorizationContainer and RequestInterceptor use: ChromiumWebBrowser
// loads its Address over HTTP, follows the redirects itself and reports each one to
// RequestHandler.GetResourceRequestHandler(...).OnResourceRedirect, which may change the new
// address. It shows the address it has reached and renders no page.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    /// <summary>
    /// The browser and frame arguments, and requestInitiator, are passed as null in this stub,
    /// unlike CefSharp, which hands the handlers live IBrowser and IFrame objects.
    /// </summary>
    public interface IWebBrowser
    {
        string Address { get; set; }
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; }
    }

    public interface IAuthCallback
    {
    }

    public interface IResourceRequestHandler
    {
        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);
    }

    public interface IRequestHandler
    {
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) => null;

        protected virtual bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback) => false;

        IResourceRequestHandler IRequestHandler.GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) =>
            GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);

        bool IRequestHandler.GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback) =>
            GetAuthCredentials(chromiumWebBrowser, browser, originUrl, isProxy, host, port, realm, scheme, callback);
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        void IResourceRequestHandler.OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl) =>
            OnResourceRedirect(chromiumWebBrowser, browser, frame, request, response, ref newUrl);
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        private string _address;

        public IRequestHandler RequestHandler { get; set; }

        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                // Shows the address itself as the control's content and renders no page, unlike
                // CefSharp, whose browser draws the loaded page with Chromium.
                Content = value;
                Task.Run(() => Navigate(value));
            }
        }

        /// <summary>
        /// Follows the redirects from the address, each one first shown to the request handler.
        /// </summary>
        public async Task Navigate(string url)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                for (var hop = 0; hop < 20 && url != null; hop++)
                {
                    HttpResponseMessage response;
                    try
                    {
                        response = await client.GetAsync(url);
                    }
                    catch (HttpRequestException)
                    {
                        // A failed request ends the navigation without any report in this stub,
                        // where CefSharp raises LoadError for a failed load.
                        return;
                    }

                    var location = response.Headers.Location;
                    if ((int)response.StatusCode < 300 || (int)response.StatusCode >= 400 || location == null)
                    {
                        await Dispatcher.InvokeAsync(() => Content = url);
                        return;
                    }

                    var newUrl = new Uri(new Uri(url), location).AbsoluteUri;
                    var request = new Request(url, "GET");
                    var disableDefaultHandling = false;
                    var handler = RequestHandler?.GetResourceRequestHandler(this, null, null, request, true, false, null, ref disableDefaultHandling);
                    handler?.OnResourceRedirect(this, null, null, request, new Response((int)response.StatusCode), ref newUrl);
                    url = newUrl;
                }
            }
        }

        private class Request : IRequest
        {
            public Request(string url, string method)
            {
                Url = url;
                Method = method;
            }

            public string Url { get; }
            public string Method { get; }
        }

        private class Response : IResponse
        {
            public Response(int statusCode) => StatusCode = statusCode;
            public int StatusCode { get; }
        }
    }
}
