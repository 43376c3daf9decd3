/*
 * Starts one local agency server per test process from inline JSON settings, and lets tests
 * restart PluginAuth with a chosen cached key. StartServer runs once, guarded by the static server
 * field, and Restart calls it first, so tests need no call order of their own. Restart rewrites
 * the key file, then clears PluginAuth's private static instance field so the next Instance read
 * builds a fresh object.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LorrefenAgencyServer;
using Newtonsoft.Json.Linq;
using Zenvovex.Common;

namespace Zenvovex.Tests
{
    /// <summary>Starts the sign-in stand-in on the address in Configurations/appsettings.json.</summary>
    internal static class SignIn
    {
        /// <summary>
        /// The two keys the test agency lists, one marked active and one not, so tests can sign in
        /// with either.
        /// </summary>
        public const string ActiveKey = "test-active-key";
        public const string InactiveKey = "test-retired-key";
        static AgencyServer server;

        public static string ReportFolder { get; } = Path.Combine(Path.GetTempPath(), "zenvovex-tests-reports");

        public static void StartServer()
        {
            if (server != null)
                return;
            // Backslashes become forward slashes because inside a single-quoted JSON string a
            // backslash would start an escape sequence.
            var config = JObject.Parse(@"{
              port: 5080, report_folder: '" + ReportFolder.Replace("\\", "/") + @"',
              agencies: [ {
                name: 'Test Travel',
                keys: [ { key: '" + ActiveKey + @"', active: true }, { key: '" + InactiveKey + @"', active: false } ],
                pccs: [ '7ABC', '8DEF' ], agents: [ 'ZZ123AB' ],
                permissions: { can_edit_user_settings: true, can_edit_branding: false },
                spa_url: 'http://127.0.0.1:5080/app/', sms_spa_url: 'http://127.0.0.1:5080/sms',
                admin_spa_url: 'http://127.0.0.1:5080/admin/', token_lifetime: 3600 } ] }");
            server = new AgencyServer(config, Path.GetTempPath());
            server.Start();
        }

        /// <summary>
        /// Caches the key as PluginAuth does (DPAPI, current user) and starts PluginAuth afresh, as a
        /// new session of the host would; a null key leaves no cache.
        /// </summary>
        public static PluginAuth Restart(string cachedKey)
        {
            StartServer();
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorrefenAgency", "api_key.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Delete does not throw on a missing file, so with a null key the method simply
            // leaves no cache behind.
            File.Delete(path);
            if (cachedKey != null)
                File.WriteAllBytes(path, ProtectedData.Protect(Encoding.UTF8.GetBytes(cachedKey), null, DataProtectionScope.CurrentUser));
            // Found by name through reflection, so renaming the field in PluginAuth breaks this
            // helper at run time.
            typeof(PluginAuth).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return PluginAuth.Instance;
        }
    }
}
