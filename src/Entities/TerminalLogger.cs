/*
 * Provides one shared logger for system messages, built on Helpers.Logger and writing under the
 * name "SystemLogs" in the configured logs folder beneath the startup path.
 */
using System.Windows.Forms;

namespace TerminalManager.Entities
{
    public class TerminalLogger : Helpers.Logger
    {
        private static TerminalLogger _instance;

        public static TerminalLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TerminalLogger();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Private, so Instance is the only way to get one, and the first access creates it.
        /// </summary>
        private TerminalLogger() : base($"{Application.StartupPath}\\{GlobalVariables.LogsPath}", "SystemLogs")
        {
            this.ShowDateTime = true;
            this.AppendDateToFileName = true;
        }
    }
}
