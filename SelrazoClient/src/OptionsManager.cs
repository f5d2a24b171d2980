/*
 * Gathers the client's settings at construction: flags from the application config file, a test
 * override from an environment variable, and a fresh PKCE code verifier with its SHA-256
 * challenge. The production flag chosen there picks the host name. The address properties are
 * rebuilt from that host name on every read unless an app setting overrides them. FeatureFlags and
 * ApiSettings start unset and must be assigned by a caller before GetSetting is used.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace SelrazoClient
{
    public class OptionsManager
    {
        private readonly bool _isLocalApi;
        private readonly bool _isDev;

        public readonly string code_verifier;
        public readonly string code_challenge;

        public readonly bool ShowMergeAdvisorCommand;
        public readonly bool IsDetailedLogging;
        private const string domainName = "ralverel.se";
        private const string productName = "flytthjalp";
        private readonly string hostName;
        public readonly bool IsProduction;
        public bool SaveFilesLocally { get; set; }
        public readonly string ClientId = $"YOUR_CLIENT_ID";
        public readonly string Scope = "openid email profile migrationtool_api:openid offline_access";

        public bool IsDev => _isDev;
        public string VismaConnectBaseUri => ConfigurationManager.AppSettings["IdentityBaseUri"] ?? (IsProduction ? "https://identity.vismaonline.com" : "https://identity.stage.vismaonline.com");
        public string RedirectUri => $@"https://{hostName}/login";
        public string MigrationWebPage => $@"https://{hostName}/status";
        public string MigrationApiBaseUri => ConfigurationManager.AppSettings["MigrationApiBaseUri"] ?? (!_isLocalApi ? $"https://api.{hostName}/api/migrationclient/" : "https://localhost:5001/api/migrationclient/");
        public string UpdateBaseUri => ConfigurationManager.AppSettings["UpdateBaseUri"] ?? $"https://{hostName}/update/";
        public List<string> FeatureFlags { get; set; }
        public Dictionary<string, string> ApiSettings { get; set; }

        public OptionsManager()
        {
            string testEnv = Environment.GetEnvironmentVariable("SelrazoClient_test");
            // 32 random bytes give 44 base64 characters with one '=' of padding, so the stripped
            // verifier is 43 characters of the base64url alphabet.
            code_verifier = randomDataBase64url(32);
            // The challenge is the base64url form of the SHA-256 hash of the verifier's ASCII
            // text; a 32-byte hash also encodes to 43 characters.
            code_challenge = base64urlencodeNoPadding(sha256(code_verifier));
            // Only the exact, case-sensitive value "true" selects test mode; a missing setting
            // means production.
            IsProduction = ConfigurationManager.AppSettings["Test"] != "true";
            IsDetailedLogging = ConfigurationManager.AppSettings["ExtendedLogging"] == "true";
            ShowMergeAdvisorCommand = ConfigurationManager.AppSettings["ShowMergeAdvisorCommand"] == "true";
            SaveFilesLocally = ConfigurationManager.AppSettings["SaveFilesLocally"] == "true";
            _isLocalApi = false;
            _isDev = false;

            // The environment variable can only switch production off, never on, and is compared
            // ignoring case.
            if (testEnv is not null && testEnv.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                IsProduction = false;
            }

            if (_isDev)
            {
                ShowMergeAdvisorCommand = true;
                IsProduction = false;
            }
            // Outside production, detailed logging and local file saving are forced on whatever
            // the config says.
            if (!IsProduction)
            {
                IsDetailedLogging = true;
                SaveFilesLocally = true;
            }
            // Production gives "flytthjalp.ralverel.se"; test gives
            // "stage.flytthjalp.ralverel.se", which the host-based addresses share.
            var subDomain = IsProduction ? "" : "stage.";
            hostName = $"{subDomain}{productName}.{domainName}";
        }

        /// <summary>
        /// Returns null for an unknown key; a null ApiSettings or a null key throws instead.
        /// </summary>
        public string GetSetting(string key)
        {
            if (!ApiSettings.TryGetValue(key, out var value))
            {
                return null;
            }
            return value;
        }

        public bool IsFeatureFlagEnabled(string flag)
        {
            // Unset flags count as disabled; matching is exact and case-sensitive.
            return FeatureFlags is not null && FeatureFlags.Contains(flag);
        }

        string randomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return base64urlencodeNoPadding(bytes);
        }

        public string GetEaccountingLink(Guid customerId)
        {
            // The leading slash in "/signin/redirect" replaces any path on the configured base
            // address, so only its scheme and host are kept.
            var baseUri = new Uri(VismaConnectBaseUri);
            var fullUri = new Uri(baseUri, "/signin/redirect");
            // ParseQueryString on an empty string yields an empty collection whose ToString
            // URL-encodes the pairs, as in "sitename=tegner&customerId=...&applicationId=...".
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["sitename"] = "tegner";
            query["customerId"] = customerId.ToString();
            query["applicationId"] = "YOUR_APPLICATION_ID";
            return new Uri(fullUri + "?" + query).AbsoluteUri;
        }

        string base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }

        static byte[] sha256(string inputString)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(inputString);
            SHA256Managed sha256 = new SHA256Managed();
            return sha256.ComputeHash(bytes);
        }
    }
}
