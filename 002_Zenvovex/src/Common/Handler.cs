/*
 * Routes terminal entries to Chromium windows and admin pages. HandleInputCommand upper-cases each
 * entry and compares it with fixed command strings. A match checks for an open booking file where
 * needed. It then opens an embedded window (ShowBrowserWindow, OpenAdminEmbedded) or the default
 * browser (OpenAdminExternal), and marks the entry handled. Each opener reads the PCC and agent
 * sign-on, ensures an API key and a login through PluginAuth, then builds a URL. The open window
 * and its view live in static fields shared by every Handler instance; OnBrowserWindowClosed and
 * the catch blocks keep them pointing at the newest window or at none.
 */
using System;
using System.Diagnostics;
using System.Windows;
using CefSharp;
using Zenvovex.Bridge;
using Zenvovex.Views;
using Travelport.Smartpoint.Common;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;

namespace Zenvovex.Common
{
    internal class Handler
    {
        /// <summary>
        /// The most recently opened window, or null when none is tracked. Opening another window
        /// overwrites it, while the earlier window stays on screen untracked.
        /// </summary>
        static ISmartBrowserWindow browserWindow;
        static BrowserView browserView;
        /// <summary>
        /// Its AgencyPCC and AgentId are read after GetAgencyInformation, which each opener calls
        /// at its start.
        /// </summary>
        readonly Utils utils = new Utils();

        //constructor
        public Handler()
        {

        }

        /*
         Method to intercept input event to the terminal
             * */
        public void HandleInputCommand(TerminalEventArgs e)
        {
            //get the terminal entry
            string strToken = e.TerminalEntry.ToUpper();

            // main trigger — cover all common prefixed forms
            if (strToken == "#TD" || strToken == "#BCMR TD" || strToken == "#BCRM TD" || strToken == "#BCRM.TD")
            {
                // Upper-casing lets #td and #bcrm.td match too. The entry must equal one form
                // exactly, so extra spaces or trailing text fall through unmatched.
                var bookingFile = Helper.GetBookingFile();

                // A null or empty booking file stops here with a message, and no window is built.
                if (bookingFile == null || bookingFile.IsEmpty)
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: No booking file open.", true);
                }
                else
                {
                    ShowBrowserWindow("zenvovex");
                    Helper.SendTerminalOutput(string.Empty, true);
                }

                // Set on both branches, so a matched command is marked handled even when no
                // booking file is open. Entries that match none of the blocks leave Handled
                // unchanged.
                e.Handled = true;
                return;
            }

            // TravSMS Messenger — opens the messenger view.
            if (strToken == "#BCRM.SMS" || strToken == "#BCRM SMS")
            {
                var bookingFile = Helper.GetBookingFile();

                if (bookingFile == null || bookingFile.IsEmpty)
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "TravSMS: No booking file open.", true);
                }
                else
                {
                    // Same flow as #TD. The mode string picks the SPA URL and the window title
                    // inside ShowBrowserWindow.
                    ShowBrowserWindow("travsms");
                    Helper.SendTerminalOutput(string.Empty, true);
                }

