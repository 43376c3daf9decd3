/*
 * Turns typed terminal entries into windows. HandleInputCommand upper-cases each entry, compares
 * it with fixed command strings, and calls one of four Start methods. Two of those commands first
 * need an open booking file. Each Start method keeps its window in a static field, so there is at
 * most one window of each kind: a second request activates the open window instead of making
 * another. When a window closes, its Closed handler unsubscribes and clears the field, so the next
 * request builds a fresh window. The handler also writes "Open" or "Closed" to a process
 * environment variable named after that window.
 */
using System;
using System.Windows;
using Travelport.Smartpoint.API;
using Travelport.Smartpoint.Controls;
using Travelport.Smartpoint.Helpers.PNR;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData.Factory;
using Zenvovex.Properties;
using Travelport.Smartpoint.Common;
using Zenvovex.ViewModels;
using Zenvovex.Views;
using System.Windows.Controls;

namespace Zenvovex.Common
{
    /// <summary>
    /// This class represents the event base for terminal interaction.
    /// You can subscribe for the main events you need to use in your application.
    /// 
    /// </summary>
    internal class Handler
    {
        /// <summary>
        /// Compared with the upper-cased entry, so "#td" and "#Td" match as well.
        /// </summary>
        private const string Trigger = "#TD";
        /// <summary>
        /// These fields are static, so every Handler instance shares them. A non-null field is how
        /// a Start method knows its window is open and should only be activated.
        /// </summary>
        private static ISmartDialogWindow spWindow;
        private static ISmartBrowserWindow brWindow;
        private static ISmartDialogWindow tsWindow;
        private static ISmartBrowserWindow baSettingsWindow;
        private static ISmartDialogWindow tsmsWindow;
        private static ZenvovexView csWindow;
        private static ZenvovexSettingsView tsView;
        private static BASettingsView baSettingsView;
        private static TravSMSView tsmsView;

        public Handler()
        {
            // Seeds the window-state environment variables before any command is handled.
            Initialize();
        }

        /// <summary>
        ///     Handler for the input of entries in the terminal.
        /// </summary>
        /// <param name="e"></param>
        public void HandleInputCommand(TerminalEventArgs e)
        {
            string entry = e.TerminalEntry;
            // Each comparison upper-cases the entry, so matching ignores case. Any of these three
            // spellings opens the main window.
            if ((e.TerminalEntry.ToUpper() == Trigger) | (e.TerminalEntry.ToUpper() == "#BCRM TD") | (e.TerminalEntry.ToUpper() == "#BCRM.TD"))
            {
                Travelport.TravelData.BookingFile bookingFile = Helper.GetBookingFile();

                // GetBookingFile returns null when the connection's factory is not a
                // GalileoDesktopFactory, so that case also prints this message instead of opening
                // the window.
                if (bookingFile == null || bookingFile.IsEmpty)
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: No booking file open.");
                }
                else
                {
                    StartZenvovexWindow(); 
                    Helper.SendTerminalOutput(string.Empty);

                }

                // Setting Handled and returning ends the method here, so none of the later
                // comparisons run for this entry.
                e.Handled = true;
                return;
            }

            // Has the same booking-file guard as the main window, with its own prefix in the
            // message.
            if ((e.TerminalEntry.ToUpper() == "#BCRM.SMS") | (e.TerminalEntry.ToUpper() == "#BCRM SMS"))
            {
                Travelport.TravelData.BookingFile bookingFile = Helper.GetBookingFile();

                if (bookingFile == null || bookingFile.IsEmpty)
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "TravSMS: No booking file open.");
                }
                else
                {
                    StartTravSMSWindow();
                    Helper.SendTerminalOutput(string.Empty);

                }

