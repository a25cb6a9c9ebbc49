/*
 * A static constructor builds the working folder, the server, POS and autosync folders, the
 * default configuration and the database rows once per process. Every test class reaches it
 * through Prepare. Tests then rewrite Configuration.xml with WriteConfiguration. They run workers
 * through Run and WaitFor, which pump the message loop so that completion events and the
 * dialog-closing timer fire on this thread. Results are read back with Reports, Posted and
 * SystemLog. Parallel tests are turned off because all tests share static state, the current
 * directory and the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MySqlConnector;
using TerminalManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TerminalManager.Tests
{
    /// <summary>
    /// Lays out what the program finds on a store's machine, in a working folder of its own:
    /// C:\tm\Configuration.xml, a server folder, a POS folder and autosync folders (with the Mono
    /// path rules, "dir\file" is a file beside dir), and the POS database rows in MariaDB.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// This is the first number of each client header and the client id typed into the form.
        /// </summary>
        public const int ClientId = 7;
        public static readonly string ApiAddress = "http://127.0.0.1:5080";
        /// <summary>
        /// The folder where the API keeps one .jsonl file per endpoint. TM_API_STORE overrides the
        /// default path.
        /// </summary>
        public static readonly string ApiStore = Environment.GetEnvironmentVariable("TM_API_STORE") ?? "/tmp/tm-api-store";
        // "tmpass" encrypted as the README says.
        public const string EncryptedPassword = "24Ha/q9qKd3bqzh+4neq6Z==";
        // "wrong", encrypted the same way.
        public const string WrongPassword = "HimXa2ot4mpUOOJL25jHpQ==";

        /// <summary>
        /// A fresh GUID per process keeps separate test runs from sharing files.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "tm-tests-" + Guid.NewGuid().ToString("N"));
        public static string ServerPath => Path.Combine(Folder, "server");
        public static string PosPath => Path.Combine(Folder, "pos");
        public static string AutosyncPath => Path.Combine(Folder, "autosync");
        /// <summary>
        /// This folder is created empty, so it lacks both AutoSync.exe and Settings.xml.
        /// </summary>
        public static string EmptyAutosyncPath => Path.Combine(Folder, "noautosync");
        public static readonly List<string> Dialogs = new List<string>();

        static TestEnvironment()
        {
            Directory.CreateDirectory(Folder);
            // Paths the program treats as relative resolve inside the working folder.
            Environment.CurrentDirectory = Folder;
            GlobalVariables.JsonTextFolderPath = Path.Combine(Folder, "Reports");

            Directory.CreateDirectory(ServerPath);
            // sitecode 5 matches branch 5. The host, database, user and plain password match the
            // seeded MariaDB login.
            WriteXml(ServerPath + "\\backstage\\config.xml",
                "<configuration-file><sitecode>5</sitecode><host>127.0.0.1</host><database>tmpos</database>" +
                "<user>tm</user><password>tmpass</password></configuration-file>");

            Directory.CreateDirectory(PosPath);
            File.WriteAllText(Path.Combine(PosPath, "RetailPOS.exe"), "");
            // terminal=1 gives POS terminals number 1, as in the folder name 5-21-1-POS.
            File.WriteAllText(PosPath + "\\settings.txt",
                $"server=127.0.0.1\r\nuserid=tm\r\npassword={EncryptedPassword}\r\ndatabase=tmpos\r\nsqlport=3306\r\nbranchid=5\r\nterminal=1\r\n");

            Directory.CreateDirectory(AutosyncPath);
            Directory.CreateDirectory(EmptyAutosyncPath);
            // The autosync version read from AutoSync.exe is therefore the program's own assembly
            // version.
            File.Copy(typeof(Settings).Assembly.Location, AutosyncPath + "\\AutoSync.exe");
            WriteXml(AutosyncPath + "\\Settings.xml",
                "<Setting><Application><BranchId>5</BranchId><Interval>15</Interval></Application></Setting>");

            // The default configuration has no terminals.
            WriteConfiguration();
            SeedDatabase();
            // BackgroundWorker takes the current context at RunWorkerAsync, so completion events
            // are posted to this thread's queue and delivered by Application.DoEvents in WaitFor.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            CloseDialogs();
        }

        /// <summary>
        /// File.Exists takes "dir\file.xml" as a name beside dir, while XDocument.Load reads it as
        /// dir/file.xml: the file is written under both.
        /// </summary>
        public static void WriteXml(string path, string xml)
        {
            File.WriteAllText(path, xml);
            Directory.CreateDirectory(Path.GetDirectoryName(path.Replace('\\', '/')));
            File.WriteAllText(path.Replace('\\', '/'), xml);
        }

        /// <summary>
        /// Runs the static constructor once; every test class calls it first.
        /// </summary>
        public static void Prepare() { }

        /// <summary>
        /// ClientBranchId always starts at 0; the installation save replaces it.
        /// </summary>
        public static XElement Terminal(int network, int branch, int type, string server = "", string pos = "", string autosync = "", string manualsync = "")
        {
            return new XElement("Terminal",
                new XElement("ClientNetworkId", network), new XElement("ClientBranchId", 0),
                new XElement("BranchId", branch), new XElement("TerminalType", type),
                new XElement("ServerPath", server), new XElement("PosPath", pos),
                new XElement("AutosyncPath", autosync), new XElement("ManualsyncPath", manualsync));
        }

        public static void WriteConfiguration(params XElement[] terminals)
        {
            WriteConfiguration(ApiAddress, "1", terminals);
        }

        /// <summary>
        /// Replaces the whole configuration file each time; passing no terminals leaves Terminals
        /// empty.
        /// </summary>
        public static void WriteConfiguration(string apiAddress, string apiVersion, params XElement[] terminals)
        {
            new XDocument(new XElement("Configuration", new XElement("Application",
                new XElement("ClientId", ClientId), new XElement("ApiVersion", apiVersion),
                new XElement("ApiServerAddress", apiAddress), new XElement("FtpAddress", ""),
                new XElement("FtpUsername", ""), new XElement("FtpPassword", ""),
                new XElement("Terminals", terminals)))).Save(Settings.XmlFilePath);
        }

        static void SeedDatabase()
        {
            // No port is given, so the default MySQL port 3306 is used, matching sqlport in
            // settings.txt.
            using (var connection = new MySqlConnection("Server=127.0.0.1;Database=tmpos;User ID=tm;Password=tmpass"))
            {
                connection.Open();
                // Every table is emptied first, so each run starts from the same rows. These are
                // branches 5 and 10, terminals 1 and 0 of branch 5, two zreading rows for terminal
                // 1 and one posd row with total 50.
                new MySqlCommand(@"DELETE FROM `branch`; DELETE FROM `terminal`; DELETE FROM `dbversion`;
                    DELETE FROM `zreading`; DELETE FROM `posd`;
                    INSERT INTO `branch` VALUES (5, 'Main', 1, 0, '127.0.0.1'), (10, 'Warehouse', 1, 0, '127.0.0.1');
                    INSERT INTO `terminal` (`terminalno`, `sqlserver`, `branchid`) VALUES (1, '127.0.0.1', 5), (0, '127.0.0.1', 5);
                    INSERT INTO `dbversion` VALUES (2.5), (3.0);
                    INSERT INTO `zreading` (`branchid`, `terminalno`, `date`, `readingdate`, `total`) VALUES
                        (5, 1, '2026-11-30 14:05:00', '2026-11-30', 100), (5, 1, '2026-10-31 14:05:00', '2026-10-31', 90);
                    INSERT INTO `posd` (`branchid`, `terminalno`, `date`, `readingdate`, `total`) VALUES
                        (5, 1, '2026-11-30 15:00:00', '2026-11-30', 50);", connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Closes every message box as it opens and keeps "caption: text", so that no test waits
        /// on a modal dialog.
        /// </summary>
        static void CloseDialogs()
        {
            // A Windows Forms timer ticks only while this thread pumps messages, during WaitFor or
            // inside a message box's own modal loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // The matching forms are copied to an array first, because closing a form changes
                // OpenForms.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Dialogs.Add(form.Text + ": " + text);
                    form.Close();
                }
            };
            timer.Start();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms and pumps messages each time; after 60 seconds it gives up with a
            // TimeoutException.
            var deadline = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.Now > deadline) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static RunWorkerCompletedEventArgs Run(BackgroundWorker worker)
        {
            RunWorkerCompletedEventArgs completed = null;
            // The handler is attached before the start, so a fast completion is not missed.
            worker.RunWorkerCompleted += (sender, e) => completed = e;
            worker.RunWorkerAsync();
            WaitFor(() => completed != null);
            // An exception thrown inside the worker fails the test here. The arguments are
            // returned so the caller can read Result.
            Assert.Null(completed.Error);
            return completed;
        }

        public static string ReportFile(string folder, string report)
        {
            // For example, ("5-21-0-SERVER", "autosync") gives Reports\5-21-0-SERVER joined with
            // autosync.json.
            return Path.Combine(GlobalVariables.JsonTextFolderPath + "\\" + folder, report + ".json");
        }

        /// <summary>
        /// The JSON lines of the reports in a report file.
        /// </summary>
        public static string[] Reports(string folder, string report)
        {
            var file = ReportFile(folder, report);
            // Keeps only lines starting with '{', which drops the Report DateTime and Client
            // Header lines; a missing file gives an empty array.
            return File.Exists(file) ? File.ReadAllLines(file).Where(line => line.StartsWith("{")).ToArray() : new string[0];
        }

        /// <summary>
        /// What the API stand-in keeps for an endpoint: one JSON line per accepted report.
        /// </summary>
        public static string[] Posted(string endpoint)
        {
            // The slash becomes an underscore, so autosync/isonline maps to
            // autosync_isonline.jsonl.
            var file = Path.Combine(ApiStore, endpoint.Replace('/', '_') + ".jsonl");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public static string SystemLog()
        {
            // The log file is named by today's date; "" means nothing has been logged today.
            var file = Path.Combine(Application.StartupPath + "\\" + GlobalVariables.LogsPath, "SystemLogs_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }
    }
}
