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
            Dialogs.Clear();
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static bool Validate(InstallationForm form)
        {
            return (bool)typeof(InstallationForm).GetMethod("Validate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        [Fact]
        public void InstallValidatesFilledFormAndRefusesBlankBranchId()
        {
            var form = new InstallationForm { InstallationMode = true };
            form.Start();
            Find<TextBox>(form, "clientidTextBox").Text = "7";
            var tab = (TerminalsTabPage)Find<TabControl>(form, "TerminalsTab").TabPages[0];
            tab.clientnetworkIdTextBox.Text = "12";
            tab.branchIdTextBox.Text = "5";
            tab.terminalTypeComboBox.SelectedIndex = 1;
            tab.serverPathTextBox.Text = ServerPath;
            tab.posPathTextBox.Text = PosPath;
            tab.autosyncPathTextBox.Text = AutosyncPath;

            Assert.True(Validate(form), string.Join("\n", Dialogs));
            Assert.Empty(Dialogs);

            tab.branchIdTextBox.Text = "";
            Assert.False(Validate(form));
            Assert.Equal(new[] { "Installation: BranchId on Terminal 1 is blank!" }, Dialogs);
        }

        [Fact]
        public void SettingsFillsTabsFromConfigurationAndSaveWritesClientBranchIds()
        {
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

            form.Show();
            Find<Button>(form, "installButton").PerformClick();
            WaitFor(() => form.Success || Dialogs.Any());

            var ids = XDocument.Load(Settings.XmlFilePath).Descendants("ClientBranchId").Select(id => (int)id).ToArray();
            Assert.True(form.Success, string.Join("\n", Dialogs));
            Assert.Equal(2, ids.Length);
            Assert.All(ids, id => Assert.NotEqual(0, id));
        }
    }
}
