/*
 * Loads application configuration from a fixed XML file into a lazily created shared instance. The
 * first read of Instance constructs Settings, and the constructor parses the children of
 * Configuration/Application into properties. If the file is missing, or anything throws while it
 * is being read, the problem is logged, shown in an error dialog and followed by Program.Restart.
 */
using System;
using System.Xml.Linq;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager
{
    public class Settings
    {
        private static Settings _instance; //singleton instance

        public static readonly string XmlFilePath = @"C:\tm\Configuration.xml";

        public int ClientId { get; set; }
        public string ApiServerAddress { get; set; }
        public int ApiVersion { get; set; }
        public string FtpUsername { get; set; }
        public string FtpPassword { get; set; }
        public string FtpAddress { get; set; }

        public static Settings Instance
        {
            get
            {
                // The object is created on first access, and every later read returns that same
                // object.
                if (_instance == null) //If the setting is null create an instance
                {
                    _instance = new Settings();
                }

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The constructor is public, so each new Settings rereads the file from disk.
        /// </summary>
        public Settings()
        {
            SetValues();
        }

        /// <summary>
        /// Loads the values from the configuration file
        /// </summary>
        private void SetValues()
        {
            string message = "";

            //check if the file exists, if not we're restarting
            if (System.IO.File.Exists(XmlFilePath) == false)
            {
                message = XmlFilePath + " is missing. Terminal Manager will now restart";
                TerminalLogger.Instance.Write(message);
                MessageDialogHelper.ShowErrorDialog(MessageDialog.FileNotFound, message);
                Program.Restart();
            }

            try
            {
                var doc = XDocument.Load(XmlFilePath);
                // If an element is absent, Element returns null and the next .Value throws, which
                // the catch below handles.
                var settings = doc.Element("Configuration").Element("Application");

                // Convert.ToInt32 throws on an empty or non-numeric ClientId, so the file is then
                // treated as corrupted.
                ClientId = Convert.ToInt32(settings.Element("ClientId").Value);

                //temperal vars for parsing validation
                int apiVersionTemp = 0;

                var apiVersion = settings.Element("ApiVersion").Value;
                if (apiVersion.Length > 0)
                {
                    // TryParse sets the value to 0 on failure, so "12a" or an empty value gives
                    // ApiVersion 0.
                    int.TryParse(apiVersion, out apiVersionTemp);
                }

                //parse values to type
                ApiVersion = apiVersionTemp;

                //check if api contains http protocols and add it if not
                var apiServerAddress = settings.Element("ApiServerAddress").Value;
                if (apiServerAddress.Length > 0)
                {
                    if (!apiServerAddress.Contains("http://") && !apiServerAddress.Contains("https://"))
                    {
                        apiServerAddress = "http://" + apiServerAddress;
                    }
                    ApiServerAddress = apiServerAddress;
                }

                FtpUsername = settings.Element("FtpUsername").Value;
                FtpPassword = settings.Element("FtpPassword").Value;
                FtpAddress = settings.Element("FtpAddress").Value;

            }
            catch (Exception ex)
            {
                message = "Configuration.xml is invalid/corrupted.";
                TerminalLogger.Instance.Write(message + " Exception: " + ex.Message);
                MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, message + " Terminal Manager will now Restart");
                Program.Restart();
            }

        }
    }
}
