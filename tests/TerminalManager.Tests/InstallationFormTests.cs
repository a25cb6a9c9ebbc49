/*
 * Drives InstallationForm directly: it builds and fills the form, then calls its private Validate
 * by reflection or clicks install. It checks outcomes through the message boxes that
 * TestEnvironment captures into Dialogs. Bad input is made by copying the shared POS folder with a
 * wrong password or by using the empty autosync folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using TerminalManager.Views;
using Xunit;
using static TerminalManager.Tests.TestEnvironment;

namespace TerminalManager.Tests
{
    public class InstallationFormTests
    {
        public InstallationFormTests()
        {
            Prepare();
            // Dialogs is static and collects messages across tests, so it is emptied before each
            // one.
            Dialogs.Clear();
        }

        /// <summary>
        /// Searches nested controls by name; Single throws if there is no match or more than one.
        /// </summary>
        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static bool Validate(InstallationForm form)
        {
            // Invokes the non-public instance Validate and takes its result as a bool.
            return (bool)typeof(InstallationForm).GetMethod("Validate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        /// <summary>
        /// type is the terminal type combo index. Client id 7 matches TestEnvironment.ClientId, and
        /// only the first terminal tab is filled.
        /// </summary>
        static InstallationForm FilledForm(int type, string branch, string pos, string autosync)
        {
            var form = new InstallationForm { InstallationMode = true };
            form.Start();
            Find<TextBox>(form, "clientidTextBox").Text = "7";
            // The first tab page is the terminal tab that Start creates, and it is shown in
            // messages as Terminal 1.
            var tab = (TerminalsTabPage)Find<TabControl>(form, "TerminalsTab").TabPages[0];
            tab.clientnetworkIdTextBox.Text = "12";
            tab.branchIdTextBox.Text = branch;
            tab.terminalTypeComboBox.SelectedIndex = type;
            tab.serverPathTextBox.Text = ServerPath;
            tab.posPathTextBox.Text = pos;
            tab.autosyncPathTextBox.Text = autosync;
            return form;
        }

        [Fact]
        public void InstallValidatesFilledFormAndRefusesBlankBranchId()
        {
            var form = FilledForm(1, "5", PosPath, AutosyncPath);
            var tab = (TerminalsTabPage)Find<TabControl>(form, "TerminalsTab").TabPages[0];

            // On failure, the captured dialogs become the assertion message.
            Assert.True(Validate(form), string.Join("\n", Dialogs));
            Assert.Empty(Dialogs);

            // Blanking only the branch id turns the valid form invalid.
            tab.branchIdTextBox.Text = "";
            Assert.False(Validate(form));
            Assert.Equal(new[] { "Installation: BranchId on Terminal 1 is blank!" }, Dialogs);
        }

        /// <summary>
        /// Row one gives index 0 with branch 6, against config.xml's sitecode 5. Row two gives a
        /// POS folder whose settings.txt holds the wrong password. Row three gives a valid POS
        /// folder with the autosync folder that lacks its files.
        /// </summary>
        [Theory]
        [InlineData(0, "6", "", "Invalid Path: Server path config.xml <sitecode> value does not match Branch ID input on Terminal 1")]
        [InlineData(2, "5", "badpassword", "Connection Error: Invalid connection settings on settings file on Branch 5")]
        [InlineData(2, "5", "", "File Not Found: Invalid Autosync Path on Terminal 1.\nAutoSync.exe/Settings.xml is missing")]
        public void InstallRefusesMismatchedBranchWrongDatabaseLoginAndMissingAutoSync(int type, string branch, string posFolder, string dialog)
        {
            var pos = PosPath;
            // The copied POS folder keeps an empty RetailPOS.exe and the same settings, so only
            // the encrypted password differs.
            if (posFolder != "")
            {
                pos = Path.Combine(Folder, posFolder);
                Directory.CreateDirectory(pos);
                File.WriteAllText(Path.Combine(pos, "RetailPOS.exe"), "");
                File.WriteAllText(pos + "\\settings.txt", File.ReadAllText(PosPath + "\\settings.txt").Replace(EncryptedPassword, WrongPassword));
            }

            // Every row passes the empty autosync folder. Because Dialogs must hold exactly one
            // message, the first two rows yield no second dialog about autosync.
            Assert.False(Validate(FilledForm(type, branch, pos, EmptyAutosyncPath)));
            Assert.Equal(new[] { dialog }, Dialogs);
        }

        [Fact]
        public void SettingsFillsTabsFromConfigurationAndSaveWritesClientBranchIds()
        {
            // Types 3 and 5 show in the combo as POS and CirmsPOS.
            WriteConfiguration(
                Terminal(41, 5, 3, pos: PosPath, autosync: AutosyncPath),
                Terminal(41, 5, 5, pos: PosPath));
            var form = new InstallationForm { InstallationMode = false };
            form.Start();

            var tabs = Find<TabControl>(form, "TerminalsTab").TabPages.Cast<TerminalsTabPage>().ToArray();
            Assert.Equal(new[] { "POS", "CirmsPOS" }, tabs.Select(tab => tab.terminalTypeComboBox.Text));
            Assert.Equal(PosPath, tabs[1].posPathTextBox.Text);
            Assert.Equal(AutosyncPath, tabs[0].autosyncPathTextBox.Text);
            Assert.Equal("7", Find<TextBox>(form, "clientidTextBox").Text);

            // PerformClick raises Click only when the button can be selected, which needs the form
            // to be shown.
            form.Show();
            Find<Button>(form, "installButton").PerformClick();
            // Install runs asynchronously, so messages are pumped until it succeeds or a dialog
            // opens.
            WaitFor(() => form.Success || Dialogs.Any());

            var saved = XDocument.Load(Settings.XmlFilePath);
            var ids = saved.Descendants("ClientBranchId").Select(id => (int)id).ToArray();
            Assert.True(form.Success, string.Join("\n", Dialogs));
            Assert.Equal(new[] { 3, 5 }, saved.Descendants("TerminalType").Select(type => (int)type));
            Assert.Equal(2, ids.Length);
            // Terminal() writes every ClientBranchId as 0, and saving replaces each of them with a
            // non-zero id.
            Assert.All(ids, id => Assert.NotEqual(0, id));
        }
    }
}
