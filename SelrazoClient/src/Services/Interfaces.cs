/*
 * Contracts between the client and the migration API. IApiRequestHandler sends raw HTTP requests;
 * IMigrationApiAdapter maps them to typed calls; ICustomerService builds the user, list and
 * migration operations on top of the adapter; and IMigrationJob migrates or saves the files of one
 * migration.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RalviZa;
using SelrazoClient.Models;

namespace SelrazoClient.Services
{
    public interface IApiRequestHandler
    {
        Task<T> GetObject<T>(string endpoint, HttpMethod method, StringContent content = null);
        /// <summary>
        /// Used for replies wrapped in a ClientResponse envelope, as opposed to the plain objects
        /// that GetObject returns.
        /// </summary>
        Task<T> ClientResponseObject<T>(string endPoint, HttpMethod method, string content);
        void SetBearerToken(string token);
    }

    public interface IMigrationApiAdapter
    {
        UserAndSettings GetUserAndSettings(ProgramSource programSource);
        List<ClientCustomerDto> GetCustomers(List<ISourceCompany> companies);
        Guid CreateMigration(CreateMigrationDto createMigrationDto);
        string GetSignedUrl(Guid migrationId, Guid fileId);
        void UploadedFile(UploadedFile file, Guid migrationId);
        /// <summary>
        /// Marks a migration's upload as finished and returns the time the API gives back.
        /// </summary>
        DateTime FilesUploadDone(Guid migrationId, string version);
        void DeleteAllFiles(Guid migrationId);
        void UpdateConcent();
    }

    public interface ICustomerService
    {
        int Succeeded { get; }
        List<Migration> HasNoData { get; }
        Task MigrateCustomers(List<Migration> migrations, IProgress<ProgressCallback> progress, CancellationToken cancellationToken);
        string SaveFilesLocally(Migration migration);
        UserAndSettings GetUser(bool silent);
        void UpdateConcent();
        Task<List<Migration>> GetCustomers();
    }

    public interface IMigrationJob
    {
        Migration MissingData { get; }
        Task<bool> Migrate(Migration migration, CancellationToken cancellationToken);
        string SaveFilesLocally(Migration migration, string targetFolder);
    }
}
