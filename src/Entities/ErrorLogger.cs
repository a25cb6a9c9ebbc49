/*
 * Provides one shared logger for error messages, built on Helpers.Logger and writing under the
 * name "ErrorLogs" in the configured logs folder beneath the startup path.
 */
using System.Windows.Forms;

namespace TerminalManager.Entities
{
    public class ErrorLogger : Helpers.Logger
    {
        /// <summary>
        /// Created on the first read of Instance and returned on every later read.
        /// </summary>
        private static ErrorLogger _instance;

        public static ErrorLogger Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new ErrorLogger();
                }
                return _instance;
            }
        }

        private ErrorLogger() : base($"{Application.StartupPath}\\{GlobalVariables.LogsPath}", "ErrorLogs")
        {
            this.ShowDateTime = true;
            this.AppendDateToFileName = true;
        }
    }
}
