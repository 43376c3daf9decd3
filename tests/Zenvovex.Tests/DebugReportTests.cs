/*
 * Checks DebugReportBuilder.Build, which zips the open booking's inputs, the log and redacted
 * booking data into a report kept under local app data. When the plugin has a key, Build also
 * uploads the report. The first test checks the zip's entries and that personal values are masked
 * in them. The second test checks the path with no key: the upload is skipped and old reports are
 * pruned.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvovex.Common;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class DebugReportTests
    {
        /// <summary>
        /// Folder where Build keeps its zips; the second test seeds it directly with old files.
        /// </summary>
        static readonly string ReportDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalmeLia", "debug-reports");

        [Fact]
        public void Build_ZipsTheRedactedBookingKeepsItAndUploadsIt()
        {
            Host.InstallDfl();
            Host.Open(Host.SampleBooking());
            // A valid key lets the upload run. The copy stored under SignIn.ReportFolder must
            // match the local zip byte for byte.
            SignIn.Restart(SignIn.ActiveKey);

            var result = DebugReportBuilder.Build("document page froze");

            Assert.True((bool)result["success"]);
            // The error text is passed as the failure message, so a failed upload shows its
            // reason.
            Assert.True((bool)result["uploaded"], (string)result["error"]);
            var stored = Path.Combine(SignIn.ReportFolder, (string)result["report_id"] + ".zip");
            Assert.Equal(File.ReadAllBytes((string)result["local_path"]), File.ReadAllBytes(stored));
            using (var zip = ZipFile.OpenRead(stored))
            {
                // Entry names are sorted ordinally, so the check does not depend on the order the
                // zip was written in.
                Assert.Equal(new[] { "input/bookingfile.json", "input/ticketinfo-pax1.xml", "log.txt", "metadata.json", "redacted-pnr.json", "warnings.json" },
                    zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
                var metadata = JObject.Parse(Read(zip, "metadata.json"));
                Assert.Equal("ABC123", (string)metadata["record_locator"]);
                Assert.Equal("document page froze", (string)metadata["user_description"]);
                var pnr = Read(zip, "redacted-pnr.json");
                Assert.DoesNotContain("SMITH", pnr);
                Assert.DoesNotContain("ANNA", pnr);
                Assert.DoesNotContain("7700 900123", pnr);
                Assert.DoesNotContain("anna.smith@example.com", Read(zip, "input/bookingfile.json"));
                // Ticket numbers inside the raw XML input are replaced with the [number] mask.
                Assert.Contains("<FirstTkNum>[number]</FirstTkNum>", Read(zip, "input/ticketinfo-pax1.xml"));
            }
        }

        [Fact]
        public void Build_WithNoKeySkipsTheUploadAndKeepsTheTwentyNewestReports()
        {
            Directory.CreateDirectory(ReportDir);
            // Creates 25 empty old reports with write times one minute apart, OLD0 the oldest.
            // Build adds one, making 26. Keeping the twenty newest drops the six oldest, OLD0
            // through OLD5, which the last assert samples.
            for (int i = 0; i < 25; i++)
            {
                var old = Path.Combine(ReportDir, "zenvovex-debug-OLD" + i + "-20200101-000000.zip");
                File.WriteAllText(old, string.Empty);
                File.SetLastWriteTimeUtc(old, new DateTime(2020, 1, 1).AddMinutes(i));
            }
            Host.Open(new Travelport.TravelData.BookingFile());
            SignIn.Restart(null);

            var result = DebugReportBuilder.Build(null);

            Assert.True((bool)result["success"]);
            Assert.False((bool)result["uploaded"]);
            Assert.Equal("Upload skipped: plugin not configured", (string)result["error"]);
            var kept = Directory.GetFiles(ReportDir, "zenvovex-debug-*.zip");
            Assert.Equal(20, kept.Length);
            Assert.Contains((string)result["local_path"], kept);
            Assert.DoesNotContain(kept, f => f.Contains("-OLD0-") || f.Contains("-OLD5-"));
        }

        /// <summary>
        /// GetEntry returns null for a missing name, so asking for an entry the zip lacks fails
        /// with a NullReferenceException.
        /// </summary>
        static string Read(ZipArchive zip, string name)
        {
            using (var reader = new StreamReader(zip.GetEntry(name).Open()))
                return reader.ReadToEnd();
        }
    }
}
