using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Zenvovex.Views;

namespace Zenvovex.Common
{
    /// <summary>
    /// Lorrefen plugin auth. Two-stage handshake:
    ///   1. EnsureApiKey() — on first run prompts the user via ApiKeyDialog.
    ///      The key is saved to %LOCALAPPDATA%\LorrefenAgency\api_key.dat
    ///      (DPAPI-encrypted). Every subsequent launch reuses the cached key;
    ///      a corrupt cache triggers a fresh prompt.
    ///   2. Login(pcc, agentId) — POST /api/v1/auth/plugin-login with the
    ///      plugin API key header (set by ApiHttpClient.SetApiKey). The
    ///      server validates pcc/agent and returns a Bearer JWT.
    /// </summary>
    internal class PluginAuth
    {
        /// <summary>
        /// Created lazily on first access of Instance; the constructor reads the config file and
        /// any cached key from disk, so a later change to either needs ClearApiKey or a new process
        /// to take effect.
        /// </summary>
        private static PluginAuth instance;
        private string apiUrl;
        private string spaUrl;
        private string smsSpaUrl;
        private string adminSpaUrl;
        /// <summary>
        /// API key sent with every authenticated request.
        /// </summary>
        private string apiKey;
        private string token;
        private ApiHttpClient httpClient;
        private DateTime tokenExpiry = DateTime.MinValue;

        /// <summary>
        /// Permission flags from the last login response. Plugin defaults
        /// to "not allowed" if the server didn't include the permissions
        /// block — fail-closed so the plugin doesn't unlock the settings
        /// panel without backend confirmation.
        /// </summary>
        private PluginPermissions permissions = new PluginPermissions();

        private PluginAuth()
        {
            LoadConfig();
        }

        public static PluginAuth Instance
        {
            get
            {
                if (instance == null)
                    instance = new PluginAuth();
                return instance;
            }
        }

