/*
 * Checks that DiagnosticLog writes one JSON object per line to zenvovex.log and leaves out debug
 * entries. It also checks that the log is rotated once the file is full, keeping five dated
 * archives beside it.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvovex.Common;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class DiagnosticLogTests
    {
        static string LogFile { get { return Path.Combine(DiagnosticLog.LogDirectory, "zenvovex.log"); } }

        [Fact]
        public void Entries_AreJsonLinesAndDebugIsFilteredOut()
        {
            // Starts from an empty log so GetRecentEntries sees only the three calls below. The
            // Debug call is filtered out, which leaves two lines.
            File.Delete(LogFile);

            DiagnosticLog.Debug("not written");
            DiagnosticLog.Info("Plugin starting", new { version = "5.00" });
            DiagnosticLog.Error("Bridge.Save", new InvalidOperationException("outer", new IOException("disk full")));

            var lines = DiagnosticLog.GetRecentEntries(10).Select(JObject.Parse).ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal("info", (string)lines[0]["level"]);
            Assert.Equal("5.00", (string)lines[0]["context"]["version"]);
            Assert.Equal("Bridge.Save", (string)lines[1]["category"]);
            // An inner exception is nested under exception.inner with its own message.
            Assert.Equal("disk full", (string)lines[1]["exception"]["inner"]["message"]);
        }

        [Fact]
        public void AFullLog_IsRotatedAndFiveArchivesAreKept()
        {
            var dir = DiagnosticLog.LogDirectory;
            foreach (var archive in Directory.GetFiles(dir, "zenvovex-*.log"))
                File.Delete(archive);
            // Six dated archives; sorting by name also puts them oldest first.
            for (int i = 1; i <= 6; i++)
                File.WriteAllText(Path.Combine(dir, "zenvovex-2020010" + i + "-000000.log"), "old");
            // A 2 MiB log counts as full. The next write moves it into a new archive, making
            // seven, and the two oldest are pruned, leaving five. The moved file carries the
            // newest stamp, so it sorts last.
            File.WriteAllText(LogFile, new string('x', 2 * 1024 * 1024));

            DiagnosticLog.Info("after rotation");

            var archives = Directory.GetFiles(dir, "zenvovex-*.log").Select(Path.GetFileName).OrderBy(n => n).ToList();
            Assert.Equal(5, archives.Count);
            Assert.DoesNotContain("zenvovex-20200101-000000.log", archives);
            Assert.DoesNotContain("zenvovex-20200102-000000.log", archives);
            Assert.Equal(2 * 1024 * 1024, new FileInfo(Path.Combine(dir, archives.Last())).Length);
            // After rotation the live log holds only the entry written afterwards.
            Assert.Equal("after rotation", (string)JObject.Parse(File.ReadAllLines(LogFile).Single())["message"]);
        }
    }
}
