/*
 * Provides the shared upload steps for migration jobs. A subclass creates the server-side
 * migration with CreateMigration, packs its data with PrepareFile or GzipData, and then calls
 * UploadFiles. UploadFiles clears the server's file list, PUTs each file to a signed URL fetched
 * for it, registers each success, and reports progress in equal slices of the handler's Step. Only
 * when every file has succeeded does it mark the upload as done and update the migration's date
 * and status.
 */
using SelrazoClient.Data;
using RalviZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SelrazoClient.Services
{
    public class BaseMigrationJob
    {
        protected readonly ProgressHandler _progressHandler;
        private readonly IMigrationApiAdapter _migrationApiAdapter;

        /// <summary>
        /// Subclasses set this to the migration whose source data was missing.
        /// </summary>
        public Migration MissingData { get; set; }

        protected BaseMigrationJob(IMigrationApiAdapter migrationApiAdapter, ProgressHandler progressHandler)
        {
            _migrationApiAdapter = migrationApiAdapter;
            _progressHandler = progressHandler;
        }

        /// <summary>
        /// Requires migration.Id, so CreateMigration must run first. The files list must not be
        /// empty, because Step is divided by its count. A failed file does not stop the loop: the
        /// remaining files still upload, then false is returned and the status is left as it was.
        /// Cancellation is checked before each file and deletes everything uploaded so far before
        /// throwing.
        /// </summary>
        protected async Task<bool> UploadFiles(Migration migration, List<UploadedFile> files, CancellationToken cancellationToken)
        {
            if (!migration.Id.HasValue)
                throw new Exception("MigrationId is missing");


            var migrationId = migration.Id.Value;
            var allSucceeded = true;
            var stepPerFile = _progressHandler.Step / files.Count;
            // Clears previously uploaded files so a repeated run does not mix its files with those
            // of an earlier attempt.
            _migrationApiAdapter.DeleteAllFiles(migrationId);
            foreach (var file in files)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    _migrationApiAdapter.DeleteAllFiles(migrationId);
                    cancellationToken.ThrowIfCancellationRequested();
                }
                
                _progressHandler.SetDetails("Skickar " + file.Description);
                var success = await UploadFile(file.Data, file.Id, migrationId);
                if (success)
                {
                    _migrationApiAdapter.UploadedFile(file, migrationId);
                }
                else
                {
                    allSucceeded = false;
                }

                _progressHandler.Report(stepPerFile);             
            }

            if (allSucceeded)
            {
                var selrazoDate = _migrationApiAdapter.FilesUploadDone(migrationId, App.GetVersion());
                migration.FilesUploaded = selrazoDate;
                migration.MigrationStatus = ClientMigrationStatus.FilesUploaded;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each file gets its own signed URL, keyed by the migration Id and the file Id.
        /// </summary>
        private async Task<bool> UploadFile(byte[] bytes, Guid fileId, Guid migrationId)
        {
            var preSignedUrl = _migrationApiAdapter.GetSignedUrl(migrationId, fileId);

            return await UploadToS3(bytes, preSignedUrl);
        }

        /// <summary>
        /// The bytes are sent with a PUT as application/octet-stream. A non-success status is
        /// logged and returned as false, while network exceptions propagate to the caller.
        /// </summary>
        private async Task<bool> UploadToS3(byte[] bytes, string preSignedUrl)
        {
            using (var fileStream = new MemoryStream(bytes))
            using (var httpClient = new HttpClient())
            {
                var content = new StreamContent(fileStream);
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");

                using var response = await httpClient.PutAsync(new Uri(preSignedUrl), content);

                if (!response.IsSuccessStatusCode)
                {
                    App.Trace.Write($"{response.StatusCode}: {response.ReasonPhrase}", "Error when uploading files");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The accounting-office customer Id is sent only when App.IsAccountingOffice is true. The
        /// returned Id is stored on the migration, where UploadFiles needs it.
        /// </summary>
        protected void CreateMigration(Migration migration, ProgressHandler progressHandler)
        {
            var user = App.CurrentSession.VonIdUser;
            var createMigrationDto = new CreateMigrationDto
            {
                SourceType = migration.SourceType,
                OrganizationNumber = migration.OrgNumber,
                CustomerName = migration.Name,
                CustomerId = migration.CustomerId,

                AoCustomerId = App.IsAccountingOffice ? user.CustomerId : null
            };

            progressHandler.Report($"Skapar ny överflytt till {App.TargetProgramName}");

            migration.Id = _migrationApiAdapter.CreateMigration(createMigrationDto);
        }

        /// <summary>
        /// An explicit FileMeta takes precedence; otherwise typeof(T) must be a key in
        /// MigrationFiles.TypeAndFileNameDictionary. A string is treated as ready-made JSON and is
        /// not serialized again. The result is then UTF-8 encoded and gzipped.
        /// </summary>
        protected UploadedFile PrepareFile<T>(T data, FileMeta fileMeta = null)
        {
            if (fileMeta == null && !MigrationFiles.TypeAndFileNameDictionary.TryGetValue(typeof(T), out fileMeta))
            {
                throw new Exception($"Object {typeof(T)} is not defined in Dictonary.");
            }

            var json = data is string text ? text : JsonSerializer.Serialize(data, new JsonSerializerOptions());
            var buffer = Encoding.UTF8.GetBytes(json);

            var zippedBuffer = GzipData(buffer);
            return new UploadedFile(fileMeta.Name, zippedBuffer, fileMeta.Description);
        }

        /// <summary>
        /// The GZip stream is closed before ToArray so its final block and trailer are flushed into
        /// the buffer. Reading the buffer earlier would give truncated data.
        /// </summary>
        protected byte[] GzipData(byte[] buffer)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionLevel.Optimal))
                {
                    gZipStream.Write(buffer, 0, buffer.Length);
                    gZipStream.Close();
                    return memoryStream.ToArray();
                }
            }
        }
    }

}
