// Stand-in for the Terminal Manager API service, which can't be had here. It confirms
// installations (assigning and keeping client branch ids) and keeps the reports that are posted
// to it, each with its decoded client header, in a file per endpoint. It also stands in for the
// public IP / location lookup service: GET /json/ answers the caller's address as it sees it and
// the location given at start.
// Usage: ApiServer.exe ADDRESS PORT FOLDER [CITY REGION COUNTRY]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    class Program
    {
        const string InstallationCredentials = "REPORTS_USERNAME:REPORTS_PASSWORD";
        const string ReportCredentials = "API_USER:API_PASSWORD";

        static string _folder;
        static string[] _location;

        static void Main(string[] args)
        {
            _folder = args[2];
            _location = args.Skip(3).Concat(Enumerable.Repeat("", 3)).Take(3).ToArray();
            Directory.CreateDirectory(_folder);

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://{args[0]}:{args[1]}/");
            listener.Start();
            Console.WriteLine($"API stand-in listening on http://{args[0]}:{args[1]}/, keeping data in {_folder}");

            while (true)
            {
                var context = listener.GetContext();
                int status;
                string answer;
                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    status = Handle(context.Request, body, out answer);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = e.Message;
                }

                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static int Handle(HttpListenerRequest request, string body, out string answer)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "GET" && path == "/json")
            {
                answer = new JObject
                {
                    ["query"] = request.RemoteEndPoint.Address.ToString(),
                    ["city"] = _location[0],
                    ["regionName"] = _location[1],
                    ["country"] = _location[2]
                }.ToString(Formatting.None);
                return 200;
            }
            if (request.HttpMethod != "POST")
            {
                answer = "Only POST is served, and GET /json/.";
                return 405;
            }

            if (Regex.IsMatch(path, @"^/api/v\d+/installation/confirm$"))
            {
                if (!HasCredentials(request, InstallationCredentials))
                {
                    answer = "Invalid credentials.";
                    return 401;
                }
                return Confirm(body, out answer);
            }

            var endpoint = Regex.Match(path, @"^/api/v1/(.+)$");
            if (!endpoint.Success)
            {
                answer = "Not found.";
                return 404;
            }
            if (!HasCredentials(request, ReportCredentials))
            {
                answer = "Invalid credentials.";
                return 401;
            }

            JToken report;
            try
            {
                report = JToken.Parse(body);
            }
            catch (JsonException)
            {
                answer = "The report is not JSON.";
                return 400;
            }

            var client = Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers["client"] ?? ""));
            var entry = new JObject { ["client"] = client, ["report"] = report };
            File.AppendAllText(Path.Combine(_folder, endpoint.Groups[1].Value.Replace('/', '_') + ".jsonl"),
                entry.ToString(Formatting.None) + "\n");
            answer = "OK";
            return 200;
        }

        /// <summary>
        /// Answers ['id1','id2',...]: one client branch id for each branch id, in the order sent.
        /// Ids are assigned once per client, network and branch and kept in clientbranches.json.
        /// </summary>
        static int Confirm(string body, out string answer)
        {
            string client, network;
            string[] branches;
            try
            {
                var request = JObject.Parse(body);
                client = (string)request["clientid"];
                network = (string)request["clientnetwork"];
                branches = request["branchid"].Select(branch => (string)branch).ToArray();
            }
            catch (Exception)
            {
                answer = "Malformed installation request.";
                return 400;
            }
            if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(network) || branches.Length == 0)
            {
                answer = "Malformed installation request: clientid, clientnetwork and branchid are required.";
                return 400;
            }

            var idsFile = Path.Combine(_folder, "clientbranches.json");
            var ids = File.Exists(idsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(idsFile))
                : new Dictionary<string, int>();

            var assigned = new List<string>();
            foreach (var branch in branches)
            {
                var key = $"{client}/{network}/{branch}";
                if (!ids.ContainsKey(key))
                    ids[key] = ids.Count + 1;
                assigned.Add($"'{ids[key]}'");
            }
            File.WriteAllText(idsFile, JsonConvert.SerializeObject(ids));

            answer = "[" + string.Join(",", assigned) + "]";
            return 200;
        }

        static bool HasCredentials(HttpListenerRequest request, string credentials)
        {
            return request.Headers["Authorization"] == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
        }
    }
}
