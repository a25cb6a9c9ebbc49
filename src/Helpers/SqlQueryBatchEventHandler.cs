/*
 * Declares the callback signature for events that carry SqlQueryBatchEventArgs.
 */
using System.Data.SqlClient;

namespace TerminalManager.Helpers
{
    public delegate void SqlQueryBatchEventHandler(object sender, SqlQueryBatchEventArgs e);
}
