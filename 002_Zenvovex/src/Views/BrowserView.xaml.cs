/*
 * Hosts one Chromium browser pointed at the given URL. It exposes the callbacks object to the page
 * and disposes the browser when asked or when the dispatcher shuts down.
 */
using CefSharp;
using System;
using System.Windows.Controls;
using Zenvovex.Bridge;
using Zenvovex.Common;

namespace Zenvovex.Views
{
    public partial class BrowserView : UserControl
    {
        readonly BridgeCallbacks callbacks = null;

        public BrowserView(BridgeCallbacks callbacks, string spaUrl)
        {
            InitializeComponent();
            this.callbacks = callbacks;

            IJavascriptObjectRepository repo = browser.JavascriptObjectRepository;
            repo.Settings.LegacyBindingEnabled = false;
            // With legacy binding off, the object is registered only when the page asks for
            // "callbackobj" by name. Async registration makes its methods return promises in
            // JavaScript.
            repo.ResolveObject += (sender, e) =>
            {
                if (e.ObjectName == "callbackobj")
                {
                    e.ObjectRepository.Register("callbackobj", this.callbacks, isAsync: true, options: BindingOptions.DefaultBinder);
                }
            };

            browser.KeyboardHandler = new KeyBoardHander();
            browser.Address = spaUrl;

            // Disposes the browser at application shutdown if CloseBrowser has not already been
            // called.
            Dispatcher.ShutdownStarted += OnDispatcherShutDownStarted;
        }

        public void CloseBrowser()
        {
            // The closed view no longer needs disposing at shutdown, so the dispatcher lets it go.
            Dispatcher.ShutdownStarted -= OnDispatcherShutDownStarted;
            try
            {
                // Errors thrown while disposing are swallowed, so closing a window cannot fail
                // here.
                browser?.Dispose();
            }
            catch
            {

            }
        }

        void OnDispatcherShutDownStarted(object sender, EventArgs e)
        {
            CloseBrowser();
        }
    }
}
