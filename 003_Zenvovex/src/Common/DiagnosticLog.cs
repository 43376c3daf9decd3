/*
 * Appends one JSON object per line to a log file in a fixed folder under local application data,
 * dropping entries below a minimum level that the static constructor sets once. The public level
 * methods all funnel into Write, which builds the entry, then under a single lock rotates the file
 * if it has reached 2 MiB and appends the line. Fatal also tries the Windows Application event
 * log, which the static constructor or a failed write can switch off for the rest of the process.
 * Write, Fatal and GetRecentEntries swallow their own failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenvovex.Common
{
    /// <summary>
    /// Local JSONL logger for the plugin.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Records structured per-step entries so a failure can be triaged from
    /// the log. Entries below Info are skipped unless the
    /// <c>ZENVOVEX_LOG_LEVEL</c> environment variable is set to <c>debug</c>.
    /// Fatal entries are also written to the Windows event log when possible.
    /// </para>
    /// <para>
    /// Log file location: <c>%LOCALAPPDATA%\BarazaAgency\logs\zenvovex.log</c>.
    /// Each line is a self-contained JSON object so callers can grep / tail.
    /// The file rotates at 2 MiB; up to 5 archives are kept.
    /// </para>
    /// </remarks>
    public static class DiagnosticLog
    {
        /// <summary>
        /// Declaration order matters: Write compares levels numerically, so anything declared
        /// before minLevel is dropped.
        /// </summary>
        public enum LogLevel { Debug, Info, Warn, Error, Fatal }

        /// <summary>
        /// 2 MiB is 2,097,152 bytes; a file at or above this size is rotated before the next
        /// append.
        /// </summary>
        private const long MaxFileBytes = 2 * 1024 * 1024;
        private const int MaxRotatedFiles = 5;
        private const string EventLogSource = "ZenvoVex v5";
        private const string EventLogName = "Application";

        private static readonly object writeLock = new object();
        /// <summary>
        /// Set once the event source cannot be set up or an event log write fails; after that,
        /// Fatal writes only to the file.
        /// </summary>
        private static bool eventLogDisabled;
        /// <summary>
        /// This is changed only by the static constructor. Debug is enabled when ZENVOVEX_LOG_LEVEL
        /// equals "debug", ignoring case.
        /// </summary>
        private static LogLevel minLevel = LogLevel.Info;

        static DiagnosticLog()
        {
            try
            {
                var env = Environment.GetEnvironmentVariable("ZENVOVEX_LOG_LEVEL");
                if (!string.IsNullOrEmpty(env)
                    && env.Equals("debug", StringComparison.OrdinalIgnoreCase))
                {
                    minLevel = LogLevel.Debug;
                }
            }
            catch { /* ignore — env read is best-effort */ }

            try
            {
                // Checking or creating an event source commonly needs administrative rights; any
                // failure here turns event logging off instead of failing type initialization.
                if (!EventLog.SourceExists(EventLogSource))
                {
                    EventLog.CreateEventSource(EventLogSource, EventLogName);
                }
            }
            catch (System.Security.SecurityException)
            {
                eventLogDisabled = true;
            }
            catch
            {
                eventLogDisabled = true;
            }
        }

        /// <summary>
        /// Computed on every access, and it creates the folder each time, so a deleted folder is
        /// recreated on the next write.
        /// </summary>
        public static string LogDirectory
        {
            get
            {
                var dir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "CalmeLia",
                    "logs");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Debug and Info take no category; they record the fixed categories debug and info.
        /// </summary>
        public static void Debug(string message, object context = null)
        {
            Write(LogLevel.Debug, "debug", message, null, context);
        }

        public static void Info(string message, object context = null)
        {
            Write(LogLevel.Info, "info", message, null, context);
        }

        public static void Warn(string category, string message, object context = null)
        {
            Write(LogLevel.Warn, category, message, null, context);
        }

        /// <summary>
        /// A null exception is logged with a placeholder message and no exception block.
        /// </summary>
        public static void Error(string category, Exception ex, object extra = null)
        {
            var msg = ex != null ? ex.Message : "(null exception)";
            Write(LogLevel.Error, category, msg, ex, extra);
        }

        public static void Fatal(string category, Exception ex, object extra = null)
        {
            var msg = ex != null ? ex.Message : "(null exception)";
            Write(LogLevel.Fatal, category, msg, ex, extra);

            if (!eventLogDisabled)
            {
                try
                {
                    var detail = category + ": " + msg;
                    if (ex != null) detail += "\n\n" + ex.ToString();
                    // The file entry is written first, so it exists even when this event log write
                    // fails.
                    EventLog.WriteEntry(EventLogSource, detail, EventLogEntryType.Error);
                }
                catch
                {
                    eventLogDisabled = true;
                }
            }
        }

        /// <summary>
        /// Returns the last <paramref name="n"/> lines of the current log file.
        /// Used by <see cref="DebugReportBuilder"/> to bundle local evidence.
        /// </summary>
        public static List<string> GetRecentEntries(int n)
        {
            var result = new List<string>();
            try
            {
                var path = Path.Combine(LogDirectory, "zenvovex.log");
                if (!File.Exists(path)) return result;
                var all = File.ReadAllLines(path);
                // Reads the whole file and keeps its tail; e.g. n of 500 on a 120-line file starts
                // at max(0, -380) = 0 and returns all 120 lines.
                for (var i = Math.Max(0, all.Length - n); i < all.Length; i++)
                    result.Add(all[i]);
            }
            catch
            {
                // Never throw out of the diagnostic log itself.
            }
            return result;
        }

        private static void Write(LogLevel level, string category, string message, Exception ex, object context)
        {
            // Filtered before any formatting, so a dropped entry costs only this comparison.
            if (level < minLevel) return;

            try
            {
                var entry = new JObject
                {
                    ["ts"] = DateTime.UtcNow.ToString("o"),
                    ["level"] = level.ToString().ToLowerInvariant(),
                    ["category"] = category ?? "",
                    ["message"] = message ?? ""
                };

                if (ex != null)
                {
                    entry["exception"] = DescribeException(ex, 0);
                }

                if (context != null)
                {
                    try
                    {
                        // Anonymous objects become JSON objects; if conversion throws, the
                        // context's ToString text is stored instead.
                        entry["context"] = JToken.FromObject(context);
                    }
                    catch
                    {
                        entry["context"] = context.ToString();
                    }
                }

                // Formatting.None keeps the entry on one line, which the line-by-line reading in
                // GetRecentEntries relies on.
                var line = entry.ToString(Formatting.None);
                // The lock serializes rotation and append among threads of this process only.
                lock (writeLock)
                {
                    var path = Path.Combine(LogDirectory, "zenvovex.log");
                    RotateIfNeeded(path);
                    File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch
            {
                // Never propagate logging failures into Galileo.
            }
        }

        private static JObject DescribeException(Exception ex, int depth)
        {
            var obj = new JObject
            {
                ["type"] = ex.GetType().FullName,
                ["message"] = ex.Message,
                ["stack"] = ex.StackTrace ?? ""
            };
            // Inner exceptions nest while depth is below 4, so there are at most five levels: the
            // top exception plus four inner ones.
            if (ex.InnerException != null && depth < 4)
            {
                obj["inner"] = DescribeException(ex.InnerException, depth + 1);
            }
            return obj;
        }

        private static void RotateIfNeeded(string path)
        {
            try
            {
                if (!File.Exists(path)) return;
                var info = new FileInfo(path);
                // Rotation runs before the append, so the live file can pass 2 MiB by the line
                // just written.
                if (info.Length < MaxFileBytes) return;

                var stamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss");
                var dir = LogDirectory;
                var rotated = Path.Combine(dir, "zenvovex-" + stamp + ".log");
                // The search pattern below needs the hyphen, so the live zenvovex.log itself never
                // matches it and only archives are pruned.
                File.Move(path, rotated);

                var existing = Directory.GetFiles(dir, "zenvovex-*.log");
                // The yyyyMMdd-HHmmss stamps sort lexically in time order, so after reversing,
                // index 0 is the newest; indexes 5 and up are deleted, e.g. 7 archives leave the
                // newest 5.
                Array.Sort(existing);
                Array.Reverse(existing);
                for (var i = MaxRotatedFiles; i < existing.Length; i++)
                {
                    try { File.Delete(existing[i]); } catch { /* ignore */ }
                }
            }
            catch
            {
                // ignore rotation failures
            }
        }
    }
}
