/*
 * Runs customer migrations and builds the list of migrations to offer. GetCustomers pairs each
 * company from App.SourceCustomers with the server's customer records, matching by customer id or
 * by the digits of the organization number, and then drops inactive companies. MigrateCustomers
 * walks the chosen migrations in order. It creates one job per source type through
 * CreateMigrationJob and hands a single ProgressHandler to every job. Results collect in
 * SucceededMigrations and HasNoData, and CurrentMigration exposes the migration being processed.
 */
using SelrazoClient.Models;
using SelrazoClient.Models.Exceptions;
using RalviZa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SelrazoClient.Services
{
    public class CustomerService : ICustomerService
    {

        /// <summary>
        /// Rebuilt by each MigrateCustomers call; CreateMigrationJob passes whatever handler is set
        /// at that moment into the new job.
        /// </summary>
        private ProgressHandler _progressHandler;
        private readonly IMigrationApiAdapter _migrationApiAdapter;

        public AggregateException Exception;
        public int Succeeded => SucceededMigrations.Count;

        public List<Migration> SucceededMigrations { get; set; } = new List<Migration>();
        /// <summary>
        /// Filled with each job's MissingData, whether or not that job's Migrate returned true.
        /// </summary>
        public List<Migration> HasNoData { get; set; } = new List<Migration>();

        public CustomerService(IMigrationApiAdapter migrationApiAdapter)
        {
            _migrationApiAdapter = migrationApiAdapter;
        }

        private Migration _currentMigration;
        /// <summary>
        /// Each migration is awaited before the next starts, so the progress header and
        /// _currentMigration always refer to the running job. A false result only leaves that
        /// migration out of SucceededMigrations.
        /// </summary>
        public async Task MigrateCustomers(List<Migration> migrations, IProgress<ProgressCallback> progress, CancellationToken cancellationToken)
        {
            SucceededMigrations.Clear();
            // The handler is told how many migrations follow and must exist before the first job
            // is created, since jobs receive it at construction.
            InitProgressHandler(progress, migrations.Count);

            foreach (Migration migration in migrations)
            {
                _currentMigration = migration;
                _progressHandler.SetHeader(migration.Name);
                _progressHandler.Report();
                var job = CreateMigrationJob(migration);
                var result = await job.Migrate(migration, cancellationToken);
                if (result)
                {
                    SucceededMigrations.Add(migration);
                }

                // Missing data is recorded even when Migrate returned false.
                if (job.MissingData != null)
                {
                    HasNoData.Add(job.MissingData);
                }
            }

            _progressHandler.SetHeader("Slutfört!");
            _progressHandler.Report(100);
        }

        /// <summary>
        /// Builds a throwaway job only to write files into App.TempPath(). For SourceType.Lon that
        /// job throws NotSupportedException, and unsupported types throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string SaveFilesLocally(Migration migration) => CreateMigrationJob(migration).SaveFilesLocally(migration, App.TempPath());
        private IMigrationJob CreateMigrationJob(Migration migration)
        {
            // Lon sources get a job that also reads through App.LonHandler; the three admin source
            // types share AdminMigrationJob.
            switch (migration.SourceType)
            {
                case SourceType.Lon:
                    return new LonMigrationJob(_migrationApiAdapter, _progressHandler, App.LonHandler);
                case SourceType.BUREAU:
                case SourceType.ADMIN_LON_ONLINE:
                case SourceType.ADMIN_LON_LOKALT:
                    return new AdminMigrationJob(_migrationApiAdapter, _progressHandler);
                default:
                    throw new ArgumentOutOfRangeException($"Source type not supported {migration.SourceType} ");
            }
        }

        /// <summary>
        /// Returns the user and settings, or null on any failure. The error is always traced, and
        /// the login error box is shown only when silent is false.
        /// </summary>
        public UserAndSettings GetUser(bool silent)
        {
            try
            {
                return _migrationApiAdapter.GetUserAndSettings(App.ProgramSource);
            }
            catch (Exception e)
            {
                if (!silent)
                {
                    ShowLoginError();
                }
                App.Trace.Write(e);
            }
            return null;
        }
        public void UpdateConcent() => _migrationApiAdapter.UpdateConcent();

        // The message boxes sit in methods of their own, so that the methods that call them also
        // run where there is no WPF.
        private static void ShowLoginError() =>
            MessageBox.Show("Ett fel har uppstått vid inloggning.\r\n\r\nProgrammet kommer att avslutas", "Fel vid inloggningen", MessageBoxButton.OK, MessageBoxImage.Error);

        private static void ShowCustomersError(string errorId) =>
            MessageBox.Show($"Ett fel uppstod när kunder skulle hämtas. ErrorId: {errorId}");

        private void InitProgressHandler(IProgress<ProgressCallback> progress, int migrationsCount)
        {
            _progressHandler = new ProgressHandler(migrationsCount, progress);
        }

        public Migration CurrentMigration => _currentMigration;

        public async Task<List<Migration>> GetCustomers()
        {

            List<Migration> migrations = null;
            // The adapter calls run on a pool thread. RemoveAll keeps only companies whose source
            // marks them active.
            await Task.Run(() =>
            {
                var customers = App.SourceCustomers;
                var apiCustomers = _migrationApiAdapter.GetCustomers(customers);
                migrations = MapToMigration(customers, apiCustomers);

                migrations.RemoveAll(migration => !migration.Active);

            }).ContinueWith(t =>
            {
                // A fault is traced and shown, however deeply the tasks wrap it, with the ErrorId of an
                // ApiResponseException; migrations stays null.
                if (t.Exception != null)
                {
                    if (t.Exception.GetBaseException() is ApiResponseException ex)
                    {
                        App.Trace.Write(ex);
                        ShowCustomersError(ex.ErrorResponse.ErrorId);
                    }
                    else
                    {
                        App.Trace.Write(t.Exception.GetBaseException());
                        ShowCustomersError(null);
                    }
                }
            });

            // The continuation handles the fault itself, so awaiting it does not throw for an
            // adapter failure; a null return is the only sign of one.
            return migrations;
        }


        private List<Migration> MapToMigration(List<ISourceCompany> customers, List<ClientCustomerDto> clientCustomerDtos)
        {
            return customers.Select(cust => MapCustomer(clientCustomerDtos, cust)).ToList();
        }

        private Migration MapCustomer(List<ClientCustomerDto> clientCustomerDtos, ISourceCompany sourceCompany)
        {
            // When a server record matches, its fields below overwrite those taken from the source
            // company, CustomerId included.
            var connectedMigration = GetConnectedMigration(sourceCompany, clientCustomerDtos);

            var migration = new Migration(App.ProgramSource, sourceCompany.SourceType, sourceCompany.Active,
                sourceCompany.DataPath, sourceCompany.Name, sourceCompany.OrgNo, sourceCompany.CustomerId, sourceCompany.AoCustomerNumber);

            if (connectedMigration != null)
            {
                migration.Id = connectedMigration.MigrationId;
                migration.MigrationStatus = connectedMigration.MigrationStatus;
                migration.HasEAccountingData = connectedMigration.HasEAccountingData;
                migration.FilesUploaded = connectedMigration.FilesUploaded;
                migration.CustomerId = connectedMigration.CustomerId;
                migration.AllowUploadFiles = connectedMigration.AllowUploadFiles;

                if (connectedMigration.Errors != null && connectedMigration.Errors.Any())
                {
                    migration.Errors = connectedMigration.Errors.Select(e => new ErrorMessage(e.Message, e.DateTime)).ToList();
                }

                // Only the major and minor parts are compared. Example: server "1.4" against
                // client 1.5 has equal majors and 4 < 5, so an error is added and the status
                // becomes CouldNotUploadTimeout. Server "2.0" against client 1.9 is not older and
                // passes.
                if (connectedMigration.AllowUploadFiles && !string.IsNullOrEmpty(connectedMigration.ClientVersion))
                {
                    var currentVersion = App.CurrentVersion();
                    var serverSideVersion = connectedMigration.ClientVersion.Split('.');
                    if (int.Parse(serverSideVersion[0]) < currentVersion.Major || int.Parse(serverSideVersion[0]) == currentVersion.Major && int.Parse(serverSideVersion[1]) < currentVersion.Minor)
                    {
                        migration.Errors.Add(new ErrorMessage("Filuppladdningen har skett med en för gammal version", DateTime.Now));
                        migration.MigrationStatus = ClientMigrationStatus.CouldNotUploadTimeout;
                    }

                }
            }

            return migration;
        }

        private ClientCustomerDto GetConnectedMigration(ISourceCompany sourceCompany, List<ClientCustomerDto> clientCustomers)
        {
            Regex numberRegex = new Regex("[^0-9]");
            Func<string, string> ReplaceAllButNumbers = input => numberRegex.Replace(input, "");

            // A stored customer id wins, and the organization number is used only without one.
            // Then only digits are compared, so "556677-8899" matches "5566778899". The first
            // match is returned, or null.
            if (sourceCompany.CustomerId.HasValue)
            {
                return clientCustomers.FirstOrDefault(cust => cust.CustomerId == sourceCompany.CustomerId.Value);
            }
            else
            {
                return clientCustomers.FirstOrDefault(cust => ReplaceAllButNumbers(cust.OrganizationNumber) == ReplaceAllButNumbers(sourceCompany.OrgNo));
            }
        }
    }
}
