/*
 * Hooks three process-wide sources of unhandled exceptions into DiagnosticLog, behind a flag so
 * that repeated calls add no duplicate handlers. AppDomain and WPF dispatcher failures are logged
 * as Fatal, which also reaches the event log, and unobserved task exceptions are logged as Error.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Zenvovex.Common
{
    /// <summary>
    /// Installs the safety nets that turn an unhandled Galileo plugin
    /// exception into a structured log entry.
    /// </summary>
    public static class GlobalExceptionHandler
    {
        private static bool installed;

        public static void Install()
        {
            if (installed) return;
            installed = true;

            AppDomain.CurrentDomain.UnhandledException += delegate(object s, UnhandledExceptionEventArgs e)
            {
                var ex = e.ExceptionObject as Exception;
                DiagnosticLog.Fatal("AppDomain.UnhandledException", ex, new { e.IsTerminating });
            };

            try
            {
                if (Application.Current != null)
                {
                    // Attached only if a WPF Application exists at install time; setting Handled
                    // keeps the dispatcher running instead of letting the exception end the
                    // application.
                    Application.Current.DispatcherUnhandledException += delegate(object s, DispatcherUnhandledExceptionEventArgs e)
                    {
                        DiagnosticLog.Fatal("Dispatcher.UnhandledException", e.Exception);
                        e.Handled = true;
                    };
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("GlobalExceptionHandler.Install", "Could not attach DispatcherUnhandledException: " + ex.Message);
            }

            TaskScheduler.UnobservedTaskException += delegate(object s, UnobservedTaskExceptionEventArgs e)
            {
                DiagnosticLog.Error("TaskScheduler.UnobservedException", e.Exception);
                // Marks the exception observed so the runtime's unobserved-exception escalation
                // does not act on it.
                e.SetObserved();
            };

            DiagnosticLog.Info("GlobalExceptionHandler installed");
        }
    }
}
