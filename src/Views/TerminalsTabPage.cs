/*
 * Builds a tab page of fixed-position WinForms controls for describing one terminal: two
 * digit-only ID boxes, a terminal type picker and four folder-path rows. Choosing a type in the
 * combo box enables or disables the path rows that apply to it and clears some of the others. Each
 * '...' button opens a folder dialog through GetDirectory. BrowseButtonClick tells the buttons
 * apart by their Name, checks that the chosen folder holds the expected files, and only then
 * writes the path. The autosync path is prefilled at build time from an AutoSync entry in the
 * user's Startup folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Linq;

using TerminalManager.Entities;
using TerminalManager.Entities.Enums;

namespace TerminalManager.Views
{
    public class TerminalsTabPage : TabPage
    {
        /// <summary>
        /// The controls are public fields, so code holding this page can read the entered IDs, the
        /// selected type and the chosen paths directly from them.
        /// </summary>
        public Label clientnetworkIdLabel;
        public TextBox clientnetworkIdTextBox;
        public Label branchIdLabel;
        public TextBox branchIdTextBox;
        public Label terminalLabel;
        public ComboBox terminalTypeComboBox;

        /// <summary>
        /// Each path row is a label, a text box and a '...' button. BrowseButtonClick writes only
        /// validated paths, though an enabled box can also be typed into.
        /// </summary>
        public Label serverPathLabel;
        public TextBox serverPathTextBox;
        public Button browseServerButton;

        public Label posPathLabel;
        public TextBox posPathTextBox;
        public Button browsePosButton;

        public Label autosyncPathLabel;
        public TextBox autosyncPathTextBox;
        public Button browseAutosyncButton;

        public Label manualsyncPathLabel;
        public TextBox manualsyncPathTextBox;
        public Button browseManualsyncButton;

        public TerminalsTabPage()
            :base()
        {
            clientnetworkIdLabel = new Label();
            clientnetworkIdTextBox = new TextBox();
            branchIdLabel = new Label();
            branchIdTextBox = new TextBox();
            terminalLabel = new Label();
            terminalTypeComboBox = new ComboBox();

            serverPathLabel = new Label();
            serverPathTextBox = new TextBox();
            browseServerButton = new Button();

            posPathLabel = new Label();
            posPathTextBox = new TextBox();
            browsePosButton = new Button();

            autosyncPathLabel = new Label();
            autosyncPathTextBox = new TextBox();
            browseAutosyncButton = new Button();

            manualsyncPathLabel = new Label();
            manualsyncPathTextBox = new TextBox();
            browseManualsyncButton = new Button();

            // Every control must already exist here, because Initialize only sets properties and
            // wires events on the fields and never creates them.
            Initialize();
        }

        public void Initialize()
        {
            // TabPage
            TabIndex = 0;
            UseVisualStyleBackColor = true;
            Padding = new System.Windows.Forms.Padding(3);
            Size = new System.Drawing.Size(357, 178);

            // clientnetworkIdLabel
            clientnetworkIdLabel.AutoSize = true;
            clientnetworkIdLabel.Location = new System.Drawing.Point(10, 16);
            clientnetworkIdLabel.Size = new System.Drawing.Size(58, 13);
            clientnetworkIdLabel.Text = "Client Network ID:";

            // clientnetworkIdTextBox
            clientnetworkIdTextBox.Location = new System.Drawing.Point(118, 13);
            clientnetworkIdTextBox.Name = "clientnetworkIdTextBox";
            clientnetworkIdTextBox.Size = new System.Drawing.Size(153, 20);
            clientnetworkIdTextBox.TabIndex = 8;
            // Both ID boxes share NumericTextBox_OnKeyPress, which drops typed characters other
            // than digits and control keys.
            clientnetworkIdTextBox.KeyPress += new KeyPressEventHandler(NumericTextBox_OnKeyPress);

            // branchIdLabel
            branchIdLabel.AutoSize = true;
            branchIdLabel.Location = new System.Drawing.Point(10, 42);
            branchIdLabel.Size = new System.Drawing.Size(58, 13);
            branchIdLabel.Text = "Branch ID:";

            // branchIdTextBox
            branchIdTextBox.Location = new System.Drawing.Point(118, 39);
            branchIdTextBox.Name = "branchIdTextBox";
            branchIdTextBox.Size = new System.Drawing.Size(153, 20);
            branchIdTextBox.TabIndex = 9;
            branchIdTextBox.KeyPress += new KeyPressEventHandler(NumericTextBox_OnKeyPress);

            // terminalLabel
            terminalLabel.AutoSize = true;
            terminalLabel.Location = new System.Drawing.Point(10, 69);
            terminalLabel.Size = new System.Drawing.Size(77, 13);
            terminalLabel.Text = "Terminal Type:";

            // terminalTypeComboBox
            terminalTypeComboBox.FormattingEnabled = true;
            terminalTypeComboBox.Location = new System.Drawing.Point(118, 66);
            terminalTypeComboBox.Name = "terminalTypeComboBox";
            terminalTypeComboBox.Size = new System.Drawing.Size(153, 21);
            terminalTypeComboBox.TabIndex = 10;
            // The handler switches on the displayed text. For the enum items added at the end of
            // Initialize, that text is the member name.
            terminalTypeComboBox.SelectedIndexChanged += new EventHandler(terminalTypeComboBox_SelectedIndexChanged);

            // serverPathLabel
            serverPathLabel.AutoSize = true;
            serverPathLabel.Location = new System.Drawing.Point(10, 95);
            serverPathLabel.Size = new System.Drawing.Size(98, 13);
            serverPathLabel.Text = "Server Folder Path:";

            // serverPathTextBox
            serverPathTextBox.Location = new System.Drawing.Point(118, 92);
            serverPathTextBox.Name = "serverPathTextBox";
            serverPathTextBox.Size = new System.Drawing.Size(200, 20);
            serverPathTextBox.TabIndex = 11;

            // browseServerButton
            browseServerButton.Location = new System.Drawing.Point(325, 91);
            browseServerButton.Name = "browseServerButton";
            browseServerButton.Size = new System.Drawing.Size(25, 21);
            browseServerButton.TabIndex = 12;
            browseServerButton.Text = "...";
            browseServerButton.UseVisualStyleBackColor = true;
            // All four browse buttons share one handler, which relies on the Name strings set here
            // to pick the check and the target box. Renaming a button without updating
            // BrowseButtonClick makes its clicks do nothing.
            browseServerButton.Click += new EventHandler(BrowseButtonClick);

            // posPathLabel
            posPathLabel.AutoSize = true;
            posPathLabel.Location = new System.Drawing.Point(10, 121);
            posPathLabel.Size = new System.Drawing.Size(89, 13);
            posPathLabel.Text = "POS Folder Path:";

            // posPathTextBox
            posPathTextBox.Location = new System.Drawing.Point(118, 118);
            posPathTextBox.Name = "posPathTextBox";
            posPathTextBox.Size = new System.Drawing.Size(200, 20);
            posPathTextBox.TabIndex = 13;

            // browsePosButton
            browsePosButton.Location = new System.Drawing.Point(325, 117);
            browsePosButton.Name = "browsePosButton";
            browsePosButton.Size = new System.Drawing.Size(25, 21);
            browsePosButton.TabIndex = 14;
            browsePosButton.Text = "...";
            browsePosButton.UseVisualStyleBackColor = true;
            browsePosButton.Click += new EventHandler(BrowseButtonClick);

            // autosyncPathLabel
            autosyncPathLabel.AutoSize = true;
            autosyncPathLabel.Location = new System.Drawing.Point(10, 147);
            autosyncPathLabel.Size = new System.Drawing.Size(89, 13);
            autosyncPathLabel.Text = "Autosync Path:";

            // autosyncPathTextBox
            autosyncPathTextBox.Location = new System.Drawing.Point(118, 144);
            autosyncPathTextBox.Name = "autosyncPathTextBox";
            autosyncPathTextBox.Size = new System.Drawing.Size(200, 20);
            autosyncPathTextBox.TabIndex = 15;

            // browseAutosyncButton
            browseAutosyncButton.Location = new System.Drawing.Point(325, 143);
            browseAutosyncButton.Name = "browseAutosyncButton";
            browseAutosyncButton.Size = new System.Drawing.Size(25, 21);
            browseAutosyncButton.TabIndex = 16;
            browseAutosyncButton.Text = "...";
            browseAutosyncButton.UseVisualStyleBackColor = true;
            browseAutosyncButton.Click += new EventHandler(BrowseButtonClick);

            // manualsyncPathLabel
            manualsyncPathLabel.AutoSize = true;
            manualsyncPathLabel.Location = new System.Drawing.Point(10, 173);
            manualsyncPathLabel.Size = new System.Drawing.Size(89, 13);
            manualsyncPathLabel.Text = "Manualsync Path:";

            // manualsyncPathTextBox
            manualsyncPathTextBox.Location = new System.Drawing.Point(118, 170);
            manualsyncPathTextBox.Name = "manualsyncPathTextBox";
            manualsyncPathTextBox.Size = new System.Drawing.Size(200, 20);
            manualsyncPathTextBox.TabIndex = 17;

            // browseManualsyncButton
            browseManualsyncButton.Location = new System.Drawing.Point(325, 169);
            browseManualsyncButton.Name = "browseManualsyncButton";
            browseManualsyncButton.Size = new System.Drawing.Size(25, 21);
            browseManualsyncButton.TabIndex = 18;
            browseManualsyncButton.Text = "...";
            browseManualsyncButton.UseVisualStyleBackColor = true;
            browseManualsyncButton.Click += new EventHandler(BrowseButtonClick);


            // this
            Controls.Add(clientnetworkIdLabel);
            Controls.Add(clientnetworkIdTextBox);
            Controls.Add(branchIdLabel);
            Controls.Add(branchIdTextBox);
            Controls.Add(terminalLabel);
            Controls.Add(terminalTypeComboBox);

            Controls.Add(serverPathLabel);
            Controls.Add(serverPathTextBox);
            Controls.Add(browseServerButton);

            Controls.Add(posPathLabel);
            Controls.Add(posPathTextBox);
            Controls.Add(browsePosButton);

            Controls.Add(autosyncPathLabel);
            Controls.Add(autosyncPathTextBox);
            Controls.Add(browseAutosyncButton);

            Controls.Add(manualsyncPathLabel);
            Controls.Add(manualsyncPathTextBox);
            Controls.Add(browseManualsyncButton);

            // The server and POS path boxes start disabled until a terminal type is picked; their
            // browse buttons are left enabled.
            serverPathTextBox.Enabled = false;
            posPathTextBox.Enabled = false;

            // An empty string here means no Startup shortcut was found or reading it failed.
            autosyncPathTextBox.Text = GetAutoSyncPath();

            // The items are the enum values themselves, not strings, so SelectedItem can be cast
            // back to TerminalType. They appear in Enum.GetValues order, which is ascending by
            // underlying value.
            foreach (TerminalType terminalType in Enum.GetValues(typeof(TerminalType)))
            {
                terminalTypeComboBox.Items.Add(terminalType);
            }
        }

        public void BrowseButtonClick(object sender, EventArgs e)
        {
            // An empty string means the dialog was not confirmed, so nothing changes and no
            // message is shown.
            string directory = GetDirectory();

            if (directory == "")
            {
                return;
            }

            // The as-cast yields null for a non-Button sender, so this handler must only be
            // attached to buttons.
            string btnName = (sender as Button).Name;

            if (btnName.Equals("browseServerButton"))
            {
                // A server folder is accepted only if it contains backstage\config.xml. For
                // example, choosing C:\Srv checks for C:\Srv\backstage\config.xml.
                if (!File.Exists(directory + @"\backstage\config.xml")) {
                    MessageBox.Show("Please select valid Server Path");
                    return;
                }

                serverPathTextBox.Text = directory;
                return;
            }

            if (btnName.Equals("browsePosButton"))
            {
                // Only the names of files directly in the chosen folder are considered; subfolders
                // and their contents are ignored. An empty folder is rejected first.
                var files = Directory.GetFiles(directory).Select(p => Path.GetFileName(p));
                if (files.Count() == 0)
                {
                    MessageBox.Show("No .exe file found! Please select a valid POS Path");
                    return;
                }

                // Contains uses ordinal string equality, so the match is case-sensitive: a folder
                // holding only Settings.txt is rejected.
                if (!files.Contains("settings.txt"))
                {
                    MessageBox.Show("No settings file found! Please select a valid POS Path");
                    return;
                }

                posPathTextBox.Text = directory;
                return;
            }

            // The Autosync and Manualsync folders pass the same two-file check and differ only in
            // which box receives the path.
            if (btnName.Equals("browseAutosyncButton") || btnName.Equals("browseManualsyncButton"))
            {
                if (!File.Exists(directory + @"\Autosync.exe"))
                {
                    MessageBox.Show("Invalid directory! Autosync.exe file not found!");
                    return;
                }

                if (!File.Exists(directory + @"\Settings.xml"))
                {
                    MessageBox.Show("Invalid directory! Settings.xml file not found!");
                    return;
                }

                if (btnName.Equals("browseAutosyncButton"))
                {
                    autosyncPathTextBox.Text = directory;
                    return;
                }

                manualsyncPathTextBox.Text = directory;
                return;
            }
        }

        /// <summary>
        /// Returns the chosen folder, or an empty string when the dialog ends with anything other
        /// than OK. The using block disposes the dialog on both paths.
        /// </summary>
        public string GetDirectory()
        {
            using (FolderBrowserDialog fbDialog = new FolderBrowserDialog())
            {
                // Hiding the new-folder button limits the choice to folders that already exist.
                fbDialog.ShowNewFolderButton = false;
                fbDialog.Description = "Select Directory";
                if (fbDialog.ShowDialog() != DialogResult.OK)
                {
                    return "";
                }

                return fbDialog.SelectedPath;
            }
        }

        public void NumericTextBox_OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass through so editing still works. Setting
            // Handled stops every other non-digit character from reaching the box.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each listed type sets the enabled state of all eight path controls explicitly, so the
        /// result depends only on the new selection, not the previous one. Text matching none of
        /// the cases leaves every control as it was.
        /// </summary>
        void terminalTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (terminalTypeComboBox.Text)
            {
                case "Server":
                    serverPathTextBox.Enabled = true;
                    browseServerButton.Enabled = true;
                    posPathTextBox.Enabled = false;
                    browsePosButton.Enabled = false;
                    autosyncPathTextBox.Enabled = true;
                    browseAutosyncButton.Enabled = true;
                    manualsyncPathTextBox.Enabled = true;
                    browseManualsyncButton.Enabled = true;

                    // Paths for rows that become disabled are cleared, so a value chosen under an
                    // earlier type is not kept.
                    posPathTextBox.Text = "";

                    break;

                case "POS":
                    serverPathTextBox.Enabled = false;
                    browseServerButton.Enabled = false;
                    posPathTextBox.Enabled = true;
                    browsePosButton.Enabled = true;
                    serverPathTextBox.Text = "";
                    autosyncPathTextBox.Enabled = true;
                    browseAutosyncButton.Enabled = true;
                    manualsyncPathTextBox.Enabled = true;
                    browseManualsyncButton.Enabled = true;

                    break;

                // POSServer enables every row and clears nothing, so paths chosen under another
                // type remain.
                case "POSServer":
                    serverPathTextBox.Enabled = true;
                    browseServerButton.Enabled = true;
                    posPathTextBox.Enabled = true;
                    browsePosButton.Enabled = true;
                    autosyncPathTextBox.Enabled = true;
                    browseAutosyncButton.Enabled = true;
                    manualsyncPathTextBox.Enabled = true;
                    browseManualsyncButton.Enabled = true;
                    break;

                case "CirmsPOS":
                    serverPathTextBox.Enabled = false;
                    browseServerButton.Enabled = false;
                    posPathTextBox.Enabled = true;
                    browsePosButton.Enabled = true;
                    // CirmsPOS uses only the POS row. The server and both sync rows are disabled
                    // and emptied, which also discards the autosync path prefilled from the
                    // Startup folder.
                    autosyncPathTextBox.Enabled = false;
                    browseAutosyncButton.Enabled = false;
                    manualsyncPathTextBox.Enabled = false;
                    browseManualsyncButton.Enabled = false;

                    serverPathTextBox.Text = "";
                    autosyncPathTextBox.Text = "";
                    manualsyncPathTextBox.Text = "";
                    break;
            }
        }

        /// <summary>
        /// Looks in the Startup folder for an entry whose name begins with AutoSync, opens it as a
        /// Windows shortcut through the WSH COM library, and returns the folder of its target. Any
        /// exception, such as a file that is not a valid shortcut, is logged and yields an empty
        /// string.
        /// </summary>
        string GetAutoSyncPath() {
            try
            {
                string[] fileNames = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "AutoSync*");

                if (fileNames.Length == 0) {
                    return "";
                }

                // Only the first match is used. Directory.GetFiles promises no order, so with
                // several AutoSync entries, which one wins is not fixed.
                string startupFile = fileNames[0];
                if (File.Exists(startupFile))
                {
                    var shell = new IWshRuntimeLibrary.WshShell();

                    // CreateShortcut on an existing path loads that shortcut's stored settings
                    // rather than creating a new file.
                    var link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(startupFile);

                    // A shortcut with no target falls through to the empty-string return. For
                    // example, a target of C:\Apps\Autosync\Autosync.exe gives C:\Apps\Autosync.
                    if (link.TargetPath.Length > 0)
                    {
                        return Path.GetDirectoryName(link.TargetPath);
                    }
                }

            }
            catch (Exception ex) {
                ErrorLogger.Instance.Write("Error when retrieving Autosync path. Exception: " + ex);
            }

            return "";
        }
    }
}