                e.Handled = true;
                return;
            }

            // Quick shortcut: open document settings
            if (strToken == "#TDSETTINGS" || strToken == "#BCRM TDSETTINGS" || strToken == "#BCRM.TDSETTINGS")
            {
                // Unlike #TD and SMS, the settings shortcuts need no open booking file.
                OpenAdminEmbedded("/view/495", "My Document Settings");
                Helper.SendTerminalOutput(string.Empty, true);
                e.Handled = true;
                return;
            }

            // Quick shortcut: open branding settings (opens externally)
            if (strToken == "#TDBRANDING" || strToken == "#BCRM TDBRANDING" || strToken == "#BCRM.TDBRANDING"
                || strToken == "#TDORGSETTINGS" || strToken == "#BCRM TDORGSETTINGS" || strToken == "#BCRM.TDORGSETTINGS")
            {
                // The permission flag is read here, before OpenAdminExternal runs. If the session
                // is not yet logged in, that method reads it again after login.
                OpenAdminExternal("/view/494", PluginAuth.Instance.Permissions.CanEditBranding);
                Helper.SendTerminalOutput(string.Empty, true);
                e.Handled = true;
                return;
            }
        }

        /*
         Method to intercept output command from the terminal
         */
        internal void HandleOutputCommand(TerminalEventArgs e)
        {
        }

        /// <summary>
        /// Opens an admin page in a new embedded window. The steps match ShowBrowserWindow, but the
        /// URL comes from BuildAdminUrl, the title is given by the caller, and the size is 1024 by
        /// 760.
        /// </summary>
        void OpenAdminEmbedded(string path, string title)
        {
            utils.GetAgencyInformation();
            // Saved before anything changes, so the catch block can restore the fields if building
            // the new window throws.
            var previousWindow = browserWindow;
            var previousView = browserView;

            try
            {
                if (string.IsNullOrEmpty(utils.AgencyPCC) || string.IsNullOrEmpty(utils.AgentId))
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: Could not read PCC or Agent Sign-On from Smartpoint session. Please ensure you are signed in to a GDS area.", true);
                    return;
                }

                var auth = PluginAuth.Instance;

                // EnsureApiKey and Login report failure by returning false. This method then quits
                // without writing a message of its own.
                if (!auth.EnsureApiKey())
                {
                    return;
                }

                // Short-circuit evaluation means Login runs only when the session is not already
                // authenticated.
                if (!auth.IsAuthenticated && !auth.Login(utils.AgencyPCC, utils.AgentId))
                {
                    return;
                }

                // open the admin SPA directly
                var spaUrl = auth.BuildAdminUrl(path);

                // A null or empty URL ends here with a message, before any window or view is
                // created.
                if (string.IsNullOrEmpty(spaUrl))
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: Admin SPA URL not available. Check server configuration.", true);
                    return;
                }

                var callbacks = new BridgeCallbacks();
                // Lets the page close its own window: BrowserView exposes this callbacks object to
                // the page, and CloseBrowserWindow closes whatever window the static field holds
                // at that moment.
                callbacks.OnCloseRequested += CloseBrowserWindow;

                var ownerWindow = UIHelper.Instance.GetOwnerWindow(
                    UIHelper.Instance.CurrentSmartTerminalWindow as ISmartpointWindow
                );

                // The keyword differs from the document window's "ZenvovexBrowser", but both write
                // to the same static fields.
                browserWindow = UIHelper.Instance.CreateNewSmartBrowserWindow("ZenvovexAdminBrowser");
                browserWindow.Title = title;
                browserWindow.Width = 1024;
                browserWindow.Height = 760;
                browserWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                if (ownerWindow != null)
                {
                    browserWindow.Owner = ownerWindow;
                }

                browserView = new BrowserView(callbacks, spaUrl);
                browserWindow.Content = browserView;
                // Subscribed once per window; OnBrowserWindowClosed removes the subscription when
                // that window closes.
                browserWindow.Closed += OnBrowserWindowClosed;
                browserWindow.Show();
            }
            catch (Exception ex)
            {
                Helper.SendTerminalOutput($"{Environment.NewLine}Zenvovex: {ex.Message}", true);

                // If creation failed partway, the half-built Chromium view is disposed so the
                // browser process is not left running, and both fields go back to the window
                // opened earlier, if any.
                if (browserView != null && browserView != previousView)
                {
                    try { browserView.CloseBrowser(); } catch { }
                }

                browserView = previousView;
                browserWindow = previousWindow;
            }
        }

        /// <summary>
        /// External-browser variant: opens the admin SPA in the user's default browser.
        /// </summary>
        void OpenAdminExternal(string path, bool allowed)
        {
            utils.GetAgencyInformation();

            try
            {
                if (string.IsNullOrEmpty(utils.AgencyPCC) || string.IsNullOrEmpty(utils.AgentId))
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: Could not read PCC or Agent Sign-On from Smartpoint session. Please ensure you are signed in to a GDS area.", true);
                    return;
                }

                var auth = PluginAuth.Instance;

                if (!auth.EnsureApiKey())
                {
                    return;
                }

                // When the session was not logged in, the passed flag was read before login, so it
                // is replaced by the permission read after a successful login. An already
                // authenticated session keeps the caller's value.
                if (!auth.IsAuthenticated)
                {
                    if (!auth.Login(utils.AgencyPCC, utils.AgentId))
                    {
                        return;
                    }

                    allowed = auth.Permissions.CanEditBranding;
                }

                if (!allowed)
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: You do not have permission to edit Document Branding. Ask your administrator to grant the role this access.", true);
                    return;
                }

                var url = auth.BuildAdminUrl(path);

                if (string.IsNullOrEmpty(url))
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: Admin SPA URL not available. Check server configuration.", true);
                    return;
                }

                // With UseShellExecute, the shell opens the URL in the default browser instead of
                // trying to run it as a program.
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Helper.SendTerminalOutput($"{Environment.NewLine}Zenvovex: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Opens the document maker or the messenger at 920 by 700, owned by the current terminal
        /// window when one is found. The URL comes from GetSpaUrl(mode).
        /// </summary>
        void ShowBrowserWindow(string mode)
        {
            utils.GetAgencyInformation();
            var previousWindow = browserWindow;
            var previousView = browserView;

            try
            {
                if (string.IsNullOrEmpty(utils.AgencyPCC) || string.IsNullOrEmpty(utils.AgentId))
                {
                    Helper.SendTerminalOutput(Environment.NewLine + "Zenvovex: Could not read PCC or Agent Sign-On from Smartpoint session. Please ensure you are signed in to a GDS area.", true);
                    return;
                }

                var auth = PluginAuth.Instance;

                if (!auth.EnsureApiKey())
                {
                    return;
                }

                if (!auth.IsAuthenticated && !auth.Login(utils.AgencyPCC, utils.AgentId))
                {
                    return;
                }

                var spaUrl = auth.GetSpaUrl(mode);

                var callbacks = new BridgeCallbacks();
                callbacks.OnCloseRequested += CloseBrowserWindow;

                // For example, "travsms" gives "TravSMS Messenger", while "zenvovex" or any other
                // value gives the document maker title.
                string title = mode == "travsms" ? "TravSMS Messenger" : "Zenvovex Travel Documents Maker";

                // owned by Smartpoint window
                var ownerWindow = UIHelper.Instance.GetOwnerWindow(
                    UIHelper.Instance.CurrentSmartTerminalWindow as ISmartpointWindow
                );

                browserWindow = UIHelper.Instance.CreateNewSmartBrowserWindow("ZenvovexBrowser");
                browserWindow.Title = title;
                browserWindow.Width = 920;
                browserWindow.Height = 700;
                browserWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                if (ownerWindow != null)
                {
                    browserWindow.Owner = ownerWindow;
                }

                browserView = new BrowserView(callbacks, spaUrl);
                browserWindow.Content = browserView;
                browserWindow.Closed += OnBrowserWindowClosed;
                browserWindow.Show();
            }
            catch (Exception ex)
            {
                Helper.SendTerminalOutput($"{Environment.NewLine}Zenvovex: {ex.Message}", true);

                // close browser view if it was created; a window opened earlier stays tracked
                if (browserView != null && browserView != previousView)
                {
                    try { browserView.CloseBrowser(); } catch { }
                }

                browserView = previousView;
                browserWindow = previousWindow;
            }
        }

        /// <summary>
        /// Unsubscribes first so the window no longer holds a reference to this handler, then
        /// disposes the Chromium view, which closing the window alone does not do. The window
        /// closed is the sender, so a window opened after it keeps its view and stays tracked.
        /// </summary>
        void OnBrowserWindowClosed(object sender, EventArgs e)
        {
            var closedWindow = sender as ISmartBrowserWindow;
            if (closedWindow != null)
            {
                closedWindow.Closed -= OnBrowserWindowClosed;
            }

            // A sender that is not an ISmartBrowserWindow gives null here, so nothing is disposed
            // and the fields stay as they are.
            var closedView = closedWindow?.Content as BrowserView;
            if (closedView != null)
            {
                closedView.CloseBrowser();
            }

            if (closedWindow == browserWindow)
            {
                browserView = null;
                browserWindow = null;
            }
        }

        /// <summary>
        /// Does nothing when no window is tracked. Otherwise Close raises Closed, and
        /// OnBrowserWindowClosed disposes the view and clears both fields.
        /// </summary>
        internal static void CloseBrowserWindow()
        {
            if (browserWindow != null)
            {
                browserWindow.Close();
            }
        }
    }
}
