// Stand-in for SQL Server (System.Data.SqlClient), which can't be had on this machine.
// SqlConnection hands the work to SQLite through Microsoft.Data.Sqlite. The connection string's
// "Data Source" names the folder and "Initial Catalog" the database: the SQLite file is
// <Data Source>/<Initial Catalog>.db, opened read-write (a missing database fails, as on a server).
// Only the T-SQL that the repositories send and SQLite lacks is rewritten: "... FOR JSON PATH",
// the INFORMATION_SCHEMA.TABLES query and "TOP n".
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : DbConnection
    {
        private readonly SqliteConnection _inner;
        private string _connectionString;

        public SqlConnection(string connectionString)
        {
            _connectionString = connectionString;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var file = Path.Combine(builder["Data Source"].ToString(), builder["Initial Catalog"] + ".db");
            _inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWrite }.ToString());
        }

        public override string ConnectionString { get => _connectionString; set => _connectionString = value; }
        public override string Database => _inner.Database;
        public override string DataSource => _inner.DataSource;
        public override string ServerVersion => _inner.ServerVersion;
        public override ConnectionState State => _inner.State;
        public override void ChangeDatabase(string databaseName) => _inner.ChangeDatabase(databaseName);
        public override void Close() => _inner.Close();
        public override void Open() => _inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCommand { Connection = _inner };

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A SQLite command whose text is turned from T-SQL into SQLite when it runs.
    /// </summary>
    public class SqlCommand : SqliteCommand
    {
        private static readonly Regex ForJsonPath = new Regex(@"\s+FOR\s+JSON\s+PATH\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

        private const string InformationSchemaTables =
            "(SELECT name AS TABLE_NAME, CASE type WHEN 'table' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE " +
            "FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite_%')";

        /// <summary>
        /// The text is rewritten as it is set; the connection is open by then, which the FOR JSON
        /// rewrite needs to learn the columns.
        /// </summary>
        public override string CommandText
        {
            get => base.CommandText;
            set => base.CommandText = value == null ? null : Rewrite(value);
        }

        private string Rewrite(string sql)
        {
            sql = RewriteTop(Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES", InformationSchemaTables, RegexOptions.IgnoreCase));
            return ForJsonPath.IsMatch(sql) ? JsonArrayOf(ForJsonPath.Replace(sql, string.Empty)) : sql;
        }

        /// <summary>
        /// The rows as one JSON array of objects, null columns left out, and no row at all for an
        /// empty result, as SQL Server's FOR JSON PATH gives.
        /// </summary>
        private string JsonArrayOf(string select)
        {
            var columns = new StringBuilder();
            using (var probe = new SqliteCommand(select, (SqliteConnection)Connection))
            using (var reader = probe.ExecuteReader(CommandBehavior.SchemaOnly))
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = reader.GetName(i);
                    columns.Append(i == 0 ? "" : ", ")
                        .Append('\'').Append(name.Replace("'", "''")).Append("', ")
                        .Append('"').Append(name.Replace("\"", "\"\"")).Append('"');
                }
            }

            return "SELECT json_group_array(json(json_patch('{}', json_object(" + columns + ")))) FROM (" + select + ") HAVING count(*) > 0";
        }

        /// <summary>
        /// "SELECT TOP n ..." becomes "SELECT ... LIMIT n", the limit placed at the end of that
        /// select: its closing parenthesis or the end of the text.
        /// </summary>
        private static string RewriteTop(string sql)
        {
            Match match;
            while ((match = Top.Match(sql)).Success)
            {
                var end = match.Index + match.Length;
                var depth = 0;
                for (; end < sql.Length; end++)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')' && depth-- == 0) break;
                }

                sql = sql.Substring(0, match.Index) + "SELECT " + sql.Substring(match.Index + match.Length, end - match.Index - match.Length)
                      + " LIMIT " + match.Groups[1].Value + sql.Substring(end);
            }

            return sql;
        }
    }
}
