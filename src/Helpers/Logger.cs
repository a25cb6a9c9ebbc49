/*
 * Appends log lines to a text file, optionally prefixed with a timestamp and written to a per-day
 * file. A lock shared by all Logger instances keeps appends from different threads from
 * overlapping.
 */
using System;
using System.IO;

namespace TerminalManager.Helpers
{
    /// <summary>
    /// Appends one line per Write to a text file in Folder, which is created when missing. A name
    /// without extension gets ".txt".
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Static, so two Logger objects that share a file still take turns appending.
        /// </summary>
        private static readonly object WriteLock = new object();
        private readonly string _folder;
        private readonly string _fileName;

        public bool ShowDateTime { get; set; }
        public bool AppendDateToFileName { get; set; }

        public Logger(string folder, string fileName)
        {
            _folder = folder;
            _fileName = fileName;
        }

        public void Write(string message)
        {
            // The file name is rebuilt on every call, so with AppendDateToFileName writes move to
            // a new file after midnight. For example, "errors.log" becomes "errors_" plus today's
            // yyyy-MM-dd plus ".log", and "errors" becomes "errors.txt".
            var extension = Path.GetExtension(_fileName);
            var name = Path.GetFileNameWithoutExtension(_fileName)
                       + (AppendDateToFileName ? "_" + DateTime.Now.ToString("yyyy-MM-dd") : "")
                       + (extension == "" ? ".txt" : extension);
            var line = (ShowDateTime ? "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " : "") + message;

            lock (WriteLock)
            {
                // Does nothing when the folder already exists, so calling it before every append
                // costs only a check.
                Directory.CreateDirectory(_folder);
                File.AppendAllText(Path.Combine(_folder, name), line + Environment.NewLine);
            }
        }
    }
}
