/*
 * Runs a check of every stored terminal on a background thread. Before the loop it reads the
 * branch ids of running AutoSync processes once. Then, for each terminal, it sets the shared
 * Terminal, PostClient and _reportsFolder fields that every helper method reads, so the helpers
 * only give meaningful results after those fields are set for the current terminal. Depending on
 * the terminal type it logs whether a server and a branch's POS terminals are reachable. It then
 * checks the Autosync install and writes settings and online-status reports into that terminal's
 * report folder, raising error reports for missing pieces.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;
using TerminalManager.API;
using TerminalManager.Entities;
using TerminalManager.Helpers;
using TerminalManager.Repository;

namespace TerminalManager.BackgroundWorkers
{
    public class HourlyCheckerBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Public and overwritten for each terminal in the loop, so once the run ends it holds the
        /// last terminal processed.
        /// </summary>
        public Terminal Terminal;
        public string PostClient;
        /// <summary>
        /// The per-terminal folder name that report writes and error reports go into; the uploader
        /// builds the same name to find them.
        /// </summary>
        private string _reportsFolder;

        public HourlyCheckerBackgroundWorker()
        {
            DoWork += HourlyCheckerBackgroundWorker_DoWork;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        private void HourlyCheckerBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TerminalLogger.Instance.Write("[Hourly] Terminal Checking Started");

            GlobalVariables.TerminalStatus = "checking in progress...";

            // Null when no AutoSync process is running or reading them failed; the checks below
            // then treat every branch as not running.
            var runningAutosyncBranches = GetRunningAutosync();

            foreach (var terminal in TerminalRepository.Instance.GetTerminals())
            {
                Terminal = terminal;
                // For BranchId 5, ClientNetworkId 2, TerminalNo 1 and type POS this is
                // "5-2-1-POS".
                _reportsFolder = $"{terminal.BranchId}-{terminal.ClientNetworkId}-{terminal.TerminalNo}-{((Enums.TerminalType)terminal.Type).ToString().ToUpper()}";

                // Sets the database connection used by the branch queries, GetDbVersion and the
                // repository calls for this terminal, so it must run before them.
                DatabaseRepository.GenerateConnectionString(Terminal.Server, Terminal.Database, Terminal.Username, Terminal.Password, Terminal.Port);

                var values = new List<string>
                {
                    Terminal.BranchId.ToString(), Terminal.TerminalNo.ToString(), Terminal.Type.ToString()
                };

                GlobalVariables.ClientDetails = Settings.Instance.ClientId + " " + terminal.ClientNetworkId;
                // Appends branch, terminal number and the numeric type to the client details,
                // separated by spaces: client id 7, network 2, branch 5, terminal 1 and type 3
                // give "7 2 5 1 3".
                PostClient = values.Aggregate(GlobalVariables.ClientDetails, (current, details) => current + " " + details);

                // MARKET_LITE and POS ask about branch 10's server, and SERVER checks the server
                // of its own branch. MARKET_LITE and VSS also list the POS terminals of their
                // branch. Types outside these four are only logged as invalid and still go on to
                // the Autosync check.
                switch (Terminal.Type)
                {
                    case (int)Enums.TerminalType.MARKET_LITE:
                        LogServerStatus(10);
                        LogPosStatus(Terminal.BranchId);
                        break;
                    case (int)Enums.TerminalType.POS:
                        LogServerStatus(10);
                        break;
                    case (int)Enums.TerminalType.SERVER:
                        LogServerStatus(Terminal.BranchId);
                        break;
                    case (int)Enums.TerminalType.VSS:
                        LogPosStatus(Terminal.BranchId);
                        break;
                    default:
                        ErrorLogger.Instance.Write("Invalid Terminal Type!");
                        break;
                }

                var autosyncPath = Terminal.AutosyncPath;

                // With no Autosync path, a missing-Autosync error is raised only when there is
                // also no Manualsync path and the database version is at least 2.9. With a
                // Manualsync path, only the running status is reported, without a settings report.
                // With neither path on an older database, nothing is reported.
                if (autosyncPath == "")
                {
                    if (Terminal.ManualsyncPath == "" && DatabaseRepository.GetDbVersion() >= 2.9m)
                    {
                        var message = "No Autosync/Manualsync found";
                        ErrorLogger.Instance.Write(message);
                        ErrorReporter.Instance.WriteErrorReport("A000" + (int)ErrorCodes.Autosync.AutosyncNotFound,
                            message, PostClient, _reportsFolder);
                    }
                    else if (Terminal.ManualsyncPath != "")
                    {
                        PostAutosyncStatus(runningAutosyncBranches != null &&
                                           runningAutosyncBranches.Contains(Terminal.BranchId));
                    }
                }
                else if (Directory.Exists(autosyncPath))
                {
                    // A missing AutoSync.exe or Settings.xml stops work on this terminal, so
                    // neither the settings report nor the status report is written for it.
                    if (!File.Exists(autosyncPath + "\\AutoSync.exe"))
                    {
                        var message = "AutoSync.exe not found! Invalid Autosync path on Branch " + Terminal.BranchId;
                        ErrorLogger.Instance.Write(message);
                        ErrorReporter.Instance.WriteErrorReport("A000" + (int)ErrorCodes.Autosync.AutosyncExeNotFound,
                            message, PostClient, _reportsFolder);
                        continue;
                    }

                    if (!File.Exists(autosyncPath + "\\Settings.xml"))
                    {
                        var message = "Settings.xml not found! Invalid Autosync path on Branch " + Terminal.BranchId;
                        ErrorLogger.Instance.Write(message);
                        ErrorReporter.Instance.WriteErrorReport("A000" + (int)ErrorCodes.Autosync.MissingSettings,
                            message, PostClient, _reportsFolder);
                        continue;
                    }

                    // Settings are written before status; both reports depend on the fields set at
                    // the top of the loop.
                    PostAutosyncSettings();
                    PostAutosyncStatus(runningAutosyncBranches != null && runningAutosyncBranches.Contains(Terminal.BranchId));
                }
                else
                {
                    // A configured path that does not exist is only logged; no error report is
                    // written and no status is posted.
                    ErrorLogger.Instance.Write(
                        "Invalid Autosync directory path on Branch " + terminal.BranchId + ". Directory does not exist.");
                }
            }
        }

        /// <summary>
        /// Writes the current Autosync version, path and settings as one report entry. Each entry
        /// is a header line with the time, a "Client Header" line and the JSON, separated by CRLF;
        /// the uploader splits on these to find the client digits and the payload.
        /// </summary>
        private void PostAutosyncSettings()
        {
            var jsonData = new Dictionary<string, object>
            {
                {"datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                {"version", TerminalRepository.GetAutosyncVersion(Terminal.AutosyncPath)},
                {"directory", Terminal.AutosyncPath},
                {"setting", TerminalRepository.GetSettings(Terminal.AutosyncPath, "autosync")}               
            };

            var json = ConverterHelper.JsonConverter(jsonData);
            json = "Report DateTime: [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                   "]\r\nClient Header: [" + PostClient + "]\r\n" +
                   json;

            TerminalLogger.Instance.Write(ReportsHelper.WriteReport("autosync", json, _reportsFolder)
                ? $"[{_reportsFolder}] Autosync settings reports generated successfully."
                : $"[{_reportsFolder}] Autosync settings reports failed! Check error logs.");
        }

        /// <summary>
        /// Always writes an Online/Offline status report. When the status is false it also logs and
        /// raises the Offline error, whose code is "A0005".
        /// </summary>
        private void PostAutosyncStatus(bool status)
        {
            if (status)
            {
                TerminalLogger.Instance.Write($"[{_reportsFolder}] Autosync is running.");
            }
            else
            {
                var message = $"[{_reportsFolder}] Autosync is not running";
                TerminalLogger.Instance.Write(message);
                ErrorReporter.Instance.WriteErrorReport(
                    "A000" + (int)ErrorCodes.Autosync.Offline,
                    message, PostClient, _reportsFolder);
            }

            var jsonData = new Dictionary<string, object>
            {
                {"datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                {"terminalno", Terminal.TerminalNo},
                {"status", status ? "Online" : "Offline"}
            };

            var json = ConverterHelper.JsonConverter(jsonData);
            json = "Report DateTime: [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                   "]\r\nClient Header: [" + PostClient + "]\r\n" +
                   json;

            TerminalLogger.Instance.Write(ReportsHelper.WriteReport("autosyncstatus", json, _reportsFolder)
                ? $"[{_reportsFolder}] Autosync status reports generated successfully."
                : $"[{_reportsFolder}] Autosync status reports failed! Check error logs.");
        }

        /// <summary>
        /// Finds each running process named AutoSync, takes the folder of its executable and reads
        /// Setting/Application/BranchId from the Settings.xml there, skipping processes whose
        /// folder has no such file. Any failure, such as an unreadable process module, a missing
        /// element or a non-numeric id, discards the whole list and returns null, which the loop
        /// treats as no branch running.
        /// </summary>
        private List<int> GetRunningAutosync()
        {
            try
            {
                var procs = Process.GetProcessesByName("AutoSync");
                if (procs.Length == 0) return null;
                return (from process in procs
                        select Path.GetDirectoryName(process.MainModule.FileName)
                    into dir
                    where File.Exists(dir + "\\Settings.xml")
                    select XDocument.Load(dir + "\\Settings.xml")
                    into doc
                    select doc.Element("Setting").Element("Application")
                    into application
                    select Convert.ToInt32(application.Element("BranchId").Value)).ToList();
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("Error when checking running Autosync: " + e.Message);
                return null;
            }
        }

        private void LogServerStatus(int branchid)
        {
            // Decided by the current terminal's own branch, not by the argument: a terminal on
            // branch 10 is logged as online without any query or connection attempt.
            if (Terminal.BranchId == 10)
            {
                TerminalLogger.Instance.Write(
                    "[" + _reportsFolder + "] Server state for branch " + branchid + " is Online.");
                return;
            }

            const string getServerIpQuery = @"SELECT 
                                `sqlserver` as `serverip` 
                            FROM 
                                `branch` 
                            WHERE 
                                `show` = 1 AND `wid` = ";

            // branchid is an int, so the query ends in a plain number, for example "`wid` = 10".
            var query = getServerIpQuery + branchid;
            var sql = new SqlQuery(query);
            var ipaddress = sql.ExecuteReader();

            // Only the first matching row's address is probed; with no row, the branch is logged
            // as missing from the branch table.
            if (ipaddress.Rows.Count > 0)
            {
                var serverip = ipaddress.Rows[0]["serverip"].ToString();
                TerminalLogger.Instance.Write($"[{_reportsFolder}] Server state for branch {branchid} is {(CheckState(serverip) ? "Online" : "Offline")}");
                return;
            }

            ErrorLogger.Instance.Write($"[{_reportsFolder}] Branch {branchid} does not exist on branch table.");
        }

        /// <summary>
        /// Probes every POS terminal row for the branch. Each probe waits about 800 ms, so a branch
        /// with five terminals takes around four seconds.
        /// </summary>
        private void LogPosStatus(int branchid)
        {
            var terminals = BranchRepository.GetAllPosTerminals(branchid);

            if (terminals == null)
            {
                TerminalLogger.Instance.Write("[" + _reportsFolder + "] No existings terminals on terminal table for branch " + branchid);
                return;
            }

            for (var i = 0; i < terminals.Rows.Count; i++)
            {
                // The terminalno column must parse as an int; otherwise int.Parse throws out of
                // the worker.
                var terminalno = int.Parse(terminals.Rows[i]["terminalno"].ToString());
                var serverip = terminals.Rows[i]["sqlserver"].ToString();
                TerminalLogger.Instance.Write(
                    $"[{_reportsFolder}] Branch {branchid} Terminal {terminalno} State is {(CheckState(serverip) ? "Online" : "Offline")}");
            }
        }

        /// <summary>
        /// Tries a TCP connection to port 80 and waits a fixed 800 ms. A host that answers more
        /// slowly counts as offline. The callback's result is not used, and the return value reads
        /// Connected directly before the client is closed.
        /// </summary>
        private bool CheckState(string ipAddress)
        {
            var result = false;
            // Only "localhost", in any letter case, is mapped to the loopback address; other names
            // and addresses pass through unchanged.
            ipAddress = ipAddress.ToLower().Equals("localhost") ? "127.0.0.1" : ipAddress;

            // Disposing the client at the end of the block closes the socket whether or not the
            // connection finished.
            using (var client = new TcpClient())
            {
                client.BeginConnect(ipAddress, 80, asyncResult =>
                {
                    try
                    {
                        result = client.Connected;
                    }
                    catch (NullReferenceException e)
                    {
                        Console.WriteLine("Client closed before connected: " + e);
                    }
                }, null);
                System.Threading.Thread.Sleep(800);

                return client.Connected;
            }
        }
    }
}
