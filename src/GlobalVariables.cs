using System.IO;
using System.Windows.Forms;

namespace TerminalManager
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Folder name of the logs under the program's folder.
        /// </summary>
        public static string LogsPath = "Logs";

        /// <summary>
        /// Folder that holds the reports waiting for upload, one subfolder per terminal.
        /// </summary>
        public static string JsonTextFolderPath = Path.Combine(Application.StartupPath, "Reports");

        public static string TerminalStatus = "";
        public static string ClientDetails = "";
    }
}
