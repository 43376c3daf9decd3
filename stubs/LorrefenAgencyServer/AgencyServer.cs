// Stand-in for the Lorrefen Agency back-end service that the plug-in signs in to (HTTP on 127.0.0.1):
// the API-key check, the plug-in login and the debug-report upload, with real checks against the
// agencies of a JSON configuration file (see sample-config.json).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorrefenAgencyServer
{
    public class AgencyServer : IDisposable
    {
        private const string ApiKeyHeader = "X-API-Key";
        private readonly JObject config;
        private readonly HttpListener listener = new HttpListener();
        private readonly string reportFolder;

        public AgencyServer(JObject config, string baseFolder)
        {
            this.config = config;
            reportFolder = Path.Combine(baseFolder, (string)config["report_folder"] ?? "reports");
            listener.Prefixes.Add("http://127.0.0.1:" + (int)config["port"] + "/");
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: LorrefenAgencyServer <config.json>");
                Environment.Exit(2);
            }

            var file = Path.GetFullPath(args[0]);
            using (var server = new AgencyServer(JObject.Parse(File.ReadAllText(file)), Path.GetDirectoryName(file)))
            {
                server.Start();
                Console.WriteLine("Listening on " + server.listener.Prefixes.First());
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                int status = 200;
                JObject body;
                try
                {
                    body = Handle(context.Request, ref status);
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = Error("SERVER_ERROR", ex.Message, null);
                }

                var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JObject Handle(HttpListenerRequest request, ref int status)
        {
            string route = request.HttpMethod + " " + request.Url.AbsolutePath;
            JObject agency;
            switch (route)
            {
                case "GET /api/v1/plugin/config":
                    agency = FindAgency(request.Headers[ApiKeyHeader], ref status);
                    if (status != 200)
                        return KeyError(status, request.Headers[ApiKeyHeader]);
                    return Data(new JObject { ["agency"] = agency["name"], ["configured_pccs"] = agency["pccs"] });

                case "POST /api/v1/auth/plugin-login":
                    JObject login;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        login = JObject.Parse(reader.ReadToEnd());
                    string key = (string)login["api_key"];
                    agency = FindAgency(key, ref status);
                    if (status != 200)
                        return KeyError(status, key);
                    return PluginLogin(agency, (string)login["pcc"] ?? "", (string)login["agent_id"] ?? "", ref status);

                case "POST /api/v1/plugin/debug-report":
                    agency = FindAgency(request.Headers[ApiKeyHeader], ref status);
                    if (status != 200)
                        return KeyError(status, request.Headers[ApiKeyHeader]);
                    return StoreReport(request, ref status);

                default:
                    status = 404;
                    return Error("NOT_FOUND", "No route " + route, null);
            }
        }

        /// <summary>Finds the agency owning the key; status 401 for a missing or unknown key, 403 for an inactive one.</summary>
        private JObject FindAgency(string key, ref int status)
        {
            if (string.IsNullOrEmpty(key))
            {
                status = 401;
                return null;
            }

            foreach (JObject agency in config["agencies"])
            {
                var entry = agency["keys"].FirstOrDefault(k => (string)k["key"] == key);
                if (entry != null)
                {
                    status = (bool)entry["active"] ? 200 : 403;
                    return agency;
                }
            }

            status = 401;
            return null;
        }

        private static JObject KeyError(int status, string key)
        {
            if (string.IsNullOrEmpty(key))
                return Error("KEY_MISSING", "No plugin API key was sent.", null);
            if (status == 403)
                return Error("KEY_INACTIVE", "This plugin API key has been deactivated. Ask your administrator for a new one.", null);
            return Error("KEY_UNKNOWN", "This plugin API key is not known.", null);
        }

        private static JObject PluginLogin(JObject agency, string pcc, string agentId, ref int status)
        {
            var pccs = agency["pccs"].Select(p => (string)p).ToList();
            if (!pccs.Contains(pcc, StringComparer.OrdinalIgnoreCase))
            {
                status = 403;
                return Error("PCC_MISMATCH", "The PCC " + pcc + " is not configured for this agency.",
                    new JObject { ["configured_pccs"] = new JArray(pccs) });
            }

            var sons = agency["agents"].Select(a => (string)a).ToList();
            if (!sons.Contains(agentId, StringComparer.OrdinalIgnoreCase))
            {
                status = 403;
                return Error("SON_MISMATCH", "The agent sign-on is not configured for this agency.",
                    new JObject { ["configured_sons"] = new JArray(sons), ["submitted_length"] = agentId.Length });
            }

            return Data(new JObject
            {
                ["access_token"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('='),
                ["expires_in"] = agency["token_lifetime"] ?? 28800,
                ["spa_url"] = agency["spa_url"],
                ["sms_spa_url"] = agency["sms_spa_url"],
                ["admin_spa_url"] = agency["admin_spa_url"],
                ["permissions"] = agency["permissions"] ?? new JObject()
            });
        }

        /// <summary>Stores the uploaded zip and its metadata under the report folder.</summary>
        private JObject StoreReport(HttpListenerRequest request, ref int status)
        {
            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            var parts = content.ReadAsMultipartAsync().Result.Contents;
            var file = parts.FirstOrDefault(p => p.Headers.ContentDisposition.Name.Trim('"') == "file");
            if (file == null)
            {
                status = 400;
                return Error("FILE_MISSING", "The report has no file part.", null);
            }

            var reportId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(reportFolder);
            File.WriteAllBytes(Path.Combine(reportFolder, reportId + ".zip"), file.ReadAsByteArrayAsync().Result);
            var metadata = parts.FirstOrDefault(p => p.Headers.ContentDisposition.Name.Trim('"') == "metadata");
            if (metadata != null)
                File.WriteAllText(Path.Combine(reportFolder, reportId + ".json"), metadata.ReadAsStringAsync().Result);
            return Data(new JObject { ["report_id"] = reportId });
        }

        private static JObject Data(JObject data)
        {
            return new JObject { ["data"] = data };
        }

        private static JObject Error(string code, string message, JObject data)
        {
            var error = new JObject { ["code"] = code, ["message"] = message };
            if (data != null)
                error["data"] = data;
            return new JObject { ["error"] = error };
        }
    }
}
