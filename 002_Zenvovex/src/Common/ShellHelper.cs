/*
 * Builds the plugin's Tools menu entry and its submenu. CreateToolsMenuItem must run first,
 * because AddMenuItems adds to the static parent item it creates.
 */
using System.Windows;
using Travelport.Smartpoint.Controls;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.UI;

namespace Zenvovex.Common
{
    internal static class ShellHelper
    {
        /// <summary>
        /// Parent item shared by both methods. It stays null until CreateToolsMenuItem runs, and
        /// then each AddMenuItems call adds to it.
        /// </summary>
        static SmartMenuItem menuItem;

        public static void CreateToolsMenuItem()
        {
            menuItem = new SmartMenuItem();
            menuItem.Header = "Lorrefen Agency";
            menuItem.Keyword = "LorrefenAgency";
            menuItem.Style = (System.Windows.Style)UIHelper.Instance.CurrentTEControl.SmartTerminalWindow.FindResource("TopItemSecundaryPopup");
            UIHelper.Instance.SetMenuItemInToolsMenu(menuItem, UIHelper.Instance.CurrentSmartpointUserControl);

            var apiKeyItem = new SmartMenuItem();
            apiKeyItem.Header = "Reset API Key";
            apiKeyItem.Keyword = "ResetApiKey";
            apiKeyItem.Click += (sender, e) =>
            {
                // Pump pending events before acting.
                CoreHelper.Instance.DoEvents();
                // Clearing the key makes the next EnsureApiKey call in Handler ask for one again.
                PluginAuth.Instance.ClearApiKey();
                Helper.ShowMessageBox("API key has been cleared. Click the Lorrefen Agency button to enter a new key.");
            };

            menuItem.Items.Add(apiKeyItem);
        }

        public static void AddMenuItems(string header, string keyword, string command)
        {
            var mnItem = new SmartMenuItem();
            mnItem.Header = header;
            mnItem.Keyword = keyword;
            // The command is shown as the gesture text beside the label. Clicking sends it to the
            // terminal, where Handler.HandleInputCommand can intercept it.
            mnItem.InputGestureText = command;
            mnItem.Click += (sender, e) =>
            {
                // Pump pending events before sending the command.
                CoreHelper.Instance.DoEvents();
                // An empty or null command leaves the item clickable but sends nothing.
                if (!string.IsNullOrEmpty(command))
                {
                    Helper.SendTerminalCommand(command, true);
                }
            };
            menuItem.Items.Add(mnItem);
        }
    }
}
