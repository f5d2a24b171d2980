/*
 * Runs AdminHandler against company folders that TestDatabase builds, checking what GetData reads
 * for each program version and how migration settings narrow it, the backup zip, the arguments
 * handed to the accounting program, the two validations and FTG.INI reading. Each test asks
 * TestDatabase for its own folder. The expected SIE text and backup contents match what the
 * AdminDriver stub writes: a #RAR line for the year that ends on the date asked, and a zip of the
 * data folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Admin;
using Admin.Models;
using RalviZa;
using Xunit;

namespace SelrazoClient.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Progress reports go to a Progress&lt;ProgressCallback&gt; with no handler attached, so
        /// they are dropped and the tests check only results.
        /// </summary>
        private static ProgressHandler Progress() => new ProgressHandler(1, new Progress<ProgressCallback>());

        [Theory]
        [InlineData("2021", "levens anteckning", "kundens anteckning", "3001")]
        [InlineData("2022", "levens anteckning", "kundens anteckning", "3001")]
        [InlineData("2023.1", "levnotering", "kundnotering", "3001")]
        [InlineData("2024", "levnotering", "kundnotering", "3002")]
        public void GetData_reads_the_company_for_each_program_version(string version, string supplierNote, string customerNote, string salesAccount)
        {
            var folder = TestDatabase.CreateAdminCompany(version);
            var handler = new AdminHandler(folder, null);

            Assert.Equal("Testbolaget AB", handler.GetCompany().NAMN);

            var data = handler.GetData(Progress(), "test", new AdminMigrationSettings { SendAttachments = true });

            // Parsed with the invariant culture, so "2023.1" gives 2023.1 even on a machine whose
            // culture uses a decimal comma, such as Swedish.
            Assert.Equal(decimal.Parse(version, System.Globalization.CultureInfo.InvariantCulture), data.Version);
            Assert.Equal(1001, data.Company.FKTNR);
            Assert.Equal(new[] { "2", "1" }, data.FiscalYears.Select(f => f.AAR_ID));
            Assert.Equal(supplierNote, data.Suppliers.Single().ANTECK_1);
            Assert.Single(data.SupplierLedgerItems);

            // K2 is inactive but kept by its ledger item; K3 is inactive and dropped.
            Assert.Equal(new[] { "K1", "K2", "K4" }, data.Customers.Select(c => c.KUNDNR));
            Assert.Equal(customerNote, data.Customers[0].ANTECK_1);
            Assert.Equal("30 dagar", data.Customers[0].TEXT);
            Assert.Equal(new[] { "Post" }, data.DeliveryMethods.Select(d => d.LEVSAETT));
            Assert.Equal(new[] { "FVL" }, data.DeliveryTerms.Select(d => d.LEVVILLK));

            // Price list "2" is the most used one, and the article number is trimmed.
            var article = data.Articles.Single();
            Assert.Equal("A1", article.ARTNR);
            Assert.Equal(90m, article.PRIS);
            Assert.Equal(25m, article.MOMS);
            Assert.Equal(salesAccount, article.PRMKNTFOERS);
            Assert.Equal(2, data.PriceLists.Count);

            Assert.Equal(3, data.Accounts.Count);
            // For a year ending 2024-12-31 the stub adds one day and takes one year off, giving
            // 2024-01-01, which is the #RAR line checked next; the 2024 file must come first.
            Assert.Equal(new[] { new DateTime(2024, 12, 31), new DateTime(2023, 12, 31) }, data.SieFiles.Select(s => s.EndDate));
            Assert.Contains("#RAR 0 20240101 20241231", Encoding.UTF8.GetString(data.SieFiles[0].FileContent));

            // With SendAttachments on, three objects are expected in this order; PRM is checked
            // only for its opening, an lVersion field.
            Assert.Equal(new[] { "PRM.gzip", "KOPPLUND.gzip", "LEVFKT.gzip" }, data.AdminObjects.Select(o => o.FileMeta.Name));
            Assert.StartsWith("[{\"lVersion\":", data.AdminObjects[0].Json);
            Assert.Equal("[{\"ID\":1,\"DOKNR\":5,\"FILNAMN\":\"faktura.pdf\"}]", data.AdminObjects[1].Json);
        }

        [Fact]
        public void GetData_sends_only_the_financial_years_asked_for_and_their_accounts()
        {
            var handler = new AdminHandler(TestDatabase.CreateAdminCompany(), null);

            // Sending one SIE file keeps just the newest financial year and the accounts whose
            // SLUT falls in 2024; turned-off parts come back as null, not as empty lists.
            var data = handler.GetData(Progress(), "test", new AdminMigrationSettings { SieFilesToSend = 1, SendCustomers = false, SendArticles = false });

            Assert.Null(data.Customers);
            Assert.Null(data.Articles);
            Assert.Equal(new DateTime(2024, 1, 1), data.SieFiles.Single().StartDate);
            Assert.All(data.Accounts, a => Assert.Equal(2024, a.SLUT.Year));
            Assert.Single(data.AdminObjects);
        }

        [Fact]
        public void GetBackupFile_gives_the_backup_of_the_company_folder()
        {
            var handler = new AdminHandler(TestDatabase.CreateAdminCompany(), null);

            var backup = handler.GetBackupFile(Progress(), "Testbolaget AB");

            Assert.StartsWith("ADMBA_Testbolaget AB_", backup.FileName);
            // FTG.INI from the company folder must be in the zip, as the stub's backup zips the
            // whole data folder.
            using (var zip = new ZipArchive(new MemoryStream(backup.Data)))
                Assert.Contains(zip.Entries, e => e.Name == "FTG.INI");
        }

        [Fact]
        public void OpenAdmin_hands_a_data_folder_with_a_space_to_the_program_as_one_argument()
        {
            // A space in the folder name shows whether the path reaches the program as one
            // argument or is split in two.
            var folder = Path.Combine(TestDatabase.NewFolder(), "Mitt bolag");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "FTG.INI"), "[DataSource]\r\nDBInstance=:" + folder + "\r\nDBName=Company\r\n");
            // The program stands in for the accounting program: it writes its arguments, one a line.
            var program = Path.Combine(folder, "SpcsAdm.sh");
            var arguments = Path.Combine(folder, "arguments.txt");
            // printf '%s\n' "$@" writes each argument on its own line, so a path split at the
            // space would show up as two lines in arguments.txt.
            File.WriteAllText(program, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + arguments + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + program + "'").WaitForExit();

            new AdminHandler(folder, null).OpenAdmin(program);

            // The script writes from its own process, so the test polls every 100 ms for up to 20
            // seconds until the file exists and is not empty.
            var deadline = DateTime.Now.AddSeconds(20);
            while ((!File.Exists(arguments) || new FileInfo(arguments).Length == 0) && DateTime.Now < deadline)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(new[] { "/F", folder }, File.ReadAllLines(arguments));
        }

        [Fact]
        public void Validations_list_unrecorded_invoices_and_cost_centers_without_name()
        {
            var clean = new AdminHandler(TestDatabase.CreateAdminCompany(), null);
            Assert.True(clean.ValidateNotRecordedInvoices(out var none, new AdminMigrationSettings()));
            Assert.Empty(none);
            Assert.True(clean.ValidateHasCostcentersWithoutName(out _));

            // Adds one customer invoice and one supplier invoice that the check then reports, and
            // a cost center row whose second column is NULL.
            var handler = new AdminHandler(TestDatabase.CreateAdminCompany(extraSql: @"
INSERT INTO OOF (DOKTYP, FKTTYP, DOKNR, DATUM1, SALDO, KOPPL_DOK3, MAKUL, EJ_KLAR) VALUES ('F', 'F', 6, '2024-04-01', 10, 0, 0, 0);
INSERT INTO LEVFKT (LOEPNR, FDATUM, SALDO, JOURN_NR, MAKUL) VALUES (8, '2024-04-02', 10, NULL, 0);
INSERT INTO RESENH VALUES ('20', NULL, 2);"), null);

            Assert.False(handler.ValidateNotRecordedInvoices(out var invoices, new AdminMigrationSettings()));
            Assert.Equal(new[] { "6 Kundfaktura", "8 Leveranörsfaktura" }, invoices.Select(i => i.InvoiceNumber + " " + i.DocType));
            // With both invoice kinds turned off in the settings, the same rows no longer fail the
            // check.
            Assert.True(handler.ValidateNotRecordedInvoices(out _, new AdminMigrationSettings { SendCustomerInvoices = false, SendSupplierInvoices = false }));

            Assert.False(handler.ValidateHasCostcentersWithoutName(out var costCenters));
            Assert.Equal("20", costCenters.Single().RESENH);
        }

        [Fact]
        public void A_missing_FTG_INI_ends_with_its_message()
        {
            var folder = TestDatabase.NewFolder();

            // Assert.Throws needs the exact type, so a subclass of Exception would fail this test.
            var e = Assert.Throws<Exception>(() => new AdminHandler(folder, null));

            Assert.Equal("Hittar inte filen FTG.INI på sökvägen " + Path.Combine(folder, "FTG.INI"), e.Message);
        }

        [Theory]
        [InlineData("utf-8")]
        [InlineData("iso-8859-1")]
        public void FtgIniHandler_reads_the_database_in_either_encoding(string encoding)
        {
            var path = Path.Combine(TestDatabase.NewFolder(), "FTG.INI");
            // DBName appears under both [Company] and [DataSource]; only the [DataSource] value,
            // Företaget, may be read, and its ö is written differently in each encoding.
            File.WriteAllText(path, "[Company]\r\nDBName=Fel\r\n[DataSource]\r\nDBInstance=:(local)\\SPCS\r\nDBName=Företaget\r\n", Encoding.GetEncoding(encoding));

            var ini = new FtgIniHandler(path);

            Assert.Equal("(local)\\SPCS", ini.DBInstance);
            Assert.Equal("Företaget", ini.DBName);
        }
    }
}
