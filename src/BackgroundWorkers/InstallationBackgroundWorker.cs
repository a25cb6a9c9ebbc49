/*
 * Posts each parameter dictionary as JSON to Builder.Uri using Basic authentication and a JSON
 * Accept header, one blocking request at a time. It collects the parsed answers in Result, keyed
 * by each dictionary's "clientnetwork" value. Builder and Parameters must be set before the worker
 * starts. e.Result ends true only if every request returned 200 and nothing threw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager.BackgroundWorkers
{
    public class InstallationBackgroundWorker : BackgroundWorker
    {
        public UriBuilder Builder;
        public List<Dictionary<string, object>> Parameters;
        public List<Dictionary<string, object>> Result;

        public InstallationBackgroundWorker()
        {
            DoWork += InstallationBackgroundWorker_DoWork;
            WorkerSupportsCancellation = true;
        }

        private void InstallationBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Starts as success; any failed response or exception flips it to false for the
            // completion handler.
            e.Result = true;
            Result = new List<Dictionary<string, object>>();

            if (Parameters == null)
            {
                e.Result = false;
                CancelAsync();
            }

            try
            {

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                        ConverterHelper.ConvertToBase64("REPORTS_USERNAME:REPORTS_PASSWORD"));

                    httpClient.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));

                    // A non-200 response does not stop the loop, but an exception, such as a
                    // dictionary without a "clientnetwork" key, ends it and skips the remaining
                    // parameters.
                    foreach (var param in Parameters)
                    {
                        var json = ConverterHelper.JsonConverter(param);
                        var response = httpClient.PostAsync(Builder.Uri,
                                new StringContent(json, Encoding.UTF8, "application/json"))
                            .Result;

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The regex removes square brackets and single quotes before splitting
                            // on commas, so "[a,b]" becomes the array a, b. Double quotes are
                            // kept, so ["a","b"] yields "a" and "b" with their quote marks.
                            Result.Add(new Dictionary<string, object>
                            {
                                [param["clientnetwork"].ToString()] = Regex
                                    .Replace(response.Content.ReadAsStringAsync().Result, @"[\[\]']+", "")
                                    .Split(',')
                            });
                        }
                        else
                        {
                            MessageBox.Show(response.Content.ReadAsStringAsync().Result, "Error!",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                            ErrorLogger.Instance.Write(" Post Request Failed! Response: " +
                                                       response.Content.ReadAsStringAsync().Result);
                            e.Result = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Installation failed! " + ex.Message, "Installation");
                ErrorLogger.Instance.Write(" Post Request Error. Exception: " + ex.Message);
                e.Result = false;
            }
        }
    }
}
