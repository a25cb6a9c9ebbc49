/*
 * Runs the hourly and monthly check workers end to end against the files and database rows that
 * TestEnvironment lays out. Each test writes a Configuration.xml listing terminals and runs one
 * worker to completion. It then reads the per-terminal report files and the day's system log.
 * Report folders are named branch-network-terminal number-type. For example, Terminal(21, 5, 1)
 * lands in 5-21-0-SERVER, and Terminal(21, 5, 3) lands in 5-21-1-POS, because the shared
 * settings.txt gives POS terminals number 1.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using TerminalManager.BackgroundWorkers;
using Xunit;
using static TerminalManager.Tests.TestEnvironment;

namespace TerminalManager.Tests
{
    public class CheckerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one, but the
        /// environment's static constructor body runs only once per process.
        /// </summary>
        public CheckerTests()
        {
            Prepare();
        }

        [Fact]
        public void HourlyCheckWritesAutosyncReportsAndReportsMissingAutosync()
        {
            // Of these four terminals, two have a working autosync folder. One points at the
            // folder without AutoSync.exe or Settings.xml, and the type 2 terminal has no autosync
            // path at all.
            WriteConfiguration(
                Terminal(21, 5, 1, server: ServerPath, autosync: AutosyncPath),
                Terminal(21, 5, 3, pos: PosPath, autosync: AutosyncPath),
                Terminal(22, 5, 3, pos: PosPath, autosync: EmptyAutosyncPath),
                Terminal(22, 5, 2, server: ServerPath, pos: PosPath));

            Run(new HourlyCheckerBackgroundWorker());

            // The version comes from AutoSync.exe, which is a copy of the program's own assembly,
            // and Interval 15 comes from that folder's Settings.xml.
            var settings = JObject.Parse(Reports("5-21-0-SERVER", "autosync").Single());
            Assert.StartsWith("1.0.0", (string)settings["version"]);
            Assert.Equal("15", (string)settings["setting"]["Interval"]);
            // The header reads client id 7, network 21, branch 5, terminal number 0 and type 1, in
            // that order.
            Assert.Contains("Client Header: [7 21 5 0 1]", File.ReadAllText(ReportFile("5-21-0-SERVER", "autosync")));
            Assert.Equal("Offline", (string)JObject.Parse(Reports("5-21-1-POS", "autosyncstatus").Single())["status"]);
            Assert.Contains("Client Header: [7 21 5 1 3]", File.ReadAllText(ReportFile("5-21-1-POS", "autosyncstatus")));
            Assert.Contains("[5-21-0-SERVER] Server state for branch 5 is Offline", SystemLog());
            // The POS entry names branch 10, the second seeded branch row, although the terminal
            // is configured for branch 5.
            Assert.Contains("[5-21-1-POS] Server state for branch 10 is Offline", SystemLog());

            // The POS terminal whose autosync folder is empty gets error A0003 and neither of the
            // two autosync reports.
            Assert.Equal("A0003", (string)JObject.Parse(Reports("5-22-1-POS", "errors").Single())["errorcode"]);
            Assert.Empty(Reports("5-22-1-POS", "autosync"));
            Assert.Empty(Reports("5-22-1-POS", "autosyncstatus"));

            // The seeded terminal table has rows 1 and 0 for branch 5; only terminal 1 gets a
            // state line.
            Assert.Contains("[5-22-1-VSS] Branch 5 Terminal 1 State is Offline", SystemLog());
            Assert.DoesNotContain("Terminal 0 State", SystemLog());
            Assert.Equal("A0001", (string)JObject.Parse(Reports("5-22-1-VSS", "errors").Single())["errorcode"]);
        }

        /// <summary>
        /// Nothing listens on port 80 in the first test, so the server reads as Offline there; here
        /// a loopback listener on port 80 makes it Online.
        /// </summary>
        [Fact]
        public void HourlyCheckFindsAnOnlineServerAndClosesItsConnection()
        {
            WriteConfiguration(Terminal(25, 5, 1, server: ServerPath));
            var listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            try
            {
                Run(new HourlyCheckerBackgroundWorker());

                Assert.Contains("[5-25-0-SERVER] Server state for branch 5 is Online", SystemLog());
                // The checker's connection waits in the listener backlog, so it can still be
                // accepted after the worker has finished.
                var socket = listener.AcceptSocket();
                socket.ReceiveTimeout = 2000;
                // A return of 0 means the checker closed its side; if it had left the socket open,
                // the 2-second timeout would throw and fail the test.
                Assert.Equal(0, socket.Receive(new byte[1]));
            }
            finally
            {
                // Stopping in finally releases port 80 even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void MonthlyCheckWritesUnitSpecsHardwareAndReadingsButSkipsMarketLite()
        {
            WriteConfiguration(
                Terminal(23, 5, 1, server: ServerPath),
                Terminal(24, 5, 5, pos: PosPath));

            Run(new MonthlyCheckerBackgroundWorker());

            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(Reports("5-23-0-SERVER", "unitspecs").Single())["architecture"]));
            var hardware = JObject.Parse(Reports("5-23-0-SERVER", "hardwaresettings").Single());
            Assert.Equal(System.Environment.MachineName, (string)hardware["computer_name"]);
            Assert.Equal("127.0.0.1", (string)hardware["public_ip"]);
            Assert.Equal("Springfield, Illinois, United States", (string)hardware["location"]);
            var readings = JObject.Parse(Reports("5-23-0-SERVER", "readings").Single())["readings"];
            // Of the two seeded zreading rows for terminal 1, the later one is reported.
            Assert.Equal("2026-11-30 14:05:00", (string)readings["zreading"]["date"]);
            Assert.Equal(50m, (decimal)readings["posd"]["total"]);
            // A type 5 terminal gets no report folder at all.
            Assert.False(Directory.Exists(GlobalVariables.JsonTextFolderPath + "\\5-24-1-MARKET_LITE"));
        }
    }
}
