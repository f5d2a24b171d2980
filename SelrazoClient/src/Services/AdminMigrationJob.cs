/*
 * Collects a company's data from the Admin database through AdminHandler, checks it, and packs it
 * into gzip-compressed files. It then either uploads those files to the migration service or
 * writes them to a local folder together with a zip archive. Migrate runs the validation checks
 * before any data is read, so a failing check throws before a migration record is created.
 * PrepareFiles is shared by the upload path and by SaveFilesLocally, so both produce the same set
 * of files. Per-run overrides for SIE files, backup and attachments are applied to a Clone of the
 * stored settings.
 */
using Admin;
using Admin.Models;
using RalviZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AdminCompany = Admin.Models.Company;

namespace SelrazoClient.Services
{
    /// <summary>
    /// Builds on BaseMigrationJob, which supplies migration creation, gzip packing and the upload
    /// loop.
    /// </summary>
    public class AdminMigrationJob : BaseMigrationJob, IMigrationJob
    {
        public AdminMigrationJob(IMigrationApiAdapter migrationApiAdapter, ProgressHandler progressHandler):base(migrationApiAdapter, progressHandler)
        {
        }

       
        /// <summary>
        /// Returns false without throwing when HasGalbemexAdmin is false, and leaves the migration
        /// in MissingData for the caller. Failed checks throw AdminValidationException subclasses
        /// that carry the offending items. Otherwise the result is that of UploadFiles, which is
        /// true only when every file uploaded.
        /// </summary>
        public async Task<bool> Migrate(Migration migration, CancellationToken cancellationToken)
        {
            if(migration.HasGalbemexAdmin == false)
            {
                MissingData = migration;
                return false;
            }

            var settings = App.ClientData.AdminMigrationSettings.Clone();
            var sendAdminBackup = App.SendAdminBackup;
            
            // For the Logo program source, SIE files and the backup are both switched off,
            // whatever the stored settings and App.SendAdminBackup say.
            if (App.ProgramSource == ProgramSource.Logo)
            {
                settings.SendSieFiles = false;
                sendAdminBackup = false;
            }

            var adminHandler = new AdminHandler(migration.AdminDataPath, App.SqlServer);

            App.Trace.Write(string.Concat("DBInstance=", adminHandler.DbInstance, ", DBName=", adminHandler.DbName), $"Database for company {migration.Name} {migration.OrgNumber}");

            // The settings are passed in so the check can depend on them. Any unrecorded invoices
            // stop the run before data collection starts.
            if (!adminHandler.ValidateNotRecordedInvoices(out List<NotRecordedInvoice> notRecordedInvoices, settings))
            {
                throw new NotRecordedInvoicesException(notRecordedInvoices, migration, "Det finns kundfakturor och/eller leverantörsfakturor som inte har blivit journalförda.");
            }

            if (!adminHandler.ValidateHasCostcentersWithoutName(out var costCentersWithoutName))
            {
                throw new CostCentersWithoutNameException(costCentersWithoutName, migration, "Det finns resultatenheter som saknar namn. Kontrollera att alla resultatenheter har ett namn.");
            }

            // The feature flag alone decides attachments and replaces the value copied from the
            // stored settings.
            settings.SendAttachments = App.OptionsManager.IsFeatureFlagEnabled("Send_attachments_admin");

            var data = GetData(migration, adminHandler, settings, sendAdminBackup);

            // This runs only after GetData and the account-name check have succeeded, so a failed
            // read creates no migration. An existing Id is reused.
            if (!migration.Id.HasValue)
                CreateMigration(migration, _progressHandler);

            return await SendData(migration, data, cancellationToken);
        }

