/*
 * Code-behind for a control that sends text messages about the current booking through a remote
 * service. On each load, Authenticate posts the agent and PCC details. On a success value of 1, it
 * keeps the returned token and fills the passenger and segment grids from the shared PnrdataVM.
 * Checkbox handlers keep two local selection lists, which LoadMessage hands to PnrdataVM to build
 * the message text on a worker thread. Send then posts the phone numbers and that text with the
 * token, so it depends on a prior successful Authenticate.
 */
using FileHelpers;
using MailKit;
using MailKit.Net.Imap;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Zenvovex.Common;
using Zenvovex.Models;
using System.Threading.Tasks;
using Zenvovex.ViewModels;
using Travelport.TravelData;

namespace Zenvovex.Views
{
    /// <summary>
    /// Interaction logic for TravSMSView.xaml
    /// </summary>
    public partial class TravSMSView : UserControl
    {
        #region Variables
        #region ViewModel
        /// <summary>
        /// The shared PnrdataVM holds the booking data, user object, selections and message text
        /// used by the load and send steps; it is set to null when the dispatcher shuts down.
        /// </summary>
        PnrdataVM pnrmodel = PnrdataVM.Instance;
        #endregion

        #region Utils
        Utils util = new Utils();

        Common.ProcessHTTPRequest processHttpRequest = new Common.ProcessHTTPRequest();
        /// <summary>
        /// Base URL read once when the control is created; every request path is appended to it.
        /// </summary>
        string appsurl = AppSettingsVM.Instance.AppUrl;

        #endregion

        #region MailMessage and Ienumarble ItemSources
        /// <summary>
        /// The authentication response, also stored on PnrdataVM.UserObj and passed again before
        /// each message is built.
        /// </summary>
        JObject userObj;

        /// <summary>
        /// Passengers ticked in the grid, kept free of duplicates by the checkbox handlers.
        /// </summary>
        private ObservableCollection<DgridPassenger> sPassengerList = new ObservableCollection<DgridPassenger>();
        /// <summary>
        /// Segments ticked in the grid, in click order; LoadMessage sorts them by segment number
        /// before use.
        /// </summary>
        private ObservableCollection<DgridSegment> sSegmentList = new ObservableCollection<DgridSegment>();
        #endregion

        JObject resultAuthObject = new JObject();
        /// <summary>
        /// Empty until Authenticate succeeds; sent as a query value on every SMS request.
        /// </summary>
        string token = string.Empty;
        /// <summary>
        /// Set only on a success value of 1; the grid unload handlers act only when it is true.
        /// </summary>
        private bool isAuthenticated;

        #endregion

        public TravSMSView()
        {
            InitializeComponent();
            // The view model is disposed only when the dispatcher shuts down, not when this
            // control unloads. The subscription lasts while the control is loaded, so a view
            // that is unloaded for good can be collected.
            Dispatcher.ShutdownStarted += OnDispatcherShutDownStarted;
        }

        #region Properties
        public JObject UserObj { get => userObj; set => userObj = value; }
        private Dictionary<int, SegmentServiceInformation> segmentServiceInfoDict = new Dictionary<int, SegmentServiceInformation>();
        private Dictionary<int, string> segServiceXmlDict = new Dictionary<int, string>();
        List<BookingfileInfo> bookingFileInfo;
        private TravelAgencyDetails viewTravelAgencyDetails;
        private List<Passenger> passengerInfoList;
        #endregion

        #region Events

        /// <summary>
        /// Disposes the DataContext when it implements IDisposable and drops the PnrdataVM
        /// reference; when the context is not disposable, nothing happens.
        /// </summary>
        private void OnDispatcherShutDownStarted(object sender, EventArgs e)
        {
            IDisposable disposableModel = DataContext as IDisposable;
            if (disposableModel != null)
            {
                pnrmodel = null;
                disposableModel.Dispose();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes again after an unload; removing first keeps a single subscription.
            Dispatcher.ShutdownStarted -= OnDispatcherShutDownStarted;
            Dispatcher.ShutdownStarted += OnDispatcherShutDownStarted;
            // Runs on every load, so coming back to the control signs in again and refills both
            // grids.
            Authenticate();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.ShutdownStarted -= OnDispatcherShutDownStarted;
        }

        /// <summary>
        /// Clears the shared passenger selection when the grid unloads, but only after a successful
        /// sign-in.
        /// </summary>
        private void DgridPassengers_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isAuthenticated)
            {
                pnrmodel.SelectedPassList.Clear();
            }
        }

