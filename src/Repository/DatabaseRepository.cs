using System;
using MySqlConnector;
using TerminalManager.Helpers;

namespace TerminalManager.Repository
{
    public class DatabaseRepository
    {
        /// <summary>
        /// Kept per thread, so the hourly and monthly checkers each query the terminal that they
        /// set up.
        /// </summary>
        [ThreadStatic]
        private static string _connectionString;

        public static string ConnectionString => _connectionString;

        /// <summary>
        /// Sets the connection used by SqlQuery; an empty port keeps the server's default.
        /// </summary>
        public static void GenerateConnectionString(string server, string database, string user, string password, string port)
        {
            var builder = new MySqlConnectionStringBuilder
            {
                Server = server,
                Database = database,
                UserID = user,
                Password = password
            };
            if (port != "")
                builder.Port = Convert.ToUInt32(port);
            _connectionString = builder.ConnectionString;
        }

        /// <summary>
        /// The newest version in the dbversion table; 0 when there is none.
        /// </summary>
        public static decimal GetDbVersion()
        {
            var result = new SqlQuery("SELECT MAX(`version`) AS `version` FROM `dbversion`").ExecuteReader();
            return result.Rows.Count > 0 && result.Rows[0]["version"] != DBNull.Value
                ? Convert.ToDecimal(result.Rows[0]["version"])
                : 0;
        }
    }
}