        public string ApiUrl { get { return apiUrl; } }
        public string SpaUrl { get { return spaUrl; } }
        public string AdminSpaUrl { get { return adminSpaUrl; } }
        /// <summary>Currently cached plugin API key, or null/empty if unset.</summary>
        public string ApiKey { get { return apiKey; } }
        public string Token { get { return token; } }
        /// <summary>
        /// Both conditions are required: a token left over after expiry counts as unauthenticated,
        /// and ClearApiKey resets tokenExpiry to MinValue as well as clearing the token.
        /// </summary>
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(token) && DateTime.UtcNow < tokenExpiry; } }
        /// <summary>True iff a non-empty API key is currently cached.</summary>
        public bool HasApiKey { get { return !string.IsNullOrEmpty(apiKey); } }

        /// <summary>Current plugin permissions (server-issued via login response).
        /// Empty/false on first load before login completes.</summary>
        public PluginPermissions Permissions { get { return permissions; } }

        /// <summary>
        /// Ensure a valid API key is cached. If not, prompt the user via
        /// Zenvovex.Views.ApiKeyDialog (which validates each candidate against
        /// the backend before returning) and store the result.
        /// Returns true if a key is now cached, false if the user cancelled.
        /// </summary>
        public bool EnsureApiKey()
        {
            // A key loaded from disk at construction is accepted without contacting the server;
            // only a newly typed key goes through ValidateApiKey. A stale cached key is caught
            // later, by Login's reprompt path.
            if (!string.IsNullOrEmpty(apiKey)) return true;
            string key = ApiKeyDialog.Prompt(ValidateApiKey);
            if (string.IsNullOrEmpty(key)) return false;
            // The key is written to disk before it is cached in memory, so if saving throws,
            // apiKey stays empty and HasApiKey stays false.
            SaveApiKey(key);
            apiKey = key;
            return true;
        }

        /// <summary>
        /// Cross-check a candidate API key against the backend.
        /// Returns null on success, or a human-readable error string on failure.
        /// </summary>
        private string ValidateApiKey(string key)
        {
            ApiHttpClient client = new ApiHttpClient(apiUrl);
            client.SetApiKey(key);

            JObject r = client.Get("/api/v1/plugin/config");
            // Server wraps success responses in { data: { ... } }.
            if (r != null && r["data"] != null) return null;

            // Server returned an HTTP error — surface its actual message
            // rather than blaming the network.
            if (r != null && r["status"] != null)
            {
                JToken err = r["error"];
                // The error field may be an object holding a message or a bare value; both forms
                // produce the text shown in the dialog.
                JToken msgTok = err != null && err.Type == JTokenType.Object ? err["message"] : err;
                if (msgTok != null && !string.IsNullOrEmpty(msgTok.ToString()))
                    return msgTok.ToString();
                return "The server rejected the request (HTTP " + r["status"] + "). Please try again.";
            }

            // No structured response — couldn't reach the backend at all.
            return "Couldn't reach Lorrefen Agency at " + apiUrl +
                   ". Check your internet connection. If the address looks wrong, contact your administrator.";
        }

        /// <summary>Wipe the cached API key. Useful for "switch agency" support flows.</summary>
        public void ClearApiKey()
        {
            // Everything derived from the old key is reset here, including the HTTP client, so the
            // next Login builds a client carrying the new key instead of the rejected one.
            string path = GetApiKeyPath();
            if (File.Exists(path)) File.Delete(path);
            apiKey = null;
            token = null;
            spaUrl = null;
            smsSpaUrl = null;
            adminSpaUrl = null;
            permissions = new PluginPermissions();
            tokenExpiry = DateTime.MinValue;
            httpClient = null;
        }

        /// <summary>
        /// Login using the cached API key + the agency's PCC and agent_id.
        /// Returns true when the server issued a Bearer JWT.
        /// </summary>
        public bool Login(string pcc, string agentId)
        {
            return Login(pcc, agentId, true);
        }

        private bool Login(string pcc, string agentId, bool allowReprompt)
        {
            // Both checks run before any network call, so a missing key or empty PCC/SON never
            // reaches the server.
            if (string.IsNullOrEmpty(apiKey))
            {
                Helper.ShowMessageBox("Plugin API key not configured. Please enter your API key.");
                return false;
            }

            if (string.IsNullOrEmpty(pcc) || string.IsNullOrEmpty(agentId))
            {
                Helper.ShowMessageBox("Login failed: PCC or Agent Sign-On is empty. Ensure you are signed in to a GDS area.");
                return false;
            }

            try
            {
                if (httpClient == null)
                {
                    httpClient = new ApiHttpClient(apiUrl);
                    httpClient.SetApiKey(apiKey);
                }

                JObject body = new JObject();
                // The key travels both as the header set on the client and in the request body.
                body["api_key"] = apiKey;
                body["pcc"] = pcc;
                body["agent_id"] = agentId;

                JObject result = httpClient.Post("/api/v1/auth/plugin-login", body);

                if (result != null && result["data"] != null && result["data"]["access_token"] != null)
                {
                    token = result["data"]["access_token"].ToString();
                    // When expires_in is absent, the default is 28800 seconds (8 hours).
                    int expiresIn = result["data"]["expires_in"] != null ? result["data"]["expires_in"].Value<int>() : 28800;
                    // Expiry is pulled 60 seconds early so IsAuthenticated turns false before the
                    // server starts rejecting the token. With expires_in 3600, the token counts as
                    // valid for 3540 seconds; with 60 or less, IsAuthenticated is false at once
                    // even though Login returns true.
                    tokenExpiry = DateTime.UtcNow.AddSeconds(expiresIn - 60);
                    httpClient.SetBearerToken(token);

                    spaUrl = result["data"]["spa_url"] != null ? result["data"]["spa_url"].ToString() : "";
                    smsSpaUrl = result["data"]["sms_spa_url"] != null ? result["data"]["sms_spa_url"].ToString() : "";
                    adminSpaUrl = result["data"]["admin_spa_url"] != null ? result["data"]["admin_spa_url"].ToString() : "";

                    // Reset before parsing, so a response with no permissions object, or with
                    // either key absent, leaves that flag false.
                    permissions = new PluginPermissions();
                    JToken perms = result["data"]["permissions"];
                    if (perms != null && perms.Type == JTokenType.Object)
                    {
                        JObject p = (JObject)perms;
                        JToken edit = p["can_edit_user_settings"];
                        JToken brand = p["can_edit_branding"];
                        permissions.CanEditUserSettings = edit != null && edit.Value<bool>();
                        permissions.CanEditBranding = brand != null && brand.Value<bool>();
                    }
                    return true;
                }

                // If the backend says the cached key is invalid (wrongly typed,
                // wiped on the server side, rotated), clear it and re-prompt so
                // the user can fix it without an install/reinstall.
                if (allowReprompt && IsInvalidApiKeyError(result))
                {
                    // Passing false on the retry limits the clear-and-reprompt cycle to one round.
                    // A second invalid-key answer goes to the failure popup, and cancelling the
                    // dialog returns false with no popup.
                    ClearApiKey();
                    if (EnsureApiKey())
                        return Login(pcc, agentId, false);
                    return false;
                }
                Helper.ShowMessageBox(BuildLoginFailureMessage(result, pcc, agentId));
                return false;
            }
            catch (Exception ex)
            {
                Helper.ShowMessageBox("Login failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the server's error response indicates that the cached
        /// plugin API key is wrong/missing/rotated server-side — the right
        /// recovery is to clear the cache and re-prompt the user, not to
        /// fail login hard.
        /// </summary>
        private static bool IsInvalidApiKeyError(JObject result)
        {
            if (result == null || result["error"] == null || result["error"].Type != JTokenType.Object) return false;
            JToken err = result["error"];
            string code = err["code"] != null ? err["code"].ToString() : "";
            string msg = err["message"] != null ? err["message"].ToString() : "";
            // These codes always mean the key itself is bad. UNAUTHORIZED counts only when its
            // message mentions "API key", so other authorization failures show the normal popup
            // instead of wiping the key.
            if (code == "INVALID_API_KEY" || code == "KEY_UNKNOWN"
                || code == "KEY_INACTIVE" || code == "KEY_MISSING") return true;
            return code == "UNAUTHORIZED"
                   && msg.IndexOf("API key", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Build an SPA URL for an admin-console page with the JWT embedded
        /// in the URL fragment, plus the escaped target path as "next".
        /// Returns null when there is no admin SPA URL or no token.
        /// </summary>
        public string BuildAdminUrl(string path)
        {
            if (string.IsNullOrEmpty(adminSpaUrl) || string.IsNullOrEmpty(token))
                return null;
            // TrimEnd strips every trailing slash, so exactly one slash precedes "#".
            string baseUrl = adminSpaUrl.TrimEnd('/');
            // The whole path is escaped, so "/users?x=1" becomes "%2Fusers%3Fx%3D1" and stays a
            // single "next" value inside the fragment. A null path becomes "%2F".
            string next = Uri.EscapeDataString(path ?? "/");
            return baseUrl + "/#access_token=" + token + "&next=" + next;
        }

        /// <summary>
        /// Build an SPA URL for the given SPA mode (zenvovex, travsms, ...).
        /// </summary>
        public string GetSpaUrl(string mode)
        {
            // travsms uses its own base URL, with no fragment, when the server issued one;
            // otherwise it falls through to the main URL with "#travsms".
            if (mode == "travsms" && !string.IsNullOrEmpty(smsSpaUrl))
                return smsSpaUrl.TrimEnd('/') + "/";
            // Null before login, after ClearApiKey, or when the response had no spa_url. A base
            // ending ".../app" with mode "reports" gives ".../app/#reports"; a null, empty or
            // "zenvovex" mode gives ".../app/".
            if (string.IsNullOrEmpty(spaUrl))
                return null;
            // Ensure trailing slash before fragment
            string url = spaUrl.TrimEnd('/') + "/";
            if (!string.IsNullOrEmpty(mode) && mode != "zenvovex")
                return url + "#" + mode;
            return url;
        }

        private void LoadConfig()
        {
            // Load API URL from appsettings.json
            try
            {
                // The config is resolved relative to this assembly's folder, not the process
                // working directory.
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configPath = Path.Combine(directory, "Configurations", "appsettings.json");
                if (File.Exists(configPath))
                {
                    JObject config = JObject.Parse(File.ReadAllText(configPath));
                    // A missing file or any read or parse error leaves apiUrl null; a read or
                    // parse error is logged.
                    apiUrl = config["api_url"] != null ? config["api_url"].ToString() : "";
                }
            }
            catch (Exception ex) { DiagnosticLog.Error("PluginAuth.LoadConfig", ex); }

            // Load cached API key from LocalAppData (DPAPI-encrypted).
            // EnsureApiKey() will prompt the user if this returns empty.
            // A corrupt cache (DPAPI throws) is wiped so the user is re-prompted
            // on next login instead of hard-failing.
            try
            {
                string p = GetApiKeyPath();
                if (File.Exists(p))
                {
                    // CurrentUser scope means only the Windows account that saved the file can
                    // decrypt it. For any other account Unprotect throws, and the catch below
                    // deletes the file so that user is prompted for a key.
                    byte[] blob = ProtectedData.Unprotect(File.ReadAllBytes(p), null, DataProtectionScope.CurrentUser);
                    apiKey = Encoding.UTF8.GetString(blob).Trim();
                }
            }
            catch (Exception)
            {
                // A failed delete is ignored; apiKey simply stays empty and the next EnsureApiKey
                // prompts again.
                try { File.Delete(GetApiKeyPath()); } catch { }
            }
        }

        private static void SaveApiKey(string key)
        {
            // Entropy (null) and scope must match the Unprotect call in LoadConfig; changing
            // either makes existing key files unreadable and they get deleted.
            byte[] blob = ProtectedData.Protect(Encoding.UTF8.GetBytes(key), null, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(GetApiKeyPath(), blob);
        }

        /// <summary>
        /// Build an actionable error popup from the server's plugin-login response.
        /// PCC_MISMATCH / SON_MISMATCH carry a structured 'data' block where the
        /// server echoes the configured list — surface that block so the user can
        /// copy it to their administrator. Other codes fall back to the server's
        /// human-readable message.
        /// </summary>
        private static string BuildLoginFailureMessage(JObject result, string pcc, string agentId)
        {
            if (result == null || result["error"] == null)
                return "Plugin login failed (no response from server). Check connectivity and try again.";

            JToken err = result["error"];
            // A bare error value (the reason phrase of a non-JSON error reply) is the message itself.
            if (err.Type != JTokenType.Object)
                return "Login failed: " + err;
            string code = err["code"] != null ? err["code"].ToString() : "";
            string msg = err["message"] != null ? err["message"].ToString() : "Authentication failed";
            JToken data = err["data"];

            // The structured block is used only when the server sent error.data; without it, even
            // these two codes get the one-line message.
            if (data != null && (code == "PCC_MISMATCH" || code == "SON_MISMATCH"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Plugin login failed.");
                sb.AppendLine("Show this block to your administrator:");
                sb.AppendLine();
                sb.Append("Code:           ").AppendLine(code);
                if (code == "PCC_MISMATCH")
                {
                    sb.Append("Submitted PCC:  ").AppendLine(string.IsNullOrEmpty(pcc) ? "(empty)" : pcc);
                    sb.Append("Configured:     ").AppendLine(JoinJArray(data["configured_pccs"]));
                }
                else
                {
                    sb.Append("Submitted SON:  ").AppendLine(string.IsNullOrEmpty(agentId) ? "(empty)" : agentId);
                    JToken lenTok = data["submitted_length"];
                    if (lenTok != null) sb.Append("Length:         ").AppendLine(lenTok.ToString() + " chars (Smartpoint may have truncated a longer SON)");
                    sb.Append("Submitted PCC:  ").AppendLine(string.IsNullOrEmpty(pcc) ? "(empty)" : pcc);
                    sb.Append("Configured:     ").AppendLine(JoinJArray(data["configured_sons"]));
                }
                sb.Append("Time:           ").AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.AppendLine();
                sb.AppendLine(msg);
                return sb.ToString();
            }

            // message defaults to "Authentication failed" when absent, so the bare code is shown
            // only when a message exists but is empty.
            return "Login failed: " + (string.IsNullOrEmpty(msg) ? code : msg);
        }

        private static string JoinJArray(JToken arr)
        {
            // A missing, non-array or empty list all print "(none configured)".
            if (arr == null || arr.Type != JTokenType.Array) return "(none configured)";
            JArray jarr = (JArray)arr;
            if (jarr.Count == 0) return "(none configured)";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < jarr.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(jarr[i].ToString());
            }
            return sb.ToString();
        }

        private static string GetApiKeyPath()
        {
            // %LOCALAPPDATA%\LorrefenAgency\api_key.dat; the file's bytes are
            // encrypted at rest via DPAPI.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorrefenAgency");
            // CreateDirectory does nothing when the folder exists, so every caller, including the
            // read and delete paths, can rely on the folder being present.
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "api_key.dat");
        }
    }
}
