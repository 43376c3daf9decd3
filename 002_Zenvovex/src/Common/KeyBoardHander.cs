/*
 * Adds reload and developer-tools shortcuts to the embedded Chromium browser, acting on key
 * release without consuming any key.
 */
using CefSharp;
using System;
using System.Windows.Forms;

namespace Zenvovex.Common
{
    public class KeyBoardHander : IKeyboardHandler
    {
        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Only key-up events whose code is a defined Keys value are looked at, so each press
            // acts once.
            if (type == KeyType.KeyUp && Enum.IsDefined(typeof(Keys), windowsKeyCode))
            {
                var key = (Keys)windowsKeyCode;
                switch (key)
                {
                    case Keys.F5:
                        // The flags must equal ControlDown exactly. Ctrl+F5 reloads ignoring the
                        // cache, while Ctrl+Shift+F5 or plain F5 does a normal reload.
                        if (modifiers == CefEventFlags.ControlDown)
                        {
                            browser.Reload(true);
                        }
                        else
                        {
                            browser.Reload();
                        }
                        break;
                    case Keys.F12:
                        browser.ShowDevTools();
                        break;
                }
            }
            // Returning false leaves every key, F5 and F12 included, to the browser's normal
            // handling.
            return false;
        }

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }
    }
}
