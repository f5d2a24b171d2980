/*
 * Hosts a CefSharp browser that, once the control loads, opens the authorization link from
 * App.VismaConnectHandler and uses a RequestInterceptor as its request handler.
 */
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using SelrazoClient.Services;

namespace SelrazoClient
{
    /// <summary>
    /// Interaction logic for AuthorizationContainer.xaml
    /// </summary>
    public partial class AuthorizationContainer : UserControl
    {
        public AuthorizationContainer()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// WPF can raise Loaded more than once, so re-adding the control resets the address and
        /// installs a fresh interceptor.
        /// </summary>
        private void AuthorizationContainer_OnLoaded(object sender, RoutedEventArgs e)
        {
            InitBrowser();
        }

        private void InitBrowser()
        {
            Browser.Address = App.VismaConnectHandler.GetAuthorizationLink();
            Browser.RequestHandler = new RequestInterceptor();
        }
    }
}
