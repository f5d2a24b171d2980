using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelrazoClient.Tests
{
    /// <summary>
    /// The stand-in online services on the address of the tests' App.config, and App started as
    /// Main starts it, then signed in as the sign-in dialog's browser does it.
    /// </summary>
    internal static class Client
    {
        // Mono's System.Web puts a configuration system of its own in place the first time
        // HttpUtility encodes, and App.config's settings are no longer read; each start puts the
        // one from before back.
        private static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly object ClientConfigSystem = ConfigSystem?.GetValue(null);
        private static MigrationServer.Server _server;

        public static MigrationServer.Server Server
        {
            get
            {
                if (_server == null)
                {
                    _server = new MigrationServer.Server(58121);
                    _server.Start();
                }

                return _server;
            }
        }

        public static void Start(params string[] args)
        {
            ConfigSystem?.SetValue(null, ClientConfigSystem);
            App.Start(args);
        }

        public static void StartAndSignIn(params string[] args)
        {
            Server.Migrations.Clear();
            Start(args);
            App.DeleteToken();
            App.CurrentSession.ClientUser = null;

            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var redirect = browser.GetAsync(App.VismaConnectHandler.GetAuthorizationLink()).Result.Headers.Location;
                Assert.StartsWith(App.OptionsManager.RedirectUri, redirect.AbsoluteUri);
                App.VismaConnectHandler.GetAccessTokenAndSetUser(HttpUtility.ParseQueryString(redirect.Query)["code"]);
            }

            Assert.True(App.UpdateClientUser(true));
        }

        /// <summary>
        /// The files that the server keeps for a migration, by name, unzipped.
        /// </summary>
        public static Dictionary<string, byte[]> UploadedFiles(MigrationServer.StoredMigration migration)
        {
            var files = new Dictionary<string, byte[]>();
            foreach (var file in migration.Files)
            {
                var nameAndId = file.Split('|');
                using (var zip = new GZipStream(new MemoryStream(Server.StoredFiles[migration.Id + "/" + nameAndId[1]]), CompressionMode.Decompress))
                using (var data = new MemoryStream())
                {
                    zip.CopyTo(data);
                    files[nameAndId[0]] = data.ToArray();
                }
            }

            return files;
        }

        public static string Text(byte[] data) => Encoding.UTF8.GetString(data);
    }

    internal class SynchronousProgress : IProgress<RalviZa.ProgressCallback>
    {
        private readonly Action<RalviZa.ProgressCallback> _report;
        public SynchronousProgress(Action<RalviZa.ProgressCallback> report) => _report = report;
        public void Report(RalviZa.ProgressCallback value) => _report(value);
    }
}
