/*
 * Contract for reading company settings, the table names and one table's contents as JSON.
 */
using System.Threading.Tasks;
using Lon.Models;

namespace Lon;

public interface ILonHandler
{
    Company GetCompany();
    Task<string> GetJsonForTable(string tableName);
    string[] GetAllTableNames();
}
