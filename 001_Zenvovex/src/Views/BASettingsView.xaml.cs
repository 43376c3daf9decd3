namespace Zenvovex.Views
{
    using CefSharp;
    using CefSharp.Event;
    using CefSharp.JavascriptBinding;
    using CefSharp.Wpf;
    using Newtonsoft.Json.Linq;
    using System.Windows.Controls;
    using Zenvovex.Common;
    using Zenvovex.Handlers;
    using Zenvovex.Models;
    using Zenvovex.ViewModels;

    /// <summary>
    /// Interaction logic for BASettingsView.xaml.
    /// Handles all the business account settings
    /// </summary>
    public partial class BASettingsView : UserControl
    {
        Common.ProcessHTTPRequest processHttpRequest = new Common.ProcessHTTPRequest();

        Utils util = new Utils();

        JObject resultAuthObject = new JObject();

        string token = string.Empty;

        string appsurl = AppSettingsVM.Instance.AppUrl;

        string barazaProfileUrl = AppSettingsVM.Instance.TDOrgProfileUrl;

        string url = string.Empty;

        private ChromiumWebBrowser browser;

        /// <summary>
        /// Initiailzes a new instance of the <see cref="BASettingsView"/> class.
        /// </summary>
        public BASettingsView()
        {
            this.InitializeComponent();
            this.Authenticate();
        }

        /// <summary>
        /// This method authenticates the agent ternminal, requests token to authenticate the user session
        /// Afterwhich the respective profile view is loaded
        /// </summary>
        private void Authenticate()
        {
            // Has to run before AgentId and AgencyPCC are read, because the request parameters
            // come from them.
            this.util.GetAgencyInformation();
            string son = this.util.AgentId;
            string pcc = this.util.AgencyPCC;
            string tag = "authenticate";
            string app = "zenvovex";

            // Authenticates the agency for authentication token
            JObject jsonobject = new JObject();
            jsonobject.Add("pcc", pcc);
            jsonobject.Add("son", son);
            jsonobject.Add("tag", "authenticate");
            jsonobject.Add("app", "zenvovex");

            var httpuser = jsonobject.ToString();
            string para = string.Format("agency/validate?pcc={0}&son={1}&tag={2}&app={3}", pcc, son, tag, app);
            // The same values travel in the query string and again as a JSON body.
            this.resultAuthObject = this.processHttpRequest.HttpRequestMessage(this.appsurl + para, httpuser);

            // An empty result stands for no reply from the server; no browser is created, so the
            // grid stays empty.
            if (this.resultAuthObject.Count == 0)
            {
                Helper.ShowMessageBox("Cannot contact the zenvovex server, please try again. If error persists contact support helpdesk@support.example");
                return;
            }

            // Assumes every non-empty reply carries "success"; a value other than "0" or "1"
            // results in no message and no browser.
            string processComplete = this.resultAuthObject["success"].ToString();

            // Authetication fails
            if (processComplete == "0")
            {
                Helper.ShowMessageBox("Login Failed");
                return;
            }

            // Authentication is success then load the respective profile view
            if (processComplete == "1")
            {
                // Only read when success is "1", and it is passed to the profile page in the query
                // string.
                this.token = this.resultAuthObject["token"].ToString();

                // The browser must exist before the handlers below are attached, because they are
                // attached to this instance.
                this.AddBrowserControl();
                this.browser.LoadingStateChanged += this.BaSettings_LoadingStateChanged;
                this.browser.JavascriptMessageReceived += this.BaSettings_JavascriptMessageReceived;
                // Objects are resolved on demand, so "sendCmd" is only registered when page script
                // asks for it by that name.
                this.browser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
                {
                    var repo = e.ObjectRepository;
                    if (e.ObjectName == "sendCmd")
                    {
                        BindingOptions bindingOptions = null;
                        bindingOptions = BindingOptions.DefaultBinder;
                        // Camel-case naming means page script calls the SendCmd members with
                        // lower-case first letters.
                        repo.NameConverter = new CamelCaseJavascriptNameConverter();
                        repo.Register("sendCmd", new SendCmd(), isAsync: true, options: bindingOptions);
                    }
                };
            }
        }

        /// <summary>
        /// This method is used to add chromium control the the grid with the token
        /// </summary>
        private void AddBrowserControl()
        {
            string para = string.Format("?token={0}", this.token);

            this.browser = new ChromiumWebBrowser();
            // The address is set before the control joins the visual tree, so the first load
            // already carries the token.
            this.browser.Address = this.barazaProfileUrl + para;
            this.gridPanelBASettings.Children.Add(this.browser);

            this.browser.KeyboardHandler = new Handlers.KeyBoardHander();
        }

        /// <summary>
        /// This method handles broswer messages evaluation
        /// </summary>
        /// <param name="sender">The sender who triggered the message</param>
        /// <param name="e">Message received.</param>
        private void BaSettings_JavascriptMessageReceived(object sender, JavascriptMessageReceivedEventArgs e)
        {
            // Any message the page posts is shown to the agent as it arrives.
            Helper.ShowMessageBox(e.Message.ToString());
        }

        /// <summary>
        /// This method manages the browser loading state.
        /// </summary>
        /// <param name="sender">The sender who loaded the browser.</param>
        /// <param name="e">Loading state changed.</param>
        private void BaSettings_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            var loading = e.IsLoading;
        }
    }
}
