/*
 * Reads terminal data from four sources: the terminal list in the program's configuration XML, an
 * installation folder's Settings.xml, the AutoSync executable's version, and a branch's latest
 * reading row from the database. GetTerminals is reached through a lazily created single instance;
 * the other methods are static. GetLastReading queries whatever connection the calling thread last
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager.Repository
{
    public class TerminalRepository
    {
        private static TerminalRepository _instance;

        /// <summary>
        /// Created on first use without a lock. The class has no fields, so every instance behaves
        /// the same.
        /// </summary>
        public static TerminalRepository Instance => _instance ?? (_instance = new TerminalRepository());

        /// <summary>
        /// The terminals of Configuration.xml, each with its connection details read.
        /// </summary>
        public List<Terminal> GetTerminals()
        {
            // Element returns null when an element is missing, so a missing Configuration,
            // Application or Terminals element throws NullReferenceException. Unlike GetSettings,
            // this method catches nothing.
            var terminals = XDocument.Load(Settings.XmlFilePath).Element("Configuration").Element("Application")
                .Element("Terminals").Elements("Terminal");

            return terminals.Select(element =>
            {
                // An int cast of an XElement throws FormatException on text that is not a number
                // and ArgumentNullException when the element is missing. The string casts give
                // null instead.
                var terminal = new Terminal
                {
                    ClientNetworkId = (int)element.Element("ClientNetworkId"),
                    ClientBranchID = (int)element.Element("ClientBranchId"),
                    BranchId = (int)element.Element("BranchId"),
                    Type = (int)element.Element("TerminalType"),
                    ServerPath = (string)element.Element("ServerPath"),
                    PosPath = (string)element.Element("PosPath"),
                    AutosyncPath = (string)element.Element("AutosyncPath"),
                    ManualsyncPath = (string)element.Element("ManualsyncPath")
                };
                terminal.SetTerminalDetails();
                return terminal;
            }).ToList();
        }

        public static string GetAutosyncVersion(string path)
        {
            // path is the folder itself. GetVersionInfo throws FileNotFoundException when
            // AutoSync.exe is not there.
            return FileVersionInfo.GetVersionInfo(path + "\\AutoSync.exe").ProductVersion;
        }

        /// <summary>
        /// The Setting/Application values of the folder's Settings.xml by element name.
        /// </summary>
        public static Dictionary<string, string> GetSettings(string path, string name)
        {
            try
            {
                // Each child element becomes one entry: its local name is the key and its full
                // text is the value. A repeated element name makes ToDictionary throw, which is
                // caught and returns null just like a missing file. name is used only in the log
                // line.
                return XDocument.Load(path + "\\Settings.xml").Element("Setting").Element("Application").Elements()
                    .ToDictionary(element => element.Name.LocalName, element => element.Value);
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("Failed to read " + name + " Settings.xml. Exception: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The branch's latest posd or z-reading row; null when there is none.
        /// </summary>
        public static DataTable GetLastReading(bool posd, int branchId)
        {
            // The table name comes from one of two fixed literals, so only branchId needs to be a
            // parameter. The rows are sorted newest date first and LIMIT 1 keeps the top one.
            var reading = new SqlQuery(
                "SELECT * FROM `" + (posd ? "posd" : "zreading") + "` WHERE `branchid` = @branchid ORDER BY `date` DESC LIMIT 1",
                new Dictionary<string, object> { { "@branchid", branchId } }).ExecuteReader();
            // An empty table, whether from no rows or from a failed query, gives null, so callers
            // can't tell the two apart.
            return reading.Rows.Count > 0 ? reading : null;
        }
    }
}
