using System;
using System.IO;
using TerminalManager.Entities;

namespace TerminalManager.Helpers
{
    public static class ReportsHelper
    {
        private static readonly object WriteLock = new object();

        /// <summary>
        /// Appends the text to report.json in the folder that the uploader reads for that folder
        /// name, or in the reports folder itself when folder is empty.
        /// </summary>
        public static bool WriteReport(string report, string text, string folder)
        {
            try
            {
                var path = folder == "" ? GlobalVariables.JsonTextFolderPath : GlobalVariables.JsonTextFolderPath + "\\" + folder;
                lock (WriteLock)
                {
                    // The uploader looks for the reports folder before its subfolder.
                    Directory.CreateDirectory(GlobalVariables.JsonTextFolderPath);
                    Directory.CreateDirectory(path);
                    File.AppendAllText(Path.Combine(path, report + ".json"), text + "\r\n");
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("Failed to write " + report + " report. Exception: " + e.Message);
                return false;
            }
        }
    }
}