        /// <summary>
        /// Reads all the data, then rejects accounts that have no name. The backup file is fetched
        /// only on request and is named after the company's NAMN.
        /// </summary>
        private AdminData GetData(Migration migration, AdminHandler adminHandler, AdminMigrationSettings migrationSettings, bool sendBackupFile)
        {
            var data = adminHandler.GetData(_progressHandler, App.ProgramSourceName, migrationSettings);
            ValidateAccountsWithoutName(data.Accounts, migration);

            if (sendBackupFile)
            {
                data.BackupFile = adminHandler.GetBackupFile(_progressHandler, data.Company.NAMN);
            }

            return data;
        }


        /// <summary>
        /// Exports the same files an upload would produce, without any server call. The files go
        /// into a subfolder named after the sanitized company name, and a timestamped zip of them
        /// is written into that same folder. Attachments are always included, no backup file is
        /// fetched and no validation runs. Returns the folder path.
        /// </summary>
        public string SaveFilesLocally(Migration migration, string targetFolder)
        {
            // Nothing subscribes to this Progress instance, so the reports made during the export
            // are not shown anywhere.
            var progressHandler = new ProgressHandler(1,new Progress<ProgressCallback>());

            var adminHandler = new AdminHandler(migration.AdminDataPath, App.SqlServer);
            var migrationSettings = new AdminMigrationSettings(){
                SendAttachments = true
            };
            var data = adminHandler.GetData(progressHandler, App.ProgramSourceName, migrationSettings);

            var files = PrepareFiles(data);

            string company = SanitizeFileName(data.Company.NAMN);
            SaveFilesLocally(files, targetFolder, company, out var saveFolder);

            ZipAndSaveFiles(saveFolder, company, files);
            
            return saveFolder;
        }

