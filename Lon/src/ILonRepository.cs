/*
 * Data access contract for company settings, label/value info rows, generic SQL queries with
 * optional parameters, table names and one table's data as JSON.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SelrazoClient.Data;
using Lon.Models;

namespace Lon;

public interface ILonRepository
{
    Company GetCompany();
    List<SPCS_Lön_DBInfo> GetDbInfoRows();
    List<T> GetList<T>(string sql, object param = null);
    Task<string> GetDataAsJson(string tableName);
    string[] GetAllTableNames();
}
