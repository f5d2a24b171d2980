/*
 * Signs a user in through an OAuth authorization-code flow with PKCE and keeps the resulting token
 * in App state. GetAuthorizationLink builds the authorize URL the user opens. The code that comes
 * back goes to GetAccessTokenAndSetUser, which exchanges it at the token endpoint and then loads
 * the user from the userinfo endpoint with that token as bearer. The code exchange and
 * RefreshToken both go through RequestAndSaveToken, which stamps the expiry and saves the token.
 * Requests block on the request handler's tasks.
 */
using SelrazoClient.Models;
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text;
using System.Web;

namespace SelrazoClient.Services
{
    public class GalbemexConnectHandler
    {
        private readonly IApiRequestHandler _apiHandler;
        private readonly OptionsManager _options;

        public GalbemexConnectHandler(IApiRequestHandler requestHandler)
        {
            _apiHandler = requestHandler;
            _options = App.OptionsManager;
        }

        /// <summary>
        /// Any failure deletes the stored token and returns false, so no token that failed to
        /// refresh stays saved.
        /// </summary>
        public bool UpdateRefreshToken()
        {
            try
            {
                RefreshToken();
                return true;
            }
            catch (Exception e)
            {
                App.Trace.Write(e);
                App.DeleteToken();
                return false;
            }
        }

        /// <summary>
        /// Raised once a sign-in code has become a token and a user.
        /// </summary>
        public event Action SignedIn;

        /// <summary>
        /// Order matters: GetUser reads App.VonToken, which GetAccessToken has just saved. An
        /// exception from either step propagates, and SignedIn is then not raised.
        /// </summary>
        public void GetAccessTokenAndSetUser(string code)
        {
            GetAccessToken(code);
            SetGalbemexOnlineUser();
            SignedIn?.Invoke();
        }

        public void GetAccessToken(string code)
        {
            var queryString = HttpUtility.ParseQueryString("");
            queryString.Add("code", code);
            queryString.Add("grant_type", "authorization_code");
            queryString.Add("client_id", _options.ClientId);
            queryString.Add("redirect_uri", _options.RedirectUri);
            // The PKCE verifier has to be the one whose S256 challenge was sent in
            // GetAuthorizationLink. Otherwise the token endpoint rejects the code.
            queryString.Add("code_verifier", _options.code_verifier);
            RequestAndSaveToken(queryString);
        }

        private void RefreshToken()
        {
            var queryString = HttpUtility.ParseQueryString("");
            queryString.Add("refresh_token", App.VonToken.refresh_token);
            queryString.Add("grant_type", "refresh_token");
            queryString.Add("client_id", _options.ClientId);
            RequestAndSaveToken(queryString);
        }

        private void RequestAndSaveToken(NameValueCollection queryString)
        {

            var content = new StringContent(queryString.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            // .Result blocks until the response arrives and wraps failures in an
            // AggregateException.
            var vonToken = _apiHandler.GetObject<VonToken>("/connect/token", HttpMethod.Post, content).Result;
            // The expiry is stamped before the token becomes App.VonToken and is saved, so the
            // stored copy carries it.
            vonToken.SetExpireTime();
            App.VonToken = vonToken;
            App.SaveVonToken();
        }

        public void SetGalbemexOnlineUser()
        {
            var vonIdUser = GetUser();
            App.CurrentSession.VonIdUser = vonIdUser;
            App.ClientData.UserEmail = vonIdUser.Email;
        }

        private VonIdUser GetUser()
        {
            // The current access token is set as bearer just before the call, so a token refreshed
            // moments earlier is the one used.
            _apiHandler.SetBearerToken(App.VonToken.access_token);
            return _apiHandler.GetObject<VonIdUser>("/connect/userinfo", HttpMethod.Get).Result;
        }

        public string GetAuthorizationLink()
        {
            var queryString = HttpUtility.ParseQueryString("");
            var nonce = Guid.NewGuid().ToString();

            queryString.Add("client_id", _options.ClientId);
            queryString.Add("redirect_uri", _options.RedirectUri);
            queryString.Add("response_type", "code");
            queryString.Add("scope", _options.Scope);
            queryString.Add("response_mode", "query");
            queryString.Add("nonce", nonce);
            // This challenge must match the code_verifier later sent in GetAccessToken. A fresh
            // nonce is made for every link.
            queryString.Add("code_challenge", _options.code_challenge);
            queryString.Add("code_challenge_method", "S256");
            queryString.Add("prompt", "select_account");
            // login_hint is added only when a user name is known.
            if (!string.IsNullOrEmpty(App.VonUserName))
            {
                queryString.Add("login_hint", App.VonUserName);
            }

            return $"{_options.VismaConnectBaseUri}/connect/authorize?{queryString}";
        }

        public string GetLogoutUrl()
        {
            var queryString = HttpUtility.ParseQueryString("");

            // The id token from the current App.VonToken tells the end-session endpoint which
            // sign-in to close.
            queryString.Add("id_token_hint", App.VonToken.id_token);

            return $"{_options.VismaConnectBaseUri}/connect/endsession?{queryString}";
        }

    }
}
