/*
 * Runs SQL Server queries through Dapper, opening a new connection from the stored connection
 * string on each call and disposing it when the call returns. One method reads a whole table as
 * FOR JSON text and joins the returned rows into one string. Another lists base table names. Two
 * run caller-supplied SQL with optional parameters and return either a list or exactly one row.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SelrazoClient.Data
{
    /// <summary>
    /// An abstraction layer and query runner for the database
    /// </summary>
    public class BaseRepository : IBaseRepository
    {
        private readonly string _connectionString;

        public BaseRepository(string connectionString)
        {
            _connectionString = connectionString;
        }        

        public async Task<string> GetDataAsJson(string tableName)
        {
            var sb = new StringBuilder();
            using (IDbConnection db = new SqlConnection(_connectionString))
            {
                db.Open();
                // The table name is bracket-quoted with each ] doubled, so a]b becomes [a]]b], and
                // null becomes the empty name [].
                var retval = await db.QueryAsync<string>("SELECT * FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "] FOR JSON PATH");
                foreach(var line in retval)
                {
                    sb.Append(line);
                }

                return sb.ToString();
            }
        }

        public string[] GetAllTableNames()
        {
            using (IDbConnection db = new SqlConnection(_connectionString))
            {
                db.Open();
                return db.Query<string>(@"SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'").ToArray();
            }
        }

        public List<T> GetList<T>(string sql, object param = null)
        {
            using (IDbConnection db = new SqlConnection(_connectionString))
            {
                db.Open();
                return db.Query<T>(sql, param).ToList();
            }
        }

        public T GetSingle<T>(string sql, object param = null)
        {
            using (IDbConnection db = new SqlConnection(_connectionString))
            {
                db.Open();
                // Dapper's QuerySingle throws unless the query yields exactly one row.
                return db.QuerySingle<T>(sql, param);
            }
        }

    }
}
