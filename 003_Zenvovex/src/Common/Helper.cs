using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.Smartpoint.Helpers.PNR;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Controls;
using Travelport.TravelData;
using Travelport.TravelData.Factory;
using Newtonsoft.Json;

namespace Zenvovex.Common
{
    public static class Helper
    {
        /// <summary>
        /// Access to Galileo functions such as getting the current PNR file, sending commands, etc.
        /// </summary>
        public static GalileoDesktopFactory GetDesktopFactory()
        {
            // Returns null when the connection's factory is not a GalileoDesktopFactory. This
            // assumes a current terminal control exists.
            return UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;
        }

        public static BookingFile GetBookingFile()
        {
            BookingFile bookingFile = null;
            var teControl = UIHelper.Instance.CurrentTEControl;
            var galileoDesktopFactory = teControl.Connection.CommunicationFactory as GalileoDesktopFactory;
            if (galileoDesktopFactory != null)
            {
                // bookingFile stays null when the factory is not a GalileoDesktopFactory, and
                // callers must check for that.
                bookingFile = PnrHelper.Instance.RefreshCurrentBookingFile(true, teControl, teControl.Connection);
            }
            return bookingFile;
        }

        public static void SendTerminalOutput(string msg, bool addSOM = true)
        {
            UIHelper.Instance.AddMessageInTerminal(msg, UIHelper.Instance.CurrentTEControl, addSOM);
        }

        public static void DebugOutput(string msg)
        {
            // The message is queued to the UI thread and this returns before it appears. It can be
            // called from any thread, but it needs Application.Current.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { SendTerminalOutput(msg); }));
        }

        public static void SendTerminalCommand(string command, bool showInTE = true)
        {
            CoreHelper.Instance.SendHostCommand(command, UIHelper.Instance.CurrentTEControl, showInTE);
        }

        public static void ShowPopup(string msg, int seconds = 10)
        {
            UIHelper.Instance.ShowPopup(msg, seconds);
        }
        public static void ShowMessageBox(string msg)
        {
            UIHelper.Instance.ShowMessageBox(msg);
        }
    }
}
