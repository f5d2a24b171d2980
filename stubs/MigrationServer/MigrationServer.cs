// Stand-in for the online services that the client talks to, on 127.0.0.1: the migration client
// API (replies in the ClientResponse envelope), the sign-in service (a plain stand-in: authorize
// redirects at once with a code, the token endpoint checks the PKCE verifier and the refresh
// token, userinfo answers for the bearer) and the update service (the newest version and its
// file). Its state is kept in memory. Tests start it in-process; as a program:
// MigrationServer.exe [port] (58120 unless given).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;

namespace MigrationServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _codeChallenges = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();

        public Server(int port)
        {
            BaseUri = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUri);
        }

        public string BaseUri { get; }
        public List<StoredMigration> Migrations { get; } = new List<StoredMigration>();
        public Dictionary<string, byte[]> StoredFiles { get; } = new Dictionary<string, byte[]>();
        public string UserEmail { get; set; } = "user@example.test";
        public Guid UserCustomerId { get; set; } = Guid.NewGuid();
        public string LatestVersion { get; set; } = "1.0.0";
        public bool? UploadConsent { get; private set; }
        public int TokenLifetimeSeconds { get; set; } = 3600;
        /// <summary>An API call, such as "customers", that fails with a 500 until this is cleared.</summary>
        public string FailingCall { get; set; }

        public static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 58120))
            {
                server.Start();
                Console.WriteLine("Listening on " + server.BaseUri + " - press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public void Dispose() => _listener.Close();

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                lock (Migrations)
                    Handle(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, new { ErrorMessage = e.Message, ErrorId = Guid.NewGuid().ToString() });
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Trim('/');
            var query = request.QueryString;
            var body = path.StartsWith("files/") ? null : new StreamReader(request.InputStream).ReadToEnd();

            if (path == "connect/authorize")
            {
                var code = Guid.NewGuid().ToString("N");
                // The stored challenge is always checked later as SHA-256 (S256), and
                // code_challenge_method is ignored, unlike RFC 7636, under which a request without
                // that parameter uses the plain method.
                _codeChallenges[code] = query["code_challenge"];
                if (!string.IsNullOrEmpty(query["login_hint"])) UserEmail = query["login_hint"];
                // client_id and redirect_uri are not checked and a state parameter is not sent
                // back, unlike an OAuth 2.0 authorization server, which must return state in the
                // redirect when the request carried one.
                response.Redirect(query["redirect_uri"] + "?code=" + code);
                response.Close();
            }
            else if (path == "connect/token")
                Token(HttpUtility.ParseQueryString(body), response);
            else if (path == "connect/userinfo")
            {
                if (Authorized(request))
                    Reply(response, 200, new { email = UserEmail, customername = "Kunden AB", customerid = UserCustomerId });
                else
                    Reply(response, 401, new { error = "invalid_token" });
            }
            else if (path == "update/latest")
                Reply(response, 200, new { Version = LatestVersion, Link = BaseUri + "update/files/setup-" + LatestVersion + ".exe" });
            else if (path.StartsWith("update/files/"))
                Reply(response, 200, Encoding.UTF8.GetBytes("installer " + LatestVersion));
            else if (path.StartsWith("files/") && request.HttpMethod == "PUT")
            {
                using (var data = new MemoryStream())
                {
                    request.InputStream.CopyTo(data);
                    StoredFiles[path.Substring("files/".Length)] = data.ToArray();
                }
                Reply(response, 200, new byte[0]);
            }
            else if (path.StartsWith("api/migrationclient/"))
            {
                if (Authorized(request))
                    MigrationApi(path.Substring("api/migrationclient/".Length).Split('/'), query, body, response);
                else
                    Reply(response, 401, new { ErrorMessage = "Ej inloggad" });
            }
            else
                Reply(response, 404, new { ErrorMessage = "Okänd adress " + path });
        }

        private void Token(System.Collections.Specialized.NameValueCollection form, HttpListenerResponse response)
        {
            var valid = form["grant_type"] == "authorization_code"
                ? _codeChallenges.TryRemove(form["code"] ?? "", out var challenge) && challenge == Challenge(form["code_verifier"] ?? "")
                : form["grant_type"] == "refresh_token" && _refreshTokens.TryRemove(form["refresh_token"] ?? "", out _);
            if (!valid)
            {
                Reply(response, 400, new { error = "invalid_grant" });
                return;
            }

            var accessToken = Guid.NewGuid().ToString("N");
            var refreshToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = UserEmail;
            _refreshTokens[refreshToken] = UserEmail;
            Reply(response, 200, new { access_token = accessToken, refresh_token = refreshToken, id_token = Guid.NewGuid().ToString("N"), expires_in = TokenLifetimeSeconds });
        }

        private static string Challenge(string verifier)
        {
            using (var sha256 = SHA256.Create())
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(verifier))).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            // An access token here stays valid for as long as the server runs, even after the
            // expires_in it was issued with has passed, unlike a token service that enforces the
            // lifetime it reports.
            return header.StartsWith("Bearer ") && _accessTokens.ContainsKey(header.Substring("Bearer ".Length));
        }

        private void MigrationApi(string[] route, System.Collections.Specialized.NameValueCollection query, string body, HttpListenerResponse response)
        {
            if (route[0] == FailingCall)
                throw new InvalidOperationException("Anropet " + route[0] + " misslyckades");
            switch (route[0])
            {
                case "getuserandsettings":
                    Envelope(response, new
                    {
                        ClientUser = new { Email = UserEmail },
                        FeatureFlags = new[] { "VLS_migration", "Send_attachments_admin" },
                        ApiSettings = new Dictionary<string, string> { ["TargetProgramName"] = "onlinetjänsten" },
                        MigrationApiSettings = new { HelpUrl = BaseUri + "help", StartPage = new { Title = "Flytta företag", StartPageText = new[] { "Välj företagen som ska flyttas." } } }
                    });
                    break;
                case "customers":
                    var request = JsonNode.Parse(body);
                    var answer = request["ClientCustomers"].AsArray().Select(c => Customer(c, request["ClientVersion"]?.GetValue<string>())).ToList();
                    Envelope(response, answer);
                    break;
                case "createmigration":
                    var dto = JsonNode.Parse(body);
                    var customerId = GuidOf(dto["CustomerId"]);
                    var orgNo = dto["OrganizationNumber"]?.GetValue<string>();
                    if (Migrations.Any(m => Matches(m, customerId, orgNo)))
                    {
                        Envelope(response, Guid.Empty, "Det finns redan en överflytt för " + orgNo);
                        break;
                    }
                    var migration = new StoredMigration
                    {
                        Id = Guid.NewGuid(), CustomerId = customerId ?? Guid.NewGuid(), OrganizationNumber = orgNo,
                        Name = dto["CustomerName"]?.GetValue<string>(), SourceType = dto["SourceType"].GetValue<int>(),
                        AoCustomerId = GuidOf(dto["AoCustomerId"]), AllowUploadFiles = true
                    };
                    Migrations.Add(migration);
                    Envelope(response, migration.Id);
                    break;
                case "getsignedurl":
                    Find(query["migrationId"]);
                    Envelope(response, BaseUri + "files/" + query["migrationId"] + "/" + query["fileId"]);
                    break;
                case "fileuploaded":
                    var file = JsonNode.Parse(body);
                    Find(route[1]).Files.Add(file["Filename"].GetValue<string>() + "|" + file["Id"].GetValue<string>());
                    Envelope(response, true);
                    break;
                case "filesuploaddone":
                    var done = Find(route[1]);
                    done.Status = 10;
                    done.FilesUploaded = DateTime.Now;
                    done.ClientVersion = route[2];
                    Envelope(response, done.FilesUploaded);
                    break;
                case "deleteallfiles":
                    var cleared = Find(route[1]);
                    foreach (var key in StoredFiles.Keys.Where(k => k.StartsWith(cleared.Id + "/")).ToList())
                        StoredFiles.Remove(key);
                    cleared.Files.Clear();
                    Envelope(response, true);
                    break;
                case "updateuploadfilesconcent":
                    UploadConsent = bool.Parse(route[1]);
                    Envelope(response, true);
                    break;
                default:
                    Reply(response, 404, new { ErrorMessage = "Okänt anrop " + route[0] });
                    break;
            }
        }

        private object Customer(JsonNode posted, string clientVersion)
        {
            var customerId = GuidOf(posted["CustomerId"]);
            var orgNo = posted["OrganizationNumber"]?.GetValue<string>();
            var migration = Migrations.FirstOrDefault(m => Matches(m, customerId, orgNo));
            if (migration == null)
                return new { SourceType = posted["SourceType"].GetValue<int>(), OrganizationNumber = orgNo, Name = posted["Name"]?.GetValue<string>(), Active = true, CustomerId = customerId, AllowUploadFiles = true };

            return new
            {
                SourceType = migration.SourceType, migration.OrganizationNumber, migration.Name, Active = true, CustomerId = (Guid?)migration.CustomerId,
                MigrationId = (Guid?)migration.Id, MigrationStatus = migration.Status, migration.FilesUploaded, migration.AllowUploadFiles,
                migration.ClientVersion, Errors = migration.Errors.Select(e => new { Message = e, DateTime = DateTime.Now })
            };
        }

        private static bool Matches(StoredMigration migration, Guid? customerId, string orgNo) =>
            customerId.HasValue ? migration.CustomerId == customerId : Digits(migration.OrganizationNumber) == Digits(orgNo);

        private static Guid? GuidOf(JsonNode node) => node == null ? (Guid?)null : node.GetValue<Guid>();

        private static string Digits(string text) => Regex.Replace(text ?? "", "[^0-9]", "");

        private StoredMigration Find(string id) =>
            Migrations.FirstOrDefault(m => m.Id.ToString() == id) ?? throw new KeyNotFoundException("Överflytten " + id + " finns inte");

        private static void Envelope(HttpListenerResponse response, object payload, string error = null) =>
            Reply(response, 200, new { Payload = payload, Error = error });

        private static void Reply(HttpListenerResponse response, int status, object body)
        {
            var bytes = body as byte[] ?? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
            response.StatusCode = status;
            response.ContentType = body is byte[] ? "application/octet-stream" : "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }

    public class StoredMigration
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public Guid? AoCustomerId { get; set; }
        public string OrganizationNumber { get; set; }
        public string Name { get; set; }
        public int SourceType { get; set; }
        public int Status { get; set; }
        public DateTime? FilesUploaded { get; set; }
        public bool AllowUploadFiles { get; set; }
        public string ClientVersion { get; set; }
        public List<string> Files { get; } = new List<string>();
        public List<string> Errors { get; } = new List<string>();
    }
}
