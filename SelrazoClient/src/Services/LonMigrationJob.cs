/*
 * Migrates one payroll source. Every table the Lon handler lists, apart from a few excluded ones,
 * is read as JSON concurrently, turned into a gzip file entry and uploaded. Migrate gathers the
 * tables through GetSourceObject and creates the server-side migration when the Migration has no
 * Id yet. It then packs the JSON with the base job's PrepareFile and returns the result of
 * UploadFiles. Saving files locally is not supported for this source.
 */
using Lon;
using SelrazoClient.Data;
using RalviZa;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SelrazoClient.Services
{
    public class LonMigrationJob : BaseMigrationJob, IMigrationJob
    {
        private readonly ILonHandler _lonHandler;

        string[] ExcludeTables = new[] { "SyncLog", "LockInfo", "LockInfo2", "Id" };

        public LonMigrationJob(IMigrationApiAdapter migrationApiAdapter, ProgressHandler progressHandler, ILonHandler lonHandler) : base(migrationApiAdapter, progressHandler)
        {
            _lonHandler = lonHandler;
        }

        public async Task<bool> Migrate(Migration migration, CancellationToken cancellationToken)
        {
            var data = new LonData();
            data.LonObjects = new List<SourceObject>();
            var tables = _lonHandler.GetAllTableNames();
            var tasks = new List<Task<SourceObject>>();

            foreach (var table in tables)
                tasks.Add(GetSourceObject(table));

            // On a fault the continuation traces it and throws a wrapping exception, which faults
            // the continuation so the await rethrows it. Excluded tables come back as null and are
            // dropped here. If the token is cancelled before the continuation runs, the await
            // throws a cancellation instead.
            await Task.WhenAll(tasks)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        App.Trace.Write(t.Exception.GetBaseException());
                        throw new Exception("Något gick fel vid hämtning av data", t.Exception);
                    }
                    data.LonObjects.AddRange(t.Result.Where(x => x != null));
                },
                cancellationToken
                );

            if (!migration.Id.HasValue)
                CreateMigration(migration, _progressHandler);

            var filesToUpload = PrepareFiles(data);

            return await UploadFiles(migration, filesToUpload, cancellationToken);
        }

        public string SaveFilesLocally(Migration migration, string targetFolder)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gives known tables a display name, and any other table keeps its own name. So "Employee"
        /// becomes Employee.gzip shown as Anställda, while an unlisted "Foo" becomes Foo.gzip shown
        /// as Foo.
        /// </summary>
        private static Dictionary<string, string> LonTables = new Dictionary<string, string>
        {
            { "CompanySettings", "Företagsinställningar" },
            { "Employee", "Anställda" },
            { "Schedule", "Schema" },
            { "ScheduleRow", "SchemaRad" },
            { "EmplHolValue", "EmplHolValue" },
            { "EmplSchedules", "Scheman" }
        };

        private async Task<SourceObject> GetSourceObject(string table)
        {
            // Excluded tables yield null rather than an entry.
            if (ExcludeTables.Contains(table))
                return null;

            string fileName = table;

            if (LonTables.TryGetValue(table, out var t))
                fileName = t;

            return new SourceObject
            {
                FileMeta = new FileMeta(table + ".gzip", fileName),
                Json = await _lonHandler.GetJsonForTable(table)
            };
        }

        private List<UploadedFile> PrepareFiles(LonData data)
        {
            var uploadedFiles = new List<UploadedFile>();

            foreach (var item in data.LonObjects)
            {
                uploadedFiles.Add(this.PrepareFile(item.Json, item.FileMeta));
            }

            return uploadedFiles;
        }
    }

    public class LonData
    {
        public List<SourceObject> LonObjects { get; set; }
    }

}
