/*
 * Checks the launcher catalog, the assembly resolver and the browser key handler, in the "host"
 * xUnit collection, so these tests never run in parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CefSharp;
using Xunit;
using Zenvovex.Common;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class StartTests
    {
        [Fact]
        public void LauncherCatalog_GivesTheNamedGroupsInOrderAndNothingWithoutItsFile()
        {
            // Results follow the order of the requested names: one TravSMS item, then the three
            // ZenvoVex items, and "Unknown" adds nothing.
            var items = LauncherCatalog.LoadGroups(new[] { "TravSMS", "Unknown", "ZenvoVex" });

            Assert.Equal(new[] { "TravSMS Messenger", "Create Document", "My Document Settings", "Document Branding" }, items.Select(i => i.Label));
            Assert.Equal("#BCRM.SMS", items[0].Command);

            // The catalog file beside the assembly is renamed away for the check, and the finally
            // block puts it back so later tests still find it.
            var catalog = Path.Combine(Path.GetDirectoryName(typeof(LauncherCatalog).Assembly.Location), "Configurations", "launcher.json");
            File.Move(catalog, catalog + ".away");
            try
            {
                Assert.Empty(LauncherCatalog.LoadGroups(new[] { "ZenvoVex" }));
            }
            finally
            {
                File.Move(catalog + ".away", catalog);
            }
        }

        [Fact]
        public void AssemblyRedirector_AnswersOnlyListedNamesFromWhatIsLoadedOrBesideThePlugin()
        {
            var resolve = typeof(AssemblyRedirector).GetMethod("Resolve", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, Assembly> ask = name => (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs(name + ", Version=99.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51") });

            var found = ask("System.Threading.Tasks.Extensions");

            Assert.Equal("System.Threading.Tasks.Extensions", found.GetName().Name);
            Assert.Equal(Path.GetDirectoryName(typeof(AssemblyRedirector).Assembly.Location), Path.GetDirectoryName(found.Location));
            // A second request returns the same Assembly object instead of loading another copy.
            Assert.Same(found, ask("System.Threading.Tasks.Extensions"));
            // Names the resolver does not list come back null, even ones that could exist on disk.
            Assert.Null(ask("System.Text.Encoding.CodePages"));
            Assert.Null(ask("Newtonsoft.Json"));
        }

        class RecordingBrowser : IBrowser
        {
            /// <summary>
            /// Each call appends a marker, so the string keeps the calls in order.
            /// </summary>
            public string Calls = "";
            public void Reload(bool ignoreCache = false) { Calls += ignoreCache ? "reload-nocache;" : "reload;"; }
            public void ShowDevTools() { Calls += "devtools;"; }
        }

        [Fact]
        public void BrowserKeys_F5ReloadsCtrlF5BypassesTheCacheF12OpensDevTools()
        {
            var keys = new KeyBoardHander();
            var browser = new RecordingBrowser();

            // 0x74 and 0x7B are the Windows virtual-key codes for F5 and F12; only the ControlDown
            // flag turns F5 into a reload that ignores the cache.
            keys.OnKeyEvent(null, browser, KeyType.KeyUp, 0x74, 0, CefEventFlags.None, false);
            keys.OnKeyEvent(null, browser, KeyType.KeyUp, 0x74, 0, CefEventFlags.ControlDown, false);
            keys.OnKeyEvent(null, browser, KeyType.KeyUp, 0x7B, 0, CefEventFlags.None, false);
            // A key-down is ignored, so the expected string holds just three entries.
            keys.OnKeyEvent(null, browser, KeyType.KeyDown, 0x74, 0, CefEventFlags.None, false);

            Assert.Equal("reload;reload-nocache;devtools;", browser.Calls);
        }
    }
}
