/*
 * Holds a database instance name, a database name and optional credentials, and turns them into a
 * connection string when first asked. The string is built once and cached, so later changes to
 * DbInstance or DbName do not change it. A non-null user name selects user and password login;
 * otherwise integrated security is requested.
 */
using System.Data.Common;

namespace Lon
{
    public class DBSettings
    {
        private readonly string _userName;
        private readonly string _password;
        private string _connectionString;

        public DBSettings(string dbInstance, string dbName, string userName = null, string password = null)
        {
            _userName = userName;
            _password = password;
            DbInstance = dbInstance;
            DbName = dbName;
        }

        public string DbInstance { get; set; }
        public string DbName { get; set; }
        /// <summary>
        /// The first read builds and stores the string; every later read returns that same stored
        /// value.
        /// </summary>
        public string ConnectionString => _connectionString ?? (_connectionString = BuildConnectionString());

        private string BuildConnectionString()
        {
            var connectionStringBuilder = new DbConnectionStringBuilder();
            connectionStringBuilder.Add("Data Source", DbInstance);
            connectionStringBuilder.Add("Initial Catalog", DbName);
            // Only the user name picks the login mode; the password is added exactly as it was
            // passed.
            if (_userName != null)
            {
                connectionStringBuilder.Add("User Id", _userName);
                connectionStringBuilder.Add("Password", _password);
            }
            else
            {
                connectionStringBuilder.Add("integrated security", true);
            }

            return connectionStringBuilder.ToString();
        }
    }
}