                e.Handled = true;
                return;
                
            }

            // The settings commands open their windows without checking for a booking file.
            if ((e.TerminalEntry.ToUpper() == "#TDSETTINGS") | (e.TerminalEntry.ToUpper() == "#BCRM TDSETTINGS") | (e.TerminalEntry.ToUpper() == "#BCRM.TDSETTINGS"))
            {
                StartZenvovexSettings();
                Helper.SendTerminalOutput(string.Empty);

                e.Handled = true;
                return;
            }

            // This is the last comparison. An entry matching none of the strings leaves e.Handled
            // as it was.
            if ((e.TerminalEntry.ToUpper() == "#TDORGSETTINGS") | (e.TerminalEntry.ToUpper() == "#BCRM TDORGSETTINGS") | (e.TerminalEntry.ToUpper() == "#BCRM.TDORGSETTINGS"))
            {
                StartBAChromeSettings();
                Helper.SendTerminalOutput(string.Empty);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Output events are received here, but nothing is done with them.
        /// </summary>
        internal void HandleOutputCommand(TerminalEventArgs e)
        {
        }

        #region Start SmartDialogWindows
        /// <summary>
        /// Builds the main window the first time. While that window is still open, later calls only
        /// activate it.
        /// </summary>
        private void StartZenvovexWindow()
        {
            if (spWindow == null)
            {
                spWindow = UIHelper.Instance.CreateNewSmartDialogWindow("Zenvovex Travel Documents Maker");
                // Each new window gets a new PnrdataVM. Reopening after a close therefore starts
                // from a fresh view model, not the one used before.
                csWindow = new ZenvovexView
                {
                    DataContext = new PnrdataVM()
                };
                spWindow.Content = csWindow;
                // The owner is looked up when the window raises Loaded. It uses whichever terminal
                // window is current at that moment, not the one current at creation.
                spWindow.Loaded += (sender, e) =>
                {
                    spWindow.Owner =
                        UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
                };
                spWindow.FooterVisibility = Visibility.Visible;
                spWindow.SizeToContent = SizeToContent.WidthAndHeight;
                spWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Replaces the title passed to CreateNewSmartDialogWindow with the resource
                // string.
                spWindow.Title = Resources.WINDOW_TITLE;

                // register the Closed event, the window can be closed via the smartdialogwindow close button 
                spWindow.Closed += SpWindow_Closed;
                // Records the window state in a process-wide environment variable. The values used
                // in this class are "Never Opened", "Open" and "Closed".
                System.Environment.SetEnvironmentVariable("csWindow", "Open");

                spWindow.Show();
            }
            else
            {
                // A repeated trigger brings the existing window forward and leaves its data as it
                // is.
                spWindow.Activate();
            }
        }

        /// <summary>
        /// Follows the same pattern as the main window. It creates its own PnrdataVM, so this
        /// window and the main window never share a view model instance.
        /// </summary>
        private void StartTravSMSWindow()
        {
            if (tsmsWindow == null)
            {
                tsmsWindow = UIHelper.Instance.CreateNewSmartDialogWindow("TravSMS Messenger");
                tsmsView = new TravSMSView
                {
                    DataContext = new PnrdataVM()
                };
                tsmsWindow.Content = tsmsView;
                tsmsWindow.Loaded += (sender, e) =>
                {
                    tsmsWindow.Owner =
                        UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
                };
                tsmsWindow.FooterVisibility = Visibility.Visible;
                tsmsWindow.SizeToContent = SizeToContent.WidthAndHeight;
                tsmsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                tsmsWindow.Title = Resources.WINDOW_TITLE;

                // register the Closed event, the window can be closed via the smartdialogwindow close button 
                tsmsWindow.Closed += TsmsWindow_Closed;
                System.Environment.SetEnvironmentVariable("tsmsWindow", "Open");

                tsmsWindow.Show();
            }
            else
            {
                tsmsWindow.Activate();
            }
        }

        /// <summary>
        /// The settings window gets a ZenvovexSettingsVM and a fixed title instead of the resource
        /// title.
        /// </summary>
        private void StartZenvovexSettings()
        {
            if (tsWindow == null)
            {
                tsWindow = UIHelper.Instance.CreateNewSmartDialogWindow("Zenvovex Travel Documents Maker");
                tsView = new ZenvovexSettingsView
                {
                    DataContext = new ZenvovexSettingsVM()
                };
                tsWindow.Content = tsView;
                tsWindow.Loaded += (sender, e) =>
                {
                    tsWindow.Owner =
                        UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
                };
                tsWindow.FooterVisibility = Visibility.Visible;
                tsWindow.SizeToContent = SizeToContent.WidthAndHeight;
                tsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                tsWindow.Title = "Zenvovex Settings";

                // register the Closed event, the window can be closed via the smartdialogwindow close button 
                tsWindow.Closed += TsWindow_Closed;
                System.Environment.SetEnvironmentVariable("tsView", "Open");
                tsWindow.Show();
            }
            else
            {
                tsWindow.Activate();
            }
        }

        /// <summary>
        /// Uses a browser window, not a dialog window. Creation, ownership and the close handling
        /// are otherwise the same as the other Start methods.
        /// </summary>
        private void StartBAChromeSettings()
        {
            if (baSettingsWindow == null)
            {
                baSettingsWindow = UIHelper.Instance.CreateNewSmartBrowserWindow("Zenvovex App Setting");
                baSettingsView = new BASettingsView
                {
                    DataContext = new BASettingsVM()
                };
                baSettingsWindow.Content = baSettingsView;
                baSettingsWindow.Loaded += (sender, e) =>
                {
                    baSettingsWindow.Owner =
                        UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
                };
                baSettingsWindow.FooterVisibility = Visibility.Visible;
                baSettingsWindow.SizeToContent = SizeToContent.WidthAndHeight;
                baSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                baSettingsWindow.Title = "Zenvovex App Settings";
                // register the Closed event, the window can be closed via the smartdialogwindow close button 
                baSettingsWindow.Closed += BAsWindow_Closed;
                System.Environment.SetEnvironmentVariable("baSettingsView", "Open");
                baSettingsWindow.Show();
            }
            else
            {
                baSettingsWindow.Activate();

            }
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Unsubscribes while the field is still set, because the field is dereferenced here. It
        /// then clears both references so the next trigger builds a new window.
        /// </summary>
        private void SpWindow_Closed(object sender, EventArgs e)
        {
            spWindow.Closed -= SpWindow_Closed;
            csWindow = null;
            spWindow = null;
            System.Environment.SetEnvironmentVariable("csWindow", "Closed");
        }

        private void BrWindow_Closed(object sender, EventArgs e)
        {
            brWindow.Closed -= BrWindow_Closed;
            brWindow = null;
            System.Environment.SetEnvironmentVariable("brWindow", "Closed");
        }

        /// <summary>
        /// Clears the settings window and its view so StartZenvovexSettings creates them again next
        /// time.
        /// </summary>
        private void TsWindow_Closed(object sender, EventArgs e)
        {

            tsWindow.Closed -= TsWindow_Closed;
            tsView = null;
            tsWindow = null;
            System.Environment.SetEnvironmentVariable("tsView", "Closed");
        }

        /// <summary>
        /// Clears the SMS window and its view so StartTravSMSWindow creates them again next time.
        /// </summary>
        private void TsmsWindow_Closed(object sender, EventArgs e)
        {

            tsmsWindow.Closed -= TsmsWindow_Closed;
            tsmsView = null;
            tsmsWindow = null;
            System.Environment.SetEnvironmentVariable("tsmsWindow", "Closed");
        }

        /// <summary>
        /// Clears the app-settings window and its view so StartBAChromeSettings creates them again
        /// next time.
        /// </summary>
        private void BAsWindow_Closed(object sender, EventArgs e)
        {
            baSettingsWindow.Closed -= BAsWindow_Closed;
            baSettingsView = null;
            baSettingsWindow = null;
            System.Environment.SetEnvironmentVariable("baSettingsView", "Closed");
        }

        private void Initialize()
        {
            // Runs on every construction. Each new Handler sets these two variables to "Never
            // Opened", even while their window is open. The SMS and app-settings variables stay
            // unset until their window first opens.
            System.Environment.SetEnvironmentVariable("csWindow", "Never Opened");
            System.Environment.SetEnvironmentVariable("tsView", "Never Opened");
        }
        #endregion // Event Handlers
    }
}
