/*
 * Holds the two web addresses the program uses. It starts from built-in values and overrides each
 * with the matching entry from appsettings.json in the 64-bit Program Files folder. One shared
 * instance is created on first use of the class, and its constructor reads the file once. After
 * that, AppUrl and TDOrgProfileUrl just hold whatever was loaded or later assigned.
 */
using Newtonsoft.Json;
using System;
using Zenvovex.Common;
using Zenvovex.Models;

namespace Zenvovex.ViewModels
{
    internal class AppSettingsVM
    {
        private readonly Utils util = new Utils();
        private string _appUrl = "https://travelapps.example/agency/";
        private string _lorrefenProfileUrl = "https://travelapps.example/agency/zenvovex/tdprofile.jsp";
        private static AppSettingsVM _instance = new AppSettingsVM();
        public static AppSettingsVM Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Field initializers run before this body, so LoadAppUrl sees the built-in addresses and
        /// only replaces those the file supplies.
        /// </summary>
        public AppSettingsVM()
        {
            LoadAppUrl();
        }

        public string AppUrl
        {
            get { return _appUrl; }
            set { _appUrl = value; }
        }

        public string TDOrgProfileUrl
        {
            get { return _lorrefenProfileUrl; }
            set { _lorrefenProfileUrl = value; }
        }

        public string LoadAppUrl()
        {
            string progFilesPath = string.Empty;
            // On a 64-bit process or a 32-bit system, GetFolderPath already returns the wanted
            // folder.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                progFilesPath = Environment.GetEnvironmentVariable("ProgramW6432"); // Get 64-bit Program Files path on 32-bit app
            else
                progFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            string zenvovexSettingsFile = string.Format(@"{0}\Zenvovex\Configurations\appsettings.json", progFilesPath);
            AppConnection appConnection = new AppConnection();

            if (System.IO.File.Exists(zenvovexSettingsFile))
            {
                // A file holding the JSON literal null yields null, hence the check below.
                // Malformed JSON or an unreadable file throws here, and this method does not catch
                // it.
                appConnection = JsonConvert.DeserializeObject<AppConnection>(System.IO.File.ReadAllText(zenvovexSettingsFile));
                if (appConnection != null)
                {
                    // A file that lacks either key keeps that address's default.
                    _appUrl = appConnection.Url ?? _appUrl;
                    _lorrefenProfileUrl = appConnection.TDOrgProfileUrl ?? _lorrefenProfileUrl;
                }
            }
            else
            {
                Helper.ShowPopup("Reference settings file", 10);
            }

            // Only the app address is returned; the profile address is just stored.
            return _appUrl;
        }
    }
}