        private void DgridSegments_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isAuthenticated)
            {
                pnrmodel.SelectedSegList.Clear();
            }
        }
        #endregion

        #region Authenticate to SMS Server

        private void Authenticate()
        {
            //Agent and Pcc details
            util.GetAgencyInformation();
            string son = util.AgentId; //agent code used to log in to galileo interface
            string pcc = util.AgencyPCC;
            string tag = "authenticate";
            string app = "travsms";

            JObject jsonreqObj = new JObject
            {
                { "pcc", pcc },
                { "son", son },
                { "tag", "authenticate" },
                { "app", app },
            };

            string json_Request = jsonreqObj.ToString();

            // The same four values are sent twice, in the JSON body and in the agency/validate
            // query string.
            string requestUri = string.Format("agency/validate?pcc={0}&son={1}&tag={2}&app={3}",pcc,son,tag,app);

            resultAuthObject = processHttpRequest.HttpRequestMessage(appsurl + requestUri, json_Request);

            // An empty response object is treated as an unreachable server, and nothing else is
            // set.
            if (resultAuthObject.Count == 0)
            {
                Helper.ShowMessageBox("Cannot contact the travsms server, please try again. If error persists contact support help@helpdesk.example");
                return;
            }
            // Stored before the success check, so a failed login still leaves the response on
            // PnrdataVM.
            userObj = resultAuthObject;
            pnrmodel.UserObj = userObj;
            string resultSuccess = resultAuthObject["success"].ToString();

            // Only 0 and 1 are handled; any other success value leaves the control unauthenticated
            // and shows no message.
            if (resultSuccess == "0")
            {
                Helper.ShowMessageBox("Login Failed");
                return;
            }
            if (resultSuccess == "1")
            {
                isAuthenticated = true;
                token = resultAuthObject["token"].ToString();

                TravSMSBusyIndicator.IsBusy = true;

                // Booking file and agency details are loaded before both grids are filled from
                // PnrdataVM.
                bookingFileInfo = pnrmodel.ProcessBookingfileInfo();
                viewTravelAgencyDetails = pnrmodel.GetTravelAgencyDetails();

                dgridPassengers.ItemsSource = pnrmodel.FillPassengers();
                dgridSegments.ItemsSource = pnrmodel.FillSegmentlist();

                TravSMSBusyIndicator.IsBusy = false;
            }
        }


        #endregion

        #region SMS Send
        /// <summary>
        /// Checks that phone numbers and message text exist, builds the request body, posts it on a
        /// worker thread and reports the outcome.
        /// </summary>
        private async void BtnSMS_Send_Click(object sender, RoutedEventArgs e)
        {
            //validate phone number

            string phoneNumbersStr = TxtSMS_MobileNumber.Text;
            // Empty input and text that IsValidPhoneNumbers rejects both get the same message and
            // stop the send.
            if(phoneNumbersStr.Length > 0)
            {
                if (!util.IsValidPhoneNumbers(phoneNumbersStr))
                {
                    Helper.ShowMessageBox("Input a valid phone number to send message to.");
                    return;
                }
            }
            else
            {
                Helper.ShowMessageBox("Input a valid phone number to send message to.");
                return;
            }
            if (pnrmodel.SMSMessageText.IsEmpty())
            {
                Helper.ShowMessageBox("Message is empty, input or process message text to send");
                return;
            }

            //create phonenumber list 
            var phoneNumbersList = phoneNumbersStr.Split(',').Select(number => number.Trim()).ToList();
            //create json object for phonenumbers

            Dictionary<string,List<string>> phoneNumDict = new Dictionary<string, List<string>>();

            Dictionary<string,string> messageDict = new Dictionary<string, string>();
            // Example: input 123, 456 splits on commas and trims to 123 and 456. The body then
            // holds travsmsData with two objects: first phoneNumbers with that list, then message
            // with the text.
            List<JObject> travsMsgList = new List<JObject>();

            //add to dictionary
            if (phoneNumbersList.Any())
            {
                // Split on non-empty text returns at least one entry, so this key is always added
                // here.
                phoneNumDict.Add("phoneNumbers", phoneNumbersList);
            }
            JObject phoneNumobj = JObject.FromObject(phoneNumDict);
            travsMsgList.Add(phoneNumobj);

            //create json object for message
            if (!string.IsNullOrEmpty(pnrmodel.SMSMessageText))
                messageDict.Add("message", pnrmodel.SMSMessageText);

            JObject messageObj = JObject.FromObject(messageDict);
            // Added after the phone number object, so travsmsData keeps phone numbers first and
            // message second.
            travsMsgList.Add(messageObj);

            JObject jsonreqObj = new JObject(
               new JProperty("travsmsData", travsMsgList) );

            string json_Request = util.SerializeJsonObject(jsonreqObj);

            JObject receivedObj = new JObject();


            TravSMSBusyIndicator.IsBusy = true;
            pnrmodel.IsBusy = true;

            // Only the HTTP call runs on a worker thread. The await resumes on the UI context, so
            // the busy flags are set before and cleared after on the UI thread.
            await Task.Run(() =>
            {
                string tag = "post_sms";
                // The token from Authenticate goes in the query string with the tag post_sms.
                string requestUri = string.Format("sms/processrequest?token={0}&tag={1}", token, tag);
                receivedObj = processHttpRequest.HttpRequestMessage(appsurl + requestUri, json_Request);
            });

            TravSMSBusyIndicator.IsBusy = false;
            pnrmodel.IsBusy = false;

            // A null response means no reply. A success of 0 shows the server's message, and any
            // other value, including a missing key, is reported as sent.
            if(receivedObj is null == false)
            {
                if(receivedObj["success"]?.ToString() == "0")
                {
                    string msgResult = receivedObj["message"]?.ToString();
                    Helper.ShowMessageBox($"Message was not sent:  {msgResult}");
                }
                else
                {
                    Helper.ShowMessageBox($"Message sent successfully");
                }
            }
            else
            {
                Helper.ShowMessageBox("Cannot contact the Lorrefen Agency server, please try again. If error persists contact support");
            }
        }
        #endregion

        #region Clear Message Text
        /// <summary>
        /// Clears both the text box and the PnrdataVM message text, so a following Send stops at
        /// the empty message check.
        /// </summary>
        private void BtnSMS_Clear_Click(object sender, RoutedEventArgs e)
        {
            TxtSMS_Message.Text = string.Empty;
            pnrmodel.SMSMessageText = string.Empty;
        }
        #endregion

        #region SMS Processing
        private async void BtnSMS_LoadMessage_Click(object sender, RoutedEventArgs e)
        {
            // The sorted segments are handed over and the SMS options are read before the
            // selection checks run.
            ObservableCollection<DgridSegment> orderedSegList = new ObservableCollection<DgridSegment>(sSegmentList.OrderBy(sSeg => sSeg.DgridSegmentNumber));
            pnrmodel.SelectedSegList = orderedSegList;
            pnrmodel.UserObj = UserObj;
            pnrmodel.GetSMSOptions();

            // At least one passenger and one segment must be ticked; the passenger list is passed
            // on only after both checks pass.
            if (!sPassengerList.Any())
            {
                Helper.ShowMessageBox(@"Select at least one passenger to process..");
                return;
            }
            if (!sSegmentList.Any())
            {
                Helper.ShowMessageBox(@"Select at least one segment to process..");
                return;
            }
            pnrmodel.SelectedPassList = sPassengerList;

            pnrmodel.IsBusy = true;
            TravSMSBusyIndicator.IsBusy = true;

            // Message building runs on a worker thread, and its result is copied into the text box
            // back on the UI thread.
            await Task.Run(() => pnrmodel.ProcessSMSMessage());
            TxtSMS_Message.Text = pnrmodel.SMSMessageText;

            TravSMSBusyIndicator.IsBusy = false;
            pnrmodel.IsBusy = false;
        }
        #endregion

        #region Selection Events

        #region All Passenger Selection

        private void ChkAllPax_Click(object sender, RoutedEventArgs e)
        {
            var dgridChkAll = sender as CheckBox;
            if (dgridChkAll.IsChecked == true)
            {
                // Cleared first so that ticking all after some single ticks adds no duplicates.
                sPassengerList.Clear();

                // Each row is scrolled into view first so the grid creates its cells and
                // GetCellContent can return that row's checkbox.
                foreach (DgridPassenger item in dgridPassengers.ItemsSource)
                {
                    sPassengerList.Add(item);
                    dgridPassengers.ScrollIntoView(item);
                    dgridChkAll = dgridPassengers.Columns[0].GetCellContent(item) as CheckBox;
                    if (dgridChkAll != null)
                    {
                        dgridChkAll.IsChecked = true;
                    }
                }
            }
            else
            {
                foreach (DgridPassenger item in dgridPassengers.ItemsSource)
                {
                    dgridPassengers.ScrollIntoView(item);
                    dgridChkAll = dgridPassengers.Columns[0].GetCellContent(item) as CheckBox;
                    if (dgridChkAll != null)
                    {
                        dgridChkAll.IsChecked = false;
                    }
                }
                sPassengerList.Clear();
            }
        }
        #endregion

        #region All Segments Selection

        private void ChkAllSeg_Click(object sender, RoutedEventArgs e)
        {
            var dgridChkAll = sender as CheckBox;
            if (dgridChkAll.IsChecked == true)
            {
                sSegmentList.Clear();

                // Rows are not scrolled into view here, so a row without generated cells returns
                // null and its checkbox is left unchanged; the selection list still receives every
                // item.
                foreach (DgridSegment item in dgridSegments.ItemsSource)
                {
                    sSegmentList.Add(item);
                    dgridChkAll = dgridSegments.Columns[0].GetCellContent(item) as CheckBox;
                    if (dgridChkAll != null)
                    {
                        dgridChkAll.IsChecked = true;
                    }
                }
            }
            else
            {
                foreach (DgridSegment item in dgridSegments.ItemsSource)
                {
                    dgridChkAll = dgridSegments.Columns[0].GetCellContent(item) as CheckBox;
                    if (dgridChkAll != null)
                    {
                        dgridChkAll.IsChecked = false;
                    }
                }
                sSegmentList.Clear();
            }
        }
        #endregion

        #region Passenger Clicks
        private void ChkPax_Click(object sender, RoutedEventArgs e)
        {
            var dgridChkPax = sender as CheckBox;
            // The checkbox state after the click decides whether its row's item is added or
            // removed.
            bool isChecked = (bool)dgridChkPax.IsChecked;
            var dgridPax = dgridChkPax.DataContext as DgridPassenger;

            if (isChecked)
            {
                // The Contains check keeps an item from being added twice.
                if (!sPassengerList.Contains(dgridPax))
                {
                    sPassengerList.Add(dgridPax);
                }
            }
            else
            {
                sPassengerList.Remove(dgridPax);
            }
        }
        #endregion

        #region Segment Clicks
        /// <summary>
        /// Same add-or-remove logic as ChkPax_Click, applied to the segment selection list.
        /// </summary>
        private void ChkSeg_Click(object sender, RoutedEventArgs e)
        {
            var dgridChkSeg = sender as CheckBox;
            bool isChecked = (bool)dgridChkSeg.IsChecked;
            var dgridSeg = dgridChkSeg.DataContext as DgridSegment;
            if (isChecked)
            {
                if (!sSegmentList.Contains(dgridSeg))
                {
                    sSegmentList.Add(dgridSeg);
                }
            }
            else
            {
                sSegmentList.Remove(dgridSeg);
            }
        }
        #endregion

        #endregion
    }
}
