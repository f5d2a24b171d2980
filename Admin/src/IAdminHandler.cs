/*
 * Declares a handler that exposes a database name and instance, gathers all data in one call under
 * given migration settings, opens a program by file name and returns the company.
 */
using Admin.Models;
using RalviZa;

namespace Admin
{
    public interface IAdminHandler
    {
        string DbName { get; }
        string DbInstance { get; }
        AdminData GetData(ProgressHandler progressHandler, string programSource, AdminMigrationSettings migrationSettings);
        void OpenAdmin(string exeFileName);
        Company GetCompany();
    }
}