        /// <summary>
        /// Each UploadedFile becomes one entry under its Filename and holds its already-gzipped
        /// bytes. The name uses local time in the pattern name_yyyy-MM-dd_HH-mm-ss.zip.
        /// FileMode.Create overwrites a zip with the same name, and disposing the archive also
        /// closes the FileStream.
        /// </summary>
        private static void ZipAndSaveFiles(string targetFolder, string fileName, List<UploadedFile> files)
        {
           string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            var zipFileName = string.Format("{0}_{1}.zip", SanitizeFileName(fileName), timestamp);

            using (var archive = new ZipArchive(new FileStream(Path.Combine(targetFolder, zipFileName), FileMode.Create), ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    var entry = archive.CreateEntry(file.Filename, CompressionLevel.Optimal);

                    using (var entryStream = entry.Open())
                    {
                        entryStream.Write(file.Data, 0, file.Data.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Removes, rather than replaces, every character the OS forbids in file names; on Windows,
        /// "A/B: AB" becomes "AB AB". A name made only of forbidden characters yields an empty
        /// string, and Path.Combine then returns the target folder itself.
        /// </summary>
        private static string SanitizeFileName(string fileName)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            var validChars = fileName.Where(c => !invalidChars.Contains(c)).ToArray();
            return string.Concat(validChars);
        }

        /// <summary>
        /// Cancellation is rethrown unchanged so callers can tell it apart from failures. Any other
        /// exception from packing or uploading is written to the trace log and replaced by a
        /// generic user-facing message.
        /// </summary>
        private async Task<bool> SendData(Migration migration, AdminData data, CancellationToken cancellationToken)
        {
            try
            {
                var files = PrepareFiles(data);
                return await UploadFiles(migration, files, cancellationToken);                   
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                App.Trace.Write(ex);
                throw new Exception("Fel vid uppladdning av filer. Felet har loggats.");
            }
        }

        /// <summary>
        /// Company and FiscalYears are always included, and the other sections only when they hold
        /// items. Related lookups travel with their owner: PriceLists with Articles, and
        /// DeliveryMethods and DeliveryTerms with Customers. For example, data with only accounts
        /// and customers yields Company, FiscalYears, Accounts, Customers, DeliveryMethods and
        /// DeliveryTerms, plus one file per AdminObject.
        /// </summary>
        private List<UploadedFile> PrepareFiles(AdminData data)
        {
            var files = new List<UploadedFile>
            {
                PrepareFile(data.Company),
                PrepareFile(data.FiscalYears)
            };

            if (data.Accounts?.Any() == true)
                files.Add(PrepareFile(data.Accounts));

            if (data.Articles?.Any() == true)
            {
                files.Add(PrepareFile(data.Articles));
                files.Add(PrepareFile(data.PriceLists));
            }

            if (data.Suppliers?.Any() == true)
                files.Add(PrepareFile(data.Suppliers));

            if (data.Customers?.Any() == true)
            {
                files.Add(PrepareFile(data.Customers));
                files.Add(PrepareFile(data.DeliveryMethods));
                files.Add(PrepareFile(data.DeliveryTerms));
            }

            if (data.SupplierLedgerItems?.Any() == true)
                files.Add(PrepareFile(data.SupplierLedgerItems));

            if (data.CustomerLedgerItems?.Any() == true)
                files.Add(PrepareFile(data.CustomerLedgerItems));

            if (data.BackupFile != null)
                files.Add(PrepareBackupFile(data.BackupFile));

            if (data.SieFiles?.Any() == true)
            {
                foreach (var sieFile in data.SieFiles)
                {
                    files.Add(PrepareSieFile(sieFile));
                }
            }

            // AdminObjects has no null check, so GetData must supply a list even when it is empty.
            // Each object brings its own FileMeta instead of using the type lookup.
            foreach (var obj in data.AdminObjects)
            {
                files.Add(PrepareFile(obj.Json, obj.FileMeta));
            }

            return files;
        }

        /// <summary>
        /// Creates the company folder if needed, then writes each file into it, overwriting any
        /// existing file with the same name.
        /// </summary>
        private void SaveFilesLocally(List<UploadedFile> files, string targetFolder, string companyName, out string saveFolder)
        {           
            saveFolder = Path.Combine(targetFolder, companyName);
            if (!Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }

            foreach (var file in files)
            {
                // Create the full file path within the save folder
                var filePath = Path.Combine(saveFolder, file.Filename);

                // Write the file data to the file path
                File.WriteAllBytes(filePath, file.Data);
            }
        }

      
        /// <summary>
        /// The name follows the pattern Sie_&lt;start&gt;_&lt;end&gt;.gzip, with both dates
        /// formatted yyyy-MM-dd. The same string also serves as the description.
        /// </summary>
        private UploadedFile PrepareSieFile(SieFile sieFile)
        {
            var data = GzipData(sieFile.FileContent);
            var filename = String.Format("Sie_{0:yyyy-MM-dd}_{1:yyyy-MM-dd}.gzip", sieFile.StartDate, sieFile.EndDate);
            return new UploadedFile(filename, data, filename);
        }

        /// <summary>
        /// The content is gzipped raw rather than serialized to JSON, and the backup keeps its
        /// original FileName.
        /// </summary>
        private UploadedFile PrepareBackupFile(BackupFile backupFile)
        {
            var data = GzipData(backupFile.Data);
            return new UploadedFile(backupFile.FileName, data, "Säkerhetskopia");
        }

        /// <summary>
        /// An empty or null list passes. Otherwise every account with a null or empty TXT is
        /// collected and carried in the exception, so the user can see which accounts need a name.
        /// </summary>
        private void ValidateAccountsWithoutName(List<Account> dataAccounts, Migration migration)
        {
            if (dataAccounts == null || !dataAccounts.Any())
                return;

            var accountsWithoutNames = dataAccounts.Where(a => string.IsNullOrEmpty(a.TXT)).ToList();
            if (accountsWithoutNames.Any(a => string.IsNullOrEmpty(a.TXT)))
            {
                throw new AccountsMissingNameException(accountsWithoutNames, migration, "Det finns bokföringskonton utan namn. Kontrollera att alla bokföringskonton har ett namn.");
            }
        }
    }
}
