/*
 * Runs a parameterized MySQL query on the connection string that the calling thread last set in
 * DatabaseRepository, and loads the rows into a DataTable. Each call opens its own connection and
 * disposes it. Errors are logged and swallowed, so callers get an empty table or false and can't
 * tell a failure from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using TerminalManager.Repository;

namespace TerminalManager.Helpers
{
    /// <summary>
    /// Runs a query on the connection that DatabaseRepository.GenerateConnectionString set.
    /// Failures are written to SqlErrorLogger and never thrown.
    /// </summary>
    public class SqlQuery
    {
        private readonly string _query;
        private readonly Dictionary<string, object> _parameters;

        public SqlQuery(string query, Dictionary<string, object> parameters = null)
        {
            _query = query;
            // Null becomes an empty dictionary, so ExecuteReader can loop over it without a check.
            _parameters = parameters ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// The rows of the query; an empty table when it fails.
        /// </summary>
        public DataTable ExecuteReader()
        {
            var table = new DataTable();
            try
            {
                // Reads the string set on the calling thread, so GenerateConnectionString must
                // have run on this same thread first.
                using (var connection = new MySqlConnection(DatabaseRepository.ConnectionString))
                using (var command = new MySqlCommand(_query, connection))
                {
                    // Keys must match the placeholders in the SQL, for example "@branchid".
                    foreach (var parameter in _parameters)
                        command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        table.Load(reader);
                    }
                }
            }
            catch (Exception e)
            {
                // The query is trimmed so that indented SQL logs on one tidy line. Parameter
                // values are not logged.
                SqlErrorLogger.Instance.Write("Query failed: " + _query.Trim() + " Exception: " + e.Message);
            }
            return table;
        }

        public static bool CheckMySqlRemoteConnection()
        {
            try
            {
                using (var connection = new MySqlConnection(DatabaseRepository.ConnectionString))
                {
                    // Opening is the whole test. Disposing on return closes the connection again.
                    connection.Open();
                    return true;
                }
            }
            catch (Exception e)
            {
                SqlErrorLogger.Instance.Write("Connection failed. Exception: " + e.Message);
                return false;
            }
        }
    }
}
