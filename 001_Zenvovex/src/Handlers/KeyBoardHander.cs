/*
 * Browser keyboard handler that, on key release only, reloads the page on F5 and opens developer
 * tools on F12, and never marks an event as handled.
 */
using CefSharp;
using System;
using System.Windows.Forms;

namespace Zenvovex.Handlers
{
    public class KeyBoardHander : IKeyboardHandler
    {
        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Enum.IsDefined guards the cast to Keys, so key codes with no Keys member are
            // ignored.
            if (type == KeyType.KeyUp && Enum.IsDefined(typeof(Keys), windowsKeyCode))
            {
                switch ((Keys)windowsKeyCode)
                {
                    //F5
                    case Keys.F5:
                        {
                            // Exact equality on the flags: Ctrl alone forces the cache-ignoring
                            // reload, but Ctrl together with Shift, or with any other flag set,
                            // fails the test and does a normal reload.
                            if (modifiers == CefEventFlags.ControlDown)
                            {
                                //Reload without reading the cache into memory
                                browser.Reload(true);
                            }
                            else
                            {
                                //Reload reading cache data into memory
                                browser.Reload(false);
                            }
                            break;
                        }
                    case Keys.F12:
                        {
                            browser.ShowDevTools();
                            break;
                        }
                }
            }
            // Returning false lets the browser carry on with its own handling of the key.
            return false;
        }

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Does nothing before the event, and isKeyboardShortcut is left unchanged.
            return false;
        }
    }
}
