/*
 * Gathers facts about this machine for reports: CPU, memory, OS, machine name, network addresses,
 * free disk space and the last unexpected shutdown. A web lookup adds the public address and
 * location. Each getter works on its own and recomputes its value on every call. The two lookup
 * getters each make a separate HTTP request. Several getters return null when their source has
 * nothing.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TerminalManager.API;
using TerminalManager.Entities;

namespace TerminalManager.Repository
{
    /// <summary>
    /// Facts about the machine that the program runs on, for the monthly reports.
    /// </summary>
    public class HardwareRepository
    {
        /// <summary>
        /// Answers with this machine's public address and its location as JSON; set in App.config.
        /// </summary>
        private static readonly string IpLookupUrl = ConfigurationManager.AppSettings["IpLookupUrl"];

        public static string GetProcessor()
        {
            // Reads the name of the first processor entry. When that registry value is missing, it
            // falls back to the PROCESSOR_IDENTIFIER environment variable, which holds the CPU
            // family and model description instead.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString", null) as string
                   ?? Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
        }

        public static string GetRAMSize()
        {
            // Converts bytes to GB by dividing by 1024³ and rounding to two places. For example,
            // 8,589,934,592 bytes gives "8 GB" and 4,000,000,000 bytes gives "3.73 GB". The
            // decimal mark follows the current culture.
            return Math.Round(new ComputerInfo().TotalPhysicalMemory / 1073741824.0, 2) + " GB";
        }

        public static string GetOSArchitecture()
        {
            // Reports the operating system's bitness, not the process's: a 32-bit build on 64-bit
            // Windows still gives "64-bit".
            return Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
        }

        public static string GetOSVersion()
        {
            return new ComputerInfo().OSFullName;
        }

        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        public static string GetMacAddress()
        {
            // Uppercase hex digits with no separators. Returns null when no interface qualifies.
            return GetNetworkInterface()?.GetPhysicalAddress().ToString();
        }

        public static string GetIpAddress()
        {
            // Takes the first IPv4 unicast address of the chosen interface. Returns null when
            // there is no interface or when it has only IPv6 addresses.
            return GetNetworkInterface()?.GetIPProperties().UnicastAddresses
                .FirstOrDefault(address => address.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
        }

        /// <summary>
        /// Free space of the drive that holds the program, in GB.
        /// </summary>
        public static string GetStorageLeft()
        {
            // DriveInfo is built from the drive root of the program's folder.
            var drive = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
            // AvailableFreeSpace counts only what the current user may use, which under disk
            // quotas can be less than the drive's total free space. The GB rounding is the same as
            // in GetRAMSize.
            return Math.Round(drive.AvailableFreeSpace / 1073741824.0, 2) + " GB";
        }

        /// <summary>
        /// Time of the latest unexpected shutdown (System log event 6008); null when none is found.
        /// </summary>
        public static string GetLastImproperShutdown()
        {
            try
            {
                using (var log = new EventLog("System"))
                {
                    // Reads every entry of the System log on each call, keeping the last one that
                    // matches.
                    var entry = log.Entries.Cast<EventLogEntry>().LastOrDefault(e => e.InstanceId == 6008);
                    // The time is in local time, formatted like the Logger timestamps.
                    return entry?.TimeGenerated.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch (Exception e)
            {
                // Any failure while opening or reading the log, such as missing access rights, is
                // logged and returns null.
                ErrorLogger.Instance.Write("Failed to read the System event log. Exception: " + e.Message);
                return null;
            }
        }

        public static string GetPublicIpAddress()
        {
            // The public address is taken from the lookup answer's "query" field. Returns null
            // when the lookup gives no response.
            return (string)LookUpIp()?["query"];
        }

        public static string GetLocation()
        {
            var lookup = LookUpIp();
            // Joins city, region and country. A missing field gives an empty part, so an answer
            // without all three yields ", , ".
            return lookup == null ? null : $"{lookup["city"]}, {lookup["regionName"]}, {lookup["country"]}";
        }

        private static JObject LookUpIp()
        {
            // Task.Run moves the await off any UI synchronization context while the caller blocks
            // on Result. JObject.Parse throws on an answer that is not JSON, and nothing in this
            // class catches it.
            var response = Task.Run(async () => await Request.Get(IpLookupUrl, false)).Result;
            return response == null ? null : JObject.Parse(response);
        }

        /// <summary>
        /// The first working network interface other than loopback.
        /// </summary>
        private static NetworkInterface GetNetworkInterface()
        {
            // Follows the system's adapter order and excludes only loopback, so an up tunnel or
            // virtual adapter listed first is the one chosen.
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
    }
}
