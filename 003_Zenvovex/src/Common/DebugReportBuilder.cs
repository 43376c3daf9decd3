/*
 * Assembles a diagnostic ZIP for the booking that is currently open and returns a JObject
 * describing the outcome. Build reads the booking file through Helper and runs PnrExtractor over
 * it to get a payload and per-passenger ticket XML. It also serializes the booking file itself,
 * then adds metadata and the most recent DiagnosticLog lines; every entry except metadata passes
 * through PiiRedactor first. The archive is built in memory and saved to a capped folder under
 * local application data. It is posted to the debug-report endpoint only when PluginAuth has both
 * an API URL and a key, and extraction or upload failures are logged and reported without stopping
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenvovex.DataLayer;
using Travelport.TravelData;
using Travelport.TravelData.Factory;

namespace Zenvovex.Common
{
    /// <summary>
    /// Builds a diagnostic ZIP from local logs + a freshly-extracted PQ payload,
    /// writes it under the local application data folder, and (when configured)
    /// POSTs it to the admin debug-report endpoint.
    ///
    /// The PNR, ticket, booking-file and log entries are PII-redacted,
    /// every entry is plain JSON or plain text, and the metadata entry includes
    /// the context the developer needs to reproduce the failure.
    /// </summary>
    public static class DebugReportBuilder
    {
        /// <summary>
        /// Builds a debug report. Writes the zip to a local path and best-effort uploads it.
        /// </summary>
        public static JObject Build(string userDescription)
        {
            // These defaults describe a failed run; success becomes true as soon as the local ZIP
            // is saved, so an upload failure yields success true, uploaded false and an error
            // message.
            var result = new JObject
            {
                ["success"] = false,
                ["local_path"] = "",
                ["uploaded"] = false,
                ["report_id"] = ""
            };

            // Used for both the metadata and the ZIP file name; it stays NOLOC when no booking is
            // open, the booking is empty, its locator is null, or reading it throws first.
            var recordLocator = "NOLOC";
            try
            {
                JObject pnrPayload = null;
                Dictionary<int, string> ticketInfo = null;
                string bookingFileJson = null;
                // Any extraction failure here is logged, and the report still goes out with
                // metadata and logs. Values assigned before the throw are kept, so pnrPayload can
                // be present while ticketInfo is null.
                try
                {
                    var bookingFile = Helper.GetBookingFile();
                    if (bookingFile != null && !bookingFile.IsEmpty)
                    {
                        recordLocator = bookingFile.RecordLocator ?? "NOLOC";
                        var utils = new Utils();
                        utils.GetAgencyInformation();
                        var extractor = new PnrExtractor(bookingFile, utils);
                        pnrPayload = extractor.Extract();
                        ticketInfo = extractor.GetTicketInfoXmlByPassenger();
                        bookingFileJson = SafeSerializeBookingFile(bookingFile);
                    }
                }
                catch (Exception exPnr)
                {
                    DiagnosticLog.Error("DebugReportBuilder.ExtractPnr", exPnr);
                }

                // Metadata is built after extraction so it can copy request_id from the payload;
                // it is not passed through the redactor, and the same object is sent with the
                // upload.
                var metadata = BuildMetadata(userDescription, recordLocator, pnrPayload);

                byte[] zipBytes;
                using (var ms = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives disposing the archive; the
                    // archive must be disposed before ToArray, because the ZIP central directory
                    // is written only on dispose.
                    using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    {
                        WriteEntry(archive, "metadata.json", metadata.ToString(Formatting.Indented));

                        if (pnrPayload != null)
                        {
                            var redacted = PiiRedactor.RedactJson(pnrPayload);
                            WriteEntry(archive, "redacted-pnr.json", redacted.ToString(Formatting.Indented));

                            // Warnings are taken from the unredacted payload and written as they
                            // stand.
                            var extractionWarnings = pnrPayload["extraction_warnings"];
                            if (extractionWarnings != null)
                                WriteEntry(archive, "warnings.json", extractionWarnings.ToString(Formatting.Indented));
                        }

                        if (ticketInfo != null)
                        {
                            foreach (var kv in ticketInfo)
                            {
                                // One entry per passenger key, e.g. key 2 gives
                                // input/ticketinfo-pax2.xml.
                                WriteEntry(archive,
                                    "input/ticketinfo-pax" + kv.Key + ".xml",
                                    PiiRedactor.RedactText(kv.Value));
                            }
                        }

                        if (!string.IsNullOrEmpty(bookingFileJson))
                        {
                            WriteEntry(archive, "input/bookingfile.json",
                                PiiRedactor.RedactText(bookingFileJson));
                        }

                        // Only the current log file is read, so lines already rotated into archive
                        // files are not bundled.
                        var logEntries = DiagnosticLog.GetRecentEntries(500);
                        var logSb = new StringBuilder();
                        foreach (var line in logEntries)
                            logSb.AppendLine(PiiRedactor.RedactText(line));
                        WriteEntry(archive, "log.txt", logSb.ToString());
                    }
                    zipBytes = ms.ToArray();
                }

                // If saving throws, the outer catch reports failure and no upload is attempted.
                var localPath = SaveLocalZip(zipBytes, recordLocator);
                result["local_path"] = localPath;
                result["success"] = true;
                DiagnosticLog.Info("Debug report written", new { localPath, bytes = zipBytes.Length });

                try
                {
                    var auth = PluginAuth.Instance;
                    if (!string.IsNullOrEmpty(auth.ApiUrl) && !string.IsNullOrEmpty(auth.ApiKey))
                    {
                        var client = new ApiHttpClient(auth.ApiUrl);
                        client.SetApiKey(auth.ApiKey);
                        var fileName = Path.GetFileName(localPath);
                        var response = client.PostMultipart("/api/v1/plugin/debug-report", zipBytes, fileName, metadata);
                        // A response carrying a data object counts as uploaded even without
                        // report_id, which then stays empty.
                        if (response != null && response["data"] != null)
                        {
                            result["uploaded"] = true;
                            var rid = response["data"]["report_id"];
                            if (rid != null) result["report_id"] = rid.ToString();
                        }
                        else
                        {
                            // A null response, or one with neither data nor error, falls back to a
                            // generic message.
                            var err = response != null && response["error"] != null
                                ? response["error"].ToString()
                                : "unknown upload error";
                            result["error"] = "Upload failed: " + err;
                            DiagnosticLog.Warn("DebugReportBuilder.Upload", err);
                        }
                    }
                    else
                    {
                        result["error"] = "Upload skipped: plugin not configured";
                    }
                }
                catch (Exception exU)
                {
                    DiagnosticLog.Warn("DebugReportBuilder.Upload", exU.Message);
                    result["error"] = "Upload failed: " + exU.Message;
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner tries, such as building the archive or
                // saving the file; the caller gets success false with the exception message.
                DiagnosticLog.Error("DebugReportBuilder.Build", ex);
                result["success"] = false;
                result["error"] = ex.Message;
            }

            return result;
        }

        private static JObject BuildMetadata(string userDescription, string recordLocator, JObject pnrPayload)
        {
            var meta = new JObject
            {
                ["plugin_version"] = GetAssemblyVersion(),
                ["os_version"] = Environment.OSVersion.ToString(),
                ["dotnet_version"] = Environment.Version.ToString(),
                ["timestamp"] = DateTime.UtcNow.ToString("o"),
                ["record_locator"] = recordLocator,
                ["user_description"] = userDescription ?? ""
            };

            // Session details are optional: any failure here just leaves pcc and agent_id out of
            // the metadata.
            try
            {
                var factory = Helper.GetDesktopFactory();
                if (factory != null)
                {
                    var session = factory.GetSessionInformation();
                    if (session != null && session.ActiveArea != null)
                    {
                        meta["pcc"] = session.ActiveArea.AgentPcc ?? "";
                        meta["agent_id"] = session.ActiveArea.AgentInitials ?? "";
                    }
                }
            }
            catch { /* best-effort */ }

            if (pnrPayload != null)
            {
                var rid = pnrPayload["request_id"];
                if (rid != null) meta["request_id"] = rid.ToString();
            }
            return meta;
        }

        private static string SafeSerializeBookingFile(BookingFile bf)
        {
            try
            {
                // Ignoring reference loops drops back-references instead of throwing, and the
                // Error handler marks each member failure handled so serialization skips that
                // member and goes on.
                var settings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.None,
                    NullValueHandling = NullValueHandling.Ignore,
                    MaxDepth = 12,
                    Error = (sender, args) => { args.ErrorContext.Handled = true; }
                };
                return JsonConvert.SerializeObject(bf, Formatting.Indented, settings);
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("DebugReportBuilder.BookingFileJson", ex.Message);
                // Even on failure the booking-file entry is still written, holding a small JSON
                // object with the error text.
                return new JObject { ["error"] = "BookingFile serialization failed: " + ex.Message }.ToString(Formatting.Indented);
            }
        }

        private static void WriteEntry(ZipArchive archive, string name, string contents)
        {
            var entry = archive.CreateEntry(name, CompressionLevel.Optimal);
            // UTF8Encoding(false) writes no byte-order mark.
            using (var stream = entry.Open())
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                writer.Write(contents);
            }
        }

        private static string SaveLocalZip(byte[] zipBytes, string recordLocator)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "CalmeLia", "debug-reports");
            Directory.CreateDirectory(dir);

            // UTC stamp with second resolution, e.g. locator ABC123 at 14:05:09 gives
            // zenvovex-debug-ABC123-<date>-140509.zip.
            var timestamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss");
            var safeLocator = SanitizeFileName(recordLocator);
            var fileName = "zenvovex-debug-" + safeLocator + "-" + timestamp + ".zip";
            var path = Path.Combine(dir, fileName);
            File.WriteAllBytes(path, zipBytes);

            try
            {
                // Retention keeps the 20 newest files by write time and deletes the rest; the new
                // file is newest, so it survives. With 23 files the 3 oldest go, and failures here
                // never affect the returned path.
                var existing = new DirectoryInfo(dir)
                    .GetFiles("zenvovex-debug-*.zip")
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .ToList();
                foreach (var f in existing.Skip(20))
                {
                    try { f.Delete(); } catch { /* ignore */ }
                }
            }
            catch { /* ignore */ }

            return path;
        }

        private static string SanitizeFileName(string s)
        {
            // Null or empty falls back to NOLOC; otherwise each invalid file-name character
            // becomes an underscore, e.g. AB/C1 becomes AB_C1.
            if (string.IsNullOrEmpty(s)) return "NOLOC";
            var invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder();
            foreach (var c in s)
            {
                sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }
            return sb.ToString();
        }

        private static string GetAssemblyVersion()
        {
            try
            {
                // Version of the assembly holding this code, reported as plugin_version; a null
                // version or any failure gives unknown.
                var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return v == null ? "unknown" : v.ToString();
            }
            catch
            {
                return "unknown";
            }
        }
    }
}
