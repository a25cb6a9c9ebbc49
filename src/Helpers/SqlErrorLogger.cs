/*
 * Provides one shared logger for SQL errors, writing to SqlErrors.txt in an Errors folder under
 * the startup path; unlike the other loggers it leaves AppendDateToFileName unset.
 */
using System.Windows.Forms;

namespace TerminalManager.Helpers
{
    public class SqlErrorLogger : Logger
    {
        private static SqlErrorLogger _instance;

        public static SqlErrorLogger Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new SqlErrorLogger();
                }
                return _instance;
            }
        }

        private SqlErrorLogger() : base($"{Application.StartupPath}\\Errors", "SqlErrors.txt")
        {
            this.ShowDateTime = true;
        }
    }
}
