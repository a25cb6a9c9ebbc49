using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TerminalManager.Views;

namespace TerminalManager
{
    static class Program
    {
        /// <summary>
        /// Without a configuration file the installation window opens; otherwise the main window
        /// runs the checks.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (!File.Exists(Settings.XmlFilePath))
            {
                var installationForm = new InstallationForm { InstallationMode = true };
                installationForm.Start();
                Application.Run(installationForm);
            }
            else
            {
                // A configuration that can't be read gets its message and restart before the checks.
                _ = Settings.Instance;
                Application.Run(new MainForm());
            }
        }

        /// <summary>
        /// Starts the program anew and ends this process at once, so callers never go on after it.
        /// </summary>
        public static void Restart()
        {
            Process.Start(new ProcessStartInfo(Application.ExecutablePath) { UseShellExecute = false });
            Environment.Exit(0);
        }
    }
}
