/*
 * Collects client, API, FTP and per-terminal settings, checks them against files on disk and a
 * database connection, confirms them with a remote API, and then writes them to Configuration.xml.
 * The caller sets InstallationMode and then calls Start: in installation mode the form starts from
 * defaults and a confirmed install writes a new file and runs setup, and otherwise it loads the
 * existing file and a confirmed save rewrites it. Each terminal is one TerminalsTabPage in
 * TerminalsTab, and the branch count spinner keeps the number of tabs in step with its value. The
 * Install click runs Validate, builds one request entry per client network ID and hands them to an
 * InstallationBackgroundWorker. The worker's completion handler stores the result in
 * clientnetworkList, which StartSetup or SaveSettings then read to fill each terminal's
 * ClientBranchId.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TerminalManager.Entities;
using TerminalManager.Entities.Enums;
using System.IO;
using System.Xml;
using TerminalManager.Helpers;
using IWshRuntimeLibrary;
using File = System.IO.File;
using System.ComponentModel;
using TerminalManager.Repository;
using TerminalManager.BackgroundWorkers;
using System.Xml.Linq;

namespace TerminalManager.Views
{
    public partial class InstallationForm : Form
    {
        /// <summary>
        /// Must be set before Start is called. True sends a confirmed install to StartSetup, and
        /// false puts the form in settings mode, where a confirmed result goes to SaveSettings.
        /// </summary>
        public bool InstallationMode;
        /// <summary>
        /// Start clears this in settings mode, and only SaveSettings sets it to true, just before
        /// closing the form, so a caller can read it after the form closes to tell whether the file
        /// was saved.
        /// </summary>
        public bool Success;
        /// <summary>
        /// Filled from the worker's result. StartSetup and SaveSettings read only the first
        /// key/value pair of each dictionary: the key as a client network ID and the value as a
        /// string[] of branch IDs that line up by position with that network's terminals in numeric
        /// branch order.
        /// </summary>
        List<Dictionary<string, object>> clientnetworkList;
        /// <summary>
        /// A new worker is created on every CheckClient call, so each click gets its own completion
        /// handler.
        /// </summary>
        InstallationBackgroundWorker _installationBackgroundWorker;
     
        /// <summary>
        /// Builds only the designer controls and leaves the tabs and fields empty; they are filled
        /// when Start is called.
        /// </summary>
        public InstallationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks the starting state from InstallationMode. A fresh install gets defaults, and
        /// settings mode relabels the form and loads the values stored in the configuration file.
        /// </summary>
        public void Start()
        {
            if (InstallationMode)
            {
                // In installation mode the form starts with one blank terminal tab and preset API
                // fields.
                SetDefaultValues();
            }
            else
            {
                // In settings mode the Install button turns into a save action, because
                // CheckClient sends a confirmed result to SaveSettings instead of StartSetup.
                Text = "Settings";
                installButton.Text = "SAVE";
                // SaveSettings never writes ClientId back, so the field is locked and cannot show
                // a value that would not be saved.
                clientidTextBox.Enabled = false;
                Success = false;
                SetConfigValues();
            }
        }
      
        /// <summary>
        /// Removes every terminal tab and adds exactly one. Its title uses TabCount after the add,
        /// so it becomes "Terminal 1".
        /// </summary>
        public void SetDefaultValues()
        {
            TerminalsTab.TabPages.Clear();
            branchcountNumericText.Text = "1";
            TabPage newPage = new TerminalsTabPage();
            TerminalsTab.Controls.Add(newPage);
            newPage.Text = "Terminal " + TerminalsTab.TabCount;
            apiversionComboBox.Text = "1";
            apiaddressTextBox.Text = "http://203.0.113.10:93";
     
            // Puts keyboard focus in the client ID field, the first required input.
            clientidTextBox.Select();
        }

        /// <summary>
        /// Rebuilds the form from the Application section of the configuration file. It creates one
        /// terminal tab per Terminal element, in file order, and numbers them from 1.
        /// </summary>
        public void SetConfigValues()
        {
            TerminalsTab.TabPages.Clear();
            var configpath = Settings.XmlFilePath;
            // If the file is missing, the error is logged and shown and a restart is requested. A
            // later load failure is handled by the catch below.
            if (!File.Exists(configpath))
            {
                var message = "Configuration.xml file is missing/deleted. Terminal Manager will now Restart";
                TerminalLogger.Instance.Write(message);
                MessageDialogHelper.ShowErrorDialog(MessageDialog.FileNotFound, message);
                Program.Restart();
            }
            try
            {
                var xdoc = XDocument.Load(configpath);
                // A missing element makes .Value throw a NullReferenceException, which the catch
                // below reports as an invalid or corrupted file.
                var app = xdoc.Element("Configuration").Element("Application");
                clientidTextBox.Text = app.Element("ClientId").Value;
                apiversionComboBox.Text = app.Element("ApiVersion").Value;
                apiaddressTextBox.Text = app.Element("ApiServerAddress").Value;
                ftpaddressTextBox.Text = app.Element("FtpAddress").Value;
                ftpusernameTextBox.Text = app.Element("FtpUsername").Value;
                ftppasswordTextBox.Text = app.Element("FtpPassword").Value;

                var index = 1;
                foreach (var terminal in app.Element("Terminals").Elements("Terminal"))
                {
                    // The stored number is an integer TerminalType. Numbers up to 4 map to combo
                    // index type−1, and numbers above 4 move down by two, so type 3 selects index
                    // 2 and type 6 selects index 4.
                    var type = Convert.ToInt32(terminal.Element("TerminalType").Value);
                    // The POS path box is disabled only for the Server type, and the autosync path
                    // box is enabled only for Server and POSServer. The manual sync box stays
                    // enabled for every type.
                    TerminalsTab.TabPages.Add(new TerminalsTabPage
                    {
                        Text = "Terminal " + index,
                        clientnetworkIdTextBox = { Text = terminal.Element("ClientNetworkId").Value },
                        branchIdTextBox = { Text = terminal.Element("BranchId").Value },
                        terminalTypeComboBox = { SelectedIndex = type > 4 ? type - 2 :  type - 1 },
                        serverPathTextBox = { Text = terminal.Element("ServerPath").Value },
                        posPathTextBox = { Text = terminal.Element("PosPath").Value, Enabled = type != (int)TerminalType.Server },
                        autosyncPathTextBox = { Text = terminal.Element("AutosyncPath").Value, Enabled = new []{(int)TerminalType.Server, (int)TerminalType.POSServer}.Contains(type) },
                        manualsyncPathTextBox = { Text = terminal.Element("ManualsyncPath").Value }
                    });
                    ++index;
                }
                // Brings the spinner into line with the tabs just built. When its ValueChanged
                // handler runs, the old and new counts are equal, so no tabs are added or removed.
                branchcountNumericText.Text = TerminalsTab.TabCount.ToString();
            }
            catch (Exception e)
            {
                TerminalLogger.Instance.Write("Set config values failed! Configuration.xml is invalid/corrupted. Exception: "+ e.Message);
                MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, "Configuration.xml is invalid/corrupted. Terminal Manager will now Restart");
                Program.Restart(); 
            }
        }

        /// <summary>
        /// Adds or removes tabs at the end until TabCount equals the spinner value. For example,
        /// going from 2 to 4 adds "Terminal 3" and "Terminal 4", and going from 3 to 1 removes the
        /// last two tabs. The designer sets the minimum to 1, so at least one tab always remains,
        /// and the last tab is selected afterwards.
        /// </summary>
        void branchcountNumericText_ValueChanged(object sender,EventArgs e)
        {
            // The spinner sets no decimal places in the designer, so its Value prints as a whole
            // number that int.Parse accepts.
            var newvalue = int.Parse(branchcountNumericText.Value.ToString());
            var oldvalue = TerminalsTab.TabCount;
            if(oldvalue == newvalue) { return; }
            if (oldvalue > newvalue)
            {
                // A do/while is used here because this branch only runs when there are more tabs
                // than wanted, so at least one removal is always needed.
                do
                {
                    TerminalsTab.TabPages.RemoveAt(TerminalsTab.TabCount - 1);
                } while (TerminalsTab.TabCount > newvalue);   
            }
            else
            {
                for (var x = 0; x < (newvalue - oldvalue); x++)
                {
                    TabPage newPage = new TerminalsTabPage();
                    TerminalsTab.Controls.Add(newPage);
                    newPage.Text = "Terminal " + TerminalsTab.TabCount;
                }
            }
            TerminalsTab.SelectedIndex = newvalue - 1;
        }
     
        /// <summary>
        /// Validates every input, then groups the terminals by client network ID. It builds one
        /// request entry per group, holding the client ID, the network ID and that network's branch
        /// IDs sorted as integers. For example, tabs (7,12), (7,3) and (9,1) give two entries: 7
        /// with ["3","12"] and 9 with ["1"].
        /// </summary>
        void installButton_Click(object sender, EventArgs e)
        {
            // Calls this form's own parameterless Validate below, which hides the inherited one,
            // so every field and file check runs before any request is built.
            if (!Validate()) return;

            var jsonList = new List<Dictionary<string, object>>();
            var networkIdGroups =
                from terminal in TerminalsTab.TabPages.Cast<TerminalsTabPage>()
                group terminal by terminal.clientnetworkIdTextBox.Text;
            foreach (var group in networkIdGroups)
            {
                var networkid = group.Key;
                // Sorting by Convert.ToInt32 puts "3" before "12", where a string sort would not.
                // StartSetup and SaveSettings sort the same way, so the returned branch array
                // lines up by position.
                var sortedBranchId = (from terminaltab in @group orderby Convert.ToInt32(terminaltab.branchIdTextBox.Text) select terminaltab.branchIdTextBox.Text).ToArray();
                jsonList.Add(new Dictionary<string, object>
                {
                   {"clientid", clientidTextBox.Text},
                   {"clientnetwork", networkid},
                   {"branchid", sortedBranchId}
                 });
           }

            // Connectivity is checked only after the payload is built. Without a network
            // connection, nothing is sent and the user is told to connect.
            if (!GlobalFunctions.IsConnected())
            {
                MessageBox.Show("Connect to a network to complete Setup", "Installation");
                return;
            }
            CheckClient(jsonList);
        }
     
        /// <summary>
        /// Adds a scheme to the API address if it has none and appends
        /// /api/v{version}/installation/confirm, so version 1 ends in /api/v1/installation/confirm.
        /// It then runs the worker with the grouped entries. The try covers only building the URI
        /// and starting the worker, and exceptions thrown later inside the completion handler fall
        /// outside this catch.
        /// </summary>
        void CheckClient(List<Dictionary<string, object>> jsonList)
        {
            if (jsonList == null) return;
            try
            {
                // Reset before each request, so values from an earlier attempt are not used for
                // the new one.
                clientnetworkList = new List<Dictionary<string, object>>();
                // The prefixed address is written back into the text box, so the address later
                // saved to Configuration.xml also carries the scheme.
                if (!apiaddressTextBox.Text.Contains("http://") && !apiaddressTextBox.Text.Contains("https://")) apiaddressTextBox.Text = "http://" + apiaddressTextBox.Text;
                var builder = new UriBuilder(apiaddressTextBox.Text + @"/api/v" + apiversionComboBox.Text + @"/installation/confirm");
                _installationBackgroundWorker = new InstallationBackgroundWorker();
                _installationBackgroundWorker.Builder = builder;
                _installationBackgroundWorker.Parameters = jsonList;
                _installationBackgroundWorker.RunWorkerAsync();
                // Proceeds only when the worker reports a true result and returned at least one
                // network entry. It then starts setup after the user acknowledges the message in
                // installation mode, or saves the settings in settings mode, and otherwise takes
                // no action.
                _installationBackgroundWorker.RunWorkerCompleted += (sender, args) =>
                    {
                        if ((bool)args.Result)
                        {
                            clientnetworkList = _installationBackgroundWorker.Result;
                            if (clientnetworkList.Count != 0)
                            {
                                if (InstallationMode)
                                {
                                    if (MessageBox.Show("Installation successful! Setup will start. ", "Installation", MessageBoxButtons.OK) == DialogResult.OK)
                                        StartSetup();
                                }
                                else
                                    SaveSettings();
                            }
                        }                       
                    };
            }
            catch (Exception e)
            {
                MessageDialogHelper.ShowInformationDialog("Installation", "Installation Failed!" + e.Message);
                ErrorLogger.Instance.Write(" Post Request Error. Exception: " + e.Message);
            }
        }
     
        /// <summary>
        /// In installation mode the user confirms before the fields return to their defaults. In
        /// settings mode the stored configuration is reloaded without asking.
        /// </summary>
        void resetButton_Click(object sender, EventArgs e)
        {
            if (InstallationMode)
            {
                if (MessageBox.Show("Clear all input fields?", "Reset", MessageBoxButtons.OKCancel) == DialogResult.OK)
                   SetDefaultValues();
            }
            else
                SetConfigValues();
        }

        /// <summary>
        /// Returns false at the first failing check, after showing a dialog that names the problem
        /// and the terminal. The checks run in this order: the top-level fields, then for each tab
        /// the network and branch IDs, the server files, the POS files, the database credentials
        /// and connection, and finally the sync paths.
        /// </summary>
        bool Validate()
        {
            // Names that are allowed to stay empty. Among the text boxes that sit directly on the
            // form, this exempts the three FTP fields.
            var optional = new[] { "autosyncpathTextBox", "manualsyncpathTextBox", "ftpaddressTextBox", "ftpusernameTextBox", "ftppasswordTextBox" };
            // Looks only at the form's direct child controls of exact type TextBox, so the text
            // boxes inside terminal tabs are not checked here. Here, empty client ID or API
            // address fields fail.
            if (Controls.Cast<Control>().Any(control => control.GetType() == typeof (TextBox) && control.Text == "" && !optional.Contains(control.Name)))
            {
                MessageDialogHelper.ShowInformationDialog("Installation", MessageDialog.IncompleteValues);
                return false;
            }
            // A client ID of exactly "0" is rejected. Other values are limited to digits by the
            // key press filter.
            if (clientidTextBox.Text.Equals("0"))
            {
                MessageDialogHelper.ShowInvalidDialog("Installation", "Invalid Client ID!");
                return false;
            }

            // Each terminal is checked in turn, and one failing tab stops the whole validation.
            foreach (TerminalsTabPage terminal in TerminalsTab.TabPages)
            {
                // Lowercased so that it can be compared with "server", "posserver", "pos" and
                // "cirmspos" below.
                var typetext = terminal.terminalTypeComboBox.Text.ToLower();
                var serverpath = terminal.serverPathTextBox.Text;
                var pospath = terminal.posPathTextBox.Text;
                var networkId = terminal.clientnetworkIdTextBox.Text;
                var branchId = terminal.branchIdTextBox.Text;
                // These hold database credentials taken from the server config.xml and/or the POS
                // settings file, depending on the terminal type. They are checked together below.
                var host = ""; var user = ""; var database = ""; var password = ""; var port = "";
                
                // Network ID "0" is treated as invalid, just as client ID "0" is.
                if (networkId.Equals("0"))
                {
                    MessageDialogHelper.ShowInvalidDialog("Installation", "Invalid Client Network ID on " + terminal.Text);
                    return false;
                }
                if (networkId.Equals(""))
                {
                    MessageDialogHelper.ShowInvalidDialog("Installation", "Client Network ID on " + terminal.Text + " is blank!");
                    return false;
                }
                if (branchId == "")
                {
                    MessageDialogHelper.ShowInvalidDialog("Installation", "BranchId on " + terminal.Text + " is blank!");
                    return false;
                }

                
                // Server and POSServer terminals need backstage\config.xml under the server path.
                // Its sitecode must equal the branch ID, and host, database, user and password are
                // read from it. A POSServer terminal keeps these credentials, because the POS
                // readers below fill credentials only for the pos or cirmspos types.
                if (typetext == "posserver" || typetext == "server")
                {
                    if (serverpath == "")
                    {
                        MessageDialogHelper.ShowInvalidDialog("Installation", "Server Path on " + terminal.Text + " is blank!");
                        return false;
                    }

                    if (!Directory.Exists(serverpath))
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.DirectoryNotFound, "Invalid Server path on " + terminal.Text + ".\r\nDirectory does not exist!");
                        return false;
                    }

                    var serverfile = serverpath + "\\backstage\\config.xml";
                    if (!File.Exists(serverfile))
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid Server Path on " + terminal.Text + ".\r\nconfig.xml file not found!");
                        return false;
                    }

                    try
                    {
                        // Any failure to parse the file, or a missing element, ends up in the
                        // catch below and is reported as a corrupted file.
                        var xdoc = XDocument.Load(serverfile);
                        var configfile = xdoc.Element("configuration-file");
                        if (configfile.Element("sitecode").Value != branchId)
                        {
                            MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "Server path config.xml <sitecode> value does not match Branch ID input on " + terminal.Text);
                            return false;
                        }
                        host = configfile.Element("host").Value;
                        database = configfile.Element("database").Value;
                        user = configfile.Element("user").Value;
                        password = configfile.Element("password").Value;
                    }
                    catch 
                    {
                        MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, terminal.Text + " Server path config.xml file is invalid/corrupted!");
                        return false;
                    }
                }
                
                // Every type except Server must have a POS path. The same check covers POSServer,
                // which also went through the server-path checks above.
                if (typetext != "server")
                {
                    string posBranchId = "";
                    if (pospath == "")
                    {
                        MessageDialogHelper.ShowInvalidDialog("Installation", "POS Path on " + terminal.Text + " is blank!");
                        return false;
                    }

                    if (!Directory.Exists(pospath))
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.DirectoryNotFound, "Invalid POS path on " + terminal.Text + ".\r\nDirectory does not exist");
                        return false;
                    }

                    // Only files ending in POS.exe count. The name of the first match picks which
                    // settings format is read.
                    var exefile = Directory.GetFiles(pospath, "*POS.exe");
                    if (exefile.Length == 0)
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid POS Path on " + terminal.Text + ".\r\nPOS exe file not found!");
                        return false;
                    }

                    var exefilename = Path.GetFileName(exefile[0]);
                    // The RetailPOS format is a settings.txt file of key=value lines, read line by
                    // line. Keys are matched without regard to case.
                    if (exefilename == "RetailPOS.exe")
                    {
                       
                        if (!File.Exists(pospath + "\\settings.txt"))
                        {
                            MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid POS Path on " + terminal.Text + ". settings.txt file not found!");
                            return false;
                        }

                        try 
                        {
                            foreach (var line in File.ReadAllLines(pospath + "\\settings.txt"))
                            {
                                // Only the part between the first and second '=' is taken as the
                                // value, so "server=db1" gives key "server" and value "db1". A
                                // line with no '=' gives an empty value.
                                var keyvalue = line.Split('=');
                                var key = keyvalue[0].ToLower();
                                var value = keyvalue.Count() > 1 ? keyvalue[1] : "";
                               
                                // Credentials are taken from this file only for the pos and
                                // cirmspos types.
                                if (typetext == "pos" || typetext == "cirmspos")
                                {
                                    switch (key)
                                    {
                                        case "server": host = value; break;
                                        case "userid": user = value; break;
                                        // The password is taken from everything after the first
                                        // nine characters of the trimmed line, the length of
                                        // "password=", so any further '=' characters are kept. For
                                        // example, "password=abc==" keeps "abc==", where the split
                                        // value would be "abc".
                                        case "password": password = EncryptionHelper.Decrypt(line.Trim().Substring(9)).Trim(); break;
                                        case "database": database = value; break;
                                        case "sqlport": port = value; break;
                                    }
                                }
                        
                                // A branchid line with no value is rejected. If no branchid line
                                // exists at all, posBranchId stays empty and the branch check
                                // below fails.
                                if (key == "branchid")
                                {
                                    if (value == "")
                                    {
                                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "POS path settings.txt BranchId value does not match Branch ID input on " + terminal.Text);
                                        return false;
                                    }
                                    posBranchId = value;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, terminal.Text + "POS path settings.txt file is invalid/corrupted! Exception: " + e.Message);
                            return false;
                        }
                    }
                    else if (exefilename == "RestaurantPOS.exe")
                    {
                        // The RestaurantPOS format keeps its values in Settings.xml under
                        // Setting/Application. BranchId is always read, but credentials are read
                        // only for the pos type, and no port is read.
                        if (!File.Exists(pospath + "\\Settings.xml"))
                        {
                            MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid POS path on " + terminal.Text + ".\r\nSettings.xml file not found!");
                            return false;
                        }
                        try
                        {
                            var xdoc = XDocument.Load(pospath + "\\Settings.xml");
                            var element = xdoc.Element("Setting").Element("Application");
                            posBranchId = element.Element("BranchId").Value;
                            if (typetext == "pos")
                            {
                                host = element.Element("Server").Value;
                                database = element.Element("Database").Value;
                                user = element.Element("Username").Value;
                                password = EncryptionHelper.Decrypt(element.Element("Password").Value);
                            }
                        } 
                        catch(Exception e)
                        {
                            MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, terminal.Text + "POS path settings.txt file is invalid/corrupted! Exception: " + e.Message);
                            return false;
                        }
                    }
                    else
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid POS path on " + terminal.Text + ".\r\nValid POS exe filename not found!");
                        return false;
                    }

                    // An exact string comparison, so "007" and "7" do not match.
                    if (posBranchId != branchId)
                    {
                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "POS path BranchId value on settings file does not match Branch ID input on " + terminal.Text);
                        return false;
                    }
                }
                // Host, user, database and password are all required, and the port may be blank.
                // In both branches the connection string is generated before the argument-free
                // CheckMySqlRemoteConnection and GetDbVersion calls for this terminal. The error
                // message names config.xml for every type except pos.
                if (host != "" && user != "" && database != "" & password != "" && port == "")
                {
                    DatabaseRepository.GenerateConnectionString(host, database, user, password, port);
                    if (!SqlQuery.CheckMySqlRemoteConnection())
                    {
                        MessageDialogHelper.ShowErrorDialog(MessageDialog.ConnectionError, "Invalid connection settings on " + (typetext != "pos" ? "config.xml" : "settings file") + " on Branch " + branchId);
                        return false;
                    }
                }
                else if (host != "" && user != "" && database != "" & password != "" && port != "")
                {
                    DatabaseRepository.GenerateConnectionString(host, database, user, password, port);
                    if (!SqlQuery.CheckMySqlRemoteConnection())
                    {
                        MessageDialogHelper.ShowErrorDialog(MessageDialog.ConnectionError, "Invalid connection settings on " + (typetext != "pos" ? "config.xml" : "settings file") + " on Branch " + branchId);
                        return false;
                    }
                }
                else
                {
                    // Reached when any of the four required credentials is blank. This happens,
                    // for example, for a cirmspos terminal whose POS is RestaurantPOS, since that
                    // path fills credentials only for pos.
                    MessageDialogHelper.ShowInvalidDialog("Invalid Settings", "Incomplete connection settings on " + (typetext != "pos" ? "config.xml" : "settings file") + " on Branch " + branchId);
                    return false;
                }

                // cirmspos terminals skip the sync checks. For the other types they apply only
                // when the database version is above 2.9. In that case at least one of autosync
                // and manual sync must be given, and each path that is given must hold
                // AutoSync.exe and a Settings.xml whose BranchId matches.
                if (typetext != "cirmspos")
                {
                    var autosyncpath = terminal.autosyncPathTextBox.Text;
                    var manualsyncpath = terminal.manualsyncPathTextBox.Text;                   
                    var version = DatabaseRepository.GetDbVersion();
                    if (version > 2.9m)
                    {
                        if (autosyncpath == "" && manualsyncpath == "")
                        {
                            MessageDialogHelper.ShowInformationDialog("Installation", "Autosync/Manualsync is required on " + terminal.Text);
                            return false;
                        }
                        if (autosyncpath != "")
                        {
                            if (Directory.Exists(autosyncpath))
                            {
                                if (!File.Exists(autosyncpath + "\\AutoSync.exe") || !File.Exists(autosyncpath + "\\Settings.xml"))
                                {
                                    MessageDialogHelper.ShowInvalidDialog(MessageDialog.FileNotFound, "Invalid Autosync Path on " + terminal.Text + ".\nAutoSync.exe/Settings.xml is missing");
                                    return false;
                                }
                                var fileVersion = FileVersionInfo.GetVersionInfo(autosyncpath + "\\AutoSync.exe");
                                if (fileVersion.ProductVersion.Split('.')[0] == "5")
                                {
                                    MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, terminal.Text + " Autosync.exe version is invalid!");
                                    return false;
                                }

                                try
                                {
                                    var xdoc = XDocument.Load(autosyncpath + "\\Settings.xml");
                                    var configfile = xdoc.Element("Setting").Element("Application");
                                    if (configfile.Element("BranchId").Value != branchId)
                                    {
                                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "Autosync Settings.xml BranchId value does not match Branch ID input on " + terminal.Text);
                                        return false;
                                    }
                                }
                                catch (Exception e)
                                {
                                    MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, "Invalid Autosync Settings.xml file on " + terminal.Text + ". Exception: " + e.Message);
                                    return false;
                                }

                            }
                            else
                            {
                                MessageDialogHelper.ShowInvalidDialog(MessageDialog.DirectoryNotFound, "Invalid Autosync Path on " + terminal.Text + ". Directory does not exist");
                                return false;
                            }
                        }

                        if (manualsyncpath != "")
                        {
                            if (Directory.Exists(manualsyncpath))
                            {
                                if (!File.Exists(manualsyncpath + "\\AutoSync.exe") || !File.Exists(manualsyncpath + "\\Settings.xml"))
                                {
                                    MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "Invalid Manualsync Path on " + terminal.Text + ".\nAutoSync.exe/Settings.xml is missing");
                                    return false;
                                }
                                var fileVersion = FileVersionInfo.GetVersionInfo(manualsyncpath + "\\AutoSync.exe");
                                if (fileVersion.ProductVersion.Split('.')[0] != "5")
                                {
                                    MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, terminal.Text + " Autosync.exe version is invalid!");
                                    return false;
                                }
                                try
                                {
                                    var xdoc = XDocument.Load(manualsyncpath + "\\Settings.xml");
                                    var configfile = xdoc.Element("Setting").Element("Application");
                                    if (configfile.Element("BranchId").Value != branchId)
                                    {
                                        MessageDialogHelper.ShowInvalidDialog(MessageDialog.InvalidPath, "Manualsync Settings.xml BranchId value does not match Branch ID input on " + terminal.Text);
                                        return false;
                                    }
                                }
                                catch (Exception e)
                                {
                                    MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, "Invalid Manualsync Settings.xml file on " + terminal.Text + ". Exception: " + e.Message);
                                    return false;
                                }
                            }
                        
                            else
                            {
                                MessageDialogHelper.ShowInvalidDialog(MessageDialog.DirectoryNotFound, "Invalid Manualsync Path on " + terminal.Text + ". Directory does not exist");
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached only when every terminal tab passed every check that applies to it.
            return true;
        }
      
        /// <summary>
        /// Creates C:\tm and writes Configuration.xml only when the file does not exist yet, so an
        /// existing file is left unchanged. It then registers the daily update task and the startup
        /// entry, removes the autoupdator and restarts the program.
        /// </summary>
        void StartSetup()
        {
            var dirpath = @"C:\tm";
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }
            var configpath = dirpath + "\\Configuration.xml";
            if (!File.Exists(configpath))
            {
                var settings = new XmlWriterSettings
                {
                    Indent = true
                };
                using (var writer = XmlWriter.Create(configpath, settings))
                {
                    writer.WriteStartElement("Configuration");
                    writer.WriteStartElement("Application");
                    writer.WriteElementString("Version", System.Windows.Forms.Application.ProductVersion);
                    writer.WriteElementString("SoftwareName", System.Windows.Forms.Application.ProductName);
                    writer.WriteElementString("ClientId", clientidTextBox.Text);
                    writer.WriteElementString("ApiVersion", apiversionComboBox.Text);
                    writer.WriteElementString("ApiServerAddress", apiaddressTextBox.Text);
                    writer.WriteElementString("FtpAddress", ftpaddressTextBox.Text);
                    writer.WriteElementString("FtpUsername", ftpusernameTextBox.Text);
                    writer.WriteElementString("FtpPassword", ftppasswordTextBox.Text);
                    writer.WriteStartElement("Terminals");
                    // Terminals are written grouped by network, in the order the worker returned
                    // them, and in numeric branch order within each network. For example, network
                    // 7 with branches [3,12] and returned ["101","102"] gives branch 3
                    // ClientBranchId 101 and branch 12 ClientBranchId 102.
                    foreach (var row in clientnetworkList)
                    {
                        // The first pair of the returned dictionary supplies the network ID as its
                        // key and the branch array as its value.
                        var networkId = row.ElementAt(0).Key;
                        var branches = row.ElementAt(0).Value as string[];
                        var terminalslist = TerminalsTab.TabPages.Cast < TerminalsTabPage>().Where(t => t.clientnetworkIdTextBox.Text == networkId).OrderBy(t=>Convert.ToInt32(t.branchIdTextBox.Text)).ToList();
                        
                        for (var x = 0; x < terminalslist.Count; x++)
                        {
                            var terminaltab = terminalslist[x];
                            writer.WriteStartElement("Terminal");
                            writer.WriteElementString("ClientNetworkId", networkId);
                            // A null entry in the returned array is written as "0".
                            writer.WriteElementString("ClientBranchId", branches[x] ?? "0");
                            writer.WriteElementString("BranchId", terminaltab.branchIdTextBox.Text);
                            // The combo text is parsed as a TerminalType name and stored as its
                            // integer value, which SetConfigValues later turns back into a combo
                            // index. Text that is not a member name makes Enum.Parse throw.
                            writer.WriteElementString("TerminalType", ((int)Enum.Parse(typeof(TerminalType), terminaltab.terminalTypeComboBox.Text)).ToString());
                            writer.WriteElementString("ServerPath", terminaltab.serverPathTextBox.Text);
                            writer.WriteElementString("PosPath", terminaltab.posPathTextBox.Text);
                            writer.WriteElementString("AutosyncPath", terminaltab.autosyncPathTextBox.Text);
                            writer.WriteElementString("ManualsyncPath", terminaltab.manualsyncPathTextBox.Text);
                            writer.WriteEndElement();
                        }
                    }
                    // This closes Terminals, the next line closes Application, and
                    // WriteFullEndElement closes the root Configuration element.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteFullEndElement();
                    writer.Close();
                    writer.Flush();
                }
            }

            var programFilesPath = Directory.GetParent(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)).FullName;
            var target = programFilesPath + "\\update.sh";
            // If the scheduled task cannot be created, the error is only logged, and setup
            // continues with the registry entry.
            try
            {
                //create TM update scheduled task
                using (var ts = new TaskService())
                {
                    // Create a new task definition and assign properties
                    var td = ts.NewTask();
                    td.RegistrationInfo.Description = "Scheduled automatic terminal manager update";

                    // Create a trigger that will fire the task at midnight every day
                    var daytrigger = new DailyTrigger();
                    // The start is today's date at midnight. It is built by formatting the date as
                    // text and parsing it back, both with the current culture.
                    daytrigger.StartBoundary = Convert.ToDateTime(DateTime.Today.ToShortDateString() + " 00:00:00");
                    daytrigger.DaysInterval = 1;
                    td.Triggers.Add(daytrigger);

                    // Create an action that will launch update.sh when the trigger fires
                    td.Actions.Add(new ExecAction(target, null, null));
                    ts.RootFolder.RegisterTaskDefinition(@"Terminal Manager Update", td);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("Failed to create terminal manager update scheduled task. Exception: " + e.Message);
            }

            //add to startup registry
            using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                try
                {
                    // The Run value under the current user points at the same update.sh target as
                    // the scheduled task. A failure here is logged and setup still continues.
                    regkey.SetValue("TerminalManager", target);
                }
                catch (Exception e)
                {
                    ErrorLogger.Instance.Write("Error when trying to add Terminal Manager to startup registry. Exception: " + e);
                }
            }
            // The autoupdator is removed before the restart, so it is no longer present when the
            // program comes back up.
            RemoveAutoUpdator();
            Program.Restart();
        }

        /// <summary>
        /// Updates the fixed C:\tm\Configuration.xml in place. It rewrites the API and FTP values,
        /// leaves ClientId unchanged, and rebuilds the Terminals list in the same way StartSetup
        /// does. On success it sets Success and closes the form. Any load or save failure is logged
        /// and shown, and then a restart is requested.
        /// </summary>
        void SaveSettings()
        {
                var dirpath = @"C:\tm";
                var configpath = dirpath + "\\Configuration.xml";
                if (!File.Exists(configpath))
                {
                    var message = "Configuration.xml file is missing/deleted. Terminal Manager will now Restart";
                    TerminalLogger.Instance.Write(message);
                    MessageDialogHelper.ShowErrorDialog(MessageDialog.FileNotFound, message);
                    Program.Restart();
                }
            
                try
                {
                    var xdoc = XDocument.Load(configpath);
                    var app = xdoc.Element("Configuration").Element("Application");
                    app.Element("ApiVersion").Value = apiversionComboBox.Text;
                    app.Element("ApiServerAddress").Value = apiaddressTextBox.Text;
                    app.Element("FtpAddress").Value = ftpaddressTextBox.Text;
                    app.Element("FtpUsername").Value = ftpusernameTextBox.Text;
                    app.Element("FtpPassword").Value = ftppasswordTextBox.Text;
                    // Every existing Terminal element is removed first, so the saved list matches
                    // the current tabs exactly, including after the tab count was lowered.
                    app.Element("Terminals").Elements().Remove();
                    foreach (var row in clientnetworkList)
                    {
                        var networkId = row.ElementAt(0).Key;
                        var branches = row.ElementAt(0).Value as string[];
                        var terminalslist = TerminalsTab.TabPages.Cast<TerminalsTabPage>().Where(t => t.clientnetworkIdTextBox.Text == networkId).OrderBy(t => Convert.ToInt32(t.branchIdTextBox.Text)).ToList();

                        for (var x = 0; x < terminalslist.Count; x++)
                        {
                            var terminaltab = terminalslist[x];
                            app.Element("Terminals").Add(
                                new XElement("Terminal",
                                               new XElement("ClientNetworkId", networkId),
                                               new XElement("ClientBranchId", branches[x] ?? "0"),
                                               new XElement("BranchId", terminaltab.branchIdTextBox.Text),
                                               new XElement("TerminalType", ((int)Enum.Parse(typeof(TerminalType), terminaltab.terminalTypeComboBox.Text)).ToString()),
                                               new XElement("ServerPath", terminaltab.serverPathTextBox.Text),
                                               new XElement("PosPath", terminaltab.posPathTextBox.Text),
                                               new XElement("AutosyncPath", terminaltab.autosyncPathTextBox.Text),
                                               new XElement("ManualsyncPath", terminaltab.manualsyncPathTextBox.Text))
                                  );
                        }
                    }
                    // The file is saved before Success is set, so Success is true only once the
                    // write has completed.
                    xdoc.Save(configpath);
                    Success = true;
                    Close();
                }
                catch (Exception e)
                {
                    TerminalLogger.Instance.Write("Failed to save settings! Configuration.xml is invalid/corrupted. Exception: " + e.Message);
                    MessageDialogHelper.ShowErrorDialog(MessageDialog.FileError, "Configuration.xml is invalid/corrupted. Terminal Manager will now Restart");
                    Program.Restart();
            }
        }

        /// <summary>
        /// Acts only when an autoupdator.exe shortcut is in the user's Startup folder. It ends the
        /// autoupdator processes, reads the shortcut's target through the Windows Script Host shell
        /// object, and recursively deletes the folder one level above the executable's folder. For
        /// example, a target of D:\AU\bin\autoupdator.exe removes D:\AU.
        /// </summary>
        void RemoveAutoUpdator()
        {
           
            var startupShortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\autoupdator.exe.lnk";
            if (File.Exists(startupShortcutPath))
            {
                //close autoupdator
                Process.GetProcessesByName("autoupdator").ToList().ForEach(pr => pr.Kill());

                WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(startupShortcutPath);
               
                // The folder that holds the shortcut's target executable. Its parent is the folder
                // that gets deleted.
                var updatorExePath = Path.GetDirectoryName(shortcut.TargetPath);
           
                try
                {
                    //removes main autoupdator directory
                    Directory.Delete(Directory.GetParent(updatorExePath).ToString(), true);
                    TerminalLogger.Instance.Write("AutoUpdator and all subdirectories has been Successfully Removed!");
                }
                catch (Exception e)
                {
                    // A failed delete is only logged, and StartSetup still goes on to restart.
                    ErrorLogger.Instance.Write("Failed to Remove AutoUpdator. Exception: " + e);
                }
            }            
        }

        /// <summary>
        /// Allows only digits and control characters such as Backspace. Any other typed character
        /// is dropped by marking the key as handled. Text assigned in code, such as the values
        /// loaded from the configuration file, does not pass through this filter.
        /// </summary>
        public void NumericTextBox_OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)))
            {
                e.Handled = true;
            }
        }
    }
}
