using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelrazoClient.Data
{
    /// <summary>
    /// Handles connections to the DB
    /// </summary>
    public interface IBaseRepository
    {
        /// <summary>
        /// Long FOR JSON output is split into multiple rows; they are joined into one string.
        /// https://stackoverflow.com/questions/58647432/long-json-output-from-result-forjsonauto-gets-split-into-multiple-lines
        /// </summary>
        /// <param name="tableName">Just a regular table name</param>
        /// <returns>The data as a string of JSON</returns>
        Task<string> GetDataAsJson(string tableName);

        /// <summary>
        /// Returns names of base tables only, without their schema.
        /// </summary>
        string[] GetAllTableNames();

        /// <summary>
        /// Runs the given SQL with optional parameters and returns every row mapped to T.
        /// </summary>
        List<T> GetList<T>(string sql, object? param = null);

        /// <summary>
        /// Expects exactly one row; zero or several rows cause an exception.
        /// </summary>
        T GetSingle<T>(string sql, object? param = null);
    }
}
