/*
 * Tests whole migration runs against the test server. Each test builds a new accounting company or
 * payroll database and signs in. It then registers the source company the way the main window
 * does, fetches the customer list, and migrates the list or saves it locally. Uploaded files are
 * read back from the server's storage through Client.UploadedFiles, unzipped and keyed by name.
 * Checks that fail are expected to throw before a migration is created, so the server's list stays
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Admin;
using Lon;
using RalviZa;
using SelrazoClient.Dialogs;
using SelrazoClient.Services;
using Xunit;

namespace SelrazoClient.Tests
{
    public class MigrationJobTests
    {
        /// <summary>
        /// The admin company as MainWindow.SetAdminCompany makes it.
        /// </summary>
        private static async Task<List<Migration>> AdminCompanyMigrations(string folder)
        {
            // AdminPath sets App.AdminCompanyPath to the new company folder, and both AdminHandler
            // and the source company read from that path.
            Client.StartAndSignIn("Source=VismaAdvisor", "AdminPath=" + folder);
            var company = new AdminHandler(App.AdminCompanyPath, App.SqlServer).GetCompany();
            App.SetSourceCustomers(new List<ISourceCompany> { new SourceCompany(company.NAMN, company.ORGNR, true, App.AdminCompanyPath, null, SourceType.BUREAU) });
            return await App.CustomerService.GetCustomers();
        }

        [Fact]
        public async Task Migrating_an_admin_company_uploads_every_file_and_ends_FilesUploaded()
        {
            var migrations = await AdminCompanyMigrations(TestDatabase.CreateAdminCompany());
            // SendAdminBackup adds a backup file to the upload. Its name is built from the company
            // name, today's date as yyMMdd and a counter.
            App.SendAdminBackup = true;

            await App.CustomerService.MigrateCustomers(migrations, new Progress<ProgressCallback>(), CancellationToken.None);

            Assert.Equal(1, App.CustomerService.Succeeded);
            Assert.Equal(ClientMigrationStatus.FilesUploaded, migrations[0].MigrationStatus);
            var stored = Client.Server.Migrations.Single();
            Assert.Equal((int)ClientMigrationStatus.FilesUploaded, stored.Status);
            Assert.Equal(App.GetVersion(), stored.ClientVersion);

            var files = Client.UploadedFiles(stored);
            // There is one SIE file for each fiscal year in BOKFAAR, the later year first.
            Assert.Equal(new[]
            {
                "Company.gzip", "FiscalYears.gzip", "Accounts.gzip", "Articles.gzip", "PriceLists.gzip", "Suppliers.gzip", "Customers.gzip",
                "DeliveryMethods.gzip", "DeliveryTerms.gzip", "SupplierLedgerItems.gzip", "CustomerLedgerItems.gzip",
                "ADMBA_Testbolaget AB_" + DateTime.Now.ToString("yyMMdd") + "_1.BCK.gzip",
                "Sie_2024-01-01_2024-12-31.gzip", "Sie_2023-01-01_2023-12-31.gzip", "PRM.gzip", "KOPPLUND.gzip", "LEVFKT.gzip"
            }, files.Keys);
            Assert.Contains("\"NAMN\":\"Testbolaget AB\"", Client.Text(files["Company.gzip"]));
            Assert.Contains("\"LEVSAETT\":\"Post\"", Client.Text(files["DeliveryMethods.gzip"]));
            Assert.Contains("\"PRIS\":90", Client.Text(files["Articles.gzip"]));
            Assert.Contains("#RAR 0 20240101 20241231", Client.Text(files["Sie_2024-01-01_2024-12-31.gzip"]));
            // The backup is expected to be a zip archive, and such a file begins with the bytes
            // PK.
            Assert.Equal("PK", Client.Text(files.Single(f => f.Key.StartsWith("ADMBA_")).Value.Take(2).ToArray()));
        }

        [Fact]
        public async Task Saved_settings_decide_what_the_next_migration_sends()
        {
            var migrations = await AdminCompanyMigrations(TestDatabase.CreateAdminCompany());
            // The saved settings turn off customers, limit the SIE files to one and, with
            // SendAdminBackup false, leave out the backup.
            App.SendAdminBackup = false;
            // As OpenSettingsScreen saves the dialog's view model.
            App.ClientData.SaveAdminSettings(new SettingsViewModel(App.ClientData.AdminMigrationSettings) { SendCustomers = false, SieFilesToSend = 1 });

            await App.CustomerService.MigrateCustomers(migrations, new Progress<ProgressCallback>(), CancellationToken.None);

            var files = Client.UploadedFiles(Client.Server.Migrations.Single()).Keys;
            Assert.DoesNotContain("Customers.gzip", files);
            // With only one SIE file to send, only the file for the later fiscal year is uploaded.
            Assert.Equal(new[] { "Sie_2024-01-01_2024-12-31.gzip" }, files.Where(f => f.StartsWith("Sie_")));
            Assert.DoesNotContain(files, f => f.StartsWith("ADMBA_"));

            // This source keeps its SIE-file choice whatever the dialog says.
            App.ProgramSource = ProgramSource.AdvisorLonAndOnline;
            App.ClientData.SaveAdminSettings(new SettingsViewModel(App.ClientData.AdminMigrationSettings) { SendSieFiles = false });
            Assert.True(App.ClientData.AdminMigrationSettings.SendSieFiles);
        }

        [Fact]
        public async Task An_unrecorded_invoice_stops_the_migration_before_it_is_created()
        {
            // Adds a supplier invoice with JOURN_NR 0. The run must throw and list invoice 8, and
            // nothing may reach the server.
            var migrations = await AdminCompanyMigrations(TestDatabase.CreateAdminCompany(extraSql:
                "INSERT INTO LEVFKT (LOEPNR, FDATUM, SALDO, JOURN_NR, MAKUL) VALUES (8, '2024-04-02', 10, 0, 0);"));

            var e = await Assert.ThrowsAsync<NotRecordedInvoicesException>(() => App.CustomerService.MigrateCustomers(migrations, new Progress<ProgressCallback>(), CancellationToken.None));

            Assert.Equal(8, e.ErrorInvoices.Single().InvoiceNumber);
            Assert.Empty(Client.Server.Migrations);
        }

        [Fact]
        public async Task An_account_without_name_stops_the_migration()
        {
            // Empties the name of account 3001. PRM2 and ARTKNT also point to this account.
            var migrations = await AdminCompanyMigrations(TestDatabase.CreateAdminCompany(extraSql: "UPDATE KONTO SET TXT = '' WHERE KONTO = '3001';"));

            var e = await Assert.ThrowsAsync<AccountsMissingNameException>(() => App.CustomerService.MigrateCustomers(migrations, new Progress<ProgressCallback>(), CancellationToken.None));

            Assert.Equal("3001", ((Admin.Models.Account)e.Items.Single()).KONTO);
            Assert.Empty(Client.Server.Migrations);
        }

        [Fact]
        public async Task Migrating_a_payroll_company_uploads_a_file_per_table()
        {
            // DatabaseServer is the folder that holds Lon1.db, the same setup LonTests reads.
            Client.StartAndSignIn("Source=LON", "DatabaseServer=" + TestDatabase.CreateLonDatabase("Lon1"), "DatabaseName=Lon1");
            // As MainWindow.SetLonCompany does it.
            var lonHandler = new LonHandler(new DBSettings(App.DatabaseServer, App.DatabaseName));
            App.LonHandler = lonHandler;
            var company = lonHandler.GetCompany();
            App.SetSourceCustomers(new List<ISourceCompany>
            {
                new SourceCompany(company.CompanyName, company.OrgNo, true, App.AdminCompanyPath, Guid.Parse(lonHandler.GetDbInfoValue("CompanyGuid")), SourceType.LON)
            });
            var migrations = await App.CustomerService.GetCustomers();

            await App.CustomerService.MigrateCustomers(migrations, new Progress<ProgressCallback>(), CancellationToken.None);

            var stored = Client.Server.Migrations.Single();
            Assert.Equal(Guid.Parse("6f1b3c1e-2a1f-4c55-9d56-0b2f1f0a7e11"), stored.CustomerId);
            var files = Client.UploadedFiles(stored);
            // The names are sorted, so upload order does not matter here. The empty SyncLog table
            // is expected to give no file.
            Assert.Equal(new[] { "CompanySettings.gzip", "Employee.gzip", "SPCS_Lön_DBInfo.gzip" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal("[{\"EmployeeId\":1,\"Name\":\"Anna\"},{\"EmployeeId\":2}]", Client.Text(files["Employee.gzip"]));
        }

        [Fact]
        public async Task Saving_a_company_locally_writes_each_file_and_a_zip()
        {
            var migrations = await AdminCompanyMigrations(TestDatabase.CreateAdminCompany());

            // Saving locally writes to a folder named after the company under App.TempPath() and
            // creates no migration on the server.
            var folder = App.CustomerService.SaveFilesLocally(migrations[0]);

            Assert.Equal(Path.Combine(App.TempPath(), "Testbolaget AB"), folder);
            Assert.True(File.Exists(Path.Combine(folder, "Customers.gzip")));
            Assert.True(File.Exists(Path.Combine(folder, "KOPPLUND.gzip")));
            Assert.Contains(Directory.GetFiles(folder, "*.zip"), zip => Path.GetFileName(zip).StartsWith("Testbolaget AB_"));
            Assert.Empty(Client.Server.Migrations);
        }
    }
}
