/*
 * Holds one terminal's identity, folder paths, database connection and remote-access details, and
 * SetTerminalDetails fills the connection fields from files on disk. The Type value picks the
 * source: a backstage config.xml under ServerPath, or a settings.txt or Settings.xml under
 * PosPath. After the connection values, a second read of the same POS file sets TerminalNo. The
 * last step reads the TeamViewer ClientID from the registry by running a reg query through
 * cmd.exe. Type, ServerPath and PosPath must be set before the call.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Xml.Linq;

namespace TerminalManager.Entities
{
    public class Terminal
    {
        public int ClientNetworkId { get; set; }
        public int BranchId { get; set; }

        /*Used for starting the point of all paths*/
        public int Type { get; set; }

        /*
         *  Terminal Path Details
         */
        public string ServerPath { get; set; }
        public string PosPath { get; set; }
        public int TerminalNo { get; set; }

        /*
         *  Database Connection Details
         */
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }
        public string Port { get; set; }

        public string AutosyncPath { get; set; }
        public string ManualsyncPath { get; set; }
        public string TeamViewerID { get; set; }
        public string TeamViewerPass { get; set; }
        public int ClientBranchID { get; set; }

        /// <summary>
        /// Resets and then refills Server, Username, Password, Database, Port and TerminalNo, so a
        /// missing file leaves them empty or zero. Exceptions from loading or parsing the config
        /// files are not caught and reach the caller; only the TeamViewer step logs its errors to
        /// ErrorLogger.
        /// </summary>
        public void SetTerminalDetails()
        {
            XElement ConfigXML;
            // For the POS type no server config path is built, so the config.xml branch below is
            // skipped.
            string ConfigFile = Type == (int)Enums.TerminalType.POS ? "" : this.ServerPath + "\\backstage\\config.xml";
            string PosFile = "";
            this.TerminalNo = 0;

            if (this.Type != (int)Enums.TerminalType.Server)
            {
                // settings.txt is checked first, so it wins when both files exist; the Server type
                // never looks for a POS file.
                if (File.Exists(this.PosPath + "\\settings.txt"))
                {
                    PosFile = this.PosPath + "\\settings.txt";
                }
                else if (File.Exists(this.PosPath + "\\Settings.xml"))
                {
                    PosFile = this.PosPath + "\\Settings.xml";
                }
            }


            // Cleared up front because the text parser below fills each field only while it is
            // still empty, so the first matching line wins.
            this.Server = "";
            this.Username = "";
            this.Password = "";
            this.Database = "";
            this.Port = "";

            // Case labels are raw numbers; labels 4 and 6 load nothing and leave the fields empty.
            switch (Type)
            {
                case 1: //Server
                case 2: //PosServer
                    if (ConfigFile != "" && File.Exists(ConfigFile))
                    {
                        ConfigXML = XDocument.Load(ConfigFile).Element("configuration-file");
                        this.Server = ConfigXML.Element("host").Value;
                        this.Database = ConfigXML.Element("database").Value;
                        this.Username = ConfigXML.Element("user").Value;
                        this.Password = ConfigXML.Element("password").Value;
                    }
                    break;
                case 3: //Terminal
                case 5: //Development
                    if (PosFile != "" && File.Exists(PosFile))
                    {
                        // The format is chosen by whether the path contains "xml" anywhere, not by
                        // checking the extension.
                        if (PosFile.Contains("xml"))
                        {
                            ConfigXML = XDocument.Load(PosFile).Element("Setting").Element("Application");
                            this.Server = ConfigXML.Element("Server").Value;
                            this.Database = ConfigXML.Element("Database").Value;
                            this.Username = ConfigXML.Element("Username").Value;
                            // Both POS formats store the password encrypted and pass it through
                            // EncryptionHelper.Decrypt, while the server config.xml password is
                            // used as read.
                            this.Password = Helpers.EncryptionHelper.Decrypt(ConfigXML.Element("Password").Value);
                            this.Port = ConfigXML.Element("Port").Value;
                        }
                        else
                        {
                            foreach (string setting in File.ReadAllLines(PosFile))
                            {
                                // Stops once the four required values and the port are set.
                                if (this.Server != "" && this.Username != "" && this.Password != "" && this.Database != "" && this.Port != "")
                                {
                                    break;
                                }

                                string settingname = "";
                                string settingvalue = "";

                                // Password lines are matched case-insensitively anywhere in the
                                // line and are not split on '=', so a value containing '=' stays
                                // whole; after trimming, the first 9 characters are dropped, so
                                // "Password=abc" gives "abc".
                                if (setting.ToLower().Contains("password"))
                                {
                                    settingname = "password";
                                    settingvalue = setting.Trim().Substring(9);
                                }
                                else
                                {
                                    // Only the text between the first and second '=' is kept and
                                    // the key is not trimmed, so "Server=db1" sets Server to "db1"
                                    // while "Server = db1" matches no case.
                                    string[] keyvalue = setting.Split(new Char[] { '=' });
                                    settingname = keyvalue[0].ToLower();
                                    settingvalue = keyvalue.Length > 1 ? keyvalue[1] : "";
                                }

                                switch (settingname)
                                {
                                    case "server":
                                        if(this.Server == "")
                                            this.Server = settingvalue;
                                        break;
                                    case "userid":
                                        if (this.Username == "")
                                            this.Username = settingvalue;
                                        break;
                                    case "password":
                                        if (this.Password == "")
                                            this.Password = Helpers.EncryptionHelper.Decrypt(settingvalue.Trim());
                                        break;
                                    case "database":
                                        if (this.Database == "")
                                            this.Database = settingvalue;
                                        break;
                                    case "sqlport":
                                        if (this.Port == "")
                                            this.Port = settingvalue;
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case 4: //PosDevelopment
                    break;
                case 6: //ServerDevelopment
                    break;
            }

            // The terminal number comes from a second pass over the same file, so it is set even
            // when the connection loop stopped early.
            if(this.Type != (int)Enums.TerminalType.Server && PosFile != "")
            {
                if (PosFile.Contains("xml"))
                {
                    ConfigXML = XDocument.Load(PosFile).Element("Setting").Element("Application");
                    // A missing or non-numeric TerminalNumber element throws out of the method.
                    this.TerminalNo = Convert.ToInt32(ConfigXML.Element("TerminalNumber").Value);
                }
                else
                {
                    foreach (string setting in File.ReadAllLines(PosFile))
                    {
                        string[] keyvalue = setting.Split(new Char[] { '=' });
                        string settingname = keyvalue[0].ToLower();
                        string settingvalue = keyvalue.Length > 1 ? keyvalue[1] : "";

                        // Every "terminal" line overwrites the number, so the last one wins; an
                        // empty value gives 0.
                        if (settingname.Equals("terminal"))
                        {
                            this.TerminalNo = settingvalue != "" ? Convert.ToInt32(settingvalue) : 0;
                        }
                    }
                }
            }
            
            // An early return inside this block skips only the TeamViewer lookup, because it is
            // the method's last step.
            try
            {
                // The 32-bit Program Files folder is tried before the plain one.
                string teamViewerFolder = @"C:\Program Files (x86)\TeamViewer";

                if (!Directory.Exists(teamViewerFolder))
                {
                    teamViewerFolder = @"C:\Program Files\TeamViewer";

                    if(!Directory.Exists(teamViewerFolder))
                    {
                        return;
                    }
                }

                // The first TeamViewer.exe found anywhere under the folder decides the version.
                var exeFiles = Directory.GetFiles(teamViewerFolder, "TeamViewer.exe", System.IO.SearchOption.AllDirectories);

                if (exeFiles.Length == 0)
                {
                    return;
                }

                // Takes the text before the first dot of the product version, so "10.0.1" gives
                // "10".
                var majorVersion = FileVersionInfo.GetVersionInfo(exeFiles[0]).ProductVersion.Split('.')[0];
                // On a 64-bit OS the key is read under WOW6432Node; versions 9 and 10 add a
                // Version9 or Version10 subkey, and any other version queries the base key.
                string querystring = Environment.Is64BitOperatingSystem ? "/c reg query HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\TeamViewer" : "/c reg query HKEY_LOCAL_MACHINE\\SOFTWARE\\TeamViewer";

                if (majorVersion == "9")
                {
                    querystring += @"\Version9";
                }
                else if (majorVersion == "10")
                {
                    querystring += @"\Version10";
                }

                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo
                    {
                        FileName = "cmd.exe",
                        Arguments = querystring + " /v ClientID",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = false
                    };
                    process.Start();

                    // ReadToEnd drains the stream, so the loop body runs at most once.
                    while (!process.StandardOutput.EndOfStream)
                    {
                        try
                        {
                            // The second non-empty output line holds the value; splitting it on
                            // four spaces gives name, type and data, and the data's 0x prefix is
                            // removed before HexToDecimal converts it.
                            string[] output = process.StandardOutput.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            output = output[1].Split(new string[] { "    " }, StringSplitOptions.RemoveEmptyEntries);
                            this.TeamViewerID = Helpers.ConverterHelper.HexToDecimal(output[2].Replace("0x", ""));
                            this.TeamViewerPass = "<TEAMVIEWER_PASSWORD>";
                        }
                        catch (Exception e)
                        {
                            // A parse failure is logged and ends the method, leaving TeamViewerID
                            // as it was.
                            ErrorLogger.Instance.Write("Error occurred when trying to retrieve TeamViewer Credentials. Exception: " + e);
                            return;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("Error occurred when trying to retrieve TeamViewer Credentials. Exception: " + e);
            }
        }

    }
}
