using System;
using System.Collections.Generic;
using System.Runtime;
using System.Windows.Controls;
using Zenvovex.Common;
using Travelport.Smartpoint.Attributes;
using Travelport.Smartpoint.Common;
using Travelport.Smartpoint.Controls;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.UI;

namespace Zenvovex
{
    /*
     * A class implementing HostPlugin class to implement the execute method and all plugin code
     * 
    */
    [SmartPointPlugin(
    Developer = "Example Software",
    Company = "Example Software Limited",
    Description = "Zenvovex Travel Documents Maker",
    Version = "5.00",
    Build = "000"
   )]
    public class Plugin : HostPlugin
    {
        Handler handler;

        public override void Execute()
        {
            // Installed before anything else so assembly loading and unhandled errors are covered
            // during the rest of startup.
            Common.AssemblyRedirector.Install();
            Common.GlobalExceptionHandler.Install();
            Common.DiagnosticLog.Info("Plugin starting", new { version = "5.00", arch = "cef" });
            // Menu items and terminal hooks wait for this event, because the Smartpoint UI and
            // terminal are not ready during Execute.
            CoreHelper.Instance.OnSmartpointReady += OnSmartpointReady;

            // Created after the subscription but before the event can fire, so the terminal hooks
            // always find a handler.
            handler = new Handler();
        }


        public void AddMenuItems()
        {
            ShellHelper.CreateToolsMenuItem();

            // Build the Tools menu from the launcher catalog (Zenvovex Suite apps).
            // Falls back to hardcoded entries if the catalog returns nothing.
            var items = LauncherCatalog.LoadGroups(new[] { "ZenvoVex", "TravSMS" });

            // An empty catalog falls back to the built-in entries, so the Tools menu is never left
            // with only the API-key item.
            if (items.Count == 0)
            {
                items = DefaultMenuItems();
            }

            foreach (var item in items)
            {
                // The label is also used as the menu keyword, so duplicate labels give duplicate
                // keywords.
                ShellHelper.AddMenuItems(item.Label, item.Label, item.Command);
            }
        }

        /// <summary>
        /// The commands match the dotted forms that HandleInputCommand recognises.
        /// </summary>
        static List<CatalogItem> DefaultMenuItems()
        {
            return new List<CatalogItem>
            {
                new CatalogItem { Label = "Create Document",       Command = "#BCRM.TD" },
                new CatalogItem { Label = "My Document Settings",  Command = "#BCRM.TDSETTINGS" },
                new CatalogItem { Label = "Document Branding",     Command = "#BCRM.TDBRANDING" },
            };
        }

        void OnSmartpointReady(object sender, CoreHelperEventArgs e)
        {
            AddMenuItems();
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreResponse += OnTerminalPreResponse;
        }

        // event raised everytime a command is typed on the terminal
        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            //send the command to the handler to handle input command event
            handler.HandleInputCommand(e);
        }

        // event raised everytime the terminal gets a response from back the the PCC server
        private void OnTerminalPreResponse(object sender, TerminalEventArgs e)
        {
            //send the response to the handler to handle the output commands
            handler.HandleOutputCommand(e);
        }
    }
}
