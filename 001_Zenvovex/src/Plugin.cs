namespace Zenvovex
{
    using Travelport.Smartpoint.Common;
    using Travelport.Smartpoint.Helpers.Core;
    using Zenvovex.Common;

    /// <summary>
    /// This name is required by Smartpoint host.
    /// Plugin class handles initial input log on and BA settings Menu handling.
    /// </summary>
    [SmartPointPluginAttribute(Developer = "Northwind Software",
        Company = "Northwind Software Group",
        Description = "Zenvovex Travel Documents Creator",
        Version = "4.01",
        Build = "000")]

    public class Plugin : HostPlugin
    {
        /// <summary>
        /// Created in Execute before any terminal event can reach it, since the terminal handlers
        /// are only attached once Smartpoint reports ready.
        /// </summary>
        private Handler handler;

        /// <summary>
        /// This method executes just want the plugin gets registered.
        /// </summary>
        public override void Execute()
        {
            Helper.AddZenvovexToolBarButton();
            // Menus and terminal hooks wait for OnSmartpointReady; only the toolbar button is
            // added at registration time.
            CoreHelper.Instance.OnSmartpointReady += this.OnSmartpointReady;
            // Both terminal event handlers call into this instance, so it has to exist before
            // OnSmartpointReady attaches them.
            handler = new Handler();
        }

        /// <summary>
        /// Creates a custom menu in smartpoint within tools for zenvovex settings
        /// </summary>
        public void AddMenuItems()
        {
            Helper.CreateToolsMenuItem();
            // Selecting a menu item sends its command text, "#BCRM.TDSETTINGS" here, which then
            // reaches the handler through OnTerminalPreSend.
            Helper.AddMenuItems("Zenvovex User Settings", "Zenvovex User Settings", "#BCRM.TDSETTINGS", string.Empty);
            Helper.AddMenuItems("Zenvovex Report Settings", "Zenvovex Report Settings", "#BCRM.TDORGSETTINGS", string.Empty);
        }

        /// <summary>
        /// This method executes when smartpoint starts
        /// </summary>
        /// <param name="sender">The sender that triggers the function</param>
        /// <param name="e">Event arguments</param>
        private void OnSmartpointReady(object sender, CoreHelperEventArgs e)
        {
            this.AddMenuItems();
            // Subscribed only once Smartpoint is ready, so commands entered before that point
            // never reach the handler.
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += this.OnTerminalPreSend;
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreResponse += this.OnTerminalPreResponse;
        }

        /// <summary>
        /// This method handles the input command from the user used to handle Zenvovex services/ PNR commands
        /// </summary>
        /// <param name="sender">The sender that triggers the event</param>
        /// <param name="e">Terminal event arguments.</param>
        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            // Runs before the command is sent, which lets the handler act on the command first.
            this.handler.HandleInputCommand(e);
        }

        /// <summary>
        /// This method handles output from the smartpoint terminal (PNR and TSP)
        /// </summary>
        /// <param name="sender">The sender that triggers the event</param>
        /// <param name="e">Terminal event arguments.</param>
        private void OnTerminalPreResponse(object sender, TerminalEventArgs e)
        {
            this.handler.HandleOutputCommand(e);
        }
    }
}
