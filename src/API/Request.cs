/*
 * Sends JSON POST requests to endpoints under the configured API server's /api/v1/ path, and GET
 * requests to any full URL. Each call uses a new HttpClient that is disposed when the call ends.
 * Failures never reach the caller as exceptions: non-200 responses and exceptions go to
 * ErrorLogger, and then Post returns false and Get returns null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager.API
{
    public class Request
    {
        /// <summary>
        /// Set once, when the class is first used, from Settings.Instance, so later changes to the
        /// server address are not picked up.
        /// </summary>
        private static readonly string Url = $"{Settings.Instance.ApiServerAddress}/api/v1/";

        public static async Task<bool> Post(string endpoint, string json, string clientDetails)
        {
            // A null body returns false without sending a request or logging anything.
            if (json == null) return false;

            var url = Url + endpoint;

            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", ConverterHelper.ConvertToBase64("API_USER:API_PASSWORD"));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // The client details are sent Base64-encoded in a custom "client" header.
                    client.DefaultRequestHeaders.Add("client", ConverterHelper.ConvertToBase64(clientDetails));

                    var response = await client.PostAsync(url, new StringContent(json, System.Text.Encoding.UTF8, "application/json"));

                    // Only status 200 counts as success; other 2xx codes, such as 201, are logged
                    // and return false.
                    if (response.StatusCode == HttpStatusCode.OK) return true;

                    ErrorLogger.Instance.Write("[API] POST Request Failed! [Endpoint: " + url + "][Response: " + response.StatusCode + " " + await response.Content.ReadAsStringAsync() + "]");
                    return false;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("[API] POST Request Error! [Endpoint: " + url + "] Exception: " + e);
                return false;
            }
        }

        /// <summary>
        /// Unlike Post, the url is used as given and not joined to the base URL, and Basic
        /// credentials are added only when authentication is true.
        /// </summary>
        public static async Task<string> Get(string url, bool authentication)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    if (authentication)
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Basic", ConverterHelper.ConvertToBase64("API_USER:API_PASSWORD"));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await client.GetAsync(url);

                    if (response.StatusCode == HttpStatusCode.OK) return await response.Content.ReadAsStringAsync();

                    ErrorLogger.Instance.Write("[API] GET Request Failed![Endpoint: " + url + "][Response: " + await response.Content.ReadAsStringAsync() + "]");
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.Write("[API] GET Request Error![Endpoint: " + url + "][Exception: " + e + "]");
                return null;
            }
        }

    }
}
