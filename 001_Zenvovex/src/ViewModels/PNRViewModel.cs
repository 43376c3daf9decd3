/*
 * Backs a document-building screen for a loaded booking record. It reads passengers, flight,
 * hotel, car and surface segments, tickets and remarks through a Processdata instance and an XML
 * helper, and shows them as grid rows. It then turns the user's grid selections into detail
 * objects and option sets for an itinerary or e-ticket document. The Fill methods build the grid
 * collections first, and FillPassengers also caches PassList, which the non-filed-fare path of
 * FillTicketInfo reads. ProcessBookingfileInfo must run before the segment and e-ticket methods,
 * because it stores bookingFileInfo and the selected passenger numbers they read. Helpers
 * serialize results to JSON, write bytes to disk, check email text and URL-encode strings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Net.Http;
using System.IO;
using System.Windows;
using Zenvovex.DataLayer;
using Travelport.TravelData;
using Travelport.TravelData.Search;
using Travelport.Smartpoint.CommonLibrary.Helpers;
using Travelport.Smartpoint.CommonLibrary.Model;
using Travelport.Smartpoint.Helpers.UI;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using system = System;
using Zenvovex.Common;
using Travelport.MvvmHelper.ViewModels;
using Travelport.TravelData.Factory;

namespace Zenvovex.ViewModels
{
    /// <summary>
    /// View model reached through the static Instance property. Most of its state lives in instance
    /// fields that the Fill and Process methods set and later read, so the order of calls matters.
    /// </summary>
    public class PNRViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of booking data (passengers, segments, remarks, fare quotes, vendor and code
        /// decoding), used throughout the class.
        /// </summary>
        Processdata Processpnr = new Processdata();
        /// <summary>
        /// XML-based helper for ticket display data, void checks, baggage, carry-on and flight
        /// service lookups. It also exposes TicketInfoDisplayList, which ProcessEtickets reads.
        /// </summary>
        ProcessXMLData Processxml = new ProcessXMLData();
        /// <summary>
        /// Used only by GetTravelAgencyDetails, which calls GetAgencyInformation before reading the
        /// agency PCC, city and country from it.
        /// </summary>
        Utils Util = new Utils();
        /// <summary>
        /// Rows the user picks in the grids. The passenger and segment selections drive
        /// ProcessPassengers, PopulateDataObjects, ProcessAirSegments, the Other-segment methods,
        /// ProcessItineraryRemarks and ProcessSelectedPassengerTickets, so they must be filled
        /// before a document is generated.
        /// </summary>
        ObservableCollection<dgridPassenger> _selectedPassList = new ObservableCollection<dgridPassenger>();
        ObservableCollection<dgridSegment> _selectedSegList = new ObservableCollection<dgridSegment>();
        ObservableCollection<dgridTicketsInfo> _selectedTicketInfoList = new ObservableCollection<dgridTicketsInfo>();
        /// <summary>
        /// Grid sources rebuilt from scratch by FillPassengers, FillSegmentlist and FillTicketInfo.
        /// Those methods write these fields directly, so the fields raise no property-change
        /// notification until a caller assigns the returned collections through the public setters.
        /// </summary>
        ObservableCollection<dgridPassenger> _passViewList;
        ObservableCollection<dgridSegment> _segViewList;
        ObservableCollection<dgridTicketsInfo> _ticketInfo;
        ObservableCollection<dgridSegment> _additionalSelectedSegList = new ObservableCollection<dgridSegment>();
        /// <summary>
        /// Passenger numbers of the current selection, rebuilt by PopulateDataObjects.
        /// GetProcessedAirSegments builds one passenger entry per number here, so segments get no
        /// passenger details until PopulateDataObjects has run.
        /// </summary>
        public List<int> p_passengerNumberList = new List<int>();
        /// <summary>
        /// Backing flags for the option checkboxes. Each public setter raises OnPropertyChanged
        /// with the property's own name so bound views refresh.
        /// </summary>
        bool _showBookingClass;
        bool _showFare;
        bool _showServiceCharge;
        bool _showItineraryRemarks;
        bool _separateItinerary;
        /// <summary>
        /// Weather display starts switched on, while every other flag starts false and the document
        /// type and template strings start null.
        /// </summary>
        bool _showWeatherInfo = true;
        bool _showFareConstruction;
        bool _showBaggageDetails;
        string _selectedDocumentType;
        string _selectedItinTemplate;
        bool _includeDetailedItin;

        /// <summary>
        /// Empty constructor. The selection collections come from field initializers, and the grid
        /// view-list fields stay null until the Fill methods run.
        /// </summary>
        public PNRViewModel()
        {

        }

        #region Public Properties

        /// <summary>
        /// Returns the single object created by the static field at the bottom of the class. The
        /// public constructor still allows separate instances, and those would not share this
        /// state.
        /// </summary>
        public static PNRViewModel Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// Raw passengers cached by FillPassengers. FillTicketInfo matches ticket display records
        /// against this list in its non-filed-fare path.
        /// </summary>
        public List<Person> PassList { get; set; }
        public List<TicketInfoDisplay> TicketInfoDisplayList { get; set; }
        public string DocumentTemplate { get; set; }
        public string DocumentType { get; set; }
        /// <summary>
        /// Selection bound to the passenger grid. Replacing the whole collection raises a
        /// notification here, while adding or removing rows relies on ObservableCollection's own
        /// change events.
        /// </summary>
        public ObservableCollection<dgridPassenger> selectedPassList
        {
            get
            {
                return _selectedPassList;
            }
            set
            {
                _selectedPassList = value;
                OnPropertyChanged("selectedPassList");
            }
        }
        public ObservableCollection<dgridTicketsInfo> selectedTicketInfoList
        {
            get
            {
                return _selectedTicketInfoList;
            }
            set
            {
                _selectedTicketInfoList = value;
                OnPropertyChanged("selectedTicketInfoList");
            }
        }
        public ObservableCollection<dgridSegment> selectedSegList
        {
            get
            {
                return _selectedSegList;
            }
            set
            {
                _selectedSegList = value;
                OnPropertyChanged("selectedSegList");
            }
        }
        /// <summary>
        /// Ticket rows produced by FillTicketInfo. That method writes the backing field, so the
        /// binding updates only when a caller assigns the returned collection through this setter.
        /// </summary>
        public ObservableCollection<dgridTicketsInfo> ticketInfo
        {
            get
            {
                return _ticketInfo;
            }
            set
            {
                _ticketInfo = value;
                OnPropertyChanged("ticketInfo");
            }
        }
        /// <summary>
        /// Same pattern as ticketInfo: FillPassengers writes _passViewList directly and returns it,
        /// so the caller must assign the result here to notify the grid.
        /// </summary>
        public ObservableCollection<dgridPassenger> passViewList
        {
            get
            {
                return _passViewList;
            }
            set
            {
                _passViewList = value;
                OnPropertyChanged("passViewList");
            }
        }
        /// <summary>
        /// Filled by FillSegmentlist in the same way. Its rows carry type and subtype strings that
        /// the Process methods later test with Contains.
        /// </summary>
        public ObservableCollection<dgridSegment> segViewList
        {
            get
            {
                return _segViewList;
            }
            set
            {
                _segViewList = value;
                OnPropertyChanged("segViewList");
            }
        }
        public ObservableCollection<dgridSegment> additionalSelectedSegList
        {
            get
            {
                return _additionalSelectedSegList;
            }
            set
            {
                _additionalSelectedSegList = value;
                OnPropertyChanged("additionalSelectedSegList");
            }
        }
        /// <summary>
        /// Goes into ItineraryOptions only. showFare, showServiceCharge, includeDetailedItin and
        /// showFareConstruction go only to EticketOptions, and showItineraryRemarks and
        /// showBaggageDetails go to both.
        /// </summary>
        public bool showBookingClass
        {
            get
            {
                return _showBookingClass;
            }
            set
            {
                _showBookingClass = value;
                OnPropertyChanged("showBookingClass");
            }
        }
        public bool showFare
        {
            get
            {
                return _showFare;
            }
            set
            {
                _showFare = value;
                OnPropertyChanged("showFare");
            }
        }
        public bool showServiceCharge
        {
            get
            {
                return _showServiceCharge;
            }
            set
            {
                _showServiceCharge = value;
                OnPropertyChanged("showServiceCharge");
            }
        }
        public bool showItineraryRemarks
        {
            get
            {
                return _showItineraryRemarks;
            }
            set
            {
                _showItineraryRemarks = value;
                OnPropertyChanged("showItineraryRemarks");
            }
        }
        public bool separateItinerary
        {
            get
            {
                return _separateItinerary;
            }
            set
            {
                _separateItinerary = value;
                OnPropertyChanged("separateItinerary");
            }
        }
        public bool showWeatherInfo
        {
            get
            {
                return _showWeatherInfo;
            }
            set
            {
                _showWeatherInfo = value;
                OnPropertyChanged("showWeatherInfo");
            }
        }
        public bool showFareConstruction
        {
            get
            {
                return _showFareConstruction;
            }
            set
            {
                _showFareConstruction = value;
                OnPropertyChanged("showFareConstruction");
            }
        }
        public bool showBaggageDetails
        {
            get
            {
                return _showBaggageDetails;
            }
            set
            {
                _showBaggageDetails = value;
                OnPropertyChanged("showBaggageDetails");
            }
        }
        /// <summary>
        /// Booking-file summary set by ProcessBookingfileInfo. GetProcessedAirSegments tests its
        /// flags for seat, ticket and vendor-locator data, and ProcessEtickets takes the record
        /// locator and form of payment from its first entry.
        /// </summary>
        public List<BookingfileInfo> bookingFileInfo { get; set; }
        public List<Passenger> ProcessedPassengers { get; set; }
        public eTicketDetails eTicketDetails { get; set; }
        /// <summary>
        /// Hold the option objects last built by GetItineraryOptions and GetEticketOptions, and
        /// each call replaces them.
        /// </summary>
        public ItineraryOptions ItineraryOptions { get; set; }
        public EticketOptions EticketOptions { get; set; }
        public string selectedDocumentType
        {
            get
            {
                return _selectedDocumentType;
            }
            set
            {
                _selectedDocumentType = value;
                OnPropertyChanged("selectedDocumentType");
            }
        }
        public string selectedItinTemplate
        {
            get
            {
                return _selectedItinTemplate;
            }
            set
            {
                _selectedItinTemplate = value;
                OnPropertyChanged("selectedItinTemplate");
            }
        }
        public bool includeDetailedItin
        {
            get
            {
                return _includeDetailedItin;
            }
            set
            {
                _includeDetailedItin = value;
                OnPropertyChanged("includeDetailedItin");
            }
        }
        /// <summary>
        /// Parsed user profile. GetTravelAgencyDetails reads fields of its "consultant" object, so
        /// this must be set before that call.
        /// </summary>
        public JObject UserObj { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a fresh itinerary option set from the current flags. Booleans are stored as
        /// strings, so true becomes "True" and false "False", and the document marker is fixed to
        /// "itinerary".
        /// </summary>
        public ItineraryOptions GetItineraryOptions()
        {
            ItineraryOptions = new ItineraryOptions();
            ItineraryOptions.showItineraryRemarks = showItineraryRemarks.ToString();
            ItineraryOptions.showBookingClass = showBookingClass.ToString();
            ItineraryOptions.document = "itinerary";
            ItineraryOptions.sDocumentType = selectedDocumentType;
            ItineraryOptions.selectedTemplate = selectedItinTemplate;
            ItineraryOptions.showBaggageDetails = showBaggageDetails.ToString();
            return ItineraryOptions;
        }
        /// <summary>
        /// Builds the e-ticket option set in the same way, with the document marker "eticket" and
        /// the fare-related flags that the itinerary options leave out.
        /// </summary>
        public EticketOptions GetEticketOptions()
        {
            EticketOptions = new EticketOptions();
            EticketOptions.document = "eticket";
            EticketOptions.sDocumentType = selectedDocumentType;
            EticketOptions.showServiceCharge = showServiceCharge.ToString();
            EticketOptions.showItineraryRemarks = showItineraryRemarks.ToString();
            EticketOptions.showFare = showFare.ToString();
            EticketOptions.includeDetailedItin = includeDetailedItin.ToString();
            EticketOptions.showFareConstruction = showFareConstruction.ToString();
            EticketOptions.showBaggageDetails = showBaggageDetails.ToString();
            return EticketOptions;
        }

        /// <summary>
        /// Replaces the passenger grid source with one row per passenger from Processpnr and caches
        /// the raw list in PassList. A null result gives an empty collection instead of an
        /// exception.
        /// </summary>
        public ObservableCollection<dgridPassenger> FillPassengers()
        {
            PassList = Processpnr.GetPassengers();

            _passViewList = new ObservableCollection<dgridPassenger>();
            if (PassList != null)
            {
                foreach (var item in PassList)
                {
                    var passNum = item.PassengerNumber;
                    // Display name is the last name, a space, then the first name with prefix.
                    // FillTicketInfo's filed-fare path uses the same form, while its other path
                    // and ProcessEtickets put a comma after the last name.
                    var passName = item.LastName + " " + item.FirstNameAndPrefix;
                    _passViewList.Add(new dgridPassenger { dgridPassNumber = passNum, dgridFullName = passName });
                }
            }
            return _passViewList;
        }

        /// <summary>
        /// Builds segment grid rows in the order Processpnr.GetSegments returns them: unflown air
        /// segments plus hotel, car and surface segments of the Other type. Other segment types get
        /// no row. Each row carries a ready display string and the type and subtype text that the
        /// Process methods later filter on.
        /// </summary>
        public ObservableCollection<dgridSegment> FillSegmentlist()
        {
            var sSegment = new List<AirSegment>();
            sSegment = Processpnr.GetAirSegments();

            var segList = new List<Segment>();
            segList = Processpnr.GetSegments();

            _segViewList = new ObservableCollection<dgridSegment>();

            // Only segList is checked for emptiness. Each air row is then looked up by segment
            // number in the separate air-segment list, so every air segment in segList needs a
            // matching AirSegment there.
            if (segList.Any())
            {
                foreach (var s in segList)
                {
                    // The enum name is tested with Contains, so any SegmentType name containing
                    // "Air" or "Other" takes the matching branch.
                    var segType = Enum.GetName(typeof(SegmentType), s.SegmentType);
                    if (segType.Contains("Air"))
                    {
                        var airSeg = sSegment.Where(sn => sn.SegmentNumber == s.SegmentNumber).FirstOrDefault();
                        var flightHaveBeenFlown = airSeg.FlightHaveBeenFlown;

                        // Segments already flown are left out of the grid, so they can't be
                        // selected for a document.
                        if (flightHaveBeenFlown == false)
                        {
                            var segmentNum = airSeg.SegmentNumber;
                            var carrierCode = airSeg.Carrier.Code;
                            var flightNum = airSeg.FlightNumber;
                            var originCity = airSeg.Origin.CityName;
                            // Date and time are written as day, abbreviated month and four-digit
                            // year, two spaces, then the current culture's short time. Hotel rows
                            // use the same form, while car and surface rows show the date only.
                            var startDateTime = airSeg.StartDateTime.ToString("dd-MMM-yyyy") + "  " + airSeg.StartDateTime.ToShortTimeString();
                            var destinationCity = airSeg.Destination.CityName;
                            var endDateTime = airSeg.EndDateTime.ToString("dd-MMM-yyyy") + "  " + airSeg.EndDateTime.ToShortTimeString();
                            // Display text is the carrier code and flight number run together,
                            // then origin and destination, each followed by its date-time in
                            // parentheses, for example "XX123 - CityA (date  time)  - CityB (date
                            // time) ".
                            var segmentString = carrierCode + flightNum + " - " + originCity + " (" + startDateTime + ")  - " + destinationCity + " (" + endDateTime + ") ";
                            _segViewList.Add(new dgridSegment
                            {
                                dgridSegmentNumber = segmentNum,
                                dgridCarrierCode = carrierCode,
                                dgridFlightNumber = flightNum,
                                dgridOriginCity = originCity,
                                dgridStartDateTime = startDateTime,
                                dgridDestinationCity = destinationCity,
                                dgridEndDateTime = endDateTime,
                                dgridSegmentType = segType,
                                dgridSegmentSubType = string.Empty,
                                dgridVendorName = airSeg.Carrier.Name,
                                dgridSegmentString = segmentString
                            });
                        }
                    }
                    if (segType.Contains("Other"))
                    {
                        var oSeg = (OtherSegment)s;
                        // The subtype checks are independent Contains tests. HTL, CAR and SUR rows
                        // differ in vendor decoding, in date detail and in the subtype label
                        // ("Hotel", "Car", "Surface") that the Process methods match on.
                        if (oSeg.SegmentSubtype.Contains("HTL"))
                        {
                            var segmentNum = oSeg.SegmentNumber;
                            // A vendor code of "ZZ" is shown as is, and any other code is decoded
                            // to a hotel vendor name. Non-air rows get flight number 0 and a blank
                            // destination.
                            var vendorName = "ZZ";
                            if (!oSeg.VendorCode.Equals("ZZ"))
                                vendorName = Processpnr.DecodeHotelVendorCodes(oSeg.VendorCode);

                            var vendorCode = oSeg.VendorCode;
                            var flightNum = 0;
                            var originCity = oSeg.StartLocation.CityName;
                            var startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy") + "  " + oSeg.StartDateTime.ToShortTimeString();
                            var destinationCity = string.Empty;
                            var endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy") + "  " + oSeg.EndDateTime.ToShortTimeString();
                            var segmentString = "HOTEL - " + vendorName + " - " + originCity + " (" + startDateTime + ")  -  (" + endDateTime + ") ";
                            _segViewList.Add(new dgridSegment
                            {
                                dgridSegmentNumber = segmentNum,
                                dgridCarrierCode = vendorCode,
                                dgridFlightNumber = flightNum,
                                dgridOriginCity = originCity,
                                dgridStartDateTime = startDateTime,
                                dgridDestinationCity = destinationCity,
                                dgridEndDateTime = endDateTime,
                                dgridSegmentType = segType,
                                dgridSegmentSubType = "Hotel",
                                dgridVendorName = vendorName,
                                dgridSegmentString = segmentString
                            });
                        }
                        // Car rows decode the vendor through the car-rental table and also keep
                        // "ZZ" literal.
                        if (oSeg.SegmentSubtype.Contains("CAR"))
                        {
                            var segmentNum = oSeg.SegmentNumber;
                            var vendorName = "ZZ";
                            if (!oSeg.VendorCode.Equals("ZZ"))
                                vendorName = Processpnr.DecodeCarRentalVendorCodes(oSeg.VendorCode);

                            var vendorCode = oSeg.VendorCode;
                            var flightNum = 0;
                            var originCity = oSeg.StartLocation.CityName;
                            var startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
                            var destinationCity = string.Empty;
                            var endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
                            var segmentString = "CAR - " + vendorName + " - " + originCity + " (" + startDateTime + ") ";
                            _segViewList.Add(new dgridSegment
                            {
                                dgridSegmentNumber = segmentNum,
                                dgridCarrierCode = vendorCode,
                                dgridFlightNumber = flightNum,
                                dgridOriginCity = originCity,
                                dgridStartDateTime = startDateTime,
                                dgridDestinationCity = destinationCity,
                                dgridEndDateTime = endDateTime,
                                dgridSegmentType = segType,
                                dgridSegmentSubType = "Car",
                                dgridVendorName = vendorName,
                                dgridSegmentString = segmentString
                            });
                        }
                        // Surface rows keep the raw vendor code unless it appears in the cached
                        // air-vendor list, in which case the decoded short name is shown.
                        if (oSeg.SegmentSubtype.Contains("SUR"))
                        {
                            var segmentNum = oSeg.SegmentNumber;
                            var vendorName = oSeg.VendorCode;
                            if (TravelDataCacheHelper.Instance.AirVendorObservableCollection.Where(vc => vc.Code == oSeg.VendorCode).Any())
                                vendorName = Processpnr.DecodeAirVendors(oSeg.VendorCode).ShortName;

                            var vendorCode = oSeg.VendorCode;
                            var flightNum = 0;
                            var originCity = oSeg.StartLocation.CityName;
                            var startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
                            var destinationCity = string.Empty;
                            var endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
                            var segmentString = "SURFACE - " + vendorName + " - " + originCity + " (" + startDateTime + ") ";
                            _segViewList.Add(new dgridSegment
                            {
                                dgridSegmentNumber = segmentNum,
                                dgridCarrierCode = vendorCode,
                                dgridFlightNumber = flightNum,
                                dgridOriginCity = originCity,
                                dgridStartDateTime = startDateTime,
                                dgridDestinationCity = destinationCity,
                                dgridEndDateTime = endDateTime,
                                dgridSegmentType = segType,
                                dgridSegmentSubType = "Surface",
                                dgridVendorName = vendorName,
                                dgridSegmentString = segmentString
                            });
                        }
                    }
                }
            }
            return _segViewList;
        }
        /// <summary>
        /// Builds the ticket grid source, or an empty collection when the booking has no ticket
        /// numbers. With a filed fare it reads ticket numbers from the filed fare quotes. Otherwise
        /// it asks the XML helper for ticket display data for every passenger in PassList, so
        /// FillPassengers must have run first. Void tickets are left out in both paths, and every
        /// row starts with a markup of 0.
        /// </summary>
        public ObservableCollection<dgridTicketsInfo> FillTicketInfo()
        {
            _ticketInfo = new ObservableCollection<dgridTicketsInfo>();
            var ticketNumberExists = Processdata.IsTicketNumberExists();
            if (ticketNumberExists == true)
            {
                // Filed-fare path: each quote lists its per-passenger ticket numbers in
                // AdditionalPassengerInformation, and a quote without that information adds no
                // rows.
                var isFiledFare = Processdata.IsFiledFareExists();
                if (isFiledFare == true)
                {
                    var filedFareQuoteList = new List<AirFiledFareQuote>();
                    filedFareQuoteList = Processpnr.GetAirFiledFareQuotes();
                    foreach (var rg in filedFareQuoteList)
                    {
                        var additionalInfo = rg.AdditionalPassengerInformation;
                        if (additionalInfo != null)
                        {
                            foreach (var ai in additionalInfo)
                            {
                                var ticketNum = ai.TicketNumber;
                                var passNum = ai.Passenger.PassengerNumber;
                                var passLastName = ai.Passenger.LastName;
                                var passName = ai.Passenger.LastName + " " + ai.Passenger.FirstNameAndPrefix;
                                var passType = ai.Passenger.PassengerType.ToString();
                                var markupAmount = 0.00;

                                var isVoid = false;
                                // Void status is checked on the part before the first hyphen. A
                                // conjunction number like "0011234567890-91" is checked as
                                // "0011234567890", while the row still shows the full number.
                                if (!string.IsNullOrEmpty(ticketNum))
                                {
                                    var et_ticketNumber = ticketNum;
                                    if (ticketNum.Contains("-"))
                                    {
                                        var c = ticketNum.IndexOf("-");
                                        et_ticketNumber = ticketNum.Substring(0, c);
                                    }
                                    isVoid = Processxml.IsTicketVoid(et_ticketNumber);
                                }

                                // Empty ticket numbers and void tickets are both skipped.
                                if (!string.IsNullOrEmpty(ticketNum) && !isVoid)
                                {
                                    _ticketInfo.Add(new dgridTicketsInfo
                                    {
                                        dgridTicketNumber = ticketNum,
                                        dgridPassengerNumber = passNum,
                                        dgridPassenger = passName,
                                        dgridPassengerType = passType,
                                        dgridLastName = passLastName,
                                        dgridMarkupAmount = markupAmount
                                    });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-filed-fare path: gathers the number of every cached passenger and
                    // requests ticket display records for all of them in one call.
                    var ticketInfoDisplay_11 = new List<TicketInfoDisplay_11>();
                    var passengerNumber = new List<int>();
                    if (PassList.Any())
                    {
                        foreach (var j in PassList)
                        {
                            passengerNumber.Add(j.PassengerNumber);
                        }
                    }
                    if (passengerNumber.Any())
                    {
                        ticketInfoDisplay_11 = Processxml.GetTicketInfoDisplay_11(passengerNumber);
                        foreach (var m in ticketInfoDisplay_11)
                        {
                            var ticketInfo = m.ValidTicketInfo;
                            var ticketInDetails = ticketInfo.ETicketNum;
                            var airSegInfoList = ticketInfo.AirSegInfo;
                            var associatedpsgr = ticketInfo.AssocPsgrs;

                            if (ticketInDetails != null)
                            {
                                var fistTkNum = ticketInDetails.FirstTkNum;
                                var lastTkNum = ticketInDetails.LastTkNum;
                                // A conjunction ticket is shown as the first and last numbers
                                // joined by a hyphen, so first "A" and last "B" give "A-B". With
                                // no last number, only the first is shown.
                                var et_ticketnumber = string.IsNullOrEmpty(lastTkNum) ? fistTkNum : fistTkNum + "-" + lastTkNum;

                                // Falls back to an empty PsgrAry when the record has no associated
                                // passengers.
                                var psgrInfo = new PsgrAry();
                                if (associatedpsgr != null)
                                {
                                    psgrInfo = associatedpsgr.PsgrAry;
                                }

                                var psgrList = psgrInfo.Psgr;
                                // The cached passenger is matched on three numbers parsed from the
                                // record's string fields: absolute name number, last-name number
                                // and passenger number, compared with PassengerNumber,
                                // LastNameNumber and FirstNameNumber. int.Parse throws on
                                // non-numeric text.
                                var passInfo = PassList.Where(p => p.PassengerNumber == int.Parse(psgrList.AbsNameNum)
                                        && p.LastNameNumber == int.Parse(psgrList.LNameNum)
                                        && p.FirstNameNumber == int.Parse((psgrList.PsgrNum))).FirstOrDefault();
                                var passengerNum = passInfo.PassengerNumber;
                                var passLastName = passInfo.LastName;
                                var passFirstName = passInfo.FirstName;
                                var passName = passInfo.LastName + ", " + passInfo.FirstNameAndPrefix;
                                var passType = Enum.GetName(typeof(PassengerType), passInfo.PassengerType);
                                var markupAmount = 0.00;
                                // Here a ticket counts as void when any of its coupons has status
                                // "VOID", unlike the filed-fare path, which asks the XML helper
                                // about each ticket number.
                                var isVoid = airSegInfoList.Any(cs => cs.CouponStatus == "VOID");

                                if (!isVoid)
                                {
                                    _ticketInfo.Add(new dgridTicketsInfo
                                    {
                                        dgridTicketNumber = et_ticketnumber,
                                        dgridPassengerNumber = passengerNum,
                                        dgridPassenger = passName,
                                        dgridPassengerType = passType,
                                        dgridLastName = passLastName,
                                        dgridMarkupAmount = markupAmount,
                                    });
                                }
                            }
                        }
                    }

                }
            }

            return _ticketInfo;
        }

        /// <summary>
        /// Runs PopulateDataObjects first so the selected passenger numbers and booking ticket
        /// display data are refreshed, then stores and returns the booking-file summary. Call this
        /// before ProcessEtickets and the segment methods, which read bookingFileInfo and
        /// p_passengerNumberList.
        /// </summary>
        public List<BookingfileInfo> ProcessBookingfileInfo()
        {
            bookingFileInfo = new List<BookingfileInfo>();
            PopulateDataObjects();
            bookingFileInfo = Processpnr.GetBookingfileInfo();

            return bookingFileInfo;
        }
        /// <summary>
        /// Rebuilds p_passengerNumberList from the passenger selection. With an empty selection the
        /// list stays empty and the XML helper is not called.
        /// </summary>
        public void PopulateDataObjects()
        {
            p_passengerNumberList = new List<int>();
            if (selectedPassList.Any())
            {
                foreach (var p in selectedPassList)
                {
                    p_passengerNumberList.Add(p.dgridPassNumber);
                }
                Processxml.GetBookingTicketInfoDisplay(p_passengerNumberList);
            }
        }
        /// <summary>
        /// Builds document passenger entries in selection order, looking each passenger up again by
        /// number. A null prefix, nationality or name remark becomes an empty string.
        /// </summary>
        public List<Passenger> ProcessPassengers()
        {
            ProcessedPassengers = new List<Passenger>();
            var ticketInformation = new List<bfTicketInformation>();
            foreach (var x in selectedPassList)
            {
                var passDetails = Processpnr.GetPassenger(x.dgridPassNumber);

                var fullName = passDetails.LastName + ", " + passDetails.FirstNameAndPrefix;
                var firstName = passDetails.FirstName;
                var lastName = passDetails.LastName;
                var passengerNumber = passDetails.PassengerNumber;
                var passengerType = passDetails.PassengerType.ToString();
                var prefix = (passDetails.Prefix == null) ? string.Empty : passDetails.Prefix;
                var nationality = (passDetails.Nationality == null) ? string.Empty : passDetails.Nationality;
                var nameRemark = (passDetails.NameRemark == null) ? string.Empty : passDetails.NameRemark;

                // Frequent flyer cards become code:number pairs, each preceded by a space, so
                // cards XX/123 and YY/456 give " XX:123 YY:456". A passenger with no cards gets an
                // empty string.
                var frequentFlyer = passDetails.FrequentFlyerCards.Select(x1 => string.Format("{0}:{1}", x1.Airline.Code, x1.Number)).Aggregate(string.Empty, (current, next) => current + " " + next);

                ProcessedPassengers.Add(new Passenger
                {
                    fullName = fullName,
                    firstName = firstName,
                    lastName = lastName,
                    passengerNumber = passengerNumber,
                    passengerType = passengerType,
                    prefix = prefix,
                    nationality = nationality,
                    frequentFlyer = frequentFlyer,
                    nameRemark = nameRemark
                });
            }

            return ProcessedPassengers;
        }

        /// <summary>
        /// Returns SegmentDetails for the selected rows whose type contains "Air", in selection
        /// order, as an untyped ArrayList.
        /// </summary>
        public System.Collections.ArrayList ProcessAirSegments()
        {
            var SegmentDetailsList = new System.Collections.ArrayList();
            foreach (var s in selectedSegList)
            {
                if (s.dgridSegmentType.Contains("Air"))
                {
                    SegmentDetails sDetails = GetProcessedAirSegments(s.dgridSegmentNumber);
                    SegmentDetailsList.Add(sDetails);
                }
            }
            return SegmentDetailsList;
        }
        /// <summary>
        /// Returns SegmentDetails for the unflown segments covered by the given ticket's filed fare
        /// quote, and an empty list when there is no filed fare. The row's ticket number must match
        /// an entry from GetTicketInformationList exactly, including any hyphenated suffix.
        /// </summary>
        public System.Collections.ArrayList ProcessEticketAirSegments(dgridTicketsInfo sTicket)
        {
            var SegmentDetailsList = new System.Collections.ArrayList();

            if (Processdata.IsFiledFareExists().Equals(true))
            {
                var ticketInformationlist = Processpnr.GetTicketInformationList();
                var ticketNumber = sTicket.dgridTicketNumber;
                var selectedfiledFareQuote = ticketInformationlist.Where(tn => tn.ticketNumber == ticketNumber).FirstOrDefault();
                var filedFareQuote = selectedfiledFareQuote.filedFareQuote;
                var segNumber = filedFareQuote.SegmentNumbers;
                var airSegmentList = Processpnr.AirSegments;
                foreach (var s in segNumber)
                {
                    var sSegment = airSegmentList.Where(sn => sn.SegmentNumber == s).FirstOrDefault();
                    var flightHaveBeenFlown = sSegment.FlightHaveBeenFlown;
                    if (flightHaveBeenFlown == false)
                    {
                        var sSegNumber = sSegment.SegmentNumber;
                        SegmentDetails sDetails = GetProcessedAirSegments(sSegNumber);
                        SegmentDetailsList.Add(sDetails);
                    }
                }
            }

            return SegmentDetailsList;
        }
        /// <summary>
        /// The hotel, car and surface methods share one pattern: they filter selected rows on the
        /// "Other" type and the subtype label set by FillSegmentlist, then build details for each
        /// matching row.
        /// </summary>
        public System.Collections.ArrayList ProcessOtherHotelSegments()
        {
            var SegmentDetailsList = new System.Collections.ArrayList();
            foreach (var s in selectedSegList)
            {
                if (s.dgridSegmentType.Contains("Other") && s.dgridSegmentSubType.Contains("Hotel"))
                {
                    OtherHotelSegmentDetails sDetails = GetProcessedOtherHotelSegments(s);
                    SegmentDetailsList.Add(sDetails);
                }
            }
            return SegmentDetailsList;
        }

        public System.Collections.ArrayList ProcessOtherCarSegments()
        {
            var SegmentDetailsList = new System.Collections.ArrayList();
            foreach (var s in selectedSegList)
            {
                if (s.dgridSegmentType.Contains("Other") && s.dgridSegmentSubType.Contains("Car"))
                {
                    OtherCarSegmentDetails sDetails = GetProcessedOtherCarSegments(s);
                    SegmentDetailsList.Add(sDetails);
                }
            }
            return SegmentDetailsList;
        }
        public System.Collections.ArrayList ProcessOtherSurfaceSegments()
        {
            var SegmentDetailsList = new System.Collections.ArrayList();
            foreach (var s in selectedSegList)
            {
                if (s.dgridSegmentType.Contains("Other") && s.dgridSegmentSubType.Contains("Surface"))
                {
                    OtherSurfaceSegmentDetails sDetails = GetProcessedOtherSurfaceSegments(s);
                    SegmentDetailsList.Add(sDetails);
                }
            }
            return SegmentDetailsList;
        }

        /// <summary>
        /// Builds e-ticket details for one ticket row. The issue date comes from the XML ticket
        /// display stored for that passenger. Segments, amounts, endorsement and form of payment
        /// come from the filed fare quote when one exists, and from the XML ticket display record
        /// otherwise. The row's markup is added to base and total at the end, and bookingFileInfo
        /// must already be set by ProcessBookingfileInfo.
        /// </summary>
        public eTicketDetails ProcessEtickets(dgridTicketsInfo sTicket)
        {
            eTicketDetails = new eTicketDetails();

            // Takes the first stored ticket display XML for the row's passenger. When there is
            // none, the string is null and both the issue date and the coupon-status lookups are
            // skipped.
            var ticketNumberInDetails = Processxml.TicketInfoDisplayList
                                        .Where(pn => pn.passengerNumber == sTicket.dgridPassengerNumber)
                                        .Select(ti => ti.ticketInfoDisplay)
                                        .FirstOrDefault();

            // Without display XML the issue date stays at the default DateTime value rather than
            // null.
            DateTime? ticketIssueDate = new DateTime();

            var passenger = Processpnr.GetPassenger(sTicket.dgridPassengerNumber);

            var frequentFlyer = passenger.FrequentFlyerCards.Select(x => string.Format("{0}:{1}", x.Airline.Code, x.Number)).Aggregate(string.Empty, (current, next) => current + " " + next);

            var passengerName = string.Empty;
            var et_ticketNumber = string.Empty;
            var et_reservationNumber = string.Empty;
            var endorsement = string.Empty;
            var et_fareConstruction = string.Empty;
            var et_baseAmount = 0.00;
            var et_baseCurrency = string.Empty;
            var et_taxAmount = 0.00;
            var et_taxCurrency = string.Empty;
            var et_totalAmount = 0.00;
            var et_markupAmount = 0.00;
            var et_totalCurrency = string.Empty;
            var et_segments = new List<eTicketSegment>();

            if (!string.IsNullOrEmpty(ticketNumberInDetails))
            {
                var issuedate = (from airline in XDocument.Parse(ticketNumberInDetails).Descendants("ETicketNum")
                                 select airline.Element("VndIssueDt").Value).FirstOrDefault();

                // VndIssueDt must be eight digits in year, month, day order, and ParseExact throws
                // on any other form.
                ticketIssueDate = DateTime.ParseExact(issuedate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            }

            passengerName = passenger.LastName + ", " + passenger.FirstNameAndPrefix;
            et_ticketNumber = sTicket.dgridTicketNumber;
            // Reservation number is the first record locator in bookingFileInfo, or null when that
            // list is empty.
            et_reservationNumber = (from rn in bookingFileInfo
                                    select rn.recordLocator).FirstOrDefault();

            var formOfPayment = string.Empty;

            // The values are set again here, so both branches below start from zero amounts and
            // empty strings.
            endorsement = string.Empty;
            et_fareConstruction = string.Empty;
            et_baseAmount = 0.00;
            et_baseCurrency = string.Empty;
            et_taxAmount = 0.00;
            et_taxCurrency = string.Empty;
            et_totalAmount = 0.00;
            et_markupAmount = 0.00;
            et_totalCurrency = string.Empty;
            et_segments = new List<eTicketSegment>();

            // Filed-fare path: per-passenger amounts and per-segment fare data come from
            // GetfiledFareAmountsDetails, and every segment number on the quote is listed, whether
            // flown or not.
            var isFiledFare = Processdata.IsFiledFareExists();
            if (isFiledFare.Equals(true))
            {
                var ticketNumber = sTicket.dgridTicketNumber;
                var ticketInfoList = Processpnr.GetTicketInformationList();
                var selectedfiledFareQuote = ticketInfoList.Where(tn => tn.ticketNumber == ticketNumber).FirstOrDefault();
                var filedFareQuote = selectedfiledFareQuote.filedFareQuote;
                var segmentNumber = filedFareQuote.SegmentNumbers;
                var passengernum = sTicket.dgridPassengerNumber;

                var filedFareAmountsDetails = Processpnr.GetfiledFareAmountsDetails(filedFareQuote, passengernum);
                var filedfareSegmentInfoList = filedFareAmountsDetails.filedfareSegmentInfoList;

                foreach (var s in segmentNumber)
                {
                    var sSegment = Processpnr.GetAirSegment(s);

                    var et_segmentNumber = s;
                    var segmentStatus = Processpnr.GetAirSegmentStatus(sSegment.SegmentStatusCode);
                    var flightNumber = sSegment.Carrier.Code + "-" + sSegment.FlightNumber;
                    var carrierCode = sSegment.Carrier.Code;
                    var carrierName = sSegment.Carrier.LongName;
                    var confirmationCode = Processpnr.GetSegmentConfirmationCode(sSegment.Carrier.Code);
                    // Operating carrier and operating flight name fall back to the marketing
                    // carrier's long name when absent.
                    var operatedBy = (sSegment.OperatedBy == null) ? carrierName : sSegment.OperatedBy.Name;
                    var operatingFlightName = (sSegment.OperatingFlightName == null) ? carrierName : sSegment.OperatingFlightName;
                    var journeyStartDateTime = sSegment.StartDateTime;
                    var journeyEndDateTime = sSegment.EndDateTime;
                    var classofService = Processpnr.DecodeBookingClass(sSegment.BookingClass, sSegment.Carrier.Code);
                    locationDetails et_journeyOrigin = new locationDetails
                    {
                        code = sSegment.Origin.Code,
                        isAirport = sSegment.Origin.IsAirport,
                        aiport = (sSegment.Origin.IsAirport) ? sSegment.Origin.Name : string.Empty,
                        cityName = sSegment.Origin.CityName,
                        countryCode = sSegment.Origin.CountryCode,
                        countryName = sSegment.Origin.CountryName
                    };
                    locationDetails et_journeyDestination = new locationDetails
                    {
                        code = sSegment.Destination.Code,
                        isAirport = sSegment.Destination.IsAirport,
                        aiport = (sSegment.Destination.IsAirport) ? sSegment.Destination.Name : string.Empty,
                        cityName = sSegment.Destination.CityName,
                        countryCode = sSegment.Destination.CountryCode,
                        countryName = sSegment.Destination.CountryName
                    };

                    // Baggage, fare basis and validity dates come from the amounts entry with the
                    // same segment number.
                    var filedfareSegment = filedfareSegmentInfoList.Where(sn => sn.segmentNumber == s).FirstOrDefault();
                    var baggageAllowance = filedfareSegment.baggageAllowance;
                    var fareBasis = filedfareSegment.fareBasis;
                    var notValidBeforeDate = filedfareSegment.notValidBeforeDate;
                    var notValidAfterDate = filedfareSegment.notValidAfterDate;

                    var couponStatus = string.Empty;
                    // Coupon status is matched by start and end airport codes rather than by
                    // segment number, taking the first AirSegInfo whose pair matches. When nothing
                    // matches, it is null.
                    if (!string.IsNullOrEmpty(ticketNumberInDetails))
                    {
                        couponStatus = (from airline in XDocument.Parse(ticketNumberInDetails).Descendants("AirSegInfo")
                                        where airline.Element("StartAirp").Value == et_journeyOrigin.code && airline.Element("EndAirp").Value == et_journeyDestination.code
                                        select airline.Element("CouponStatus").Value).FirstOrDefault();
                    }
                    et_segments.Add(new eTicketSegment
                    {
                        segmentNumber = et_segmentNumber,
                        segmentStatus = segmentStatus,
                        couponStatus = couponStatus,
                        flightNumber = flightNumber,
                        carrierCode = carrierCode,
                        carrierName = carrierName,
                        confirmationCode = confirmationCode,
                        classOfService = classofService,
                        operatedBy = operatedBy,
                        operatingFlightName = operatingFlightName,
                        journeyStartDateTime = journeyStartDateTime,
                        journeyEndtDateTime = journeyEndDateTime,
                        journeyOrigin = et_journeyOrigin,
                        journeyDestination = et_journeyDestination,
                        baggage = baggageAllowance,
                        fareBasis = fareBasis,
                        notValidBeforeDate = notValidBeforeDate,
                        notValidAfterDate = notValidAfterDate
                    });
                }

                endorsement = filedFareAmountsDetails.endorsmentInformation;
                et_baseAmount = filedFareAmountsDetails.baseAmount;
                et_baseCurrency = filedFareAmountsDetails.baseAmountCurrency;
                et_taxAmount = filedFareAmountsDetails.taxAmount;
                et_taxCurrency = filedFareAmountsDetails.taxCurrency;
                et_totalAmount = filedFareAmountsDetails.totalAmount;
                et_markupAmount = sTicket.dgridMarkupAmount;
                // Markup appears in the fare construction as an " SC " suffix only when it is
                // non-zero, so construction text X with markup 25 becomes "X SC 25".
                et_fareConstruction = (et_markupAmount == 0) ? filedFareAmountsDetails.fareConstruction : filedFareAmountsDetails.fareConstruction + " SC " + et_markupAmount;
                et_totalCurrency = filedFareAmountsDetails.totalAmountCurrency;
                // Form of payment in this path is the first one recorded in bookingFileInfo.
                formOfPayment = (from fp in bookingFileInfo
                                 select fp.formOfPayment).FirstOrDefault();
            }
            else
            {
                // Non-filed-fare path: reads one passenger's ticket display record and takes
                // amounts, fare construction, endorsement, form of payment and coupons from it.
                var ticketInfoWithFirstLastTkNum = Processxml.GetTicketInfoDisplay_11(sTicket.dgridPassengerNumber);
                var ticketInfo = ticketInfoWithFirstLastTkNum.ValidTicketInfo;
                var ticketInDetails = ticketInfo.ETicketNum;
                var enforceFareConstruction = ticketInfo.FareConstruction;
                var generalQuoteDetails = ticketInfo.GenQuoteDetails;
                var endorsementBox = ticketInfo.EndorsementBox;
                var otherFOP = ticketInfo.OtherFOP;
                var airSegInfoList = ticketInfo.AirSegInfo;
                // When the record has no general quote details, amounts stay zero and strings stay
                // empty, but segments are still listed from the coupon data.
                if (generalQuoteDetails != null)
                {
                    et_baseCurrency = generalQuoteDetails.BaseFareCurrency;
                    // Tax, total, base and equivalent amounts are all parsed with the invariant
                    // culture.
                    et_taxAmount = (from tax in generalQuoteDetails.TaxDataAry.TaxData
                                    select tax.Amt).ToList().Sum(am => double.Parse(am, CultureInfo.InvariantCulture));
                    // Tax is the sum of all tax entries, so "12.50" and "3.00" give 15.5, and it
                    // is reported in the total's currency.
                    et_totalAmount = double.Parse(generalQuoteDetails.TotAmt, CultureInfo.InvariantCulture);
                    et_markupAmount = sTicket.dgridMarkupAmount;
                    et_totalCurrency = generalQuoteDetails.TotCurrency;
                    et_taxCurrency = et_totalCurrency;
                    // If total and base fare share a currency, the base fare amount is used.
                    // Otherwise the equivalent amount and its currency replace them.
                    if (et_totalCurrency.Equals(et_baseCurrency))
                        et_baseAmount = double.Parse(generalQuoteDetails.BaseFareAmt, CultureInfo.InvariantCulture);
                    else
                    {
                        et_baseAmount = double.Parse(generalQuoteDetails.EquivAmt, CultureInfo.InvariantCulture);
                        et_baseCurrency = generalQuoteDetails.EquivCurrency;
                    }

                    et_fareConstruction = enforceFareConstruction.FareConstructText;
                    // The three endorsement lines are joined with no separators.
                    endorsement = endorsementBox.Endors1 + endorsementBox.Endors2 + endorsementBox.Endors3;
                    var fopType = otherFOP.Type;
                    // Form-of-payment type "1" maps to Credit, "2" to Cash and anything else to "
                    // - ".
                    if (fopType.Equals("1")) formOfPayment = "Credit";
                    else if (fopType.Equals("2")) formOfPayment = "Cash";
                    else
                        formOfPayment = " - ";
                }
                // Each coupon becomes one segment. The coupon number stands in as the segment
                // number and must parse as an integer.
                if (airSegInfoList.Any())
                {
                    foreach (var a in airSegInfoList)
                    {
                        var et_segmentNumber = int.Parse(a.CouponNum);
                        var segmentStatus = a.Status;
                        var flightNumber = a.AirV + "-" + a.FltNum;
                        var carrierCode = a.AirV;
                        var carrierName = Processpnr.DecodeAirVendors(a.AirV).ShortName;
                        var confirmationCode = Processpnr.GetSegmentConfirmationCode(carrierCode);
                        var operatedBy = carrierName;
                        var operatingFlightName = string.Empty;
                        var departureDate = a.Dt;
                        var departureTime = a.StartTm;
                        // Departure is built from the date field and the four-digit time field, so
                        // a time of "0930" gives 09:30 on that date. No arrival time is read here,
                        // and it stays null.
                        var journeyStartDateTime = DateTime.ParseExact(departureDate + " " + departureTime, "yyyyMMdd HHmm", CultureInfo.InvariantCulture);
                        DateTime? journeyEndDateTime = null;
                        var classofService = Processpnr.DecodeBookingClass(a.BIC, carrierCode);
                        var startAirportcode = a.StartAirp;
                        // Airports are resolved through Processdata.FindAirport, and both
                        // endpoints are always marked as airports.
                        var startCity = Processdata.FindAirport(startAirportcode);
                        locationDetails et_journeyOrigin = new locationDetails
                        {
                            code = startCity.IataCode,
                            isAirport = true,
                            aiport = startCity.Name,
                            cityName = startCity.CityName,
                            countryCode = startCity.CountryName,
                            countryName = startCity.CountryName
                        };
                        var endAirportcode = a.EndAirp;
                        var endCity = Processdata.FindAirport(endAirportcode);
                        locationDetails et_journeyDestination = new locationDetails
                        {
                            code = endCity.IataCode,
                            isAirport = true,
                            aiport = endCity.Name,
                            cityName = endCity.CityName,
                            countryCode = endCity.CountryName,
                            countryName = endCity.CountryName
                        };
                        var couponStatus = a.CouponStatus;
                        // Baggage is the allowance count and the indicator joined as strings.
                        var baggageAllowance = a.AllowCnt + a.AllowInd;
                        var fareBasis = a.FIC;
                        DateTime? notValidBeforeDate = (string.IsNullOrEmpty(a.NotValidAfterDt)) ? null : DateTime.ParseExact(a.NotValidAfterDt, "yyyyMMdd", CultureInfo.InvariantCulture) as DateTime?;
                        DateTime? notValidAfterDate = (string.IsNullOrEmpty(a.NotValidBeforeDt)) ? null : DateTime.ParseExact(a.NotValidBeforeDt, "yyyyMMdd", CultureInfo.InvariantCulture) as DateTime?;

                        et_segments.Add(new eTicketSegment
                        {
                            segmentNumber = et_segmentNumber,
                            segmentStatus = segmentStatus,
                            couponStatus = couponStatus,
                            flightNumber = flightNumber,
                            carrierCode = carrierCode,
                            carrierName = carrierName,
                            confirmationCode = confirmationCode,
                            classOfService = classofService,
                            operatedBy = operatedBy,
                            operatingFlightName = operatingFlightName,
                            journeyStartDateTime = journeyStartDateTime,
                            journeyEndtDateTime = journeyEndDateTime,
                            journeyOrigin = et_journeyOrigin,
                            journeyDestination = et_journeyDestination,
                            baggage = baggageAllowance,
                            fareBasis = fareBasis,
                            notValidBeforeDate = notValidAfterDate,
                            notValidAfterDate = notValidBeforeDate
                        });
                    }
                }
            }

            // Final totals add the row's markup to both base and total while tax is left
            // unchanged, so base 100, total 120 and markup 15 give 115 and 135.
            var et_totalAmountPlusMarkup = et_totalAmount + et_markupAmount;

            eTicketDetails.passengerName = passengerName;
            eTicketDetails.frequentFlyer = frequentFlyer;
            eTicketDetails.ticketNumber = et_ticketNumber;
            eTicketDetails.reservationNumber = et_reservationNumber;
            eTicketDetails.issueDate = ticketIssueDate;
            eTicketDetails.eTicketSegmentList = et_segments;
            eTicketDetails.formOfPayment = formOfPayment;
            eTicketDetails.endorsement = endorsement;
            eTicketDetails.fareConstruction = et_fareConstruction;
            eTicketDetails.baseAmount = et_baseAmount;
            eTicketDetails.baseAmountCurrency = et_baseCurrency;
            eTicketDetails.baseAmountplusMarkup = et_baseAmount + et_markupAmount;
            eTicketDetails.taxAmount = et_taxAmount;
            eTicketDetails.taxCurrency = et_taxCurrency;
            eTicketDetails.totalAmount = et_totalAmount;
            eTicketDetails.markupAmount = et_markupAmount;
            eTicketDetails.totalAmountCurrency = et_totalCurrency;
            eTicketDetails.totalAmountplusMarkup = et_totalAmountPlusMarkup;

            return eTicketDetails;
        }
        /// <summary>
        /// Collects the selected passenger and segment numbers and lets Processpnr return ticket
        /// information for that combination.
        /// </summary>
        public List<bfTicketInformation> ProcessSelectedPassengerTickets()
        {
            var ticketInformation = new List<bfTicketInformation>();

            var selectedPassengerNumber = new List<int>();
            var selectedSegmentNumber = new List<int>();

            foreach (var x in selectedPassList)
            {
                int passid = x.dgridPassNumber;
                selectedPassengerNumber.Add(passid);
            }
            foreach (var s in selectedSegList)
            {
                int segid = s.dgridSegmentNumber;
                selectedSegmentNumber.Add(segid);
            }

            ticketInformation = Processpnr.GetSelectedPassegerTickets(selectedPassengerNumber, selectedSegmentNumber);

            return ticketInformation;
        }
        /// <summary>
        /// Builds the itinerary remark block: for each selected segment, a heading with its
        /// remarks, plus every remark not tied to a segment.
        /// </summary>
        public ItineraryRemarks ProcessItineraryRemarks()
        {
            var itineraryRemarks = new ItineraryRemarks();
            var associatedRemarksList = new List<AssociatedRemark>();
            var itineraryUnAssociatedremarks = new List<Remark>();

            var selectdSegmentNumber = new List<int>();
            if (selectedSegList.Any())
            {
                foreach (var s in selectedSegList)
                {
                    selectdSegmentNumber.Add(s.dgridSegmentNumber);
                }
            }

            foreach (var x in selectdSegmentNumber)
            {
                var associatedRemark = new AssociatedRemark();
                associatedRemark = GetAssociatedRemark(x);

                // Segments with no remarks are left out, so the heading list can be shorter than
                // the selection.
                if (associatedRemark.Remarks.Any())
                {
                    associatedRemarksList.Add(associatedRemark);
                }
            }

            // Unassociated remarks are added whatever the selection.
            var itineraryRemarksfromPNR = Processpnr.GetUnAssociatedRemarks();
            foreach (var x in itineraryRemarksfromPNR)
            {
                var uaRemarks = new Remark();
                uaRemarks.LineNumber = x.Number;
                uaRemarks.RemarkText = x.Text;
                itineraryUnAssociatedremarks.Add(uaRemarks);
            }

            itineraryRemarks.AssociatedRemarks = associatedRemarksList;
            itineraryRemarks.UnAssociatedRemarks = itineraryUnAssociatedremarks;

            return itineraryRemarks;
        }

        /// <summary>
        /// E-ticket variant: segment remarks come only from unflown segments on the ticket's filed
        /// fare quote. Without a filed fare, only unassociated remarks are returned.
        /// </summary>
        public ItineraryRemarks ProcessEticketItineraryRemarks(dgridTicketsInfo sTicket)
        {
            var itineraryRemarks = new ItineraryRemarks();
            var associatedRemarksList = new List<AssociatedRemark>();
            var itineraryUnAssociatedremarks = new List<Remark>();
            var isFiledFare = Processdata.IsFiledFareExists();
            if (isFiledFare.Equals(true))
            {
                var ticketNumber = sTicket.dgridTicketNumber;
                var ticketInfoList = Processpnr.GetTicketInformationList();
                var selectedfiledFareQuote = ticketInfoList.Where(tn => tn.ticketNumber == ticketNumber).FirstOrDefault();
                var filedFareQuote = selectedfiledFareQuote.filedFareQuote;
                var segNumber = filedFareQuote.SegmentNumbers;
                var airSegmentList = Processpnr.AirSegments;
                foreach (var s in segNumber)
                {
                    var flightHaveBeenFlown = airSegmentList.Where(sn => sn.SegmentNumber == s).FirstOrDefault().FlightHaveBeenFlown;
                    if (flightHaveBeenFlown == false)
                    {
                        var segmentNumber = s;
                        var associatedRemark = new AssociatedRemark();
                        associatedRemark = GetAssociatedRemark(segmentNumber);

                        if (associatedRemark.Remarks.Any())
                        {
                            associatedRemarksList.Add(associatedRemark);
                        }
                    }
                }
            }

            var itineraryRemarksfromPNR = Processpnr.GetUnAssociatedRemarks();
            foreach (var x in itineraryRemarksfromPNR)
            {
                var uaRemarks = new Remark();
                uaRemarks.LineNumber = x.Number;
                uaRemarks.RemarkText = x.Text;
                itineraryUnAssociatedremarks.Add(uaRemarks);
            }

            itineraryRemarks.AssociatedRemarks = associatedRemarksList;
            itineraryRemarks.UnAssociatedRemarks = itineraryUnAssociatedremarks;

            return itineraryRemarks;
        }
        /// <summary>
        /// Builds a heading and remark lines for one segment number. An air heading is "Flight - ",
        /// the carrier code and flight number, a hyphen, then the origin and destination codes run
        /// together, for example "Flight - XX123-AAABBB". Hotels and cars get "Hotel - " or "Car -
        /// " followed by the decoded vendor, with "ZZ" kept literal. Other subtypes keep an empty
        /// heading.
        /// </summary>
        public AssociatedRemark GetAssociatedRemark(int segmentNumber)
        {
            var associateRemark = new AssociatedRemark();
            var remarks = new List<Remark>();

            // The generic segment is fetched only to read its type. The typed air or other segment
            // is then fetched again by number.
            var associatedSegment = Processpnr.GetSegment(segmentNumber);
            var segType = Enum.GetName(typeof(SegmentType), associatedSegment.SegmentType);
            if (segType.Contains("Air"))
            {
                var associateAirSegment = Processpnr.GetAirSegment(segmentNumber);
                var itineraryRemarks = Processpnr.GetSegmentItineraryRemarks(associateAirSegment.SegmentNumber);

                var number = associateAirSegment.SegmentNumber;
                var text = "Flight - " + associateAirSegment.Carrier.Code + associateAirSegment.FlightNumber + "-" + associateAirSegment.Origin.Code + associateAirSegment.Destination.Code;
                foreach (var x in itineraryRemarks)
                {
                    var remark = new Remark();
                    remark.LineNumber = x.Number;
                    remark.RemarkText = x.Text;
                    remarks.Add(remark);
                }

                associateRemark.SegmentNumber = number;
                associateRemark.SegmentText = text;
                associateRemark.Remarks = remarks;
            }

            if (segType.Contains("Other"))
            {
                var associateOtherSegment = Processpnr.GetOtherSegment(segmentNumber);
                var itineraryRemarks = new List<BookingFileRemark>();
                // Remarks are fetched twice, once to test for any and once to keep them. With
                // none, the empty list created above is used.
                if (Processpnr.GetSegmentItineraryRemarks(associateOtherSegment.SegmentNumber).Any())
                {
                    itineraryRemarks = Processpnr.GetSegmentItineraryRemarks(associateOtherSegment.SegmentNumber);
                }

                var text = string.Empty;
                var number = associateOtherSegment.SegmentNumber;

                if (associateOtherSegment.SegmentSubtype.Contains("HTL"))
                {
                    var htlvendor = "ZZ";
                    if (!associateOtherSegment.VendorCode.Equals("ZZ"))
                    {
                        htlvendor = Processpnr.DecodeHotelVendorCodes(associateOtherSegment.VendorCode);
                    }
                    text = "Hotel - " + htlvendor;
                }
                if (associateOtherSegment.SegmentSubtype.Contains("CAR"))
                {
                    var carvendor = "ZZ";
                    if (!associateOtherSegment.VendorCode.Equals("ZZ"))
                    {
                        carvendor = Processpnr.DecodeCarRentalVendorCodes(associateOtherSegment.VendorCode);
                    }
                    text = "Car - " + carvendor;
                }

                foreach (var x in itineraryRemarks)
                {
                    var remark = new Remark();
                    remark.LineNumber = x.Number;
                    remark.RemarkText = x.Text;
                    remarks.Add(remark);
                }

                associateRemark.SegmentNumber = number;
                associateRemark.SegmentText = text;
                associateRemark.Remarks = remarks;
            }
            return associateRemark;
        }
        /// <summary>
        /// Combines agency data loaded by Utils (PCC, city, country) with consultant fields from
        /// UserObj. The postal line is "P.O Box ", the address, " - " and the postal code, and the
        /// street line is the location, " , " and the street.
        /// </summary>
        public travelAgencyDetails GetTravelAgencyDetails()
        {
            var travelAgency = new travelAgencyDetails();
            Util.GetAgencyInformation();

            travelAgency.pcc = Util.AgencyPCC;
            travelAgency.agencyName = (string)UserObj["consultant"]["org_name"];
            travelAgency.logo = (string)UserObj["consultant"]["logo"];
            travelAgency.poAddress = "P.O Box " + (string)UserObj["consultant"]["address"] + " - " + (string)UserObj["consultant"]["org_postal_code"];
            travelAgency.streetAddress = (string)UserObj["consultant"]["location"] + " , " + (string)UserObj["consultant"]["street"]; ;
            travelAgency.telephone = (string)UserObj["consultant"]["phone_number"];
            travelAgency.city = Util.AgencyCity;
            travelAgency.country = Util.AgencyCountry;
            travelAgency.agencyEmail = (string)UserObj["consultant"]["email"];
            travelAgency.website = (string)UserObj["consultant"]["org_website"];
            travelAgency.consultantName = (string)UserObj["consultant"]["entity_name"];
            travelAgency.consultantEmail = UserObj["consultant"]["primary_email"].ToString();

            return travelAgency;
        }
        /// <summary>
        /// Builds full document data for one air segment. It collects the journey endpoints,
        /// details for each leg (terminals, duration, meals, services, carbon figure, ground time),
        /// and passenger details for every number in p_passengerNumberList, then adds the segment
        /// summary fields. It relies on bookingFileInfo and p_passengerNumberList from
        /// ProcessBookingfileInfo.
        /// </summary>
        public SegmentDetails GetProcessedAirSegments(int segmentNumber)
        {
            // Fetches the air segment and hands it to the desktop communication factory before any
            // other lookup. The cast requires the factory returned by Helper to be a
            // CommunicationFactory.
            var selectedSegment = Processpnr.GetAirSegment(segmentNumber);
            ((CommunicationFactory)Helper.GetDesktopFactory()).SetSegmentDetails(selectedSegment);
            var equipment = String.Empty;
            // 1-based position of the segment in Processpnr.AirSegments, used to index the baggage
            // and carry-on allowances. A segment not found there gives 0.
            var airSegmentIndex = Processpnr.AirSegments.IndexOf(selectedSegment) + 1;
            locationDetails journeyOrigin = new locationDetails
            {
                code = selectedSegment.Origin.Code,
                isAirport = selectedSegment.Origin.IsAirport,
                aiport = (selectedSegment.Origin.IsAirport) ? selectedSegment.Origin.Name : string.Empty,
                cityName = selectedSegment.Origin.CityName,
                countryCode = selectedSegment.Origin.CountryCode,
                countryName = selectedSegment.Origin.CountryName
            };
            locationDetails journeyDestination = new locationDetails
            {
                code = selectedSegment.Destination.Code,
                isAirport = selectedSegment.Destination.IsAirport,
                aiport = (selectedSegment.Destination.IsAirport) ? selectedSegment.Destination.Name : string.Empty,
                cityName = selectedSegment.Destination.CityName,
                countryCode = selectedSegment.Destination.CountryCode,
                countryName = selectedSegment.Destination.CountryName
            };

            var airlineLogoUrl = string.Empty;
            airlineLogoUrl = UIHelper.GetAirlineLogoUrl(selectedSegment.Carrier.Code, true);

            var bookingClass = Processpnr.DecodeBookingClass(selectedSegment.BookingClass, selectedSegment.Carrier.Code);
            var serviceInfo = Processpnr.GetSegmentServiceInfo(selectedSegment.SegmentNumber);

            // A decoded booking class containing "Economy" or "economy" selects the economy carbon
            // figure for every leg, and all other classes select the premium figure. "Premium
            // Economy" also matches.
            var matchString = "[Ee](conomy)";
            var itineraryBookingClass = System.Text.RegularExpressions.Regex.Match(bookingClass, matchString);

            var metricInformation = Processpnr.GetJourneyMetrics(selectedSegment.SegmentNumber);

            var flightDate = selectedSegment.StartDateTime.ToString("yyyyMMdd");
            // Flight service XML is requested with the flight date as eight digits in year, month,
            // day order, and is used below to find meal codes for each leg.
            var flightService = Processxml.GetFlightService(selectedSegment.Carrier.Code, selectedSegment.FlightNumber, flightDate, selectedSegment.Origin.Code, selectedSegment.Destination.Code, selectedSegment.BookingClass);

            // equipment is declared outside this loop and overwritten for each leg, so the
            // segment's aircraft type ends up as the last leg's value.
            var legsDetailsList = new List<LegsDetails>();
            foreach (var leg in selectedSegment.Legs)
            {

                var legCityPair = leg.Origin.Code + leg.Destination.Code;
                locationDetails legOrigin = new locationDetails
                {
                    code = leg.Origin.Code,
                    isAirport = leg.Origin.IsAirport,
                    aiport = (leg.Origin.IsAirport) ? leg.Origin.Name : string.Empty,
                    cityName = leg.Origin.CityName,
                    countryCode = leg.Origin.CountryCode,
                    countryName = leg.Origin.CountryName
                };
                var originTerminal = (leg.OriginTerminal == null) ? string.Empty : leg.OriginTerminal;
                locationDetails legDestination = new locationDetails
                {
                    code = leg.Destination.Code,
                    isAirport = leg.Destination.IsAirport,
                    aiport = (leg.Destination.IsAirport) ? leg.Destination.Name : string.Empty,
                    cityName = leg.Destination.CityName,
                    countryCode = leg.Destination.CountryCode,
                    countryName = leg.Destination.CountryName
                };
                var destinationTerminal = (leg.DestinationTerminal == null) ? string.Empty : leg.DestinationTerminal;
                var flightDuration = leg.FlightDuration;
                // Ground time and flight type are matched to the leg by its origin and destination
                // codes joined, such as "AAABBB". With no match they take their type's default
                // value, which is zero for ground time.
                var groundTimeDuration = metricInformation.legMetricsList.Where(l => l.legCityPair == legCityPair).Select(gt => gt.groundTime).FirstOrDefault();
                var domesticOrInternational = metricInformation.legMetricsList.Where(l => l.legCityPair == legCityPair).Select(gt => gt.flightType).FirstOrDefault();
                // With no equipment name, the code is decoded through the equipment group table,
                // and the raw code is used when that returns nothing.
                if (string.IsNullOrEmpty(leg.Equipment.Name))
                {
                    var equipGroupCode = Processpnr.DecodeEquimentGroupCodes(leg.Equipment.Code);
                    equipment = (string.IsNullOrEmpty(equipGroupCode)) ? leg.Equipment.Code : equipGroupCode;
                }
                else
                {
                    equipment = leg.Equipment.Name;
                }
                var legMealCode = string.Empty;
                var mealDescriptionList = new List<string>();
                // Meals come from the InFltLegData entry whose start and end cities match the leg.
                // No code gives " - ", a multi-letter code is decoded letter by letter, and a
                // single letter is decoded once. Without flight service XML, the meal list stays
                // empty.
                if (!string.IsNullOrEmpty(flightService))
                {
                    var meal = string.Empty;
                    legMealCode = (from serv in XDocument.Parse(flightService).Descendants("InFltLegData")
                                   where serv.Element("StartCity").Value == leg.Origin.Code && serv.Element("EndCity").Value == leg.Destination.Code
                                   select serv.Element("Meals").Value).FirstOrDefault();
                    if (string.IsNullOrEmpty(legMealCode))
                    {
                        meal = " - ";
                        mealDescriptionList.Add(meal);
                    }
                    if (!string.IsNullOrEmpty(legMealCode) && legMealCode.Count() > 1)
                    {
                        var mealCharArray = legMealCode;
                        foreach (var mealchar in mealCharArray)
                        {
                            meal = Processpnr.DecodeMealCodes(mealchar.ToString());
                            mealDescriptionList.Add(meal);
                        }
                    }
                    // A single whitespace character passes the first two checks but fails this
                    // one, so it adds no meal.
                    if (!string.IsNullOrWhiteSpace(legMealCode) && legMealCode.Count() == 1)
                    {
                        meal = Processpnr.DecodeMealCodes(legMealCode);
                        mealDescriptionList.Add(meal);
                    }
                }
                // Meal category, other services and carbon figures come from the segment service
                // info, matched by the same city pair.
                var mealCategory = serviceInfo.legServiceInfoList.Where(lp => lp.legCityPair == legCityPair).Select(ls => ls.mealDescription).FirstOrDefault();
                var legMealCode1 = serviceInfo.legServiceInfoList.Where(lp => lp.legCityPair == legCityPair).Select(ls => ls.mealCode).FirstOrDefault();
                // Meal names are joined with ", " and the trailing separator is trimmed, so
                // ["Breakfast", "Lunch"] gives "Breakfast, Lunch".
                var meals = mealDescriptionList.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
                var otherServices = serviceInfo.legServiceInfoList.Where(lp => lp.legCityPair == legCityPair).Select(ls => ls.otherServices).FirstOrDefault();
                var carbonEconomy = serviceInfo.legCarbonEmissionList.Where(cs => cs.clegCityPair == legCityPair).Select(ce => ce.carbonEmission_Economy).FirstOrDefault();
                var carbonPremium = serviceInfo.legCarbonEmissionList.Where(cs => cs.clegCityPair == legCityPair).Select(ce => ce.carbonEmission_Premium).FirstOrDefault();
                var carbonEmission = (itineraryBookingClass.Success) ? carbonEconomy : carbonPremium;
                legsDetailsList.Add(new LegsDetails
                {
                    origin = legOrigin,
                    originTerminal = originTerminal,
                    destination = legDestination,
                    destinationTerminal = destinationTerminal,
                    flightDuration = flightDuration,
                    meal = meals,
                    mealCategory = mealCategory,
                    otherServices = otherServices,
                    carbonEmission = carbonEmission,
                    groundTimeDuration = groundTimeDuration,
                    domesticOrInternational = domesticOrInternational
                });
            }

            var passengerSegmentDetailsList = new List<passengerSegmentDetails>();
            foreach (var p in p_passengerNumberList)
            {
                var passengerDetails = Processpnr.GetPassenger(p);
                var passengerSpecialRequest = new List<specialServiceRequest>();

                var passengerName = passengerDetails.LastName + "/" + passengerDetails.FirstNameAndPrefix;
                // Seat lookup runs only if some booking-file entry reports seat data. E-ticket
                // numbers and the confirmation code below are gated the same way by their own
                // flags.
                var seat = bookingFileInfo.Exists(bfsd => bfsd.isSeatDataExists == true) ? Processpnr.GetSegmentPassengerSeat(passengerDetails.PassengerNumber, selectedSegment.SegmentNumber) : string.Empty;

                passengerSpecialRequest = Processpnr.GetSegmentPassengerProgrammaticSsr(passengerDetails.PassengerNumber, selectedSegment.SegmentNumber);
                bool hasSpecialServices = false;
                if (passengerSpecialRequest.Any()) hasSpecialServices = true;

                // Baggage text is fetched only when the segment has a filed fare, and is empty
                // otherwise.
                var baggage = Processpnr.SegmentHasFiledFare(selectedSegment.SegmentNumber) ? Processpnr.GetSegmentPassengerBaggageAllowance(passengerDetails.PassengerNumber, selectedSegment.SegmentNumber) : string.Empty;
                var baggageUrl = "http://viewtrip.travelport.com/BAGGAGEPOLICY/" + selectedSegment.Carrier.Code;
                var eticket = bookingFileInfo.Exists(bftd => bftd.isTicketNumbersExists == true)
                                    ? Processpnr.GetSegmentPassengerEticket(passengerDetails.PassengerNumber, selectedSegment.SegmentNumber) : string.Empty;
                var baggageAllowanceDetails = new BaggageAllowance();
                var carryonAllowance = new CarryonAllowance();
                // Structured baggage and carry-on allowances are read only for a passenger with a
                // valid ticket. Otherwise the empty objects created above are kept.
                if (Processxml.IsPassengerTicketValid(passengerDetails.PassengerNumber).Equals(true))
                {
                    baggageAllowanceDetails = Processxml.GetBaggageAllowance(passengerDetails.PassengerNumber, airSegmentIndex);
                    carryonAllowance = Processxml.GetCarryonAllowance(passengerDetails.PassengerNumber, airSegmentIndex);
                }

                // Null baggage or e-ticket values become empty strings. The policy link is blanked
                // only when baggage is null, so an empty baggage string still gets the link.
                passengerSegmentDetailsList.Add(new passengerSegmentDetails
                {
                    passengerName = passengerName,
                    seat = seat,
                    hasSpecialServices = hasSpecialServices,
                    specialServices = passengerSpecialRequest,
                    baggage = (baggage == null) ? string.Empty : baggage,
                    baggageAllowanceDetails = baggageAllowanceDetails,
                    carryonAllowance = carryonAllowance,
                    baggagePolicyURL = (baggage == null) ? string.Empty : baggageUrl,
                    eticket = (eticket == null) ? string.Empty : eticket
                });
            }

            var sSegmentNumber = selectedSegment.SegmentNumber;
            var sSegmentType = Enum.GetName(typeof(SegmentType), selectedSegment.SegmentType);
            var sSegmentStatus = Processpnr.GetAirSegmentStatus(selectedSegment.SegmentStatusCode);
            var sFlightNumber = selectedSegment.Carrier.Code + "-" + selectedSegment.FlightNumber;
            var sCarrierCode = selectedSegment.Carrier.Code;
            var sCarrierName = selectedSegment.Carrier.Name;
            var sAircraftType = equipment;
            var sConfirmationCode = bookingFileInfo.Exists(bfcc => bfcc.isVendorLocatorDataExists == true) ? Processpnr.GetSegmentConfirmationCode(selectedSegment.Carrier.Code) : string.Empty;
            var sNumberOfLegs = selectedSegment.Legs.Count;
            var sOperatedBy = (selectedSegment.OperatedBy == null) ? string.Empty : selectedSegment.OperatedBy.Name;
            var sOperatingFlightName = (selectedSegment.OperatingFlightName == null) ? string.Empty : selectedSegment.OperatingFlightName;
            var sClassOfService = (bookingClass == null) ? string.Empty : bookingClass;
            var sBookingClass = (selectedSegment.BookingClass == null) ? string.Empty : selectedSegment.BookingClass;
            var sIsOperatedByAnotherCarrier = selectedSegment.IsOperatedByAnotherCarrier;
            var sAssociateRemarks = Processpnr.GetSegmentItineraryRemarks(selectedSegment.SegmentNumber);
            var sStartDateTime = selectedSegment.StartDateTime;
            // Start terminal comes from the first leg and end terminal from the last leg, and each
            // is blank when missing.
            var sStartTerminal = (selectedSegment.Legs.FirstOrDefault().OriginTerminal == null) ? string.Empty : selectedSegment.Legs.FirstOrDefault().OriginTerminal;
            var sEndDateTime = selectedSegment.EndDateTime;
            var sEndTerminal = (selectedSegment.Legs.LastOrDefault().DestinationTerminal == null) ? string.Empty : selectedSegment.Legs.LastOrDefault().DestinationTerminal;
            // Journey duration is every leg's flight time plus every leg's ground time, so legs of
            // 2 h and 3 h with 1 h of ground time give 6 h.
            var sJourneyDuration = new TimeSpan(legsDetailsList.Sum(jt=>jt.flightDuration.Ticks)) + new TimeSpan(legsDetailsList.Sum(gt=>gt.groundTimeDuration.Ticks));
            var sFlownMiles = metricInformation.flownMiles;
            var sLogoURL = airlineLogoUrl;
            // The check-in link is always left empty.
            var sCheckinURL = string.Empty;

            var ProcessedSegment = new SegmentDetails
            {
                segmentNumber = sSegmentNumber,
                airSegmentIndex = airSegmentIndex,
                segmentType = sSegmentType,
                flightNumber = sFlightNumber,
                carrierCode = sCarrierCode,
                carrierName = sCarrierName,
                aircraftType = sAircraftType,
                confirmationCode = sConfirmationCode,
                isOperatedByAnotherCarrier = sIsOperatedByAnotherCarrier,
                numberOfLegs = sNumberOfLegs,
                operatedBy = sOperatedBy,
                operatingFlightName = sOperatingFlightName,
                classOfService = sClassOfService,
                bookingClass = sBookingClass,
                segmentStatus = sSegmentStatus,
                journeyOrigin = journeyOrigin,
                journeyStartTerminal = sStartTerminal,
                journeyStartDateTime = sStartDateTime,
                journeyDestination = journeyDestination,
                journeyEndTerminal = sEndTerminal,
                journeyEndtDateTime = sEndDateTime,
                journeyDuration = sJourneyDuration,
                associateRemarks = sAssociateRemarks,
                legs = legsDetailsList,
                passengerSegmentDetailsList = passengerSegmentDetailsList,
                segmentFlownMiles = sFlownMiles,
                logoURL = sLogoURL,
                checkinURL = sCheckinURL
            };
            return ProcessedSegment;
        }
        /// <summary>
        /// Builds hotel details from the segment's slash-separated description and, when a property
        /// code is present, from a hotel description request. If the subtype lacks "HTL", an empty
        /// details object is returned.
        /// </summary>
        OtherHotelSegmentDetails GetProcessedOtherHotelSegments(dgridSegment s)
        {
            var processedOtherSegment = new OtherHotelSegmentDetails();
            var htlSegment = Processpnr.GetOtherSegment(s.dgridSegmentNumber);
            locationDetails htlstartLocation = new locationDetails();
            locationDetails htlendLocation = new locationDetails();
            if (htlSegment.SegmentSubtype.Contains("HTL"))
            {

                if (htlSegment.StartLocation != null)
                {
                    htlstartLocation = new locationDetails
                    {
                        code = htlSegment.StartLocation.Code,
                        isAirport = htlSegment.StartLocation.IsAirport,
                        aiport = (htlSegment.StartLocation.IsAirport) ? htlSegment.StartLocation.Name : string.Empty,
                        cityName = htlSegment.StartLocation.CityName,
                        countryCode = htlSegment.StartLocation.CountryCode,
                        countryName = htlSegment.StartLocation.CountryName
                    };
                }
                if (htlSegment.EndLocation != null)
                {
                    htlendLocation = new locationDetails
                    {
                        code = htlSegment.EndLocation.Code,
                        isAirport = htlSegment.EndLocation.IsAirport,
                        aiport = (htlSegment.EndLocation.IsAirport) ? htlSegment.EndLocation.Name : string.Empty,
                        cityName = htlSegment.EndLocation.CityName,
                        countryCode = htlSegment.EndLocation.CountryCode,
                        countryName = htlSegment.EndLocation.CountryName
                    };
                }

                var description = htlSegment.Description;
                var htlconfirmationNumber = string.Empty;
                var htlArrivalTime = string.Empty;
                var htlcheckinCheckoutTime = string.Empty;
                var htlHotelAddress = string.Empty;
                var htlDetailedAddress = new List<string>();
                var htlRoomRemarks = String.Empty;

                // Each part is tested against every pattern, and the patterns aren't anchored, so
                // a tag anywhere in a part matches. P- gives the property code, CF- the
                // confirmation number, H- a fallback hotel name, W- address lines and R- the room
                // remarks. The text after the tag is kept, so "CF-ABC" gives "ABC".
                var textArray = description.Split('/');
                var matchPropertyCode = "P-.";
                var matchConfirmationCode = "CF-.";
                var matchHotelAddress = "H-.";
                var matchHotelAddressDetails = "W-.";
                var matchRoomRemarks = "R-.";

                foreach (var desc in textArray)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchPropertyCode))
                    {
                        htlArrivalTime = desc.Substring(2);
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchConfirmationCode))
                    {
                        htlconfirmationNumber = desc.Substring(3);
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchHotelAddress))
                    {
                        htlHotelAddress = desc.Substring(2);
                    }
                    // W- text is split on '*' into separate address lines, so "W-12 MAIN ST*SUITE
                    // 4" gives "12 MAIN ST" and "SUITE 4".
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchHotelAddressDetails))
                    {
                        var strArray = desc.Substring(2).Split('*');
                        foreach (var address in strArray)
                        {
                            htlDetailedAddress.Add(address);
                        }
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchRoomRemarks))
                    {
                        htlRoomRemarks = desc.Substring(2);
                    }
                }

                var hotelAddress = new List<string>();
                var hotelName = string.Empty;
                DateTime? checkInTime = null;
                DateTime? checkOutTime = null;
                string faxNumber = string.Empty;
                string phoneNumber = string.Empty;
                var hotelDescReponse = new HotelDescriptionResponse();

                // The property code, held in htlArrivalTime, plus the stay dates drive three calls
                // on the desktop factory. Only the last call's response is read here.
                if (!string.IsNullOrEmpty(htlArrivalTime))
                {
                    var hotelProperty = new HotelProperty(htlArrivalTime, htlSegment.StartDateTime, htlSegment.EndDateTime);
                    var descRequest = new HotelDescriptionRequest(hotelProperty);
                    ((CommunicationFactory)Helper.GetDesktopFactory()).GetHotelAdvertiserDescription(descRequest);
                    ((CommunicationFactory)Helper.GetDesktopFactory()).GetHotelDescription(hotelProperty, "LOCA");
                    hotelDescReponse = ((CommunicationFactory)Helper.GetDesktopFactory()).GetHotelDescriptionCategories(hotelProperty);

                    hotelName = (hotelDescReponse.Property.ShortName==null)?string.Empty:hotelDescReponse.Property.ShortName;
                    // Check-in and check-out times are parsed from their text as hours, minutes
                    // and seconds, such as "14:00:00". With no date in the format, ParseExact puts
                    // them on the current date.
                    checkInTime = DateTime.ParseExact(hotelDescReponse.Property.CheckInTime.ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    checkOutTime = DateTime.ParseExact(hotelDescReponse.Property.CheckOutTime.ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    phoneNumber = hotelDescReponse.Property.PhoneNumber;
                    faxNumber = hotelDescReponse.Property.FaxNumber;
                    var property = hotelDescReponse.Property;
                    var propertyAddress = property.AddressLines;
                    if (propertyAddress.Any())
                    {
                        foreach (var h in propertyAddress)
                        {
                            // '@' characters in the property address lines are replaced with
                            // spaces.
                            var newAdd = h.Replace('@', ' ');
                            hotelAddress.Add(newAdd);
                        }
                    }
                }

                var propAddress = string.Empty;
                var otherAddress = string.Empty;
                // Property address lines and W- lines are each joined with ", ", and the property
                // address is used when present.
                if (hotelAddress.Any())
                {
                    propAddress = hotelAddress.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
                }
                if (htlDetailedAddress.Any())
                {
                    otherAddress = htlDetailedAddress.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
                }

                var vendorName = string.Empty;
                // Unlike the grid row, a "ZZ" vendor leaves vendorName empty here.
                if (!htlSegment.VendorCode.Equals("ZZ"))
                {
                    vendorName = Processpnr.DecodeHotelVendorCodes(htlSegment.VendorCode);
                }

                processedOtherSegment.segmentNumber = htlSegment.SegmentNumber;
                processedOtherSegment.segmentType = Enum.GetName(typeof(SegmentType), htlSegment.SegmentType);
                processedOtherSegment.segmentSubType = "Hotel";
                processedOtherSegment.segmentStatus = Processpnr.GetAirSegmentStatus(htlSegment.SegmentStatusCode);
                processedOtherSegment.vendorCode = htlSegment.VendorCode;
                processedOtherSegment.propertyCode = htlArrivalTime;
                processedOtherSegment.vendorName = vendorName;
                // Hotel name falls back to the H- text when the description response gives no
                // short name.
                processedOtherSegment.hotelName = string.IsNullOrEmpty(hotelName) ? htlHotelAddress : hotelName;
                processedOtherSegment.startLocation = htlstartLocation;
                processedOtherSegment.endLocation = htlendLocation;
                processedOtherSegment.segmentStartDateTime = htlSegment.StartDateTime;
                processedOtherSegment.segmentEndDateTime = htlSegment.EndDateTime;
                processedOtherSegment.NumberOfNights = htlSegment.NumberOfNights;
                processedOtherSegment.NumberOfPersons = htlSegment.NumberOfPersons;
                processedOtherSegment.checkInTime = checkInTime;
                processedOtherSegment.checkOutTime = checkOutTime;
                processedOtherSegment.hotelPhoneNumber = phoneNumber;
                processedOtherSegment.FaxNumber = faxNumber;
                processedOtherSegment.hotelAddress = (hotelAddress.Any()) ? propAddress : otherAddress;
                processedOtherSegment.confirmationNumber = htlconfirmationNumber;
                processedOtherSegment.roomType = htlRoomRemarks;
            }
            return processedOtherSegment;
        }
        /// <summary>
        /// Builds car rental details: a confirmation number, pickup and drop-off times from the
        /// description, and an end date from its first part. If the subtype lacks "CAR", an empty
        /// object is returned.
        /// </summary>
        OtherCarSegmentDetails GetProcessedOtherCarSegments(dgridSegment s)
        {
            var carSegment = Processpnr.GetOtherSegment(s.dgridSegmentNumber);
            var processedOtherSegment = new OtherCarSegmentDetails();
            locationDetails carstartLocation = new locationDetails();
            locationDetails carendLocation = new locationDetails();
            if (carSegment.SegmentSubtype.Contains("CAR"))
            {
                if (carSegment.StartLocation != null)
                {
                    carstartLocation = new locationDetails
                    {
                        code = carSegment.StartLocation.Code,
                        isAirport = carSegment.StartLocation.IsAirport,
                        aiport = (carSegment.StartLocation.IsAirport) ? carSegment.StartLocation.Name : string.Empty,
                        cityName = carSegment.StartLocation.CityName,
                        countryCode = carSegment.StartLocation.CountryCode,
                        countryName = carSegment.StartLocation.CountryName
                    };
                }
                if (carSegment.EndLocation != null)
                {
                    carendLocation = new locationDetails
                    {
                        code = carSegment.EndLocation.Code,
                        isAirport = carSegment.EndLocation.IsAirport,
                        aiport = (carSegment.EndLocation.IsAirport) ? carSegment.EndLocation.Name : string.Empty,
                        cityName = carSegment.EndLocation.CityName,
                        countryCode = carSegment.EndLocation.CountryCode,
                        countryName = carSegment.EndLocation.CountryName
                    };
                }

                var description = carSegment.Description;

                var carconfirmationNumber = string.Empty;
                var carfrmDateTime = string.Empty;
                var todateTime = string.Empty;
                var carPickupTime = (DateTime?)null;
                var carDropoffTime = (DateTime?)null;

                // CF- gives the confirmation number, ARR- the pickup time and DT- the drop-off
                // time, each time being four digits of hours and minutes.
                var textArray = description.Split('/');
                var matchPropertyCode = "CF-.";
                var matchArrivalTime = "ARR-.";
                var matchDropoffTime = "DT-.";
                foreach (var desc in textArray)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchPropertyCode))
                    {
                        carconfirmationNumber = desc.Substring(3);
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchArrivalTime))
                    {
                        carfrmDateTime = desc.Substring(4);
                    }
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchDropoffTime))
                    {
                        todateTime = desc.Substring(3);
                    }
                }
                // Pickup time is the segment start date plus the ARR- time, so "0930" becomes
                // 09:30 on the start date.
                if (!string.IsNullOrEmpty(carfrmDateTime))
                {
                    carfrmDateTime = carSegment.StartDateTime.ToString("ddMMMyyyy") + " " + carfrmDateTime;
                    carPickupTime = DateTime.ParseExact(carfrmDateTime, "ddMMMyyyy HHmm", CultureInfo.InvariantCulture);
                }
                // The end date is built from the first five characters of the description, read as
                // a day and a month abbreviation, plus the current year. ParseExact throws if
                // those characters don't fit that form.
                var fromDateMonth = textArray.First().Substring(0, 5);
                DateTime? endDateTime = null;
                string fromYear = DateTime.Now.Year.ToString();
                var fromDateTime = string.Empty;
                fromDateTime = fromDateMonth + fromYear;

                endDateTime = DateTime.ParseExact(fromDateTime, "ddMMMyyyy", CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(todateTime))
                {
                    carDropoffTime = DateTime.ParseExact(fromDateTime + " " + todateTime, "ddMMMyyyy HHmm", CultureInfo.InvariantCulture);
                }
                // If the start date is later than that end date, the end date and drop-off move
                // one year on, so a return in the following calendar year still comes after the
                // start.
                if (carSegment.StartDateTime > endDateTime)
                {
                    endDateTime = DateTime.ParseExact(fromDateTime, "ddMMMyyyy", CultureInfo.InvariantCulture).AddYears(1);
                    if (!string.IsNullOrEmpty(todateTime))
                    {
                        carDropoffTime = DateTime.ParseExact(fromDateTime + " " + todateTime, "ddMMMyyyy HHmm", CultureInfo.InvariantCulture).AddYears(1);
                    }
                }
                var vendorName = string.Empty;
                if (!carSegment.VendorCode.Equals("ZZ"))
                {
                    vendorName = Processpnr.DecodeCarRentalVendorCodes(carSegment.VendorCode);
                }

                processedOtherSegment.segmentNumber = carSegment.SegmentNumber;
                processedOtherSegment.segmentType = Enum.GetName(typeof(SegmentType), carSegment.SegmentType);
                processedOtherSegment.segmentSubType = "Car";
                processedOtherSegment.segmentStatus = Processpnr.GetAirSegmentStatus(carSegment.SegmentStatusCode);
                processedOtherSegment.vendorCode = carSegment.VendorCode;
                processedOtherSegment.vendorName = vendorName;
                processedOtherSegment.startLocation = carstartLocation;
                processedOtherSegment.endLocation = carendLocation;
                processedOtherSegment.segmentStartDateTime = carSegment.StartDateTime;
                processedOtherSegment.segmentEndDateTime = endDateTime;
                processedOtherSegment.NumberOfNights = carSegment.NumberOfNights;
                processedOtherSegment.NumberOfPersons = carSegment.NumberOfPersons;
                processedOtherSegment.pickupTime = carPickupTime;
                processedOtherSegment.dropOffTime = carDropoffTime;
                processedOtherSegment.confirmationNumber = carconfirmationNumber;
            }
            return processedOtherSegment;
        }
        /// <summary>
        /// Builds surface (chauffeur or limo) details from the slash-separated description. If the
        /// subtype lacks "SUR", an empty object is returned.
        /// </summary>
        OtherSurfaceSegmentDetails GetProcessedOtherSurfaceSegments(dgridSegment s)
        {
            var sSegment = Processpnr.GetOtherSegment(s.dgridSegmentNumber);
            var processedOtherSegment = new OtherSurfaceSegmentDetails();
            locationDetails surstartLocation = new locationDetails();
            locationDetails surendLocation = new locationDetails();
            if (sSegment.SegmentSubtype.Contains("SUR"))
            {
                if (sSegment.StartLocation != null)
                {
                    surstartLocation = new locationDetails
                    {
                        code = sSegment.StartLocation.Code,
                        isAirport = sSegment.StartLocation.IsAirport,
                        aiport = (sSegment.StartLocation.IsAirport) ? sSegment.StartLocation.Name : string.Empty,
                        cityName = sSegment.StartLocation.CityName,
                        countryCode = sSegment.StartLocation.CountryCode,
                        countryName = sSegment.StartLocation.CountryName
                    };
                }
                if (sSegment.EndLocation != null)
                {
                    surendLocation = new locationDetails
                    {
                        code = sSegment.EndLocation.Code,
                        isAirport = sSegment.EndLocation.IsAirport,
                        aiport = (sSegment.EndLocation.IsAirport) ? sSegment.EndLocation.Name : string.Empty,
                        cityName = sSegment.EndLocation.CityName,
                        countryCode = sSegment.EndLocation.CountryCode,
                        countryName = sSegment.EndLocation.CountryName
                    };
                }

                var description = sSegment.Description;

                var surpickuptype = string.Empty;
                var surtimeDate = string.Empty;
                var surPickuptime = (DateTime?)null;
                var surpickLocation = string.Empty;

                var textArray = description.Split('/');
                var matchPickupType = "CD[AD]";
                var matchArrivalTime = "^U\\s\\d{4}.+";
                var matchArrivalTimewithAirline = "^[A-Z]{3}\\.PU.+";

                foreach (var desc in textArray)
                {
                    // "CDA" and "CDD" map to arrival and departure pickup types. Other parts that
                    // merely contain CDA or CDD match the pattern but set nothing.
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchPickupType))
                    {
                        var pickuptype = desc;
                        if (desc.Equals("CDA")) surpickuptype = "Chauffeur Drive Arrival";
                        if (pickuptype.Equals("CDD")) surpickuptype = "Chauffeur Drive Departure";
                    }
                    // A part starting with "U", a space and four digits gives the pickup time from
                    // those digits on the segment start date, and the pickup location from index 9
                    // onward.
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchArrivalTime))
                    {
                        surtimeDate = desc.Substring(2, 4);
                        if (!string.IsNullOrEmpty(surtimeDate))
                        {
                            surtimeDate = sSegment.StartDateTime.ToString("ddMMMyyyy") + " " + surtimeDate;
                            surPickuptime = DateTime.ParseExact(surtimeDate, "ddMMMyyyy HHmm", CultureInfo.InvariantCulture);
                        }
                        surpickLocation = desc.Substring(9);

                    }
                    // A part starting with three capitals and ".PU" gives a location from index 7.
                    // If ".PU " is followed by four digits and a space, those digits become the
                    // pickup time and the location is taken from index 16 onward.
                    if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchArrivalTimewithAirline))
                    {
                        surpickLocation = desc.Substring(7);
                        var matchArrival = "^[A-Z]{3}\\.PU\\s\\d{4}\\s.+";
                        if (System.Text.RegularExpressions.Regex.IsMatch(desc, matchArrival))
                        {
                            surtimeDate = desc.Substring(7, 4);
                            surtimeDate = sSegment.StartDateTime.ToString("ddMMMyyyy") + " " + surtimeDate;
                            surPickuptime = DateTime.ParseExact(surtimeDate, "ddMMMyyyy HHmm", CultureInfo.InvariantCulture);
                            surpickLocation = desc.Substring(16);
                        }
                    }
                }

                // The vendor code is kept unless it appears in the cached air-vendor list, in
                // which case the decoded short name replaces it.
                var surVendorName = sSegment.VendorCode;
                if (TravelDataCacheHelper.Instance.AirVendorObservableCollection.Where(vc => vc.Code == sSegment.VendorCode).Any())
                    surVendorName = Processpnr.DecodeAirVendors(sSegment.VendorCode).ShortName;

                processedOtherSegment.segmentNumber = sSegment.SegmentNumber;
                processedOtherSegment.segmentType = Enum.GetName(typeof(SegmentType), sSegment.SegmentType);
                // The subtype label here is "Surface/Limo", not the "Surface" label used in the
                // grid rows.
                processedOtherSegment.segmentSubType = "Surface/Limo";
                processedOtherSegment.segmentStatus = Processpnr.GetAirSegmentStatus(sSegment.SegmentStatusCode);
                processedOtherSegment.vendorCode = sSegment.VendorCode;
                processedOtherSegment.vendorName = surVendorName;
                processedOtherSegment.startLocation = surstartLocation;
                processedOtherSegment.endLocation = surendLocation;
                processedOtherSegment.segmentStartDateTime = sSegment.StartDateTime;
                processedOtherSegment.segmentEndDateTime = sSegment.EndDateTime;
                processedOtherSegment.NumberOfPersons = sSegment.NumberOfPersons;
                processedOtherSegment.pickupTime = surPickuptime;
                processedOtherSegment.pickupType = surpickuptype;
                processedOtherSegment.pickupLocation = surpickLocation;
            }
            return processedOtherSegment;
        }
        /// <summary>
        /// Serializes any result to indented JSON. Properties that would loop back to an object
        /// already being written are skipped, and no type names are emitted.
        /// </summary>
        public string SerializeJsonObject(object obj)
        {
            string jsonOutput = string.Empty;
            jsonOutput = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None
            });
            return jsonOutput;
        }
        /// <summary>
        /// Writes the whole array to the given path, creating the file or overwriting an existing
        /// one. Any exception is shown in a message box with its full text.
        /// </summary>
        public bool ByteArrayToFile(string _FileName, byte[] _ByteArray)
        {
            try
            {
                // Open file for writing; the using block closes it even when the write fails
                using (System.IO.FileStream _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // Writes a block of bytes to this stream using data from a byte array. 
                    _FileStream.Write(_ByteArray, 0, _ByteArray.Length);
                }

                return true;
            }
            catch (Exception _Exception)
            {
                Helper.ShowMessageBox(_Exception.ToString());
            }

            // error occured, return false 
            return false;
        }
        public bool IsValidEmail(String Email)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^((\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)\s*[;,.]{0,1}\s*)+$");
            if (r.IsMatch(Email))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Base64-encodes the UTF-8 bytes, then makes the text URL-safe: '+' becomes '-', '/'
        /// becomes '_' and '=' padding is removed. For example, "??&gt;" gives "Pz8-" and "a" gives
        /// "YQ".
        /// </summary>
        public string Base64UrlEncode(string input)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(input))
                .Replace('+', '-')
                .Replace('/', '_')
                .Replace("=", "");
        }

        /// <summary>
        /// Created by the static field initializer, and the Instance property returns this object.
        /// </summary>
        private static PNRViewModel _instance = new PNRViewModel();
    }
}
