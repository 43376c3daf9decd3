// Stand-in for the host program's SDK (the agency terminal program that loads the plug-in).
// A plain stand-in for a host: it holds the host's state (the current terminal control with its
// connection, sign-on and agency information, the open booking file, terminal output and the
// messages shown) and answers the plug-in's calls from that state. Tests and the example set the
// state through it. Types kept in fields outside windows load under Mono: no WPF base classes.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Travelport.Smartpoint.Controls;
using Travelport.TravelData;
using Travelport.TravelData.Factory;

namespace Travelport.Smartpoint.Helpers.UI
{
    public class TEControl
    {
        public Connection Connection { get; set; } = new Connection();
        public SmartTerminalWindow SmartTerminalWindow { get; set; } = new SmartTerminalWindow();
        public Dispatcher Dispatcher { get; set; } = Dispatcher.CurrentDispatcher;

        /// <summary>Everything written to this terminal, in order.</summary>
        public List<string> Output { get; } = new List<string>();
    }

    public class Connection
    {
        public Connection()
        {
            // The connection's factory reports the session the agent is signed on to.
            CommunicationFactory.Session = HostUserSettings.CurrentSession;
        }

        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();
        public CommunicationFactory CommunicationFactory { get; set; } = new GalileoDesktopFactory();
    }

    public class SmartTerminalWindow
    {
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();
        public List<object> LeftToolbar { get; } = new List<object>();
        public List<object> CommandToolbar { get; } = new List<object>();

        public object FindResource(object key)
        {
            object value;
            if (!Resources.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("Resource not found: " + key);
            }
            return value;
        }
    }

    public class UIHelper
    {
        public static UIHelper Instance { get; } = new UIHelper();

        public TEControl CurrentTEControl { get; set; } = new TEControl();
        public SmartTerminalWindow CurrentSmartTerminalWindow { get { return CurrentTEControl.SmartTerminalWindow; } }
        public object CurrentSmartpointUserControl { get; set; }
        public bool IsMultiWindowLayout { get; set; }

        /// <summary>Messages shown in message boxes and popups, in order.</summary>
        public List<string> Messages { get; } = new List<string>();
        public List<SmartMenuItem> ToolsMenu { get; } = new List<SmartMenuItem>();

        public void AddMessageInTerminal(string message, TEControl control, bool addSom)
        {
            control.Output.Add(message);
            Console.WriteLine(message + (addSom ? Environment.NewLine + ">" : string.Empty));
        }

        public void ShowPopup(string message, int seconds)
        {
            Messages.Add(message);
            Console.WriteLine("[popup] " + message);
        }

        public void ShowMessageBox(string message)
        {
            Messages.Add(message);
            Console.WriteLine("[message] " + message);
        }

        public void SetMenuItemInToolsMenu(SmartMenuItem item, object userControl)
        {
            ToolsMenu.Add(item);
        }
    }
}

namespace Travelport.Smartpoint.Controls
{
    /// <summary>Menu item of the host's Tools menu; plain class so it loads under Mono.</summary>
    public class SmartMenuItem
    {
        object style;

        public object Header { get; set; }
        public string Keyword { get; set; }
        public string InputGestureText { get; set; }
        public List<SmartMenuItem> Items { get; } = new List<SmartMenuItem>();
        public System.Windows.Style Style { get { return (System.Windows.Style)style; } set { style = value; } }
        public event EventHandler Click;

        /// <summary>What the host does when the agent picks the item.</summary>
        public void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SmartCommandToolbarButton : System.Windows.Controls.ContentControl
    {
    }
}

namespace Travelport.Smartpoint.Helpers.Core
{
    using Travelport.Smartpoint.Helpers.UI;

    public class CoreHelper
    {
        public static CoreHelper Instance { get; } = new CoreHelper();

        public void SendHostCommand(string command, TEControl control, bool showInTE)
        {
            control.Output.Add(command);
        }

        public void DoEvents()
        {
        }
    }
}

namespace Travelport.Smartpoint.Helpers.PNR
{
    using Travelport.Smartpoint.Helpers.UI;

    public class PnrHelper
    {
        public static PnrHelper Instance { get; } = new PnrHelper();

        public PnrViewerControl CurrentPnrViewerControl
        {
            get { return new PnrViewerControl { BookingFile = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.CurrentBookingFile }; }
        }

        public BookingFile RefreshCurrentBookingFile(bool refresh, TEControl control, Connection connection)
        {
            return connection.CommunicationFactory.CurrentBookingFile;
        }

        public BookingFile RefreshCurrentBookingFile()
        {
            var control = UIHelper.Instance.CurrentTEControl;
            return RefreshCurrentBookingFile(true, control, control.Connection);
        }
    }

    public class PnrViewerControl
    {
        public BookingFile BookingFile { get; set; }
    }
}
