/*
 * Static wrappers around the host's UI and core helpers, each aimed at the terminal control that
 * is current when it is called. DebugOutput and DispShowPopup queue their work on the application
 * dispatcher, so they can be called from any thread. The menu methods share the static menuItem
 * field. CreateToolsMenuItem must run before AddMenuItems, which adds children to that field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Travelport.Smartpoint.Controls;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.PNR;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Travelport.TravelData.Factory;

namespace Zenvovex.Common
{
    internal static class Helper
    {
        private static SmartMenuItem menuItem;

        public static GalileoDesktopFactory GetDesktopFactory()
        {
            // Because this uses 'as', it returns null when the connection uses a different factory
            // type.
            return UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;
        }

        /// <summary>
        /// Returns null unless the factory is a GalileoDesktopFactory. Callers must check for null
        /// as well as IsEmpty.
        /// </summary>
        public static BookingFile GetBookingFile()
        {
            BookingFile bookingFile = null;
            var teControl = UIHelper.Instance.CurrentTEControl;
            var factory = teControl.Connection.CommunicationFactory;
            if (factory is GalileoDesktopFactory)
                bookingFile = PnrHelper.Instance.RefreshCurrentBookingFile(true, teControl,
                    teControl.Connection);
            return bookingFile;
        }
        public static void SendTerminalOutput(string msg, bool addSOM = true)
        {
            UIHelper.Instance.AddMessageInTerminal(msg, UIHelper.Instance.CurrentTEControl, addSOM);
        }

        public static void DebugOutput(string msg)
        {
            // BeginInvoke only queues the write and returns at once. The message appears later, on
            // the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                SendTerminalOutput(msg);
            }));
        }

        public static void SendTerminalCommand(string command, bool showInTE = true)
        {
            CoreHelper.Instance.SendHostCommand(command, UIHelper.Instance.CurrentTEControl, showInTE);
        }

        public static void DispShowPopup(string msg, int seconds = 10)
        {
            // Same queuing as DebugOutput, so the popup may show after this method has returned.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                ShowPopup(msg, seconds);
            }));
        }

        public static void ShowPopup(string msg, int seconds = 10)
        {
            UIHelper.Instance.ShowPopup(msg, seconds);
        }

        public static void ShowMessageBox(string msg)
        {
            UIHelper.Instance.ShowMessageBox(msg);
        }

        public static void AddZenvovexToolBarButton()
        {
            var tvdToolbarBtn = new Views.ZenvovexToolBarButton();
            ViewModels.ZenvovexToolbarButtonVM vm = new ViewModels.ZenvovexToolbarButtonVM();
            tvdToolbarBtn.DataContext = vm;
            // The layout decides where the button goes: the left toolbar in multi-window layout,
            // otherwise the command toolbar.
            if (UIHelper.Instance.IsMultiWindowLayout)
            {
                UIHelper.Instance.CurrentSmartTerminalWindow.LeftToolbar.Add(tvdToolbarBtn);
            }
            else
            {
                UIHelper.Instance.CurrentSmartTerminalWindow.CommandToolbar.Add(tvdToolbarBtn);
            }
        }

        public static void CreateToolsMenuItem()
        {
            // Each call replaces the stored item. AddMenuItems attaches children to whichever item
            // was created most recently.
            menuItem = new SmartMenuItem();
            menuItem.Keyword = "Zenvovex";
            menuItem.Header = "Zenvovex Settings";
            // FindResource throws if no resource has this key.
            menuItem.Style = (Style)UIHelper.Instance.CurrentTEControl.SmartTerminalWindow.FindResource("TopItemSecundaryPopup");
            UIHelper.Instance.SetMenuItemInToolsMenu(menuItem, UIHelper.Instance.CurrentSmartpointUserControl);
        }

        public static void AddMenuItems(string header, string keyword, string command, string message)
        {
            SmartMenuItem childMenuItem = new SmartMenuItem();
            childMenuItem.Keyword = keyword;
            childMenuItem.Header = header;
            // When clicked, the item first lets pending UI events run, then sends its command. An
            // empty or null command sends nothing.
            childMenuItem.Click += (sender, e) => {
                CoreHelper.Instance.DoEvents();
                if (!string.IsNullOrEmpty(command))
                {
                    SendTerminalCommand(command);
                }
            };
            menuItem.Items.Add(childMenuItem);
        }
    }
}
