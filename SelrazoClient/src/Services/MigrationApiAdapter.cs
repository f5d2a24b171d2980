/*
 * Wraps the server's migration API as blocking calls. Each public method builds a relative path,
 * an optional query string or JSON body, and hands them to ClientResponseObject. That method first
 * runs Authenticate and then waits on the request handler. Authenticate applies the stored access
 * token until SetBearerToken has been called, and puts in a refreshed token whenever the stored
 * one has expired. Endpoints whose reply carries no needed value still deserialize it as bool and
 * drop it.
 */
using SelrazoClient.Models;
using System.Net.Http;
using RalviZa;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json;

namespace SelrazoClient.Services
{
    public class MigrationApiAdapter : IMigrationApiAdapter
    {
        private readonly IApiRequestHandler _apiRequestHandler;
        /// <summary>
        /// Only SetBearerToken sets this; Authenticate never does. Until a caller sets a token
        /// explicitly, the stored access token is applied again before each request.
        /// </summary>
        private bool bearerTokenSet;

        public MigrationApiAdapter(IApiRequestHandler apiRequestHandler)
        {
            _apiRequestHandler = apiRequestHandler;
        }

        /// <summary>
        /// A token set here stays in use for later requests until an expired stored token makes
        /// Authenticate refresh and replace it.
        /// </summary>
        public void SetBearerToken(string token)
        {
            _apiRequestHandler.SetBearerToken(token);
            bearerTokenSet = true;
        }

        /// <summary>
        /// The stored token is applied the first time only. After that, an expired token is
        /// refreshed and reapplied before every request.
        /// </summary>
        private void Authenticate()
        {
            if (!bearerTokenSet)
            {
                _apiRequestHandler.SetBearerToken(App.VonToken.access_token);
            }
            if (App.VonToken.HasExpired())
            {
                // If the refresh fails, UpdateRefreshToken returns false and the token is deleted.
                // This code ignores the result and still reads App.VonToken.
                App.VismaConnectHandler.UpdateRefreshToken();
                _apiRequestHandler.SetBearerToken(App.VonToken.access_token);
            }
        }

        public ClientUser GetUser() => ClientResponseObject<ClientUser>("getuser", HttpMethod.Get);

        public ClientUser GetUser(string email, string organizationNumber)
        {
            // Email and org number are URL encoded, so a "+" or "&" in them reaches the server as it is.
            var queryParams = $"?email={Uri.EscapeDataString(email)}&organizationNumber={Uri.EscapeDataString(organizationNumber)}";
            return ClientResponseObject<ClientUser>($"getuserbyemail{queryParams}", HttpMethod.Get);
        }

        public UserAndSettings GetUserAndSettings(ProgramSource programSource)
        {
            // The enum is cast to int, so the query carries its numeric value. Renaming a member
            // leaves the request unchanged, but renumbering changes it.
            var queryParams = $"?source={(int)programSource}";

            return ClientResponseObject<UserAndSettings>($"getuserandsettings{queryParams}", HttpMethod.Get);
        }

        public void DeleteAllFiles(Guid migrationId)
        {
            // The returned bool is dropped. A failed request still comes out as an exception from
            // the blocking call.
            ClientResponseObject<bool>("deleteallfiles/" + migrationId, HttpMethod.Delete);
        }

        public List<ClientCustomerDto> GetCustomers(List<ISourceCompany> companies)
        {

            var clientCustomerRequest = new ClientCustomerRequest
            {
                ClientVersion = App.GetVersion()
            };

            // Only active companies are sent, along with this client's version.
            var list = companies.Where(x => x.Active == true).Select(cust => new ClientCustomerDto
            {
                SourceType = cust.SourceType,
                OrganizationNumber = cust.OrgNo,
                Name = cust.Name,
                Active = cust.Active,
                CustomerId = cust.CustomerId
            }).ToList();

            clientCustomerRequest.ClientCustomers = list;

            var json = JsonSerializer.Serialize(clientCustomerRequest);

            // The reply holds the server's DTOs, which CustomerService matches back to the local
            // companies by CustomerId or by the digits of the org number.
            return ClientResponseObject<List<ClientCustomerDto>>("customers", HttpMethod.Post, json);
        }

        public Guid CreateMigration(CreateMigrationDto createMigrationDto)
        {
            var json = System.Text.Json.JsonSerializer.Serialize(createMigrationDto);
            return ClientResponseObject<Guid>($"createmigration", HttpMethod.Post, json);
        }

        public string GetSignedUrl(Guid migrationId, Guid fileId)
        {
            // Guids format in the hyphenated form without braces, so the values need no escaping.
            var queryParams = $"?migrationId={migrationId}";
            queryParams += $"&fileId={fileId}";

            return ClientResponseObject<string>($"getsignedurl{queryParams}", HttpMethod.Get);
        }

        public void UploadedFile(UploadedFile file, Guid migrationId)
        {
            var json = System.Text.Json.JsonSerializer.Serialize(file);
            ClientResponseObject<bool>($"fileuploaded/{migrationId}", HttpMethod.Post, json);
        }

        public DateTime FilesUploadDone(Guid migrationId, string version)
        {
            // The version goes into the path unescaped, so a value such as "1.2.3" becomes a path
            // segment as it is.
            return ClientResponseObject<DateTime>($"filesuploaddone/{migrationId}/{version}", HttpMethod.Get);
        }

        public void UpdateMigration(Migration migration)
        {
            // migration.Id.Value throws InvalidOperationException when the migration has no server
            // Id yet.
            var updateMigrationRequest = new UpdateMigrationDto()
            {
                Id = migration.Id.Value,
                Files = migration.Files,
                Version = App.GetVersion()
            };

            var json = System.Text.Json.JsonSerializer.Serialize(updateMigrationRequest);

            ClientResponseObject<bool>($"updatemigration", HttpMethod.Post, json);
        }

        public SelrazoClientSettingsApi GetSettings(ProgramSource programSource)
        {
            // Interpolating the enum gives its member name, whereas GetUserAndSettings sends the
            // number.
            return ClientResponseObject<SelrazoClientSettingsApi>($"getsettings/{programSource}", HttpMethod.Get);
        }

        public void UpdateConcent()
        {
            // The string form of App.SendAdminBackup becomes the last path segment.
            ClientResponseObject<bool>($"updateuploadfilesconcent/{App.SendAdminBackup}", HttpMethod.Put);
        }

        /// <summary>
        /// A null content means the request is sent without a body.
        /// </summary>
        private T ClientResponseObject<T>(string url, HttpMethod httpMethod, string content = null)
        {
            Authenticate();
            // Blocks on the async call with .Result. Failures therefore come out wrapped in an
            // AggregateException.
            return _apiRequestHandler.ClientResponseObject<T>(url, httpMethod, content).Result;
        }
    }
}
