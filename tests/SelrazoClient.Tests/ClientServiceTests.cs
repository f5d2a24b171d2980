/*
 * Tests of the client's calls to the migration server and of its local services, each starting App
 * through Client so that it reads the test configuration and talks to the test server on its fixed
 * port. Most tests sign in first with Client.StartAndSignIn, which also empties the server's
 * stored migrations. They then set up server fields or source companies and check what App's
 * services return or write. The server object is static and shared by every test in the assembly,
 * which is why parallel runs are turned off and why FailingCall is reset in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using RalviZa;
using SelrazoClient.Models.Exceptions;
using SelrazoClient.Services;
using SelrazoClient.Services.VismaUpdate;
using Xunit;

namespace SelrazoClient.Tests
{
    public class ClientServiceTests
    {
        [Fact]
        public async Task The_customer_list_matches_migrations_by_customer_id_or_org_number_digits()
        {
            // Signing in empties the server's migration list, so only the two migrations added
            // below can be matched.
            Client.StartAndSignIn("Source=VismaBureauStod");
            // This one can only be matched by customer id: the first source company carries its
            // CustomerId but a different org number. Status 40 is expected to show as the
            // completed text checked below.
            var byId = new MigrationServer.StoredMigration { Id = Guid.NewGuid(), CustomerId = Guid.NewGuid(), OrganizationNumber = "111111-1111", Status = 40 };
            // This one is stored without a dash, while the second source company gives the same
            // ten digits with a dash, so it can only be matched by the org number's digits. The
            // old ClientVersion, together with AllowUploadFiles, is expected to become
            // CouldNotUploadTimeout with one error.
            var byOrgNo = new MigrationServer.StoredMigration { Id = Guid.NewGuid(), CustomerId = Guid.NewGuid(), OrganizationNumber = "2222222222", Status = 10, AllowUploadFiles = true, ClientVersion = "0.9" };
            Client.Server.Migrations.AddRange(new[] { byId, byOrgNo });
            // The fourth company passes false as its third argument, and it is the one the list
            // leaves out. The third company matches no migration, so it keeps a null Id and the
            // status New.
            App.SetSourceCustomers(new List<ISourceCompany>
            {
                new SourceCompany("Ett AB", "9999999999", true, "a", byId.CustomerId, SourceType.BUREAU),
                new SourceCompany("Två AB", "222222-2222", true, "b", null, SourceType.BUREAU),
                new SourceCompany("Tre AB", "3333333333", true, "c", null, SourceType.BUREAU),
                new SourceCompany("Fyra AB", "4444444444", false, "d", null, SourceType.BUREAU)
            });

            var migrations = await App.CustomerService.GetCustomers();

            Assert.Equal(new[] { "Ett AB", "Två AB", "Tre AB" }, migrations.Select(m => m.Name));
            Assert.Equal(byId.Id, migrations[0].Id);
            Assert.Equal("Slutförd", migrations[0].ClientMigrationStatusFriendly);
            Assert.Equal(byOrgNo.Id, migrations[1].Id);
            Assert.Equal(byOrgNo.CustomerId, migrations[1].CustomerId);
            Assert.Equal(ClientMigrationStatus.CouldNotUploadTimeout, migrations[1].MigrationStatus);
            Assert.Equal("Filuppladdningen har skett med en för gammal version", migrations[1].Errors.Single().Message);
            Assert.Null(migrations[2].Id);
            Assert.Equal(ClientMigrationStatus.New, migrations[2].MigrationStatus);
        }

        [Fact]
        public void Sign_in_exchanges_the_code_refreshes_an_expired_token_and_drops_a_refused_one()
        {
            // UserEmail is set before signing in, so both the session's user and the saved client
            // data pick it up.
            Client.Server.UserEmail = "anna@example.test";
            Client.StartAndSignIn("Source=VismaAdvisor");

            Assert.Equal("anna@example.test", App.CurrentSession.VonIdUser.Email);
            Assert.Equal("anna@example.test", App.ClientData.UserEmail);
            Assert.Equal("onlinetjänsten", App.TargetProgramName);
            Assert.Equal("Flytta företag", App.MigrationApiSettings.StartPage.Title);
            Assert.True(App.OptionsManager.IsFeatureFlagEnabled("VLS_migration"));

            // The token outlives the run.
            var signedIn = App.VonToken.access_token;
            // A second start without signing in must load the saved token, so the access token
            // must be unchanged.
            Client.Start("Source=VismaAdvisor");
            Assert.Equal(signedIn, App.VonToken.access_token);

            // Backdating the expiry forces a refresh, which must succeed, give a new access token
            // and not be expired itself.
            App.VonToken.ExpireTime = DateTime.Now.AddMinutes(-1);
            Assert.True(App.VismaConnectHandler.UpdateRefreshToken());
            Assert.NotEqual(signedIn, App.VonToken.access_token);
            Assert.False(App.VonToken.HasExpired());

            // A refresh token the server does not know makes the refresh fail. The token is then
            // expected to be cleared both in memory and in what the next start loads.
            App.VonToken.refresh_token = "okänd";
            Assert.False(App.VismaConnectHandler.UpdateRefreshToken());
            Assert.Null(App.VonToken);
            Client.Start("Source=VismaAdvisor");
            Assert.Null(App.VonToken);
        }

        [Fact]
        public async Task The_update_check_finds_and_downloads_a_newer_version_only()
        {
            Client.Start("Source=VismaAdvisor");
            var update = new VismaUpdateService();
            var reported = new List<double>();

            // With the server's latest version above the reported current version "0", the check
            // returns true and gives out the download link and the new version string.
            Client.Server.LatestVersion = "9.9.0";
            Assert.True(update.NewerVersionIsAvailable("0", App.ProdId, out var link, out var newVersion));
            Assert.Equal("9.9.0", newVersion);
            // Starting the installer throws a Win32Exception here, and it is swallowed. The
            // downloaded file and the last progress value are checked after it.
            try
            {
                await update.DownloadAndInstallFile(link, newVersion, new SynchronousProgress(c => reported.Add(c.Value)));
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Nothing here can start an installer.
            }

            // The download is expected under App.TempPath() as setup-<version>.exe, and the
            // progress is expected to end at 100.
            Assert.Equal("installer 9.9.0", File.ReadAllText(Path.Combine(App.TempPath(), "setup-9.9.0.exe")));
            Assert.Equal(100, reported.Last());

            // An equal version does not count as newer.
            Client.Server.LatestVersion = App.GetVersion();
            Assert.False(update.NewerVersionIsAvailable("0", App.ProdId, out _, out _));
        }

        [Fact]
        public void The_API_envelope_turns_an_error_into_a_FriendlyException_and_a_500_into_an_ApiResponseException()
        {
            Client.StartAndSignIn("Source=VismaAdvisor");
            var adapter = new MigrationApiAdapter(new ApiRequestHandler(App.OptionsManager.MigrationApiBaseUri));
            var company = new CreateMigrationDto { OrganizationNumber = "556677-8899", CustomerName = "Bolaget", SourceType = SourceType.BUREAU };
            // The first create succeeds. Creating the same org number a second time makes the
            // server answer with an error, which the envelope turns into a FriendlyException.
            adapter.CreateMigration(company);

            // The synchronous calls wrap the failure in an AggregateException, so the test checks
            // its inner exception.
            var friendly = Assert.Throws<AggregateException>(() => adapter.CreateMigration(company)).InnerException;
            Assert.Equal("Det finns redan en överflytt för 556677-8899", Assert.IsType<FriendlyException>(friendly).Message);

            // Guid.Empty names no stored migration, so the call fails with an ApiResponseException
            // that carries the server's own message.
            var failed = Assert.Throws<AggregateException>(() => adapter.FilesUploadDone(Guid.Empty, "1.0.0")).InnerException;
            Assert.Equal("Överflytten " + Guid.Empty + " finns inte", Assert.IsType<ApiResponseException>(failed).ErrorResponse.ErrorMessage);

            // The consent screen's choice reaches the service.
            App.SendAdminBackup = true;
            App.CustomerService.UpdateConcent();
            Assert.True(Client.Server.UploadConsent);

            // A token that has not expired but is unknown to the server reaches the server and is
            // refused as Unauthorized.
            App.DeleteToken();
            App.VonToken = new Models.VonToken { access_token = "unknown", ExpireTime = DateTime.Now.AddHours(1) };
            Assert.Contains("Unauthorized", Assert.Throws<AggregateException>(() => adapter.CreateMigration(company)).InnerException.Message);
        }

        [Fact]
        public void A_failed_customers_call_is_traced_for_the_customer_list()
        {
            Client.StartAndSignIn("Source=VismaBureauStod");
            App.SetSourceCustomers(new List<ISourceCompany> { new SourceCompany("Ett AB", "5555555555", true, "a", null, SourceType.BUREAU) });
            // The trace file may already hold lines from earlier tests. So its length before the
            // call is kept, and only the text written after that point is searched.
            var traceFile = Path.Combine(App.Trace.GetTraceFileDirectory(), App.GetProductName() + ".log");
            var before = File.Exists(traceFile) ? File.ReadAllText(traceFile).Length : 0;
            string Traced() => File.Exists(traceFile) ? File.ReadAllText(traceFile).Substring(before) : "";
            // Makes the server fail the customers call, so that the client writes an error line to
            // the trace file.
            Client.Server.FailingCall = "customers";
            try
            {
                // The message box with the ErrorId comes after the trace line: under Mono it can't be
                // shown and GetCustomers fails, on Windows it waits for a click; so the test waits
                // for the trace line only and leaves the task alone.
                _ = App.CustomerService.GetCustomers();
                // Polls every 100 ms for up to 20 seconds, then asserts once more so that a
                // timeout fails with the text that was traced.
                var deadline = DateTime.Now.AddSeconds(20);
                while (!Traced().Contains("Error: Anropet customers misslyckades") && DateTime.Now < deadline)
                    System.Threading.Thread.Sleep(100);
                Assert.Contains("Error: Anropet customers misslyckades", Traced());
            }
            finally
            {
                // Reset so that later tests, which share the server, get normal answers.
                Client.Server.FailingCall = null;
            }
        }

        [Fact]
        public void A_bureau_file_is_read_and_MergeAdvisor_moves_customer_folders_to_the_current_ids()
        {
            var folder = TestDatabase.NewFolder();
            string Id() => Guid.NewGuid().ToString();
            // moved[0] is a customer's id in the source file and moved[1] its id now, with the
            // same org number. duplicate[0] is in the source, while duplicate[1] and duplicate[2]
            // are two current customers that share one org number, so it has no single target.
            string[] moved = { Id(), Id() }, duplicate = { Id(), Id(), Id() };
            // Each customer's DataPath is a folder named by its id under one shared folder, so the
            // old and new folders are siblings.
            XElement Customer(string id, string orgNo, bool active = true) =>
                new XElement("Customer", new XElement("Id", id), new XElement("No", "1"), new XElement("OrgNo", orgNo), new XElement("Name", "Kund " + orgNo),
                    new XElement("Active", active), new XElement("DataPath", Path.Combine(folder, id)));
            var current = Path.Combine(folder, "MigrationData.xml");
            new XElement("MigrationData", new XAttribute("Source", "Byrå"),
                new XElement("User", new XElement("Email", "byra@example.test")),
                new XElement("Bureau", new XElement("Name", "Byrån"), new XElement("OnlineCompanyId", Id())),
                new XElement("SQLServer", "server"),
                new XElement("Customers", Customer(moved[1], "111111-1111"), Customer(duplicate[1], "222222-2222", false), Customer(duplicate[2], "222222-2222"))).Save(current);
            var source = Path.Combine(TestDatabase.NewFolder(), "MigrationData.xml");
            new XElement("MigrationData", new XElement("Customers", Customer(moved[0], "111111-1111"), Customer(duplicate[0], "222222-2222"))).Save(source);
            // Only the source customers' folders exist before the merge.
            Directory.CreateDirectory(Path.Combine(folder, moved[0]));
            Directory.CreateDirectory(Path.Combine(folder, duplicate[0]));

            var xmlData = new XmlFileService(current).GetMigrationXmlData();
            Assert.Equal("Byrå", xmlData.Source);
            Assert.Equal("byra@example.test", xmlData.User.Email);
            Assert.Equal("server", xmlData.SQLServer);
            Assert.Equal(new[] { true, false, true }, xmlData.Customers.Select(c => c.Active));

            // After the merge, the current id's folder is expected in upper case without dashes,
            // and the old folder is expected to be gone.
            var result = new MergeAdvisor(source, current).Run(default).Result;

            Assert.True(Directory.Exists(Path.Combine(folder, moved[1].Replace("-", "").ToUpper())));
            Assert.False(Directory.Exists(Path.Combine(folder, moved[0])));
            Assert.Equal(moved[0], result.CustomerMoveResults.Single().SourceCustomer.Id);
            // The shared org number gives exactly one error, and that customer's folder stays
            // where it was.
            Assert.Equal("Det finns flera kunder med samma orgnr: 222222-2222", result.Errors.Single().Exception.Message);
            Assert.True(Directory.Exists(Path.Combine(folder, duplicate[0])));
        }

        [Fact]
        public void The_start_adds_the_migrate_setting_to_an_installed_programs_config_once()
        {
            var folder = TestDatabase.NewFolder();
            var config = Path.Combine(folder, "Bureau.exe.config");
            // The config starts with one other setting, so the assert can show that the new
            // setting is added after it and only once.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"Other\" value=\"1\" /></appSettings></configuration>");
            const string appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Bureau.exe";
            // The key is deleted in finally, so it is removed even when a start throws.
            using (var key = Registry.LocalMachine.CreateSubKey(appPath))
                key.SetValue("Path", folder);
            try
            {
                // The second start checks that a setting which is already there is not added
                // again.
                Client.Start("Source=VismaBureauStod");
                Client.Start("Source=VismaBureauStod");
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(appPath);
            }

            // The keys are read in document order.
            var settings = XDocument.Load(config).Descendants("add").Select(e => e.Attribute("key").Value);
            Assert.Equal(new[] { "Other", "Visma.Bureau.ShowMigrateCommand" }, settings);
        }
    }
}
