using System;
using System.ComponentModel;
using System.Windows.Forms;
using TerminalManager.BackgroundWorkers;
using TerminalManager.Repository;

namespace TerminalManager.Views
{
    /// <summary>
    /// Shows the terminal status and runs the checks: hourly, monthly on the 1st of the month, and
    /// the reports upload after each check completes.
    /// </summary>
    public partial class MainForm : Form
    {
        public readonly HourlyCheckerBackgroundWorker HourlyChecker = new HourlyCheckerBackgroundWorker();
        public readonly MonthlyCheckerBackgroundWorker MonthlyChecker = new MonthlyCheckerBackgroundWorker();
        public readonly ReportsUploaderBackgroundWorker ReportsUploader = new ReportsUploaderBackgroundWorker();
        private DateTime _lastMonthlyCheck;

        public MainForm()
        {
            InitializeComponent();
            HourlyChecker.RunWorkerCompleted += Checker_RunWorkerCompleted;
            MonthlyChecker.RunWorkerCompleted += Checker_RunWorkerCompleted;
        }

        /// <summary>
        /// Starts the hourly check, and the monthly one on the 1st unless it ran that day. A worker
        /// that is still busy is left to finish.
        /// </summary>
        public void RunChecks()
        {
            if (!HourlyChecker.IsBusy)
                HourlyChecker.RunWorkerAsync();

            if (DateTime.Today.Day == 1 && _lastMonthlyCheck != DateTime.Today && !MonthlyChecker.IsBusy)
            {
                _lastMonthlyCheck = DateTime.Today;
                MonthlyChecker.RunWorkerAsync();
            }
        }

        void Checker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ReportsUploader.IsBusy) return;
            ReportsUploader.ScheduledTerminals = TerminalRepository.Instance.GetTerminals();
            ReportsUploader.RunWorkerAsync();
        }

        void MainForm_Load(object sender, EventArgs e)
        {
            RunChecks();
        }

        void checkTimer_Tick(object sender, EventArgs e)
        {
            RunChecks();
        }

        void statusTimer_Tick(object sender, EventArgs e)
        {
            statusLabel.Text = GlobalVariables.TerminalStatus;
        }

        void settingsButton_Click(object sender, EventArgs e)
        {
            var settingsForm = new InstallationForm { InstallationMode = false };
            settingsForm.Start();
            settingsForm.ShowDialog();
            if (settingsForm.Success)
                Program.Restart();
        }
    }
}
