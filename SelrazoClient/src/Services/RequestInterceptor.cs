/*
 * Gives every CefSharp resource request a handler that watches redirects. A redirect to the
 * configured redirect URI passes its "code" query value on for a token exchange. The redirect that
 * follows a logout URL sends the main window back to the authorization page. Server authentication
 * prompts are refused with a message.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.Handler;
using System.Web;

namespace SelrazoClient.Services
{
    /// <summary>
    /// SelrazoClient Settings API customization
    /// </summary>
    public class SelrazoClientSettingsApi
    {
        public string HelpUrl { get; set; }
        public StartPage StartPage { get; set; } = new StartPage();
    }

    public class StartPage
    {
        public string Title { get; set; }
        public List<string> StartPageText { get; set; }
    }

    /// <summary>
    /// Intercepts requests in CefSharp browser to find the Visma Connect redirect url 
    /// </summary>
    public class RequestInterceptor : RequestHandler
    {
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // A new handler is made per request, so the logout state is kept in a static field
            // shared by all of them.
            return new RedirectInterception();
        }

        protected override bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            System.Windows.MessageBox.Show("Domain login is not allowed here");
            // Returning false cancels the authentication request, so no credentials are sent.
            return false;
        }
    }

    public class RedirectInterception : ResourceRequestHandler
    {
        private static bool isLogout = false;

        protected override void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
            // This is a substring match. If the URL has no "code" parameter, Get returns null and
            // that null is passed on.
            if (newUrl.Contains(App.OptionsManager.RedirectUri))
            {
                Uri uri = new Uri(newUrl);
                var parsedQuery = HttpUtility.ParseQueryString(uri.Query);
                string authCode = parsedQuery.Get("code");

                App.VismaConnectHandler.GetAccessTokenAndSetUser(authCode);
            }

            // The flag is checked before it is recomputed, so this fires on the redirect after the
            // logout one.
            if (isLogout)
            {
                isLogout = false;
                MainWindow.MainWindowInstance.GoToAuthorizationPage();
            }

            // The flag is recomputed on every redirect, so any other redirect in between clears
            // it.
            isLogout = newUrl.Contains("visma.com/logout?logoutId=");
        }
    }
}
