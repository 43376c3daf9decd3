// Stand-in for the host program's SDK (the agency terminal program that loads the plug-in).
// A plain stand-in for a host: it holds the host's state (the current terminal control with its
// connection, sign-on and agency information, the open booking file, terminal output and the
// messages shown) and answers the plug-in's calls from that state. Tests and the example set the
// state through it. Types kept in fields outside windows load under Mono: no WPF base classes.
using System;
using System.Collections.Generic;
using System.Linq;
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

    public interface ISmartpointWindow
    {
    }

    /// <summary>A window the host makes for a plug-in's browser content.</summary>
    public interface ISmartBrowserWindow
    {
        string Title { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        System.Windows.WindowStartupLocation WindowStartupLocation { get; set; }
        System.Windows.Window Owner { get; set; }
        object Content { get; set; }
        event EventHandler Closed;
        void Show();
        void Close();
    }

    internal class SmartBrowserWindow : System.Windows.Window, ISmartBrowserWindow
    {
    }

    public class SmartTerminalWindow : ISmartpointWindow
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

        /// <summary>The host's airline logo address; the stand-in has no logos.</summary>
        public static string GetAirlineLogoUrl(string airlineCode, bool small)
        {
            return string.Empty;
        }

        public ISmartBrowserWindow CreateNewSmartBrowserWindow(string keyword)
        {
            return new SmartBrowserWindow();
        }

        /// <summary>The WPF window that hosts the given host window, if any.</summary>
        public System.Windows.Window GetOwnerWindow(ISmartpointWindow window)
        {
            return System.Windows.Application.Current == null ? null : System.Windows.Application.Current.MainWindow;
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
#pragma warning disable CS0067
        public event EventHandler Click;
#pragma warning restore CS0067
    }

    public class SmartCommandToolbarButton : System.Windows.Controls.ContentControl
    {
    }
}

namespace Travelport.Smartpoint.Common
{
    using Travelport.Smartpoint.Helpers.Core;

    /// <summary>Base of the class the host loads from a plug-in and starts with Execute.</summary>
    public abstract class HostPlugin
    {
        public abstract void Execute();
    }

    public class TerminalEventArgs : EventArgs
    {
        public string TerminalEntry { get; set; }
        public List<string> TerminalResponse { get; set; }
        public bool Handled { get; set; }
    }
}

namespace Travelport.Smartpoint.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SmartPointPluginAttribute : Attribute
    {
        public string Developer { get; set; }
        public string Company { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
    }
}

namespace Travelport.Smartpoint.Helpers.Core
{
    using Travelport.Smartpoint.Common;
    using Travelport.Smartpoint.Helpers.UI;

    public class CoreHelperEventArgs : EventArgs
    {
    }

    public class TerminalCommunication
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;
        public event EventHandler<TerminalEventArgs> OnTerminalPreResponse;

        internal bool RaisePreSend(TerminalEventArgs e)
        {
            OnTerminalPreSend?.Invoke(this, e);
            return e.Handled;
        }

        internal void RaisePreResponse(TerminalEventArgs e)
        {
            OnTerminalPreResponse?.Invoke(this, e);
        }
    }

    public class CoreHelper
    {
        public static CoreHelper Instance { get; } = new CoreHelper();

        public event EventHandler<CoreHelperEventArgs> OnSmartpointReady;
        public TerminalCommunication TerminalCommunication { get; } = new TerminalCommunication();

        /// <summary>The host's UI and terminal are ready: raised once after the plug-ins' Execute.</summary>
        public void RaiseSmartpointReady()
        {
            OnSmartpointReady?.Invoke(this, new CoreHelperEventArgs());
        }

        /// <summary>
        /// Sends an entry as if the agent typed it: plug-ins see it first through OnTerminalPreSend;
        /// an entry they do not handle goes to the host's connection, and its reply is shown after
        /// OnTerminalPreResponse.
        /// </summary>
        public void SendHostCommand(string command, TEControl control, bool showInTE)
        {
            var entry = new TerminalEventArgs { TerminalEntry = command };
            if (TerminalCommunication.RaisePreSend(entry))
            {
                return;
            }

            var factory = control.Connection.CommunicationFactory as GalileoDesktopFactory;
            var reply = new TerminalEventArgs { TerminalEntry = command, TerminalResponse = factory == null ? new List<string>() : factory.SendTerminalCommand(command).ToList() };
            TerminalCommunication.RaisePreResponse(reply);
            foreach (var line in reply.TerminalResponse)
            {
                UIHelper.Instance.AddMessageInTerminal(line, control, false);
            }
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
