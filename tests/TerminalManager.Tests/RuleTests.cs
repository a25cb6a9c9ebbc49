/*
 * Checks how Terminal.SetTerminalDetails picks connection settings by terminal type and how
 * Settings reads the API address and version. Type 1 reads the server's backstage config.xml, and
 * type 3 prefers settings.txt over Settings.xml. Type 5 reads Settings.xml. Each POS test writes
 * its files into a fresh subfolder so the shared POS folder stays untouched.
 */
using System.IO;
using TerminalManager.Entities;
using Xunit;
using static TerminalManager.Tests.TestEnvironment;

namespace TerminalManager.Tests
{
    public class RuleTests
    {
        public RuleTests()
        {
            Prepare();
        }

        /// <summary>
        /// Gives a test its own folder under the working folder and creates it if needed.
        /// </summary>
        static string PosFolder(string name)
        {
            var folder = Path.Combine(Folder, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ServerTerminalReadsConfigXmlAndNoPosSettings()
        {
            // PosPath is set too, yet type 1 takes all its values from ServerPath's config.xml.
            // That file has no port, so Port is blank and TerminalNo is 0.
            var terminal = new Terminal { Type = 1, ServerPath = ServerPath, PosPath = PosPath };
            terminal.SetTerminalDetails();

            Assert.Equal(new[] { "127.0.0.1", "tmpos", "tm", "tmpass", "" },
                new[] { terminal.Server, terminal.Database, terminal.Username, terminal.Password, terminal.Port });
            Assert.Equal(0, terminal.TerminalNo);
        }

        /// <summary>
        /// Repeated keys keep their first value (server first, sqlport 3307), but terminal keeps
        /// its last (4). In server=first=x the value stops at the second '=', and the Settings.xml
        /// beside the file is ignored.
        /// </summary>
        [Fact]
        public void SettingsTxtKeepsFirstValuesButLastTerminalAndWinsOverSettingsXml()
        {
            var pos = PosFolder("pos-txt");
            File.WriteAllLines(pos + "\\settings.txt", new[]
            {
                "server=first=x", "sqlport=3307", "server=second", "terminal=2", "userid=tm",
                "password=" + EncryptedPassword, "database=tmpos", "sqlport=3308", "terminal=4"
            });
            WriteXml(pos + "\\Settings.xml", "<Setting><Application><Server>xml</Server></Application></Setting>");
            var terminal = new Terminal { Type = 3, PosPath = pos };
            terminal.SetTerminalDetails();

            Assert.Equal(new[] { "first", "tm", "tmpass", "tmpos", "3307" },
                new[] { terminal.Server, terminal.Username, terminal.Password, terminal.Database, terminal.Port });
            Assert.Equal(4, terminal.TerminalNo);

            // Without a terminal line, a second call sets TerminalNo back to 0 instead of keeping
            // 4.
            File.WriteAllLines(pos + "\\settings.txt", new[] { "server=a", "userid=tm", "password=" + EncryptedPassword, "database=tmpos", "sqlport=3308" });
            terminal.SetTerminalDetails();
            Assert.Equal("3308", terminal.Port);
            Assert.Equal(0, terminal.TerminalNo);
        }

        [Fact]
        public void SettingsXmlGivesDecryptedPasswordPortAndTerminalNumber()
        {
            var pos = PosFolder("pos-xml");
            WriteXml(pos + "\\Settings.xml", "<Setting><Application><Server>db</Server><Database>tmpos</Database><Username>tm</Username>" +
                $"<Password>{EncryptedPassword}</Password><Port>3309</Port><TerminalNumber>6</TerminalNumber></Application></Setting>");
            // Type 5 reads Settings.xml and decrypts its Password.
            var terminal = new Terminal { Type = 5, PosPath = pos };
            terminal.SetTerminalDetails();

            Assert.Equal(new[] { "db", "tmpos", "tm", "tmpass", "3309" },
                new[] { terminal.Server, terminal.Database, terminal.Username, terminal.Password, terminal.Port });
            Assert.Equal(6, terminal.TerminalNo);
        }

        [Fact]
        public void SettingsAddsHttpAndTakesNonNumericApiVersionAsZero()
        {
            try
            {
                WriteConfiguration("127.0.0.1:5080", "v2");
                var settings = new Settings();

                Assert.Equal("http://127.0.0.1:5080", settings.ApiServerAddress);
                Assert.Equal(0, settings.ApiVersion);
                Assert.Equal(ClientId, settings.ClientId);
            }
            finally
            {
                // Restores the default configuration so that later tests see the normal API
                // address.
                WriteConfiguration();
            }
        }
    }
}
