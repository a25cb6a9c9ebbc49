/*
 * Runs the monthly check of every stored terminal except MARKET_LITE ones on a background thread.
 * For each terminal it sets the shared Terminal, PostClient and _reportsFolder fields and points
 * the database connection at the terminal. It then writes unit specs, hardware settings and
 * last-readings reports into the terminal's report folder, in that order. Each report is one entry
 * made of a time header, a client header and a JSON body, the layout the uploader splits apart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TerminalManager.Entities;
using TerminalManager.Helpers;
using TerminalManager.Repository;

namespace TerminalManager.BackgroundWorkers
{
    public class MonthlyCheckerBackgroundWorker : BackgroundWorker
    {
        private Terminal Terminal;
        private string PostClient, _reportsFolder;

        public MonthlyCheckerBackgroundWorker()
        {
            DoWork += MonthlyCheckerBackgroundWorker_DoWork;
            WorkerSupportsCancellation = true;
            WorkerReportsProgress = true;
        }

        private void MonthlyCheckerBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TerminalLogger.Instance.Write("[Monthly] Terminal Checking Started");

            GlobalVariables.TerminalStatus = "checking in progress...";

            foreach (var terminal in TerminalRepository.Instance.GetTerminals())
            {
                Terminal = terminal;
                // Built before the type check, using the same naming as the hourly checker, for
                // example "5-2-1-POS".
                _reportsFolder = $"{Terminal.BranchId}-{Terminal.ClientNetworkId}-{Terminal.TerminalNo}-{((Enums.TerminalType)Terminal.Type).ToString().ToUpper()}";

                // MARKET_LITE terminals are skipped before any connection string is built, so they
                // get none of the three reports.
                if (Terminal.Type == (int)Enums.TerminalType.MARKET_LITE)
                    continue;

                // Needed by PostReadings, which queries the terminal's database.
                DatabaseRepository.GenerateConnectionString(Terminal.Server, Terminal.Database, Terminal.Username,
                    Terminal.Password, Terminal.Port);

                var values =
                    new List<string> {Terminal.BranchId.ToString(), Terminal.TerminalNo.ToString(), Terminal.Type.ToString()};
                
                GlobalVariables.ClientDetails = Settings.Instance.ClientId + " " + terminal.ClientNetworkId;
                // The client header is branch, terminal number and numeric type appended after the
                // client id and network id, separated by spaces, for example "7 2 5 1 3".
                PostClient = values.Aggregate(GlobalVariables.ClientDetails, (current, details) => current + " " + details);

                PostUnitSpecs(terminal);
                PostHardwareSettings(terminal);
                PostReadings();
            }
        }

        /// <summary>
        /// Writes the latest Z reading and POSD records of the branch as one report. The flag
        /// passed to GetLastReading picks between them: false for the Z reading, true for POSD.
        /// </summary>
        private void PostReadings()
        {
            var zreading = TerminalRepository.GetLastReading(false, Terminal.BranchId);
            var posd = TerminalRepository.GetLastReading(true, Terminal.BranchId);

            Dictionary<string, object> zreadingData =
                zreading != null ? ConverterHelper.DataTableToDictionary(zreading) : null;
            Dictionary<string, object> posdData =
                posd != null ? ConverterHelper.DataTableToDictionary(posd) : null;

            // With neither record found, no readings report is written; with only one, the other
            // is sent as null.
            if (zreadingData == null && posdData == null) return;

            if (zreadingData != null)
            {
                // Dates are reformatted to the same 24-hour text layout as the report header.
                zreadingData["date"] = Convert.ToDateTime(zreadingData["date"]).ToString("yyyy-MM-dd HH:mm:ss");
                zreadingData["readingdate"] = Convert.ToDateTime(zreadingData["readingdate"]).ToString("yyyy-MM-dd HH:mm:ss");
            }

            if (posdData != null)
            {
                posdData["date"] = Convert.ToDateTime(posdData["date"]).ToString("yyyy-MM-dd HH:mm:ss");
                posdData["readingdate"] = Convert.ToDateTime(posdData["readingdate"]).ToString("yyyy-MM-dd HH:mm:ss");
            }

            var data = new Dictionary<string, object>
            {
                {"zreading", zreadingData},
                {"posd", posdData}
            };

            var jsonData = new Dictionary<string, object>
            {
                {"datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                {"readings", data}
            };

            // The JSON body goes under a header with the time and the client line; the uploader
            // reads the client digits from the second line and the JSON from the third.
            var json = ConverterHelper.JsonConverter(jsonData);
            json = "Report DateTime: [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                           "]\r\nClient Header: [" + PostClient + "]\r\n" +
                           json;

            TerminalLogger.Instance.Write(ReportsHelper.WriteReport("readings", json, _reportsFolder)
                ? $"[{_reportsFolder}] Readings report generated successfully."
                : $"[{_reportsFolder}] Readings report failed! Check error logs.");
        }

        private void PostUnitSpecs(Terminal terminal)
        {
            // When a terminal is given, Terminal and PostClient are rebuilt from it with the same
            // values the loop already set.
            if (!terminal.Equals(null))
            {
                Terminal = terminal;
                var values = new List<string>
                {
                    Terminal.BranchId.ToString(), Terminal.TerminalNo.ToString(), Terminal.Type.ToString()
                };

                GlobalVariables.ClientDetails = Settings.Instance.ClientId + " " + terminal.ClientNetworkId;
                PostClient = values.Aggregate(GlobalVariables.ClientDetails, (current, details) => current + " " + details);
            }

            // Processor, RAM, architecture and OS version, taken from HardwareRepository rather
            // than from the terminal record.
            var data = new Dictionary<string, object>
            {
                {"processor", HardwareRepository.GetProcessor()},
                {"ram", HardwareRepository.GetRAMSize()},
                {"architecture", HardwareRepository.GetOSArchitecture()},
                {"OS", HardwareRepository.GetOSVersion()}
            };

            var json = "Report DateTime: [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                           "]\r\nClient Header: [" + PostClient + "]\r\n" +
                           ConverterHelper.JsonConverter(data);

            // The report goes to the terminal's folder when a terminal was passed, and to the
            // empty folder name otherwise.
            TerminalLogger.Instance.Write(ReportsHelper.WriteReport("unitspecs", json,
                !terminal.Equals(null) ? _reportsFolder : "")
                ? "Unit specs report generated successfully."
                : "Unit specs report failed! Check error logs.");
        }

        private void PostHardwareSettings(Terminal terminal)
        {
            if (!terminal.Equals(null))
            {
                Terminal = terminal;
                var values = new List<string>
                            {
                                Terminal.BranchId.ToString(), Terminal.TerminalNo.ToString(), Terminal.Type.ToString()
                            };

                GlobalVariables.ClientDetails = Settings.Instance.ClientId + " " + terminal.ClientNetworkId;
                PostClient = values.Aggregate(GlobalVariables.ClientDetails, (current, details) => current + " " + details);
            }

            // Machine name, MAC address, static and public IP, free storage, last improper
            // shutdown and location, all taken from HardwareRepository rather than the terminal
            // record.
            var data = new Dictionary<string, object>
            {
                {"computer_name", HardwareRepository.GetComputerName()},
                {"macaddress", HardwareRepository.GetMacAddress()},
                {"static_ip", HardwareRepository.GetIpAddress()},
                {"storage_left", HardwareRepository.GetStorageLeft()},
                {"forced_shutdown_date", HardwareRepository.GetLastImproperShutdown()},
                {"public_ip", HardwareRepository.GetPublicIpAddress()},
                {"location", HardwareRepository.GetLocation()}
            };

            var json = "Report DateTime: [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                           "]\r\nClient Header: [" + PostClient + "]\r\n" +
                           ConverterHelper.JsonConverter(data);

            TerminalLogger.Instance.Write(ReportsHelper.WriteReport("hardwaresettings", json,
                !terminal.Equals(null) ? _reportsFolder : "")
                ? "Hardware settings report generated successfully."
                : "Hardware settings report failed! Check error logs.");
        }
    }
}
