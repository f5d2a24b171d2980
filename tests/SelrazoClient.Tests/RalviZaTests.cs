/*
 * Unit tests of RalviZa's model and helper types that need no server or database. They cover name
 * cleanup in Migration and SourceCompany, the admin data path, status texts, progress reporting
 * and an encryption round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalviZa;
using Xunit;

namespace SelrazoClient.Tests
{
    public class RalviZaTests
    {
        [Fact]
        public void Migration_strips_customer_number_and_org_number_from_the_name()
        {
            // The raw name has the customer number in front and the org number after it. Both are
            // stripped, and the org number is given its dash.
            var migration = new Migration(ProgramSource.Bureau, SourceType.Admin, true, "data", "12 Firma AB 556677-8899", "5566778899", null, "12");

            Assert.Equal("Firma AB", migration.Name);
            Assert.Equal("556677-8899", migration.OrgNumber);
        }

        [Fact]
        public void AdminDataPath_is_the_bureau_customers_admin_folder_or_the_company_folder()
        {
            // For a bureau customer with a customer number, the admin data is expected in
            // Bokf/Admin below the data path; in the other case the data path itself is used.
            Assert.Equal(Path.Combine("data", "Bokf", "Admin"), new Migration(ProgramSource.VismaBureauStod, SourceType.BUREAU, true, "data", "A", "5566778899", null, "1").AdminDataPath);
            Assert.Equal("data", new Migration(ProgramSource.VismaAdvisor, SourceType.BUREAU, true, "data", "A", "5566778899", null, null).AdminDataPath);
            Assert.False(new Migration(ProgramSource.LON, SourceType.LON, true, "data", "A", "5566778899", null, null).HasGalbemexAdmin);
        }

        [Fact]
        public void Status_text_follows_the_status_and_an_unknown_one_throws()
        {
            var migration = new Migration(ProgramSource.Admin, SourceType.Admin, true, "data", "A", "5566778899", null, null);

            migration.MigrationStatus = ClientMigrationStatus.FilesUploaded;
            Assert.Equal("Filer uppladdade", migration.ClientMigrationStatusFriendly);

            // A value outside the enum makes the friendly text throw.
            migration.MigrationStatus = (ClientMigrationStatus)99;
            Assert.Throws<ArgumentOutOfRangeException>(() => migration.ClientMigrationStatusFriendly);
        }

        [Fact]
        public void SourceCompany_name_drops_customer_number_and_org_number()
        {
            var company = new SourceCompany("7 Bolaget AB 5566778899", "5566778899", true, "data", null, SourceType.Admin) { AoCustomerNumber = "7" };

            Assert.Equal("Bolaget AB", company.Name);
            Assert.Equal("556677-8899", company.OrgNo);
        }

        [Fact]
        public void ProgressHandler_reports_the_steps_with_header_and_details()
        {
            var reports = new List<string>();
            // With four steps each report carries 25. A text is added after the header with a
            // colon, and a new header replaces the old one.
            var handler = new ProgressHandler(4, new SynchronousProgress(c => reports.Add(c.Value + " " + c.Text)));

            handler.SetHeader("Bolaget");
            handler.Report(handler.Step);
            handler.Report("Skickar");
            handler.SetHeader("Nästa");
            handler.Report();

            Assert.Equal(new[] { "25 Bolaget", "25 Bolaget: Skickar", "25 Nästa" }, reports);
        }

        [Fact]
        public void EncryptionDecryption_round_trips_and_needs_the_same_secret()
        {
            var cipher = EncryptionDecryption.Encrypt("hemlig text", "nyckel");

            Assert.NotEqual("hemlig text", cipher);
            Assert.Equal("hemlig text", EncryptionDecryption.Decrypt(cipher, "nyckel"));
            // Decrypting with a different secret must throw rather than return other text.
            Assert.ThrowsAny<Exception>(() => EncryptionDecryption.Decrypt(cipher, "annan"));
        }
    }
}
