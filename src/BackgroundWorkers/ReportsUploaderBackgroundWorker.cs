/*
 * Uploads the report entries the checkers wrote. If GlobalFunctions.IsConnected reports false, the
 * whole run is cancelled. Otherwise, for each scheduled terminal, it gathers the root-level *.json
 * files plus every file in that terminal's subfolder and splits each file into entries. Each entry
 * is posted to an endpoint chosen by the file name; accepted entries are removed and files left
 * empty are deleted. ScheduledTerminals must be set before the worker starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TerminalManager.API;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager.BackgroundWorkers
{
    public class ReportsUploaderBackgroundWorker : BackgroundWorker
    {
        public List<Terminal> ScheduledTerminals;
        private string _reportsFolder;

        public ReportsUploaderBackgroundWorker()
        {
            DoWork += ReportsUploaderBackgroundWorker_DoWork;

            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        private void ReportsUploaderBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TerminalLogger.Instance.Write("Terminal Reports upload starts.");

            if (!GlobalFunctions.IsConnected())
            {
                e.Cancel = true; 
                CancelAsync();
                return;
            }

            foreach (var terminal in ScheduledTerminals)
            {
                // Uses the same naming as the checkers, so this points at the folder they wrote
                // for this terminal.
                _reportsFolder = $"{terminal.BranchId}-{terminal.ClientNetworkId}-{terminal.TerminalNo}-{((Enums.TerminalType) terminal.Type).ToString().ToUpper()}";

                GlobalVariables.TerminalStatus =
                    $"[{terminal.ClientNetworkId}-{terminal.BranchId}] Uploading...";

                if (PostTerminalReports(terminal))
                {
                    GlobalVariables.TerminalStatus =
                        $"[{terminal.ClientNetworkId}-{terminal.BranchId}] Upload complete";

                    TerminalLogger.Instance.Write(
                        $"[{_reportsFolder}] Terminal Reports post successful!");
                }
            }
        }

        private bool PostTerminalReports(Terminal terminal)
        {
            var folder = GlobalVariables.JsonTextFolderPath;

            if (!Directory.Exists(folder))
            {
                TerminalLogger.Instance.Write("Reports folder not found.");
                return false;
            }

            // Root-level JSON files are added for every terminal, so they are retried on each pass
            // until they are emptied and deleted.
            var files = Directory.GetFiles(folder, "*.json");
            var path = folder + "\\" + _reportsFolder;

            if (!Directory.Exists(path))
            {
                TerminalLogger.Instance.Write($"[{_reportsFolder}] Reports folder not found.");
                return false;
            }

            var subdirFiles = Directory.GetFiles(path);

            // An empty or missing terminal folder returns before the root-level files are looked
            // at.
            if (subdirFiles.Length == 0)
            {
                TerminalLogger.Instance.Write($"[{_reportsFolder}] Reports folder is empty.");
                return false;
            }

            files = files.Concat(subdirFiles).ToArray();

            if (!files.Any())
            {
                TerminalLogger.Instance.Write($"[{_reportsFolder}] Reports folder is empty.");
                return false;
            }
            
            foreach (var file in files)
            {
                // The base name selects the endpoint; for example, "autosyncstatus.json" goes to
                // "autosync/isonline".
                string filename = Path.GetFileNameWithoutExtension(file);

                var fileContents = ConverterHelper.JsonFileToString(file);

                // Once the marker is split off, each entry looks like " [time]\r\nClient Header:
                // [7 2 5 1 3]\r\n{json}".
                foreach (var json in fileContents.Split(new[] {"Report DateTime:"}, StringSplitOptions.RemoveEmptyEntries))
                {
                    var contents = json.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);

                    // Entries with fewer than three lines are skipped and stay in the file.
                    if (contents.Length >= 3)
                    {
                        // Every character other than digits and backslash becomes a space and the
                        // ends are trimmed, so "Client Header: [7 2 5 1 3]" becomes "7 2 5 1 3".
                        var client = Regex.Replace(contents[1], @"[^\\0-9]", " ").Trim();
                        var data = contents[2];

                        // Blocks the worker until each post finishes, so entries go out one at a
                        // time.
                        var result = Task.Run(async () => await Request.Post(GetEndpointByFileName(filename), data, client)).Result;

                        if (result)
                        {
                            TerminalLogger.Instance.Write($"[{_reportsFolder}] {filename} report uploaded successfully!");
                            // The file is read again and only this entry, with its marker, is cut
                            // out, so a failed entry stays in the file for the next run.
                            var reportContents = File.ReadAllText(file);
                            reportContents = reportContents.Replace("Report DateTime:" + json, "");
                            File.WriteAllText(file, reportContents);
                        }
                        else
                        {
                            TerminalLogger.Instance.Write($"[{_reportsFolder}] {filename} report upload fail! Check error logs.");
                        }
                    }
                }

                // The file is deleted only when nothing but whitespace is left.
                if (File.ReadAllText(file).Trim().Length == 0)
                {
                    File.Delete(file);
                }
            }

            // Returns true once the files were gone through, even if some uploads failed; the
            // caller then marks the terminal complete.
            return true;
        }

        /// <summary>
        /// Maps report file names to API paths; any other name yields an empty endpoint string.
        /// </summary>
        private string GetEndpointByFileName(string filename)
        {
            var endpoint = "";

            switch (filename)
            {
                case "manualsync":
                    endpoint = "manualsync/setting";
                    break;
                case "autosync":
                    endpoint = "autosync/setting";
                    break;
                case "serversettings":
                    endpoint = "server/setting";
                    break;
                case "branches":
                    endpoint = "server/branches";
                    break;
                case "ptuinformation":
                    endpoint = "pos/ptu";
                    break;
                case "readings":
                    endpoint = "pos/readings";
                    break;
                case "possettings":
                    endpoint = "pos/settings";
                    break;
                case "dbsettings":
                    endpoint = "database/settings"; 
                    break;
                case "unitspecs":
                    endpoint = "hardware/unitspecs"; 
                    break;
                case "hardwaresettings":
                    endpoint = "hardware/settings"; 
                    break;
                case "autosyncstatus":
                    endpoint = "autosync/isonline"; 
                    break;
                case "errors":
                    endpoint = "error/report";
                    break;
            }

            return endpoint;
        }
    }
}
