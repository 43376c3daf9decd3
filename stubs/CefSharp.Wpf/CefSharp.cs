// Stand-in for the embedded Chromium browser (CefSharp, a renderer): a plain stand-in holding the
// members the plug-in calls. ChromiumWebBrowser is a WPF control that keeps its address, keyboard
// handler and bound objects, and renders nothing.
using System;
using System.Collections.Generic;
using CefSharp.Event;
using CefSharp.JavascriptBinding;

namespace CefSharp
{
    public enum KeyType
    {
        RawKeyDown,
        KeyDown,
        KeyUp,
        Char
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        CapsLockOn = 1,
        ShiftDown = 2,
        ControlDown = 4,
        AltDown = 8
    }

    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
        void Reload(bool ignoreCache = false);
        void ShowDevTools();
    }

    public interface IKeyboardHandler
    {
        bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
        bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
    }

    public class JavascriptMessageReceivedEventArgs : EventArgs
    {
        public object Message { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder { get; } = new BindingOptions();
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        IJavascriptNameConverter NameConverter { get; set; }
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }

    /// <summary>Objects bound for the page, by name. No page runs here, so ResolveObject is never raised.</summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
        public IJavascriptNameConverter NameConverter { get; set; }
#pragma warning disable CS0067
        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;
#pragma warning restore CS0067

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            // Registering a name again replaces the object here; CefSharp throws an
            // ArgumentException when the name is already bound.
            objects[name] = objectToBind;
        }
    }
}

namespace CefSharp.Event
{
    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; private set; }
        public string ObjectName { get; private set; }
    }
}

namespace CefSharp.JavascriptBinding
{
    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptNameConverter
    {
    }

    /// <summary>Names bound members in camel case for the page; no page runs here.</summary>
    public class CamelCaseJavascriptNameConverter : IJavascriptNameConverter
    {
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : System.Windows.Controls.Control, IWebBrowser, IDisposable
    {
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IKeyboardHandler KeyboardHandler { get; set; }
        /// <summary>
        /// Setting Address only stores the text here; the CefSharp control loads that address.
        /// </summary>
        public string Address { get; set; }
#pragma warning disable CS0067
        /// <summary>
        /// Neither event is ever raised here; CefSharp raises them as a page loads and when page
        /// script posts a message.
        /// </summary>
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<JavascriptMessageReceivedEventArgs> JavascriptMessageReceived;
#pragma warning restore CS0067

        /// <summary>
        /// Dispose does nothing here; the CefSharp control releases its browser.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
