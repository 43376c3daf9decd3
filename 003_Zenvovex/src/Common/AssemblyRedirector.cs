using System;
using System.IO;
using System.Reflection;

namespace Zenvovex.Common
{
    /// <summary>
    /// Runtime fallback for NuGet-bundled assemblies the host may not have.
    /// </summary>
    /// <remarks>
    /// <para>
    /// For a listed assembly the runtime could not bind, the handler first
    /// returns an instance that is already loaded under the same simple name,
    /// whatever its version. Otherwise it loads the DLL of that name from the
    /// plugin's own folder, if it is there.</para>
    /// </remarks>
    internal static class AssemblyRedirector
    {
        /// <summary>
        /// Only these simple names are handled. Any other failed bind falls through to null, so the
        /// runtime's normal failure stands.
        /// </summary>
        private static readonly string[] RedirectNames =
        {
            "System.Memory",
            "System.Buffers",
            "System.Numerics.Vectors",
            "System.Runtime.CompilerServices.Unsafe",
            "System.Threading.Tasks.Extensions",
            "System.ValueTuple",
            "System.Text.Encoding.CodePages"
        };

        /// <summary>
        /// This flag is not synchronized, so Install is expected to run once at startup, before any
        /// concurrent callers.
        /// </summary>
        private static bool installed;

        /// <summary>Wire the resolver. Idempotent.</summary>
        public static void Install()
        {
            // The guard keeps the handler from being attached twice, which would run the lookup
            // twice for every failed bind.
            if (installed) return;
            installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // args.Name is a full display name such as "System.Memory, Version=...,
                // PublicKeyToken=...". Only its simple Name is compared.
                var name = new AssemblyName(args.Name);
                foreach (var r in RedirectNames)
                {
                    if (!string.Equals(name.Name, r, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // Already loaded under any decorated form? Return that instance.
                    foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // An already-loaded copy is returned whatever its version, so a second
                        // copy is never loaded beside it.
                        if (string.Equals(loaded.GetName().Name, r, StringComparison.OrdinalIgnoreCase))
                            return loaded;
                    }

                    // Location is the plugin DLL's own path, so the fallback looks next to the
                    // plugin, not next to the host executable. If there is no location, the
                    // request is declined.
                    var dir = Path.GetDirectoryName(typeof(AssemblyRedirector).Assembly.Location);
                    if (string.IsNullOrEmpty(dir)) return null;

                    var path = Path.Combine(dir, r + ".dll");
                    if (File.Exists(path))
                    {
                        DiagnosticLog.Info("AssemblyRedirector.Resolve", new { requested = args.Name, resolved = path });
                        // LoadFrom is used because the file lies outside the host's probing path.
                        return Assembly.LoadFrom(path);
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed so the resolver never throws into binding. The request
                // then fails as if it had not been handled.
                DiagnosticLog.Warn("AssemblyRedirector.Resolve", ex.Message, new { args.Name });
            }
            return null;
        }
    }
}
