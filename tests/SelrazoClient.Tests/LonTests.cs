/*
 * Tests LonHandler against a SQLite payroll database made by TestDatabase.CreateLonDatabase, whose
 * folder serves as the server.
 */
using System;
using Lon;
using Xunit;

namespace SelrazoClient.Tests
{
    public class LonTests
    {
        [Fact]
        public void LonHandler_reads_the_payroll_database()
        {
            var handler = new LonHandler(new DBSettings(TestDatabase.CreateLonDatabase("Lon1"), "Lon1"));

            Assert.Equal("Lönebolaget AB", handler.GetCompany().CompanyName);
            Assert.Equal("6f1b3c1e-2a1f-4c55-9d56-0b2f1f0a7e11", handler.GetDbInfoValue("CompanyGuid"));
            Assert.Null(handler.GetDbInfoValue("Missing"));
            // The view EmployeeView is not listed; only the tables are expected.
            Assert.Equal(new[] { "CompanySettings", "SPCS_Lön_DBInfo", "Employee", "SyncLog" }, handler.GetAllTableNames());
            Assert.Equal("[{\"EmployeeId\":1,\"Name\":\"Anna\"},{\"EmployeeId\":2}]", handler.GetJsonForTable("Employee").Result);
            // An empty table gives an empty string, not an empty JSON array.
            Assert.Equal("", handler.GetJsonForTable("SyncLog").Result);
        }

        [Fact]
        public void A_missing_payroll_database_fails_to_open()
        {
            // No database of that name exists in the new empty folder, so the first read fails.
            var handler = new LonHandler(new DBSettings(TestDatabase.NewFolder(), "Saknas", "sa", "hemligt"));

            Assert.ThrowsAny<Exception>(() => handler.GetCompany());
        }
    }
}
