/*
 * Exposes to the hosted HTML/JS page the operations it calls through window.external, with results
 * passed back as compact JSON text or plain strings. Reads of booking data, hotel lookups and
 * debug reports run through OnUIThread, which reaches the host control's dispatcher. Terminal
 * commands and close requests are instead queued with BeginInvoke so that the script call returns
 * first. The hotel methods build one JSON object per segment and keep the PNR or blank values when
 * the property lookup fails. The document methods save base64 files, open them through the shell,
 * and can wrap saved files into a .eml draft.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Travelport.Smartpoint.Controls;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.PNR;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Travelport.TravelData.Factory;
using Zenvovex.Common;
using Zenvovex.DataLayer;

namespace Zenvovex.Bridge
{
    /// <summary>
    /// COM-visible bridge between Travelport TE host and the HTML/JS UI.
    /// All methods are called from JavaScript via window.external.
    /// Must be serialized to JSON strings manually (COM interop limitation).
    /// </summary>
    [ComVisible(true)]
    public class BridgeCallbacks : IBridgeHost
    {
        // ── Threading Helper ──

        private T OnUIThread<T>(Func<T> func)
        {
            // The dispatcher belongs to the host's current TE control, so each bridge call that
            // reads host objects depends on that control being available.
            var dispatcher = UIHelper.Instance.CurrentTEControl.Dispatcher;
            // When the caller is already on the dispatcher thread, func runs inline. Calling
            // Invoke from that same thread would only add a nested dispatch.
            if (dispatcher.CheckAccess())
            {
                return func();
            }
            // Invoke blocks the calling thread until func has run on the UI thread and returns its
            // value. An exception thrown inside func surfaces here and is caught by the caller's
            // try block.
            return dispatcher.Invoke(func);
        }

        // ── PNR Data ──

        /// <summary>
        /// Extract PNR data as JSON string. Called by JS on load and refresh.
        /// </summary>
        public string GetPnrData()
        {
            // Every failure, including a missing TE control or an error during extraction, is
            // turned into an {"error": ...} object instead of being thrown back across COM.
            try
            {
                return OnUIThread(() =>
                {
                    var bookingFile = Helper.GetBookingFile();
                    // A null or empty booking file produces the same error shape that the page
                    // sees on failures, rather than an empty data object.
                    if (bookingFile == null || bookingFile.IsEmpty)
                    {
                        return new JObject
                        {
                            ["error"] = "No booking file open"
                        }.ToString(Formatting.None);
                    }

                    var utils = new Utils();
                    // Agency information is loaded on this Utils instance before it is handed to
                    // PnrExtractor, so that the extractor works with an already prepared instance.
                    utils.GetAgencyInformation();

                    var extractor = new PnrExtractor(bookingFile, utils);
                    JObject data = extractor.Extract();

                    return data.ToString(Formatting.None);
                });
            }
            catch (Exception ex)
            {
                // The exception message is appended to a fixed prefix, so the page can show it
                // directly.
                return new JObject
                {
                    ["error"] = "Failed to extract PNR data: " + ex.Message
                }.ToString(Formatting.None);
            }
        }

        // ── Auth ──

        /// <summary>
        /// Return current auth info as JSON string.
        /// Called by JS for initial state and status checks.
        /// </summary>
        public string GetAuthInfo()
        {
            try
            {
                var auth = PluginAuth.Instance;
                // Each missing string becomes "" and is never JSON null, so the page can test for
                // emptiness alone. is_authenticated is passed through unchanged as a boolean.
                return new JObject
                {
                    ["token"] = auth.Token ?? "",
                    ["api_key"] = auth.ApiKey ?? "",
                    ["api_url"] = auth.ApiUrl ?? "",
                    ["spa_url"] = auth.SpaUrl ?? "",
                    ["is_authenticated"] = auth.IsAuthenticated
                }.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["error"] = ex.Message
                }.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Get the currently viewed PNR record locator.
        /// Uses PnrHelper.CurrentPnrViewerControl for instant detection.
        /// </summary>
        public string GetCurrentRecordLocator()
        {
            try
            {
                // The record locator is returned as a bare string, not JSON. "" covers both "no
                // PNR shown" and "lookup failed", so callers cannot tell these two cases apart.
                return OnUIThread(() =>
                {
                    var viewerControl = PnrHelper.Instance.CurrentPnrViewerControl;
                    if (viewerControl != null && viewerControl.BookingFile != null)
                    {
                        return viewerControl.BookingFile.RecordLocator ?? "";
                    }
                    return "";
                });
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Get the current workarea/PCC.
        /// </summary>
        public string GetCurrentWorkarea()
        {
            try
            {
                return OnUIThread(() =>
                {
                    var desktopFactory = Helper.GetDesktopFactory();
                    if (desktopFactory != null)
                    {
                        // The desktop factory is cast to CommunicationFactory to reach the session
                        // information. If the cast fails, the exception lands in the catch below
                        // and the result is "".
                        var sessionInfo = ((CommunicationFactory)desktopFactory).GetSessionInformation();
                        if (sessionInfo != null && sessionInfo.ActiveArea != null)
                        {
                            return sessionInfo.ActiveArea.AgentPcc ?? "";
                        }
                    }
                    // An empty string is returned when there is no factory, no session or no
                    // active area.
                    return "";
                });
            }
            catch
            {
                return "";
            }
        }

        // ── Terminal ──

        /// <summary>
        /// Send a command to the Travelport terminal.
        /// Used for page up/down, queue navigation, etc.
        /// Fire-and-forget on UI thread.
        /// </summary>
        public void SubmitToTerminal(string command)
        {
            // Null or empty commands are dropped silently, so nothing is queued for them.
            if (string.IsNullOrEmpty(command))
                return;

            var dispatcher = UIHelper.Instance.CurrentTEControl.Dispatcher;
            // BeginInvoke at Background priority returns at once. Whatever SendHostCommand throws
            // later happens on the dispatcher and is never reported to the page.
            dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                CoreHelper.Instance.SendHostCommand(command, UIHelper.Instance.CurrentTEControl, true);
            }));
        }

        // ── PNR Refresh ──

        /// <summary>
        /// Force refresh the current booking file and return updated PNR data.
        /// Uses Travelport's PnrHelper to re-sync.
        /// </summary>
        public string RefreshPnr()
        {
            try
            {
                var dispatcher = UIHelper.Instance.CurrentTEControl.Dispatcher;
                // Unlike SubmitToTerminal, this blocks until the refresh has run, so that the
                // GetPnrData call below reads the re-synced booking file.
                dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    PnrHelper.Instance.RefreshCurrentBookingFile();
                }));
            }
            catch
            {
                // If refresh fails, just return current data
            }

            // This runs even if the refresh threw, so the page still receives data, or an error
            // object, from GetPnrData.
            return GetPnrData();
        }

        // ── Hotel Segment Enrichment ──

        /// <summary>
        /// Enrich hotel segments with descriptions by querying the Galileo API.
        /// Called by JS after processing the booking, with only the matching segment numbers.
        /// </summary>
        /// <param name="segmentNumbersJson">JSON array of segment numbers to enrich, e.g. [3,7,12]</param>
        public string EnrichHotelSegments(string segmentNumbersJson)
        {
            try
            {
                return OnUIThread(() =>
                {
                    var bookingFile = Helper.GetBookingFile();
                    if (bookingFile == null || bookingFile.IsEmpty)
                    {
                        return new JObject
                        {
                            ["error"] = "No booking file open"
                        }.ToString(Formatting.None);
                    }

                    // The input must be a JSON array of integers, for example [3,7,12]. A
                    // non-array or a non-integer element throws, and the outer catch turns that
                    // into an error object.
                    var segNumsJson = JArray.Parse(segmentNumbersJson);
                    var requestedSegNums = new HashSet<int>();
                    foreach (var sn in segNumsJson)
                    {
                        // Because the set is a HashSet, duplicates such as [3,3] collapse to one
                        // entry, so each matching segment is emitted once.
                        requestedSegNums.Add(sn.Value<int>());
                    }

                    var result = new JArray();
                    var hotelSegments = bookingFile.HotelSegments;
                    // With no hotel segments the reply is an empty hotel_segments array, not an
                    // error.
                    if (hotelSegments == null)
                    {
                        return new JObject { ["hotel_segments"] = result }.ToString(Formatting.None);
                    }

                    // The factory is fetched once and reused for every segment. When it is null,
                    // every segment keeps only its PNR name and decoded room type.
                    var desktopFactory = Helper.GetDesktopFactory();

                    foreach (var hotel in hotelSegments)
                    {
                        // Requested numbers with no matching hotel segment are ignored. Output
                        // order follows the booking file's segment order, not the order of the
                        // request.
                        if (!requestedSegNums.Contains(hotel.SegmentNumber))
                            continue;

                        var obj = new JObject();
                        obj["segment_number"] = hotel.SegmentNumber;

                        // Fallback name from PNR data
                        string hotelName = hotel.PropertyName ?? "";
                        string address = "";
                        string phone = "";
                        string fax = "";
                        string checkInTime = "";
                        string checkOutTime = "";
                        string roomType = "";

                        // Decode room type from RateCode
                        roomType = DecodeHotelRateCode(hotel.RateCode ?? "");

                        // Enrich with property description from Galileo API
                        var propertyCode = hotel.PropertyNumber ?? "";
                        // The property lookup runs only when the PNR segment carries a property
                        // number. The room type decoded above is kept whatever the lookup does.
                        if (!string.IsNullOrEmpty(propertyCode) && desktopFactory != null)
                        {
                            try
                            {
                                // The query uses the segment's own start and end date-times, so
                                // the description returned matches the stay dates.
                                var property = new HotelProperty(
                                    propertyCode,
                                    hotel.StartDateTime,
                                    hotel.EndDateTime);
                                // Each segment's lookup sits in its own try, so one failing
                                // property leaves the others unaffected.
                                var hotelResponse = desktopFactory.GetHotelDescriptionCategories(property);

                                if (hotelResponse != null && hotelResponse.Property != null)
                                {
                                    var hp = hotelResponse.Property;
                                    // A blank ShortName keeps the PNR property name as the hotel
                                    // name.
                                    if (!string.IsNullOrEmpty(hp.ShortName))
                                        hotelName = hp.ShortName;

                                    // Check-in and check-out times are used in their ToString form
                                    // and stay "" when absent.
                                    if (hp.CheckInTime != null)
                                        checkInTime = hp.CheckInTime.ToString();
                                    if (hp.CheckOutTime != null)
                                        checkOutTime = hp.CheckOutTime.ToString();

                                    // Phone and fax are overwritten with "" when the response
                                    // lacks them, even though the PNR might not have supplied them
                                    // either.
                                    phone = hp.PhoneNumber ?? "";
                                    fax = hp.FaxNumber ?? "";

                                    var addrLines = hp.AddressLines;
                                    if (addrLines != null && addrLines.Count > 0)
                                    {
                                        var addrParts = new List<string>();
                                        foreach (var line in addrLines)
                                        {
                                            // Each '@' in an address line becomes a space. The
                                            // lines are then joined with ", ", and trailing commas
                                            // and spaces are trimmed: ["12 HARBOUR RD", "CITY@"]
                                            // gives "12 HARBOUR RD, CITY", and ["A", ""] gives
                                            // "A".
                                            addrParts.Add(line.Replace('@', ' '));
                                        }
                                        address = string.Join(", ", addrParts).TrimEnd(',', ' ');
                                    }
                                }
                            }
                            catch
                            {
                                // API failed - use PNR data as-is
                            }
                        }

                        // Every key is always written, using "" for unknown values, so the page
                        // sees a fixed shape for each segment.
                        obj["hotel_name"] = hotelName;
                        obj["address"] = address;
                        obj["phone"] = phone;
                        obj["fax"] = fax;
                        obj["check_in_time"] = checkInTime;
                        obj["check_out_time"] = checkOutTime;
                        obj["room_type"] = roomType;

                        result.Add(obj);
                    }

                    return new JObject
                    {
                        ["hotel_segments"] = result
                    }.ToString(Formatting.None);
                });
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["error"] = "Failed to enrich hotel segments: " + ex.Message
                }.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Enrich passive hotel segments by calling Travelport's native API.
        /// Receives a JSON array of {segment_number, property_code, start_date, end_date} from JS.
        /// </summary>
        public string EnrichPassiveHotelSegments(string passiveInfoJson)
        {
            try
            {
                return OnUIThread(() =>
                {
                    var bookingFile = Helper.GetBookingFile();
                    if (bookingFile == null || bookingFile.IsEmpty)
                    {
                        return new JObject
                        {
                            ["error"] = "No booking file open"
                        }.ToString(Formatting.None);
                    }

                    // Each element must be a JSON object. Any other element fails the cast in the
                    // loop and the whole call returns an error object.
                    var passiveList = JArray.Parse(passiveInfoJson);
                    var desktopFactory = Helper.GetDesktopFactory();
                    var result = new JArray();

                    // The booking file check above only gates the call. The passive hotels
                    // themselves are described entirely by the JSON supplied by the page.
                    foreach (JObject info in passiveList)
                    {
                        var segNum = info.Value<int>("segment_number");
                        var propertyCode = info.Value<string>("property_code") ?? "";
                        var startDateStr = info.Value<string>("start_date") ?? "";
                        var endDateStr = info.Value<string>("end_date") ?? "";

                        var obj = new JObject();
                        obj["segment_number"] = segNum;

                        var hotelName = "";
                        var address = "";
                        var phone = "";
                        var fax = "";
                        var checkInTime = "";
                        var checkOutTime = "";

                        // Without a property code or a factory, the entry is returned with
                        // segment_number and all other fields blank.
                        if (!string.IsNullOrEmpty(propertyCode) && desktopFactory != null)
                        {
                            try
                            {
                                // A start date that is missing or unparseable falls back to the
                                // current time, and an end date to the current time plus one day.
                                // A valid start with a bad end can therefore produce a stay that
                                // ends before it starts.
                                DateTime startDate = DateTime.TryParse(startDateStr, out var sd) ? sd : DateTime.Now;
                                DateTime endDate = DateTime.TryParse(endDateStr, out var ed) ? ed : DateTime.Now.AddDays(1);

                                var property = new HotelProperty(propertyCode, startDate, endDate);
                                var hotelResponse = desktopFactory.GetHotelDescriptionCategories(property);

                                if (hotelResponse != null && hotelResponse.Property != null)
                                {
                                    var hp = hotelResponse.Property;
                                    if (!string.IsNullOrEmpty(hp.ShortName))
                                        hotelName = hp.ShortName;

                                    if (hp.CheckInTime != null)
                                        checkInTime = hp.CheckInTime.ToString();
                                    if (hp.CheckOutTime != null)
                                        checkOutTime = hp.CheckOutTime.ToString();

                                    phone = hp.PhoneNumber ?? "";
                                    fax = hp.FaxNumber ?? "";

                                    var addrLines = hp.AddressLines;
                                    if (addrLines != null && addrLines.Count > 0)
                                    {
                                        var addrParts = new List<string>();
                                        foreach (var line in addrLines)
                                        {
                                            addrParts.Add(line.Replace('@', ' '));
                                        }
                                        address = string.Join(", ", addrParts).TrimEnd(',', ' ');
                                    }
                                }
                            }
                            catch
                            {
                                // API failed - leave fields empty
                            }
                        }

                        // No room_type key is written here, unlike the entries of
                        // EnrichHotelSegments. hotel_name is "" unless the lookup supplied a
                        // ShortName.
                        obj["hotel_name"] = hotelName;
                        obj["address"] = address;
                        obj["phone"] = phone;
                        obj["fax"] = fax;
                        obj["check_in_time"] = checkInTime;
                        obj["check_out_time"] = checkOutTime;

                        result.Add(obj);
                    }

                    return new JObject
                    {
                        ["passive_hotels"] = result
                    }.ToString(Formatting.None);
                });
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["error"] = "Failed to enrich passive hotels: " + ex.Message
                }.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Decode hotel room type from a rate code.
        /// First char is the room type, second char the number of beds (digit), third char the bedding type.
        /// </summary>
        private string DecodeHotelRateCode(string code)
        {
            // Codes shorter than three characters return "" without any lookup.
            if (string.IsNullOrEmpty(code) || code.Length < 3)
                return "";

            // Room type map: first char
            var roomTypeMap = new Dictionary<string, string>
            {
                {"A", "Deluxe room"},
                {"B", "Superior room"},
                {"C", "Standard room"},
                {"D", "Moderate room"},
                {"N", "Non-smoking room"},
                {"S", "Suite"}
            };

            // Bedding code map: third char
            var beddingMap = new Dictionary<string, string>
            {
                {"K", "King size"},
                {"Q", "Queen size"},
                {"D", "Double bed"},
                {"T", "Twin bed"},
                {"X", "Special bed"},
                {"E", "Budget bed"},
                {"S", "Single bed"}
            };

            string roomText = "";
            string bedText = "";
            string bedsText = "";

            // Only the first three characters are read, and anything after them is ignored.
            char c1 = code[0];
            char c2 = code[1];
            char c3 = code[2];

            // An unknown first or third character leaves its part empty instead of failing.
            if (roomTypeMap.ContainsKey(c1.ToString()))
            {
                roomText = roomTypeMap[c1.ToString()];
            }

            if (beddingMap.ContainsKey(c3.ToString()))
            {
                bedText = beddingMap[c3.ToString()];
            }

            // Number of beds: second char
            if (char.IsDigit(c2) && c2 != '0')
            {
                // A digit from 1 to 9 becomes the bed count. '0' and non-digits leave the count
                // out.
                bedsText = c2.ToString();
            }

            // Example: "A2K" gives "Deluxe room 2 King size". For "Z1X" the room part is empty,
            // and after the outer trim the result is "1 Special bed".
            return (roomText + " " + bedsText + " " + bedText).Trim();
        }

        // ── Debug Report ──

        /// <summary>
        /// Generate a debug report package for support.
        /// Returns JSON with the zip file path to open.
        /// </summary>
        public string GenerateDebugReport(string userDescription)
        {
            try
            {
                // The report is built on the UI thread, and a null description is passed as "".
                return OnUIThread(() =>
                {
                    var result = DebugReportBuilder.Build(userDescription ?? "");
                    return result.ToString(Formatting.None);
                });
            }
            catch (Exception ex)
            {
                // Failures are logged before the error object is returned, so a failed report
                // still leaves a trace in the diagnostic log.
                DiagnosticLog.Error("JsCallBack.GenerateDebugReport", ex);
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                }.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Open the logs folder in Windows Explorer.
        /// </summary>
        public void OpenLogsFolder()
        {
            try
            {
                // Explorer is started on the log directory. If that fails, the failure is only
                // logged, since this method returns nothing to the page.
                System.Diagnostics.Process.Start("explorer.exe",
                    DiagnosticLog.LogDirectory);
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("JsCallBack.OpenLogsFolder", ex.Message);
            }
        }

        // ── Close ──

        /// <summary>
        /// Raised when JS asks to close the plugin dialog.
        /// The plugin controller handles it.
        /// </summary>
        public event Action OnCloseRequested;

        /// <summary>
        /// Close the plugin dialog. Called from JS on cancel/close.
        /// Uses BeginInvoke (non-blocking) because this is called from JS on the UI thread.
        /// </summary>
        public void CloseWindow()
        {
            // The handler is copied into a local before the check, so the queued call uses the
            // subscriber seen now even if it unsubscribes later. With no subscriber, nothing is
            // queued.
            var handler = OnCloseRequested;
            if (handler == null) return;

            var dispatcher = UIHelper.Instance.CurrentTEControl.Dispatcher;
            // Queuing at Background priority lets this script call finish before the handler runs.
            dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                handler();
            }));
        }

        // ── WhatsApp ──

        /// <summary>
        /// Open WhatsApp with a pre-filled message to a phone number.
        /// Uses the whatsapp:// protocol to launch WhatsApp Desktop directly.
        /// </summary>
        public string OpenWhatsAppWithMessage(string phoneNumber, string message)
        {
            try
            {
                // Whitespace-only numbers pass this check and are handled by the cleaning below.
                if (string.IsNullOrEmpty(phoneNumber))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "No phone number provided"
                    }.ToString(Formatting.None);
                }

                // Clean phone number: remove spaces/dashes, ensure + prefix
                var number = phoneNumber.Trim().Replace(" ", "").Replace("-", "");
                // Example: "0712 345-678" becomes "0712345678", then "254712345678", then
                // "+254712345678". A number that already starts with "+" is left as it is after
                // removing spaces and dashes.
                if (!number.StartsWith("+"))
                {
                    // If it starts with 0, replace with country code 254
                    if (number.StartsWith("0"))
                    {
                        number = "254" + number.Substring(1);
                    }
                    if (!number.StartsWith("+"))
                    {
                        number = "+" + number;
                    }
                }

                // URL-encode the message
                var encodedMessage = Uri.EscapeDataString(message ?? "");

                // Launch WhatsApp Desktop app via protocol handler
                var url = $"whatsapp://send?phone={number}&text={encodedMessage}";
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });

                // Success means only that the launch was started, not that a message was sent.
                return new JObject
                {
                    ["success"] = true
                }.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("JsCallBack.OpenWhatsAppWithMessage", ex.Message);
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                }.ToString(Formatting.None);
            }
        }

        // ── Native File/Email Integration ──

        /// <summary>
        /// Save base64-encoded documents to Documents\Zenvovex\{date}\ and open them in default apps.
        /// PDF opens in default PDF reader, Excel/Word in their respective apps.
        /// If 5+ documents, opens the folder in Explorer instead.
        /// Returns JSON with saved file paths and opened count.
        /// </summary>
        public string SaveAndOpenDocuments(string documentsJson)
        {
            try
            {
                // documentsJson must be an array of objects. A parse failure, or a non-object
                // element failing the cast in the loop, ends the whole call in the outer catch.
                var docs = JArray.Parse(documentsJson);
                // Files are grouped into a folder named after today's date in year-month-day form,
                // under the user's Documents folder.
                var dateStr = DateTime.Now.ToString("yyyy-MM-dd");
                var folderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "Zenvovex",
                    dateStr);

                // CreateDirectory does nothing when the folder already exists, so repeated calls
                // on the same day share one folder.
                Directory.CreateDirectory(folderPath);

                var savedFiles = new List<string>();
                var errors = new List<string>();
                var utils = new Utils();

                foreach (JObject doc in docs)
                {
                    try
                    {
                        // A missing name or format defaults to "Zenvovex_Document" and "pdf". A
                        // missing data field becomes "", which decodes to zero bytes.
                        var name = doc.Value<string>("document_name") ?? "Zenvovex_Document";
                        var dataB64 = doc.Value<string>("data");
                        if (dataB64 == null) dataB64 = "";
                        var format = doc.Value<string>("format") ?? "pdf";

                        var ext = format;
                        // The format is used as the file extension as given, and the set matches
                        // it case-insensitively. A format outside the set skips the document and
                        // records an error.
                        if (!DocumentFormats.Contains(ext))
                        {
                            errors.Add("Unsupported document format: " + format);
                            continue;
                        }
                        // The full path is resolved first, so any relative segments in the name
                        // are collapsed before the containment check below.
                        var filePath = Path.GetFullPath(Path.Combine(folderPath, name + "." + ext));
                        // A name that resolves outside the dated folder, such as one containing
                        // "..\", is rejected and the remaining documents are still processed.
                        if (!IsInsideFolder(folderPath, filePath))
                        {
                            errors.Add("Invalid document name: " + name);
                            continue;
                        }

                        // Invalid base64 throws a FormatException. The per-document catch records
                        // it, and the loop moves on to the next document.
                        var bytes = Convert.FromBase64String(dataB64);
                        // Only paths that ByteArrayToFile reports as written are added to
                        // savedFiles, which later drives both opening and the success flag.
                        if (utils.ByteArrayToFile(filePath, bytes))
                        {
                            savedFiles.Add(filePath);
                        }
                        else
                        {
                            errors.Add("Failed to write: " + name);
                        }
                    }
                    catch (Exception ex)
                    {
                        errors.Add("Error saving document: " + ex.Message);
                    }
                }

                // opened_count is 0 when nothing was saved, is the number of files actually
                // launched for one to four saved files, and is -1 when five or more were saved and
                // the folder was opened instead.
                var openedCount = 0;

                // Open files in their default apps (up to first 4 files)
                if (savedFiles.Count > 0 && savedFiles.Count < 5)
                {
                    foreach (var file in savedFiles)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = file,
                                UseShellExecute = true
                            });
                            openedCount++;
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLog.Warn("JsCallBack.SaveAndOpenDocuments", $"Failed to open file: {ex.Message}");
                        }
                    }
                }
                else if (savedFiles.Count >= 5)
                {
                    // For 5+ files, open the folder instead
                    try
                    {
                        System.Diagnostics.Process.Start("explorer.exe", folderPath);
                        // The -1 is set only if Explorer started. A failed folder launch leaves
                        // opened_count at 0.
                        openedCount = -1; // Special indicator: opened folder instead
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLog.Warn("JsCallBack.SaveAndOpenDocuments", $"Failed to open folder: {ex.Message}");
                    }
                }

                // success is true as soon as one file was saved, even when other documents failed,
                // so the page must also check the errors array.
                var result = new JObject
                {
                    ["success"] = savedFiles.Count > 0,
                    ["folder_path"] = folderPath,
                    ["saved_files"] = new JArray(savedFiles.ToArray()),
                    ["opened_count"] = openedCount
                };

                // The errors key is present only when at least one document failed.
                if (errors.Count > 0)
                {
                    result["errors"] = new JArray(errors.ToArray());
                }

                return result.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                DiagnosticLog.Error("JsCallBack.SaveAndOpenDocuments", ex);
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                }.ToString(Formatting.None);
            }
        }

        /// <summary>Document types the page saves and opens in their default apps.</summary>
        private static readonly HashSet<string> DocumentFormats = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "pdf", "doc", "docx", "xls", "xlsx" };

        private static bool IsInsideFolder(string folder, string path)
        {
            // The root is normalised to end in exactly one separator. Without it, a folder such as
            // "...\2" would wrongly match a path under "...\20".
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            // The comparison ignores case, which matches Windows paths. The folder itself does not
            // match because it lacks the trailing separator.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Open a folder in Windows Explorer.
        /// </summary>
        public void OpenDocumentFolder(string folderPath)
        {
            try
            {
                // Null, empty or nonexistent paths are ignored silently, with nothing logged.
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", folderPath);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.Warn("JsCallBack.OpenDocumentFolder", ex.Message);
            }
        }

        /// <summary>
        /// Create an unsent email draft (.eml) with documents attached as real files,
        /// and open it in the default email client (Outlook/Thunderbird).
        /// </summary>
        public string CreateAndOpenEmailDraft(string savedFilesJson, string recipientsJson, string subject)
        {
            try
            {
                // Both arguments are JSON arrays of strings. A literal "null" deserialises to null
                // and is handled by the checks below.
                var savedFiles = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(savedFilesJson);
                var recipients = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(recipientsJson);

                // Attachments are checked before recipients, so when both are missing only the "No
                // documents to attach" error is reported.
                if (savedFiles == null || savedFiles.Count == 0)
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "No documents to attach"
                    }.ToString(Formatting.None);
                }

                if (recipients == null || recipients.Count == 0)
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "No recipients specified"
                    }.ToString(Formatting.None);
                }

                // Build email with attachments
                var message = new MimeKit.MimeMessage();
                // Blank recipients are skipped. An address that MailboxAddress.Parse rejects
                // throws and fails the whole draft.
                foreach (var r in recipients)
                {
                    var trimmed = r.Trim();
                    if (string.IsNullOrEmpty(trimmed)) continue;
                    message.To.Add(MimeKit.MailboxAddress.Parse(trimmed));
                }

                // A null subject defaults to "Travel Documents", while an empty subject is kept as
                // it is.
                message.Subject = subject ?? "Travel Documents";

                // Mark as unsent draft
                message.Headers.Add("X-Unsent", "1");
                message.Headers.Add("X-Uniform-Type-Identifier", "com.apple.mail-draft");

                // Setting both a text and an HTML body makes ToMessageBody produce alternative
                // parts, so mail clients can pick either one.
                var bodyBuilder = new MimeKit.BodyBuilder();
                bodyBuilder.TextBody = "Dear Traveller,\r\n\r\nFind your travel document(s) attached.\r\n\r\n-- Zenvovex";
                bodyBuilder.HtmlBody = "<p>Dear Traveller,</p><p>Find your travel document(s) attached.</p><p>-- Zenvovex</p>";

                // Attach each file
                foreach (var filePath in savedFiles)
                {
                    // Paths that no longer exist are skipped without an error, so the draft can
                    // open with fewer attachments than requested, or with none.
                    if (File.Exists(filePath))
                    {
                        bodyBuilder.Attachments.Add(filePath);
                    }
                }

                message.Body = bodyBuilder.ToMessageBody();

                // Write .eml file
                var dir = Path.GetDirectoryName(savedFiles[0]);
                // The .eml is written beside the first listed file, whether or not that file
                // exists. A null directory becomes "", so the file is then written relative to the
                // current working directory.
                if (dir == null) dir = "";
                var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                var emlFileName = $"ZenvovexEmail_{timestamp}.eml";
                var emlPath = Path.Combine(dir, emlFileName);

                // The draft is fully written to disk before it is opened, because the shell opens
                // the file with the default handler for .eml.
                message.WriteTo(emlPath);

                // Open .eml in default email client
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = emlPath,
                    UseShellExecute = true
                });

                // eml_path is returned so the page can refer to the written draft after the mail
                // client has been launched.
                return new JObject
                {
                    ["success"] = true,
                    ["eml_path"] = emlPath
                }.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                DiagnosticLog.Error("JsCallBack.CreateAndOpenEmailDraft", ex);
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                }.ToString(Formatting.None);
            }
        }
    }
}
