/*
 * Checks that report files are posted to the API and removed, or kept when rejected. It also
 * checks that a finished hourly check starts the upload and that installation confirm returns
 * stable client branch ids. Because the API store persists across runs, each test tells its own
 * lines apart with a unique marker or by counting lines posted beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TerminalManager.BackgroundWorkers;
using TerminalManager.Entities;
using TerminalManager.Helpers;
using TerminalManager.Views;
using Xunit;
using static TerminalManager.Tests.TestEnvironment;

namespace TerminalManager.Tests
{
    public class UploadTests
    {
        public UploadTests()
        {
            Prepare();
        }

        static string Report(string client, string json)
        {
            // Builds the same shape Reports expects: two header lines, then the JSON.
            return $"Report DateTime: [{DateTime.Now:yyyy-MM-dd hh:mm:ss}]\r\nClient Header: [{client}]\r\n{json}";
        }

        [Fact]
        public void UploadPostsQueuedReportsAndKeepsRejectedEntry()
        {
            // The marker ties posted lines to this run, since the API store keeps lines from
            // earlier runs.
            var marker = Guid.NewGuid().ToString("N");
            ReportsHelper.WriteReport("autosyncstatus", Report("7 31 5 1 3", $"{{\"status\":\"Online\",\"marker\":\"{marker}\"}}"), "5-31-1-POS");
            ReportsHelper.WriteReport("autosyncstatus", Report("7 31 5 1 3", "{\"status\":\"Offline\"}"), "5-31-1-POS");
            // This line is not valid JSON, so the API should reject it.
            ReportsHelper.WriteReport("readings", Report("7 31 5 1 3", "not json " + marker), "5-31-1-POS");

            Run(new ReportsUploaderBackgroundWorker
            {
                ScheduledTerminals = new List<Terminal> { new Terminal { BranchId = 5, ClientNetworkId = 31, TerminalNo = 1, Type = 3 } }
            });

            Assert.Contains(Posted("autosync/isonline"), line => line.Contains(marker) && line.Contains("\"client\":\"7 31 5 1 3\""));
            Assert.False(File.Exists(ReportFile("5-31-1-POS", "autosyncstatus")));
            // The rejected entry stays in the file after its two header lines, while the fully
            // posted autosyncstatus file is deleted.
            Assert.Equal(new[] { "not json " + marker }, File.ReadAllLines(ReportFile("5-31-1-POS", "readings")).Skip(2));
            Assert.DoesNotContain(Posted("pos/readings"), line => line.Contains(marker));
        }

        [Fact]
        public void CompletedHourlyCheckStartsTheUpload()
        {
            WriteConfiguration(Terminal(32, 5, 1, server: ServerPath, autosync: AutosyncPath));
            // The count taken beforehand lets Skip look only at lines posted by this test.
            var posted = Posted("autosync/setting").Length;
            var form = new MainForm();
            var uploaded = false;
            form.ReportsUploader.RunWorkerCompleted += (sender, e) => uploaded = true;

            // The hourly check runs first, and its completion starts ReportsUploader; the test
            // waits on the uploader's own completion event.
            form.RunChecks();
            WaitFor(() => uploaded);

            Assert.Contains(Posted("autosync/setting").Skip(posted), line => line.Contains("\"client\":\"7 32 5 0 1\""));
            // After a successful upload, the terminal's report folder is left with no files.
            Assert.Empty(Directory.GetFiles(GlobalVariables.JsonTextFolderPath + "\\5-32-0-SERVER"));
        }

        [Fact]
        public void InstallationConfirmGivesKeptClientBranchIds()
        {
            var worker = new InstallationBackgroundWorker
            {
                Builder = new UriBuilder(ApiAddress + "/api/v1/installation/confirm"),
                Parameters = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object> { { "clientid", "7" }, { "clientnetwork", "33" }, { "branchid", new[] { "5", "6" } } }
                }
            };
            // Result holds one dictionary that maps the network id "33" to one id per branch sent,
            // here 5 and 6.
            Assert.True((bool)Run(worker).Result);
            var ids = (string[])worker.Result.Single()["33"];

            Assert.Equal(2, ids.Length);
            Assert.NotEqual(ids[0], ids[1]);
            // Confirming the same network and branches again returns the same ids.
            Run(worker);
            Assert.Equal(ids, (string[])worker.Result.Single()["33"]);
        }
    }
}
