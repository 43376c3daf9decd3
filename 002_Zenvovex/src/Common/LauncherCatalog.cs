using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Zenvovex.Common
{
    /// <summary>
    /// One launcher entry: the menu label and the terminal command it sends.
    /// </summary>
    internal class CatalogItem
    {
        public string Label { get; set; }
        public string Command { get; set; }
    }

    /// <summary>
    /// Reads the launcher catalog, Configurations\launcher.json beside the plugin DLL, where the
    /// Zenvovex Suite apps are listed by group.
    /// </summary>
    internal static class LauncherCatalog
    {
        /// <summary>
        /// Entries of the named groups, in the order the groups are given. A missing or unreadable
        /// file gives an empty list; an unknown group adds nothing.
        /// </summary>
        public static List<CatalogItem> LoadGroups(string[] groups)
        {
            var items = new List<CatalogItem>();
            try
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string catalogPath = Path.Combine(directory, "Configurations", "launcher.json");
                if (!File.Exists(catalogPath))
                {
                    return items;
                }

                JObject catalog = JObject.Parse(File.ReadAllText(catalogPath));
                foreach (var group in groups)
                {
                    var entries = catalog[group] as JArray;
                    if (entries == null)
                    {
                        continue;
                    }

                    foreach (JObject entry in entries)
                    {
                        items.Add(new CatalogItem { Label = (string)entry["label"], Command = (string)entry["command"] });
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("LauncherCatalog.LoadGroups", ex.Message);
                items.Clear();
            }

            return items;
        }
    }
}
