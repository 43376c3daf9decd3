/*
 * Singleton view model that turns the current booking file into grid rows, option objects and
 * report models for itinerary, e-ticket and SMS output. The constructor reads the booking file and
 * wraps it in a Processdata object for booking-model queries and a ProcessXMLData object for XML
 * ticket and flight-service queries, and the methods below query through these two.
 * FillPassengers, FillSegmentlist, FillTicketInfo and ProcessBookingfileInfo fill PassList, the
 * segment lists, the ticket rows and BookingFileInfo. The e-ticket, remark, SMS and GetProcessed*
 * segment methods read those afterwards, so the fill calls come first. Grid selections arrive
 * through SelectedPassList and SelectedSegList, and GetItineraryOptions and GetEticketOptions turn
 * the bound flags into strings. CityPairs and the journey-metrics cache grow across calls and are
 * not cleared anywhere in this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows;
using Travelport.MvvmHelper.ViewModels;
using Travelport.Smartpoint.CommonLibrary.Model;
using Zenvovex.DataLayer;
using Zenvovex.Models;
using Travelport.TravelData;
using Zenvovex.Common;
using System.Xml.Linq;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.Smartpoint.CommonLibrary.Helpers;

namespace Zenvovex.ViewModels
{
    public class PnrdataVM : ViewModelBase {
    /// <summary>
    /// Shared helper for agency details and for turning car rental, hotel and air vendor codes into
    /// display names. GetTravelAgencyDetails relies on its GetAgencyInformation call filling
    /// AgencyPCC, AgencyCity and AgencyCountry before those values are read.
    /// </summary>
    Utils util = new Utils();
    /// <summary>
    /// Static, so it is shared by every instance. Each constructor call overwrites it with the file
    /// returned by Helper.GetBookingFile, and BFile exposes whichever file was read last.
    /// </summary>
    private static BookingFile bookingFile;
    /// <summary>
    /// Booking-model query object over bookingFile. It supplies passengers, segments, ticket
    /// information, remarks, seats, statuses and decoded codes to the methods below.
    /// </summary>
    Processdata processpnr;
    /// <summary>
    /// XML query object over the same booking file. It gives per-passenger ticket data as
    /// XmlTicketInfoDisplay entries and per-flight service XML, from which meals are read.
    /// </summary>
    ProcessXMLData processxml;

    /// <summary>
    /// Both query objects are built from the file just read, so they always describe the same
    /// booking. Constructing any further instance also replaces the shared static file.
    /// </summary>
    public PnrdataVM() {
      bookingFile = Helper.GetBookingFile();
      this.processpnr = new Processdata(bookingFile);
      this.processxml = new ProcessXMLData(bookingFile);
    }

    /// <summary>
    /// Created when the type is initialised, which runs the constructor once and reads the booking
    /// file at that moment. Callers share this single instance through Instance.
    /// </summary>
    private static PnrdataVM _instance = new PnrdataVM();
    public static PnrdataVM Instance => _instance;
    public static BookingFile BFile => bookingFile;

    #region Message Properties
    /// <summary>
    /// Backing fields for the bound option flags. The fields set to true start switched on:
    /// consultant and weather info on the e-ticket, consultant on the itinerary, DOCS in both
    /// documents, additional info and segment grouping in both. The rest start false or null.
    /// GetItineraryOptions and GetEticketOptions show which flag feeds which document.
    /// </summary>
    private bool _showEtk24hrsFormat;
    private bool _showEtktItineraryRemarks;
    private string _selectedEtktDocumentType;
    private string _selectedEtktTemplate;
    private bool _showFareConstruction;
    private bool _showTaxBreakdown;
    private bool _showEtkConsultantInFooter;
    private bool _showEtkConsultant = true;
    private bool _showEtkWeatherInfo = true;
    private bool _showServiceCharge;
    private bool _showFare;
    private string _selectedItinTemplate;
    private string _selectedItinDocumentType;
    private bool _showConsultant = true;
    private bool _showWeatherInfo;
    private bool _showConsultantInFooter;
    private bool _showDOCSinItin = true;
    private bool _showDOCSinEtk = true;
    private bool _show24hrsFormat;
    private bool _separateItinerary;
    private bool _showBookingClass;
    private bool _showEtktBookingClass;
    private bool _showItineraryRemarks;
    private bool _showAdditionalInfo = true;
    private bool _showEtkAdditionalInfo = true;
    private bool _groupSegmentType = true;
    private bool _groupEtkSegmentType = true;


    /// <summary>
    /// Like every setter in this region, it raises PropertyChanged on each assignment, even when
    /// the value is unchanged. IsBusy is the only setter in the class that compares the value
    /// first.
    /// </summary>
    public bool ShowBookingClass
    {
      get
      {
        return this._showBookingClass;
      }
      set
      {
        this._showBookingClass = value;
        base.OnPropertyChanged("ShowBookingClass");
      }
    }

    /// <summary>
    /// E-ticket counterpart of ShowBookingClass. GetEticketOptions sends it under the name
    /// ShowBookingClass.
    /// </summary>
    public bool ShowEtktBookingClass
    {
      get
      {
        return this._showEtktBookingClass;
      }
      set
      {
        this._showEtktBookingClass = value;
        base.OnPropertyChanged("ShowEtktBookingClass");
      }
    }

    /// <summary>
    /// Itinerary-only flag. ProcessItineraryRemarks does not read it, so it reaches the report only
    /// as the ShowItineraryRemarks option string.
    /// </summary>
    public bool ShowItineraryRemarks
    {
      get
      {
        return this._showItineraryRemarks;
      }
      set
      {
        this._showItineraryRemarks = value;
        base.OnPropertyChanged("ShowItineraryRemarks");
      }
    }

    /// <summary>
    /// Sent only in the itinerary options, as the string SeparateItinerary.
    /// </summary>
    public bool SeparateItinerary
    {
      get
      {
        return this._separateItinerary;
      }
      set
      {
        this._separateItinerary = value;
        base.OnPropertyChanged("SeparateItinerary");
      }
    }
    /// <summary>
    /// Itinerary time-format flag, sent as Show24hrsFormat. The e-ticket uses ShowEtk24hrsFormat
    /// for the same option name.
    /// </summary>
    public bool Show24hrsFormat
    {
      get
      {
        return this._show24hrsFormat;
      }
      set
      {
        this._show24hrsFormat = value;
        base.OnPropertyChanged("Show24hrsFormat");
      }
    }

    /// <summary>
    /// Starts true. ShowConsultant and ShowConsultantInFooter travel as two separate strings in the
    /// itinerary options.
    /// </summary>
    public bool ShowConsultant
    {
      get
      {
        return this._showConsultant;
      }
      set
      {
        this._showConsultant = value;
        base.OnPropertyChanged("ShowConsultant");
      }
    }

    public bool ShowConsultantInFooter
    {
      get
      {
        return this._showConsultantInFooter;
      }
      set
      {
        this._showConsultantInFooter = value;
        base.OnPropertyChanged("ShowConsultantInFooter");
      }
    }

    /// <summary>
    /// Goes into the itinerary options as ShowDOCS. GetProcessedAirSegments also passes its string
    /// form, "True" or "False", to GetSegmentPassengerProgrammaticSsr for every passenger on the
    /// segment.
    /// </summary>
    public bool ShowDOCSinItin
    {
      get
      {
        return this._showDOCSinItin;
      }
      set
      {
        this._showDOCSinItin = value;
        base.OnPropertyChanged("ShowDOCSinItin");
      }
    }

    /// <summary>
    /// E-ticket counterpart of ShowDOCSinItin. GetEticketOptions sends it under the name ShowDOCS.
    /// </summary>
    public bool ShowDOCSinEtk
    {
      get
      {
        return this._showDOCSinEtk;
      }
      set
      {
        this._showDOCSinEtk = value;
        base.OnPropertyChanged("ShowDOCSinEtk");
      }
    }

    /// <summary>
    /// Starts false, whereas the e-ticket weather flag starts true.
    /// </summary>
    public bool ShowWeatherInfo
    {
      get
      {
        return this._showWeatherInfo;
      }
      set
      {
        this._showWeatherInfo = value;
        base.OnPropertyChanged("ShowWeatherInfo");
      }
    }

    /// <summary>
    /// Free string choices rather than flags. They are copied unchanged into SDocumentType and
    /// SelectedTemplate and stay null until something sets them.
    /// </summary>
    public string SelectedItinDocumentType
    {
      get
      {
        return this._selectedItinDocumentType;
      }
      set
      {
        this._selectedItinDocumentType = value;
        base.OnPropertyChanged("SelectedItinDocumentType");
      }
    }

    public string SelectedItinTemplate
    {
      get
      {
        return this._selectedItinTemplate;
      }
      set
      {
        this._selectedItinTemplate = value;
        base.OnPropertyChanged("SelectedItinTemplate");
      }
    }

    /// <summary>
    /// ShowFare, ShowServiceCharge, ShowFareConstruction and ShowTaxBreakdown are read only by
    /// GetEticketOptions.
    /// </summary>
    public bool ShowFare
    {
      get
      {
        return this._showFare;
      }
      set
      {
        this._showFare = value;
        base.OnPropertyChanged("ShowFare");
      }
    }

    public bool ShowServiceCharge
    {
      get
      {
        return this._showServiceCharge;
      }
      set
      {
        this._showServiceCharge = value;
        base.OnPropertyChanged("ShowServiceCharge");
      }
    }
    public bool ShowEtkWeatherInfo
    {
      get
      {
        return this._showEtkWeatherInfo;
      }
      set
      {
        this._showEtkWeatherInfo = value;
        base.OnPropertyChanged("ShowEtkWeatherInfo");
      }
    }

    public bool ShowEtkConsultant
    {
      get
      {
        return this._showEtkConsultant;
      }
      set
      {
        this._showEtkConsultant = value;
        base.OnPropertyChanged("ShowEtkConsultant");
      }
    }

    public bool ShowEtkConsultantInFooter
    {
      get
      {
        return this._showEtkConsultantInFooter;
      }
      set
      {
        this._showEtkConsultantInFooter = value;
        base.OnPropertyChanged("ShowEtkConsultantInFooter");
      }
    }

    public bool ShowFareConstruction
    {
      get
      {
        return this._showFareConstruction;
      }
      set
      {
        this._showFareConstruction = value;
        base.OnPropertyChanged("ShowFareConstruction");
      }
    }

    public bool ShowTaxBreakdown
    {
      get
      {
        return this._showTaxBreakdown;
      }
      set
      {
        this._showTaxBreakdown = value;
        base.OnPropertyChanged("ShowTaxBreakdown");
      }
    }

    /// <summary>
    /// E-ticket template name, copied unchanged into SelectedTemplate by GetEticketOptions.
    /// </summary>
    public string SelectedEtktTemplate
    {
      get
      {
        return this._selectedEtktTemplate;
      }
      set
      {
        this._selectedEtktTemplate = value;
        base.OnPropertyChanged("SelectedEtktTemplate");
      }
    }

    public string SelectedEtktDocumentType
    {
      get
      {
        return this._selectedEtktDocumentType;
      }
      set
      {
        this._selectedEtktDocumentType = value;
        base.OnPropertyChanged("SelectedEtktDocumentType");
      }
    }

    public bool ShowEtktItineraryRemarks
    {
      get
      {
        return this._showEtktItineraryRemarks;
      }
      set
      {
        this._showEtktItineraryRemarks = value;
        base.OnPropertyChanged("ShowEtktItineraryRemarks");
      }
    }
    public bool ShowEtk24hrsFormat
    {
      get
      {
        return this._showEtk24hrsFormat;
      }
      set
      {
        this._showEtk24hrsFormat = value;
        base.OnPropertyChanged("ShowEtk24hrsFormat");
      }
    }

    public bool ShowAdditionalInfo
    {
      get
      {
        return this._showAdditionalInfo;
      }
      set
      {
        this._showAdditionalInfo = value;
        base.OnPropertyChanged("ShowAdditionalInfo");
      }
    }

    public bool ShowEtkAdditionalInfo
    {
      get
      {
        return this._showEtkAdditionalInfo;
      }
      set
      {
        this._showEtkAdditionalInfo = value;
        base.OnPropertyChanged("ShowEtkAdditionalInfo");
      }
    }


    /// <summary>
    /// Starts true. GroupSegmentType goes to the itinerary options and GroupEtkSegmentType to the
    /// e-ticket options.
    /// </summary>
    public bool GroupSegmentType
    {
      get
      {
        return this._groupSegmentType;
      }
      set
      {
        this._groupSegmentType = value;
        base.OnPropertyChanged("GroupSegmentType");
      }
    }

    public bool GroupEtkSegmentType
    {
      get
      {
        return this._groupEtkSegmentType;
      }
      set
      {
        this._groupEtkSegmentType = value;
        base.OnPropertyChanged("GroupEtkSegmentType");
      }
    }

    #endregion

    #region Properties for UI
    /// <summary>
    /// The selection lists start empty rather than null. ProcessPassengers, ProcessSMSMessage and
    /// the segment builders therefore loop zero times when nothing is selected yet.
    /// </summary>
    private ObservableCollection<DgridPassenger> _selectedPassList = new ObservableCollection<DgridPassenger>();
      private ObservableCollection<DgridSegment> _selectedSegList = new ObservableCollection<DgridSegment>();
      private ObservableCollection<DgridTicketsInfo> _selectedTicketInfoList = new ObservableCollection<DgridTicketsInfo>();

      /// <summary>
      /// FillPassengers assigns the backing field directly. Replacing the list there raises no
      /// PropertyChanged for PassViewList; only the setter does.
      /// </summary>
      public ObservableCollection<DgridPassenger> PassViewList
      {
        get
        {
          return this._passViewList;
        }
        set
        {
          this._passViewList = value;
          base.OnPropertyChanged("PassViewList");
        }
      }

      /// <summary>
      /// Filled by FillSegmentlist through its backing field. GetEticketSegments later looks rows
      /// up in this same collection by segment number.
      /// </summary>
      public ObservableCollection<DgridSegment> SegViewList
      {
        get
        {
          return this._segViewList;
        }
        set
        {
          this._segViewList = value;
          base.OnPropertyChanged("SegViewList");
        }
      }

      /// <summary>
      /// Filled by FillTicketInfo through its backing field. It holds one row per unused ticket
      /// whose passenger could be resolved.
      /// </summary>
      public ObservableCollection<DgridTicketsInfo> TicketInfo
      {
        get
        {
          return this._ticketInfo;
        }
        set
        {
          this._ticketInfo = value;
          base.OnPropertyChanged("TicketInfo");
        }
      }

      /// <summary>
      /// Passengers chosen in the grid. Each DgridPassNumber is used to fetch the Person again from
      /// the booking model.
      /// </summary>
      public ObservableCollection<DgridPassenger> SelectedPassList
      {
        get
        {
          return this._selectedPassList;
        }
        set
        {
          this._selectedPassList = value;
          base.OnPropertyChanged("SelectedPassList");
        }
      }

      public ObservableCollection<DgridTicketsInfo> SelectedTicketInfoList
      {
        get
        {
          return this._selectedTicketInfoList;
        }
        set
        {
          this._selectedTicketInfoList = value;
          base.OnPropertyChanged("SelectedTicketInfoList");
        }
      }

      /// <summary>
      /// Segments chosen in the grid. ProcessSelectedPassengerTickets and ProcessSMSMessage keep
      /// only rows whose DgridSegmentType is exactly "Air", while ProcessItineraryRemarks uses
      /// every selected row.
      /// </summary>
      public ObservableCollection<DgridSegment> SelectedSegList
      {
        get
        {
          return this._selectedSegList;
        }
        set
        {
          this._selectedSegList = value;
          base.OnPropertyChanged("SelectedSegList");
        }
      }

      /// <summary>
      /// The plain properties over these fields raise no change notification. They pass results
      /// from one method to the next rather than hold bound UI state.
      /// </summary>
      private List<BookingfileInfo> bookingFileInfo;
      private List<XmlTicketInfoDisplay> xmlTicketInfoDisplayList;
      private List<Passenger> processedPassengers;
      private ETicketDetails e_ticketDetails;
      private ItineraryOptions itineraryOptions;
      private EticketOptions eticketOptions;
      private SMSOptions sMSOptions;
      private TravelAgencyDetails h_agencyDetails;

      /// <summary>
      /// Set by ProcessBookingfileInfo. ProcessEtickets takes the record locator and form of
      /// payment from its first entry. The air segment builders call Exists on it to decide whether
      /// to look up seats and confirmation codes, so it must be filled before those run.
      /// </summary>
      public List<BookingfileInfo> BookingFileInfo
      {
        get
        {
          return this.bookingFileInfo;
        }
        set
        {
          this.bookingFileInfo = value;
        }
      }

      public List<Passenger> ProcessedPassengers
      {
        get
        {
          return this.processedPassengers;
        }
        set
        {
          this.processedPassengers = value;
        }
      }

      /// <summary>
      /// ProcessEtickets replaces this object on each call, fills it field by field and returns it.
      /// </summary>
      public ETicketDetails ETicketDetails
      {
        get
        {
          return this.e_ticketDetails;
        }
        set
        {
          this.e_ticketDetails = value;
        }
      }

      /// <summary>
      /// FillTicketInfo writes it for all passengers and ProcessSMSMessage for the selected ones.
      /// GetProcessedAirSegments and GetProcessedSMSAirSegments read whichever was written last.
      /// </summary>
      public List<XmlTicketInfoDisplay> XmlTicketInfoDisplayList
      {
        get
        {
          return this.xmlTicketInfoDisplayList;
        }
        set
        {
          this.xmlTicketInfoDisplayList = value;
        }
      }

      public ItineraryOptions ItineraryOptions
      {
        get
        {
          return this.itineraryOptions;
        }
        set
        {
          this.itineraryOptions = value;
        }
      }

      public EticketOptions EticketOptions
      {
        get
        {
          return this.eticketOptions;
        }
        set
        {
          this.eticketOptions = value;
        }
      }
      public SMSOptions SMSOptions
      {
        get
        {
          return this.sMSOptions;
        }
        set
        {
          this.sMSOptions = value;
        }
      }

      public string DocumentName
      {
        get
        {
          return this.documentName;
        }
        set
        {
          this.documentName = value;
        }
      }

      public bool MergePassgrTickets
      {
        get
        {
          return this.mergePassgrTickets;
        }
        set
        {
          this.mergePassgrTickets = value;
        }
      }

      /// <summary>
      /// Backed by passengerNumber. It is copied into the e-ticket options as an int, unlike the
      /// flags, which travel as strings.
      /// </summary>
      public int EticketPassgerNum
      {
        get
        {
          return this.passengerNumber;
        }
        set
        {
          this.passengerNumber = value;
        }
      }

      public bool EmailSysGenerated
      {
        get
        {
          return this.emailSysGenerated;
        }
        set
        {
          this.emailSysGenerated = value;
        }
      }

      /// <summary>
      /// The four segment lists start empty and are replaced together by FillSegmentlist.
      /// GetProcessedHotelSegments, GetProcessedCarRentalSegments and GetAssociatedRemark read them
      /// afterwards.
      /// </summary>
      public List<HotelSegment> HotelSegmentList
      {
        get
        {
          return this.hotelSegmentList;
        }
        set
        {
          this.hotelSegmentList = value;
        }
      }

      public List<CarRentalSegment> CarSegmentList
      {
        get
        {
          return this.carSegmentList;
        }
        set
        {
          this.carSegmentList = value;
        }
      }

      public List<AirSegment> AirSegmentList
      {
        get
        {
          return this.airSegmentList;
        }
        set
        {
          this.airSegmentList = value;
        }
      }

      public List<Segment> SegmentList
      {
        get
        {
          return this.segmentList;
        }
        set
        {
          this.segmentList = value;
        }
      }
      /// <summary>
      /// Asked from the booking model on every read, not cached.
      /// </summary>
      public bool HasAirSegments
      {
        get
        {
          return this.processpnr.IsAirSegmentsExists();
        }
      }
      public ObservableCollection<DgridSegment> AdditionalSelectedSegList
      {
        get
        {
          return this._additionalSelectedSegList;
        }
        set
        {
          this._additionalSelectedSegList = value;
          base.OnPropertyChanged("AdditionalSelectedSegList");
        }
      }

      private bool emailSysGenerated;
      private bool mergePassgrTickets;
      private bool _isBusy;
      private int passengerNumber;
      private string documentName;
      private ObservableCollection<DgridTicketsInfo> _ticketInfo;
      private ObservableCollection<DgridPassenger> _passViewList;
      private ObservableCollection<DgridSegment> _segViewList;
      private List<Segment> segmentList = new List<Segment>();
      private List<AirSegment> airSegmentList = new List<AirSegment>();
      private List<CarRentalSegment> carSegmentList = new List<CarRentalSegment>();
      private List<HotelSegment> hotelSegmentList = new List<HotelSegment>();
      private ObservableCollection<DgridSegment> _additionalSelectedSegList = new ObservableCollection<DgridSegment>();
      private List<int> p_passengerNumberList = new List<int>();
      /// <summary>
      /// Cache of journey metrics keyed by segment number, filled lazily by
      /// GetProcessedAirSegments. It is private and nothing in the class clears it, so on the
      /// shared instance each segment's metrics are computed once.
      /// </summary>
      private Dictionary<int, SegmentJourneyMetrics> segmentJourneyMetricsDict = new Dictionary<int, SegmentJourneyMetrics>();



      #endregion

      #region SMSMessageText

      /// <summary>
      /// ProcessSMSMessage writes this field directly. That call raises no PropertyChanged for
      /// SMSMessageText; only assignments through the setter do.
      /// </summary>
      private string _smsMessageText = string.Empty;

      public string SMSMessageText
      {
        get
        {
          return this._smsMessageText;
        }
        set
        {
          this._smsMessageText = value;
          base.OnPropertyChanged("SMSMessageText");
        }
      }

      #endregion

      /// <summary>
      /// Raises PropertyChanged only when the value really changes. Setting true twice in a row
      /// notifies once.
      /// </summary>
      public bool IsBusy
      {
        get
        {
          return this._isBusy;
        }
        set
        {
          if (value != this._isBusy)
          {
            this._isBusy = value;
            this.OnPropertyChanged("IsBusy");
          }
        }
      }

      #region Methods

      /// <summary>
      /// Set by FillPassengers from the booking model. FillTicketInfo iterates it and uses it to
      /// match ticket associations to passengers, so FillPassengers runs first.
      /// </summary>
      public List<Person> PassList { get; set; }

      public TravelAgencyDetails TravelAgencyDetails
      {
        get
        {
          return this.h_agencyDetails;
        }
        set
        {
          this.h_agencyDetails = value;
        }
      }
      /// <summary>
      /// Expected to hold a "consultant" object. GetTravelAgencyDetails reads consultant and
      /// organisation fields from it.
      /// </summary>
      public JObject UserObj { get; set; }
      /// <summary>
      /// Shared list of distinct city codes with city and country names. ProcessEtickets and
      /// GetProcessedAirSegments create it when it is null and add each origin or destination code
      /// not yet present. Both options builders pass this same list reference, so the options
      /// reflect every segment processed so far.
      /// </summary>
      public List<TravellerCity> CityPairs { get; set; }

      /// <summary>
      /// Snapshots the itinerary flags as strings: bool.ToString gives "True" or "False", so a
      /// checked flag becomes "True". The result is also kept in itineraryOptions, so the
      /// ItineraryOptions property returns the last snapshot. ShowBaggageDetails is always null and
      /// RptVersion is a fixed string.
      /// </summary>
      public ItineraryOptions GetItineraryOptions()
      {
        itineraryOptions = new ItineraryOptions
        {
          Document = "itinerary",
          DocumentName = this.DocumentName,
          ShowItineraryRemarks = ShowItineraryRemarks.ToString(),
          ShowBookingClass = ShowBookingClass.ToString(),
          SDocumentType = SelectedItinDocumentType,
          SelectedTemplate = SelectedItinTemplate,
          ShowBaggageDetails = null,
          Show24hrsFormat = Show24hrsFormat.ToString(),
          ShowWeatherInfo = ShowWeatherInfo.ToString(),
          SeparateItinerary = SeparateItinerary.ToString(),
          ShowConsultant = ShowConsultant.ToString(),
          ShowConsultantInFooter = ShowConsultantInFooter.ToString(),
          EmailSysGenerated = this.EmailSysGenerated,
          ShowDOCS = ShowDOCSinItin.ToString(),
          ShowAdditionalInfo = ShowAdditionalInfo.ToString(),
          GroupSegmentType = this.GroupSegmentType.ToString(),
          CityPairs = this.CityPairs,
          RptVersion = "4.2"
        };

        return itineraryOptions;
      }

      /// <summary>
      /// Same pattern for the e-ticket, using the Etk and Etkt flags plus the fare, tax and
      /// service-charge flags. EticketPassgerNum and EmailSysGenerated keep their own types, and
      /// the other flags become "True" or "False". The result is also kept in eticketOptions.
      /// </summary>
      public EticketOptions GetEticketOptions()
      {
        eticketOptions = new EticketOptions
        {
          Document = "eticket",
          DocumentName = this.DocumentName,
          EticketPassgerNum = this.EticketPassgerNum,
          MergePassgrTickets = MergePassgrTickets.ToString(),
          SDocumentType = SelectedEtktDocumentType,
          SelectedTemplate = SelectedEtktTemplate,
          ShowBookingClass = ShowEtktBookingClass.ToString(),
          ShowServiceCharge = ShowServiceCharge.ToString(),
          ShowItineraryRemarks = ShowEtktItineraryRemarks.ToString(),
          ShowFare = ShowFare.ToString(),
          ShowFareConstruction = ShowFareConstruction.ToString(),
          ShowTaxBreakdown = ShowTaxBreakdown.ToString(),
          ShowBaggageDetails = null,
          Show24hrsFormat = ShowEtk24hrsFormat.ToString(),
          ShowWeatherInfo = ShowEtkWeatherInfo.ToString(),
          ShowConsultant = ShowEtkConsultant.ToString(),
          ShowConsultantInFooter = ShowEtkConsultantInFooter.ToString(),
          EmailSysGenerated = this.EmailSysGenerated,
          ShowDOCS = ShowDOCSinEtk.ToString(),
          ShowEtkAdditionalInfo = ShowEtkAdditionalInfo.ToString(),
          GroupEtkSegmentType = this.GroupEtkSegmentType.ToString(),
          CityPairs = this.CityPairs,
          RptVersion = "4.2"
        };

        return eticketOptions;
      }

      /// <summary>
      /// Fixes the template to "default", the only template FormatSMSText formats. SMSOptions stays
      /// null until this runs, so it has to run before ProcessSMSMessage.
      /// </summary>
      public SMSOptions GetSMSOptions() {
        this.sMSOptions = new SMSOptions {
          MessageFooter = string.Empty,
          Template = "default"

        };

        return sMSOptions;
      }

      /// <summary>
      /// Reads our passengers from the Travelport SDK model classes, and returns a list for our viewmodel to use.
      /// </summary>
      /// <returns></returns>
      public ObservableCollection<DgridPassenger> FillPassengers()
      {
      // When the booking model returns a null passenger list, the grid list stays empty and
      // PassList keeps the null.
      this.PassList = this.processpnr.GetPassengers();
      this._passViewList = new ObservableCollection<DgridPassenger>();
        if (this.PassList != null) {
          foreach(var p in this.PassList) {
            int sPassenger = p.PassengerNumber;
            // The grid name is the last name, a space, then the first name with prefix, e.g. "DOE"
            // and "JANE MS" give "DOE JANE MS". Ticket rows and ProcessPassengers use "DOE, JANE
            // MS" instead.
            string sFullName = p.LastName + " " + p.FirstNameAndPrefix;
            _passViewList.Add(new DgridPassenger(){ DgridPassNumber = sPassenger, DgridFullName = sFullName, DgridFirstName = p.FirstNameAndPrefix, DgridLasttName = p.LastName });
          }
        }

        return _passViewList;
      }

      /// <summary>
      /// Reads our segments from the Travelport SDK model classes, and returns a list for our viewmodel to use.
      /// </summary>
      /// <returns></returns>
      public ObservableCollection<DgridSegment> FillSegmentlist()
      {
      // All four lists are refreshed from the booking model before any rows are built. The
      // per-type lookups below and the later GetProcessed* methods therefore work from the same
      // snapshot.
      this.airSegmentList = this.processpnr.GetAirSegments();
      this.hotelSegmentList = this.processpnr.GetHotelSegments();
      this.carSegmentList = this.processpnr.GetCarRentalSegments();
      this.segmentList = this.processpnr.GetSegments();

      this._segViewList = new ObservableCollection<DgridSegment>();

      // SegmentList returns the list assigned just above; a booking without segments yields an
      // empty grid.
      if (this.SegmentList.Any())
      {
        foreach (Segment s in this.SegmentList)
        {

          // The enum name picks the branch by substring, tried in the order Air, Hotel, CarRental,
          // Other. Any type whose name contains "Air" is handled as a flight.
          string sSegmentType = Enum.GetName(typeof(SegmentType), s.SegmentType);
          if (sSegmentType.Contains("Air"))
          {
 
            // The air row is filled from the AirSegmentList entry with the same segment number,
            // not from the generic Segment.
            var sAirSegment = this.AirSegmentList.Where(sn => sn.SegmentNumber == s.SegmentNumber).FirstOrDefault();

            // Segments already flown get no row, so they cannot be selected, and looking up their
            // number in the grid list finds nothing.
            if (sAirSegment.FlightHaveBeenFlown == false)
            {
              int sSegmentNumber = sAirSegment.SegmentNumber;
              string sCarrierCode = sAirSegment.Carrier.Code;
              int sFlightNumber = sAirSegment.FlightNumber;
              string sOriginCity = sAirSegment.Origin.CityName;
              // Dates use "dd-MMM-yyyy": two-digit day, abbreviated month name and four-digit
              // year. Two spaces and the short time follow, and the form of that time depends on
              // the current culture.
              string sStartDate = sAirSegment.StartDateTime.ToString("dd-MMM-yyyy") + "  " + sAirSegment.StartDateTime.ToShortTimeString();
              string sDestinationCity = sAirSegment.Destination.CityName;
              string sEndDate = sAirSegment.EndDateTime.ToString("dd-MMM-yyyy") + "  " + sAirSegment.EndDateTime.ToShortTimeString();
              // The display text joins carrier code and flight number, then origin and destination
              // cities with their times. For example, carrier "XY" and flight 100 give "XY100 -
              // Origin (start)  - Destination (end) ".
              string sSegmentString = sCarrierCode + sFlightNumber + " - " + sOriginCity + " (" + sStartDate + ")  - " + sDestinationCity + " (" + sEndDate + ") ";

              _segViewList.Add(new DgridSegment()
              {
                DgridSegmentNumber = sSegmentNumber,
                DgridCarrierCode = sCarrierCode,
                DgridFlightNumber = sFlightNumber,
                DgridOriginCity = sOriginCity,
                DgridStartDateTime = sStartDate,
                DgridDestinationCity = sDestinationCity,
                DgridEndDateTime = sEndDate,
                DgridSegmentType = sSegmentType,
                DgridSegmentSubType = string.Empty,
                DgridVendorName = sAirSegment.Carrier.Name,
                DgridSegmentString = sSegmentString
              });
            }
          }
          else if (sSegmentType.Contains("Hotel"))
          {
            // Hotel rows carry the vendor code as carrier code, flight number 0 and no
            // destination. The vendor name stays "ZZ" when the vendor code is "ZZ" and otherwise
            // becomes the property name.
            var sHotelSegment = this.HotelSegmentList.Where(htls => htls.SegmentNumber == s.SegmentNumber).FirstOrDefault();

            int sSegmentNumber = sHotelSegment.SegmentNumber;
            string sVendorName = "ZZ";
            if (!sHotelSegment.Vendor.Code.Equals("ZZ"))
            {
              sVendorName = sHotelSegment.PropertyName;
            }
            string sCarrierCode = sHotelSegment.Vendor.Code;
            int sFlightNumber = 0;
            string sOriginCity = sHotelSegment.PropertyLocation.CityName;
            string sStartDate = sHotelSegment.StartDateTime.ToString("dd-MMM-yyyy") + "  " + sHotelSegment.StartDateTime.ToShortTimeString();
            string sDestinationCity = string.Empty;
            string sEndDate = sHotelSegment.EndDateTime.ToString("dd-MMM-yyyy") + "  " + sHotelSegment.EndDateTime.ToShortTimeString();
            string sSegmentString = "HOTEL" + " - " + sVendorName + " - " + sOriginCity + " (" + sStartDate + ")  -  (" + sEndDate + ") ";

            _segViewList.Add(new DgridSegment()
            {
              DgridSegmentNumber = sSegmentNumber,
              DgridCarrierCode = sCarrierCode,
              DgridFlightNumber = sFlightNumber,
              DgridOriginCity = sOriginCity,
              DgridStartDateTime = sStartDate,
              DgridDestinationCity = sDestinationCity,
              DgridEndDateTime = sEndDate,
              DgridSegmentType = sSegmentType,
              DgridSegmentSubType = "Hotel",
              DgridVendorName = sVendorName,
              DgridSegmentString = sSegmentString
            });
          }
          else if (sSegmentType.Contains("CarRental"))
          {
            // Car rows show dates without times. The vendor name comes from util's car rental
            // decoding unless the code is "ZZ".
            var sCarSegment = this.CarSegmentList.Where(crs => crs.SegmentNumber == s.SegmentNumber).FirstOrDefault();

            int sSegmentNumber = sCarSegment.SegmentNumber;
            string sVendorName = "ZZ";
            if (!sCarSegment.Vendor.Code.Equals("ZZ"))
            {
              sVendorName = util.DecodeCarRentalVendorCodes(sCarSegment.Vendor.Code);
            }
            string sCarrierCode = sCarSegment.Vendor.Code;
            int sFlightNumber = 0;
            string sOriginCity = sCarSegment.Location.CityName;
            string sStartDate = sCarSegment.StartDateTime.ToString("dd-MMM-yyyy");
            string sDestinationCity = string.Empty;
            string sEndDate = sCarSegment.EndDateTime.ToString("dd-MMM-yyyy");
            string sSegmentString = "CAR" + " - " + sVendorName + " - " + sOriginCity + " (" + sStartDate + ") ";

            _segViewList.Add(new DgridSegment()
            {
              DgridSegmentNumber = sSegmentNumber,
              DgridCarrierCode = sCarrierCode,
              DgridFlightNumber = sFlightNumber,
              DgridOriginCity = sOriginCity,
              DgridStartDateTime = sStartDate,
              DgridDestinationCity = sDestinationCity,
              DgridEndDateTime = sEndDate,
              DgridSegmentType = sSegmentType,
              DgridSegmentSubType = "Car",
              DgridVendorName = sVendorName,
              DgridSegmentString = sSegmentString
            });
          }
          else if (sSegmentType.Contains("Other"))
          {
            // Other segments are cast to OtherSegment and tested with three separate ifs, not
            // else-if. A subtype containing more than one of "HTL", "CAR" and "SUR" therefore
            // yields one row per match, all with the same segment number, and a subtype containing
            // none yields no row.
            OtherSegment oSeg = (OtherSegment)s;
            if (oSeg.SegmentSubtype.Contains("HTL"))
            {
              int sSegmentNumber = oSeg.SegmentNumber;
              string sVendorName = "ZZ";
              if (!oSeg.VendorCode.Equals("ZZ"))
              {
                // Hotel-type other segments decode the vendor through util's hotel table, whereas
                // booked hotel segments show the property name.
                sVendorName = util.DecodeHotelVendorCodes(oSeg.VendorCode);
              }
              string sCarrierCode = oSeg.VendorCode;
              int sFlightNumber = 0;
              string sOriginCity = oSeg.StartLocation.CityName;
              string sStartDate = oSeg.StartDateTime.ToString("dd-MMM-yyyy") + "  " + oSeg.StartDateTime.ToShortTimeString();
              string sDestinationCity = string.Empty;
              string sEndDate = oSeg.EndDateTime.ToString("dd-MMM-yyyy") + "  " + oSeg.EndDateTime.ToShortTimeString();
              string sSegmentString = "HOTEL" + " - " + sVendorName + " - " + sOriginCity + " (" + sStartDate + ")  -  (" + sEndDate + ") ";

              _segViewList.Add(new DgridSegment()
              {
                DgridSegmentNumber = sSegmentNumber,
                DgridCarrierCode = sCarrierCode,
                DgridFlightNumber = sFlightNumber,
                DgridOriginCity = sOriginCity,
                DgridStartDateTime = sStartDate,
                DgridDestinationCity = sDestinationCity,
                DgridEndDateTime = sEndDate,
                DgridSegmentType = sSegmentType,
                DgridSegmentSubType = "Hotel",
                DgridVendorName = sVendorName,
                DgridSegmentString = sSegmentString
              });
            }
            if (oSeg.SegmentSubtype.Contains("CAR"))
            {
              int sSegmentNumber = oSeg.SegmentNumber;
              string sVendorName = "ZZ";
              if (!oSeg.VendorCode.Equals("ZZ"))
              {
                sVendorName = util.DecodeCarRentalVendorCodes(oSeg.VendorCode);
              }
              string sCarrierCode = oSeg.VendorCode;
              int sFlightNumber = 0;
              string sOriginCity = oSeg.StartLocation.CityName;
              string sStartDate = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
              string sDestinationCity = string.Empty;
              string sEndDate = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
              string sSegmentString = "CAR" + " - " + sVendorName + " - " + sOriginCity + " (" + sStartDate + ") ";

              _segViewList.Add(new DgridSegment()
              {
                DgridSegmentNumber = sSegmentNumber,
                DgridCarrierCode = sCarrierCode,
                DgridFlightNumber = sFlightNumber,
                DgridOriginCity = sOriginCity,
                DgridStartDateTime = sStartDate,
                DgridDestinationCity = sDestinationCity,
                DgridEndDateTime = sEndDate,
                DgridSegmentType = sSegmentType,
                DgridSegmentSubType = "Car",
                DgridVendorName = sVendorName,
                DgridSegmentString = sSegmentString
              });
            }
            if (oSeg.SegmentSubtype.Contains("SUR"))
            {
              int sSegmentNumber = oSeg.SegmentNumber;
              string sVendorName = oSeg.VendorCode;
              // The raw vendor code is shown unless the air vendor cache holds that code, in which
              // case its short name is used.
              if (Travelport.Smartpoint.CommonLibrary.Helpers.TravelDataCacheHelper.Instance.AirVendorObservableCollection.Where(vc => vc.Code == oSeg.VendorCode).Any())
              {
                sVendorName = util.DecodeAirVendors(oSeg.VendorCode).ShortName;
              }
              string sCarrierCode = oSeg.VendorCode;
              int sFlightNumber = 0;
              string sOriginCity = oSeg.StartLocation.CityName;
              string sStartDate = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
              string sDestinationCity = string.Empty;
              string sEndDate = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
              string sSegmentString = "SURFACE" + " - " + sVendorName + " - " + sOriginCity + " (" + sStartDate + ") ";

              _segViewList.Add(new DgridSegment()
              {
                DgridSegmentNumber = sSegmentNumber,
                DgridCarrierCode = sCarrierCode,
                DgridFlightNumber = sFlightNumber,
                DgridOriginCity = sOriginCity,
                DgridStartDateTime = sStartDate,
                DgridDestinationCity = sDestinationCity,
                DgridEndDateTime = sEndDate,
                DgridSegmentType = sSegmentType,
                DgridSegmentSubType = "Surface",
                DgridVendorName = sVendorName,
                DgridSegmentString = sSegmentString
              });
            }
          }
        }
      }
        return _segViewList;
      }


      /// <summary>
      /// Takes our passenger ID list, and uses XML data to get ticket numbers, storing everything in our list for use by our viewmodel.
      /// </summary>
      /// <returns></returns>
      public ObservableCollection<DgridTicketsInfo> FillTicketInfo()
      {
        // Both output lists are rebuilt on every call. The only input read from the view model is
        // PassList from FillPassengers, and passenger number 0 is left out of the XML query.
        _ticketInfo = new ObservableCollection<DgridTicketsInfo>();
        XmlTicketInfoDisplayList = new List<XmlTicketInfoDisplay>();
        List<int> psgrNumberList = new List<int>();
        if (this.PassList.Any())
        {
          foreach (Person p in this.PassList)
          {
            if (p.PassengerNumber != 0) { 
              psgrNumberList.Add(p.PassengerNumber);
            }
          }
        }
        // XML ticket data is fetched only when the booking reports ticket numbers and at least one
        // nonzero passenger number exists; otherwise the empty collection is returned.
        bool hasTickets = this.processpnr.IsTicketNumberExists();
        if (hasTickets && psgrNumberList.Any())
        {
          // This replaces XmlTicketInfoDisplayList for all collected passengers. The segment
          // builders later read baggage and ticket numbers from it.
          this.XmlTicketInfoDisplayList = this.processxml.GetXmlTicketInfoDisplayList(psgrNumberList);
          foreach (var t in this.XmlTicketInfoDisplayList)
          {
            // A null display entry falls back to a fresh XmlValidTicketInfo instead of being
            // skipped.
            XmlValidTicketInfo xmlTickInfo = new XmlValidTicketInfo();
            if (t != null)
            {
              xmlTickInfo = t.XmlValidTicketInfo;
            }
            var sXmlTickList = xmlTickInfo.XmlTickets;
            // Every ticket in this entry is first attributed to the entry's PassengerNumber.
            int sPassengerNumber = xmlTickInfo.PassengerNumber;
            if (sXmlTickList.Any()) {
              foreach (var s in sXmlTickList)
              {
                var eTicketNum = new ETicketNum();
                if (s != null)
                {
                  eTicketNum = s.ETicketNum;
                }
                // The number is the airline code plus the first ticket number, with "-" and the
                // last number appended when there is one. For example, AirV "123", FirstTkNum
                // "4567" and LastTkNum "89" give "1234567-89"; with no LastTkNum the result is
                // "1234567". ProcessEtickets and the segment builders build numbers the same way.
                string aRL = eTicketNum.AirV + eTicketNum.FirstTkNum;
                string lAST_tk_num = eTicketNum.LastTkNum;
                string t_number = string.IsNullOrEmpty(eTicketNum.LastTkNum) ? aRL : aRL + "-" + lAST_tk_num;
                this.processpnr.TicketHasFiledFare(t_number);
                bool isUsedTicket = false;
                // A row is added for a ticket not marked as used, once a matching passenger is
                // found. The markup always starts at 0 for the user to edit.
                if (s.UsedTicket)
                {
                  isUsedTicket = true;
                }
                if (!isUsedTicket) { 
                  var assocPassList = s.AssocPsgrs;
                  PsgrAry sPassAry = new PsgrAry();
                  Person sPassenger = new Person();
                  // The passenger is resolved by the entry's passenger number. If that finds
                  // nobody and the ticket lists associated passengers, PassList is searched for
                  // the person whose PassengerNumber, LastNameNumber and FirstNameNumber equal the
                  // parsed AbsNameNum, LNameNum and PsgrNum. int.Parse throws on text that is not
                  // a whole number.
                  sPassenger = this.processpnr.GetPassenger(sPassengerNumber);
                  if (sPassenger == null && assocPassList != null) {
                    sPassAry = assocPassList.PsgrAry;
                    Psgr psgr = sPassAry.Psgr;
                    sPassenger = this.PassList.Where(p => p.PassengerNumber == int.Parse(psgr.AbsNameNum) && p.LastNameNumber == int.Parse(psgr.LNameNum) && p.FirstNameNumber == int.Parse(psgr.PsgrNum)).FirstOrDefault();
                  }

                  // A ticket whose passenger cannot be resolved adds no row.
                  if (sPassenger != null) {
                    int sPassengerNum = sPassenger.PassengerNumber;
                    string sLastName = sPassenger.LastName;
                    string sPassName = sPassenger.LastName + ", " + sPassenger.FirstNameAndPrefix;
                    // The passenger type appears as its enum name. The row's DgridMarkupAmount is
                    // the value ProcessEtickets later adds to the base and total amounts.
                    string sPaxType = Enum.GetName(typeof(PassengerType), sPassenger.PassengerType);
                    double sMarkupAmount = 0.0;
                    if (!isUsedTicket) { 
                    _ticketInfo.Add(new DgridTicketsInfo() { DgridTicketNumber = t_number, DgridPassengerNumber = sPassengerNum, DgridPassenger = sPassName, DgridPassengerType = sPaxType, DgridLastName = sLastName, DgridMarkupAmount = sMarkupAmount });
                    }

                  }
                }
              }
            }
          }
        }
        return _ticketInfo;
    }


      /// <summary>
      /// Replaces BookingFileInfo with data from the booking model. Call it before ProcessEtickets
      /// and the air segment builders, which read it.
      /// </summary>
      public List<BookingfileInfo> ProcessBookingfileInfo()
   {
      bookingFileInfo = new List<BookingfileInfo>();
      bookingFileInfo = this.processpnr.GetBookingfileInfo();
    
      return bookingFileInfo;
      }

      /// <summary>
      /// Agency PCC, city and country come from util after GetAgencyInformation, and consultant
      /// fields come from UserObj["consultant"], so UserObj must hold that object. A missing
      /// consultant key casts to null and becomes an empty string, except org_name, which is stored
      /// as it is. Logo, addresses and website are always empty.
      /// </summary>
      public TravelAgencyDetails GetTravelAgencyDetails()
      {
      h_agencyDetails = new TravelAgencyDetails();
      util.GetAgencyInformation();
      string title = (string)UserObj["consultant"]["job_title"];
      string phone = (string)UserObj["consultant"]["phone_number"];
      string email = (string)UserObj["consultant"]["email"];
      string cons_name = (string)UserObj["consultant"]["entity_name"];
      string primaryemail = (string)UserObj["consultant"]["primary_email"];
      h_agencyDetails.Pcc = util.AgencyPCC;
      h_agencyDetails.AgencyName = (string)UserObj["consultant"]["org_name"];
      h_agencyDetails.Logo = string.Empty;
      h_agencyDetails.PoAddress = string.Empty;
      h_agencyDetails.StreetAddress = string.Empty;
      h_agencyDetails.Telephone = phone != null ? phone.ToString() : string.Empty;
      h_agencyDetails.City = util.AgencyCity;
      h_agencyDetails.Country = util.AgencyCountry;
      h_agencyDetails.AgencyEmail = email != null ? email.ToString() : string.Empty;
      h_agencyDetails.Website = string.Empty;
      h_agencyDetails.ConsultantName = cons_name != null ? cons_name.ToString() : string.Empty;
      h_agencyDetails.ConsultantEmail = primaryemail != null ? primaryemail.ToString() : string.Empty;
      h_agencyDetails.ConsultantTitle = title != null ? title.ToString() : string.Empty;
      return h_agencyDetails;
    }

      /// <summary>
      /// Rebuilds the report passenger list from the selected grid rows, in selection order,
      /// fetching each Person again from the booking model.
      /// </summary>
      public List<Passenger> ProcessPassengers()
      {
        processedPassengers = new List<Passenger>();

        foreach (var v in SelectedPassList)
        {
          Person p = this.processpnr.GetPassenger(v.DgridPassNumber);
          // Uses the "Last, First" form, e.g. "DOE, JANE MS".
          string sFullName = p.LastName + ", " + p.FirstNameAndPrefix;
          string sFirstName = p.FirstName;
          string sFirstNameAndPrefix = p.FirstNameAndPrefix;
          string sLastName = p.LastName;
          int sPassengerNumber = p.PassengerNumber;
          string sPassengerType = p.PassengerType.ToString();
          // Prefix, nationality and name remark become empty strings instead of null.
          string sPrefix = p.Prefix == null ? string.Empty : p.Prefix;
          string sNationality = p.Nationality == null ? string.Empty : p.Nationality;
          string sNameRemark = p.NameRemark == null ? string.Empty : p.NameRemark;
          // Each frequent flyer card becomes "code:number". Aggregate starts from an empty seed
          // and puts a space before each item, so two cards give " XY:111 ZW:222" with a leading
          // space, and no cards give "".
          string sFrequentFlyer = p.FrequentFlyerCards.Select(x => string.Format("{0}:{1}", x.Airline.Code, x.Number)).Aggregate(string.Empty, (current, next) => current + " " + next);

          processedPassengers.Add(new Passenger
          {
            FullName = sFullName,
            FirstName = sFirstName,
            FirstNameAndPrefix = sFirstNameAndPrefix,
            LastName = sLastName,
            PassengerNumber = sPassengerNumber,
            PassengerType = sPassengerType,
            Prefix = sPrefix,
            Nationality = sNationality,
            FrequentFlyer = sFrequentFlyer,
            NameRemark = sNameRemark
          });
        }

        return processedPassengers;
    }

      /// <summary>
      /// Filed-fare tickets take their segment numbers from the filed fare quote of the ticket with
      /// the same number. Other tickets take them from eTicketDetails.ETicketSegmentList, normally
      /// the result of ProcessEtickets. Each number is then looked up in the grid list built by
      /// FillSegmentlist, and a number without a row adds null.
      /// </summary>
      public ObservableCollection<DgridSegment> GetEticketSegments(DgridTicketsInfo sTicket, ETicketDetails eTicketDetails)
      {
      ObservableCollection<DgridSegment> sTktSegmentsList = new ObservableCollection<DgridSegment>();
        if (this.processpnr.TicketHasFiledFare(sTicket.DgridTicketNumber).Equals(true))
        {
        List<TicketInformation> p_ticketlist = this.processpnr.GetTicketInformationList();
        string sTicketNumber = sTicket.DgridTicketNumber;
        ReadOnlyCollection<int> p_SegmentNumbers = p_ticketlist.Where(tn => tn.TicketNumber == sTicketNumber).FirstOrDefault().FiledFareQuote.SegmentNumbers;
        foreach (int seg in p_SegmentNumbers)
        {
          DgridSegment p_segment = new DgridSegment();
          p_segment = _segViewList.Where(s => s.DgridSegmentNumber == seg).FirstOrDefault();
          sTktSegmentsList.Add(p_segment);
        }
        }
      else
      {
      List<ETicketSegment> sETktSegments = eTicketDetails.ETicketSegmentList;
        if (sETktSegments.Any())
        {
        foreach (var seg in sETktSegments)
        {
          DgridSegment segment = new DgridSegment();
          segment = _segViewList.Where(s => s.DgridSegmentNumber == seg.SegmentNumber).FirstOrDefault();
          sTktSegmentsList.Add(segment);
        }
        }
      }
      return sTktSegmentsList;
    }

      /// <summary>
      /// Builds the e-ticket model for one grid ticket. It finds the XML ticket, then fills fares,
      /// taxes and coupons either from the filed fare quote or from the XML quote, and finally
      /// writes everything into ETicketDetails. BookingFileInfo must already be set by
      /// ProcessBookingfileInfo.
      /// </summary>
      public ETicketDetails ProcessEtickets(DgridTicketsInfo sTicket)
      {
      e_ticketDetails = new ETicketDetails();
      // XML data is looked up by the row's passenger number, which FillTicketInfo stored.
      XmlValidTicketInfo tmpxmlTickInfo = this.processxml.GetXmlTicketInfoDisplay(sTicket.DgridPassengerNumber).XmlValidTicketInfo;
      var sXml_tickets = tmpxmlTickInfo.XmlTickets;
      PNRBFRetrieve pNR = tmpxmlTickInfo.PNRBFRetrieve;
      XmlTicket x_ticket = new XmlTicket();
      foreach (var x in sXml_tickets)
      {
        var eTicketNum = x.ETicketNum;
        string aRL = eTicketNum.AirV + eTicketNum.FirstTkNum;
        string lAST_tk_num = eTicketNum.LastTkNum;
        string t_number = string.IsNullOrEmpty(eTicketNum.LastTkNum) ? aRL : aRL + "-" + lAST_tk_num;
        // The test is Contains, not equality, so grid number "1234567" also matches XML
        // "1234567-89". When several tickets match, the last one wins; with no match, x_ticket
        // stays the empty XmlTicket created above.
        if (t_number.Contains(sTicket.DgridTicketNumber))
        {
          x_ticket = x;
        }
      }

        // Whether the ticket has a filed fare decides which of the two branches below supplies
        // fares, taxes and coupons.
        bool p_has_filed_fare = this.processpnr.TicketHasFiledFare(sTicket.DgridTicketNumber);
        DateTime issue_date1 = new DateTime();
        DateTime? issue_date2 = issue_date1;
        DateTime dtIssueDate;
        // The issue date is read as yyyyMMdd in the invariant culture. If it does not parse,
        // IssueDate keeps DateTime's default value rather than null.
        if (DateTime.TryParseExact(x_ticket.ETicketNum.VndIssueDt, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtIssueDate))
        {
          issue_date2 = dtIssueDate;
        }


      Person p = this.processpnr.GetPassenger(sTicket.DgridPassengerNumber);
      // Built the same way as in ProcessPassengers, with a leading space whenever the passenger
      // has cards.
      string p_FrequentFlyer = p.FrequentFlyerCards.Select(x => string.Format("{0}:{1}", x.Airline.Code, x.Number)).Aggregate(string.Empty, (current, next) => current + " " + next);
      string p_LastName_FirstName_PREFIX = p.LastName + ", " + p.FirstNameAndPrefix;
      string sTicketNumber = sTicket.DgridTicketNumber;
      // Record locator of the first booking file info entry, or null when the list is empty.
      string pNRRecordLocator = this.BookingFileInfo
          .Select(rn => rn.RecordLocator)
          .FirstOrDefault();
      double p_BaseFare = 0.0;
      String p_currency_BaseFare = string.Empty;
      double p_Total_Tax_Amount = 0.0;
        string p_currency_BaseTax = string.Empty;
        double p_Total_Amount = 0.0;
        string p_currency_Total = string.Empty;
        double p_Markup_Amount = 0.0;
        double p_baseplusmarkup = 0.0;
        string p_FareConstruction = string.Empty;

        string p_otherFopFOP = string.Empty;
      string p_Endorsment = string.Empty;
        List<TdTax> Tdtax_items = new List<TdTax>();
        List<ETicketSegment> eticket_segments = new List<ETicketSegment>();

        // Created here if no earlier call created it; both fare branches add airport cities to it.
        if (this.CityPairs == null) {
          this.CityPairs = new List<TravellerCity>();
        }

      if (p_has_filed_fare.Equals(true))
      {
        // Filed-fare branch. The quote belongs to the TicketInformation whose number equals the
        // grid number exactly. Amounts, taxes, endorsement and per-segment fare data come from
        // GetfiledFareAmountsDetails for this passenger.
        AirFiledFareQuote pTicketInfo = this.processpnr.GetTicketInformationList().Where(tn => tn.TicketNumber == sTicketNumber).FirstOrDefault().FiledFareQuote;
        ReadOnlyCollection<int> pSegmentList = pTicketInfo.SegmentNumbers;
        int sPassengerNumber = sTicket.DgridPassengerNumber;

        FiledFareAmountsDetails p_fffdetails = this.processpnr.GetfiledFareAmountsDetails(pTicketInfo, sPassengerNumber);
        List<FiledfareSegmentInfo> sfiledFareSegmentsList = p_fffdetails.FiledfareSegmentInfoList;

        //use the information from filed fares
        if (p_fffdetails.Taxes != null && p_fffdetails.Taxes.Count > 0)
        {
          // Each filed tax becomes a TdTax whose CountryCode is the tax code and whose currency is
          // the shared tax currency.
          foreach (AirTax tax in p_fffdetails.Taxes)
          {
            double tax_total_amt = tax.Amount;
            string taxt_total_curr = p_fffdetails.TaxCurrency;
            string taxt_total_country = tax.Code;
            
            TdTax tdtax = new TdTax(){ CountryCode = taxt_total_country, TaxAmount = tax_total_amt, TaxCurrency = taxt_total_curr};
            Tdtax_items.Add(tdtax);
          }
        }

        // One coupon is built per segment number in the quote, in the quote's order.
        foreach (int segmentNumber in pSegmentList)
        {
          AirSegment etSegment = this.processpnr.GetAirSegment(segmentNumber);
          // Status text is decoded from the segment's status code.
          string sSegmentStatus = this.processpnr.GetAirSegmentStatus(etSegment.SegmentStatusCode);
          string sFlightNumber = etSegment.Carrier.Code + "-" + etSegment.FlightNumber;
          string sCarrierCode = etSegment.Carrier.Code;
          string sCarrierName = etSegment.Carrier.ShortName;
          // The confirmation code is looked up by carrier code, so segments on the same carrier
          // share one code.
          string sConfCode = this.processpnr.GetSegmentConfirmationCode(etSegment.Carrier.Code);
          string sOperatedBy = etSegment.OperatedBy == null ? string.Empty : etSegment.OperatedBy.Name;
          // The operating flight name falls back to the carrier's short name here, whereas
          // GetProcessedAirSegments falls back to an empty string.
          string sOperatingFlightName = etSegment.OperatingFlightName == null ? sCarrierName : etSegment.OperatingFlightName;

          DateTime sStartDateTime = etSegment.StartDateTime;
          DateTime sEndDateTime = etSegment.EndDateTime;
          // Class of service is the booking class decoded for this carrier.
          string sClassOfService = this.processpnr.DecodeBookingClass(etSegment.BookingClass, etSegment.Carrier.Code);
          LocationDetails sStarLocation = new LocationDetails
          {
            Code = etSegment.Origin.Code,
            IsAirport = etSegment.Origin.IsAirport,
            Aiport = etSegment.Origin.IsAirport ? etSegment.Origin.Name : string.Empty,
            CityName = etSegment.Origin.CityName,
            CountryCode = etSegment.Origin.CountryCode,
            CountryName = etSegment.Origin.CountryName,
          };

          // Only codes not yet present are added, so a round trip adds each city once.
          if (!this.CityPairs.Any(cp => cp.CityCode == etSegment.Origin.Code)) {
            TravellerCity tcity = new TravellerCity()
            {
              CityCode = etSegment.Origin.Code,
              CityName = etSegment.Origin.CityName,
              Country = etSegment.Origin.CountryName
            };
            this.CityPairs.Add(tcity);
          }

          LocationDetails sEndLocation = new LocationDetails
          {
            Code = etSegment.Destination.Code,
            IsAirport = etSegment.Destination.IsAirport,
            Aiport = etSegment.Destination.IsAirport ? etSegment.Destination.Name : string.Empty,
            CityName = etSegment.Destination.CityName,
            CountryCode = etSegment.Destination.CountryCode,
            CountryName = etSegment.Destination.CountryName,
          };
          if (!this.CityPairs.Any(cp => cp.CityCode == etSegment.Destination.Code)) {
            TravellerCity tcity = new TravellerCity()
            {
              CityCode = etSegment.Destination.Code,
              CityName = etSegment.Destination.CityName,
              Country = etSegment.Destination.CountryName
            };
            this.CityPairs.Add(tcity);
          }

          string sBaggage = string.Empty;
          string fare_basis = string.Empty;
          // The default validity dates are DateTime's default value, not null. A segment with no
          // matching XML coupon therefore reports that value for both dates.
          DateTime fare_restricted_date1 = new DateTime();
          DateTime? fare_restricted_date2 = fare_restricted_date1;
          DateTime fare_restricted_date3 = new DateTime();
          DateTime? fare_restricted_date4 = fare_restricted_date3;
          List<AirSegInfo> sh5segment = x_ticket.AirSegInfo;
          // The coupon number stays 1 when no XML coupon matches. When one matches but its
          // CouponNum is not a number, TryParse sets it to 0.
          int sCouponNumber = 1;
          String sCouponStatus = string.Empty;
          if (sh5segment.Any()) {
            foreach (AirSegInfo airsegh5 in sh5segment)
            {
              // An XML coupon matches only when carrier, flight number as text, origin,
              // destination and start date as yyyyMMdd all equal the booked segment's values.
              if (airsegh5.AirV == etSegment.Carrier.Code)
              {
                if (airsegh5.FltNum == etSegment.FlightNumber.ToString() && airsegh5.StartAirp == etSegment.Origin.Code && airsegh5.EndAirp == etSegment.Destination.Code)
                {
                  if (airsegh5.Dt == etSegment.StartDateTime.ToString("yyyyMMdd"))
                  {

                      int.TryParse(airsegh5.CouponNum, out sCouponNumber);
                      sCouponStatus = airsegh5.CouponStatus;
                      //check if we have a filed fare with allowance and fare basis
                      if (sfiledFareSegmentsList != null && sfiledFareSegmentsList.Any())
                    {
                      // When per-segment filed fare data exists, it supplies baggage, fare basis
                      // and validity dates in place of the XML coupon's values.
                      FiledfareSegmentInfo sFiledSegmentInfo = sfiledFareSegmentsList.Where(sn => sn.SegmentNumber == segmentNumber).FirstOrDefault();
                      sBaggage = sFiledSegmentInfo.BaggageAllowance;
                        fare_basis = sFiledSegmentInfo.FareBasis;
                        fare_restricted_date2 = sFiledSegmentInfo.NotValidAfterDate;
                        fare_restricted_date4 = sFiledSegmentInfo.NotValidBeforeDate;
                    }
                    else
                    {
                        // XML fallback: baggage is the count followed by the indicator, e.g. "2"
                        // and "PC" give "2PC". Empty validity dates become null; other values must
                        // be yyyyMMdd or ParseExact throws.
                        sBaggage = airsegh5.AllowCnt + airsegh5.AllowInd;
                        fare_basis = airsegh5.FIC;
                        fare_restricted_date2 = string.IsNullOrEmpty(airsegh5.NotValidAfterDt) ? (DateTime?)null : DateTime.ParseExact(airsegh5.NotValidAfterDt, "yyyyMMdd", CultureInfo.InvariantCulture);
                        fare_restricted_date4 = string.IsNullOrEmpty(airsegh5.NotValidBeforeDt) ? (DateTime?)null : DateTime.ParseExact(airsegh5.NotValidBeforeDt, "yyyyMMdd", CultureInfo.InvariantCulture);
                    }
                    }
                  }
                }
              }
            }

          // A coupon is added for every quoted segment, whether or not an XML coupon matched.
          eticket_segments.Add(new ETicketSegment(){
            SegmentNumber = segmentNumber,
            SegmentStatus = sSegmentStatus,
            CouponStatus = sCouponStatus,
            CouponNumber = sCouponNumber,
            FlightNumber = sFlightNumber,
            CarrierCode = sCarrierCode,
            CarrierName = sCarrierName,
            ConfirmationCode = sConfCode,
            ClassOfService = sClassOfService,
            OperatedBy = sOperatedBy,
            OperatingFlightName = sOperatingFlightName,
            JourneyStartDateTime = sStartDateTime,
            JourneyEndtDateTime = sEndDateTime,
            JourneyOrigin = sStarLocation,
            JourneyDestination = sEndLocation,
            Baggage = sBaggage,
            FareBasis = fare_basis,
            NotValidBeforeDate = fare_restricted_date4,
            NotValidAfterDate = fare_restricted_date2
          });
        }
        // Amounts come from the filed fare details. Base plus markup adds the row's markup, e.g.
        // base 200 and markup 25 give 225.
        p_Endorsment = p_fffdetails.EndorsmentInformation;
        p_BaseFare = p_fffdetails.BaseAmount;
        p_currency_BaseFare = p_fffdetails.BaseAmountCurrency;
        p_Total_Tax_Amount = p_fffdetails.TaxAmount;
        p_currency_BaseTax = p_fffdetails.TaxCurrency;
        p_Total_Amount = p_fffdetails.TotalAmount;
        p_Markup_Amount = sTicket.DgridMarkupAmount;
        p_baseplusmarkup = p_BaseFare + p_Markup_Amount;
        // A nonzero markup is appended to the fare construction as " SC " and the amount, so 25.0
        // prints as "... SC 25". A zero markup leaves the fare construction unchanged.
        p_FareConstruction = p_Markup_Amount == 0 ? p_fffdetails.FareConstruction : p_fffdetails.FareConstruction + " SC " + p_Markup_Amount;
        p_currency_Total = p_fffdetails.TotalAmountCurrency;

        // On this branch the form of payment is the first booking file info entry's value.
        p_otherFopFOP = this.BookingFileInfo.Select(fp => fp.FormOfPayment).FirstOrDefault();
      }
      else
      {
        // XML branch, used when the ticket has no filed fare. Fare data comes from the XML ticket,
        // and segment numbers come from the booking's AirSeg list in the retrieved PNR data.
        FareConstruction sFareConstruction = x_ticket.FareConstruction;
        GenQuoteDetails sGenQuoteDetails = x_ticket.GenQuoteDetails;
        EndorsementBox sEndorsementBox = x_ticket.EndorsementBox;
        List<OtherFOP> sOtherLFopList = x_ticket.OtherFOP;
        List<AirSegInfo> sAirSegInfoList = x_ticket.AirSegInfo;
        List<AirSeg> sAirSegList = pNR.AirSeg;

        // Without a general quote, amounts stay 0 and currencies and form of payment stay empty,
        // but coupons are still built below.
        if (sGenQuoteDetails != null) {
          p_currency_BaseFare = sGenQuoteDetails.BaseFareCurrency;
          TaxDataAry tmpTaxDataAry = new TaxDataAry();
          if (sGenQuoteDetails.TaxDataAry.TaxData.Any())
          {
            tmpTaxDataAry = sGenQuoteDetails.TaxDataAry;
          }
          List<TaxData> tmpTaxData = new List<TaxData>();
          if (tmpTaxDataAry.TaxData != null)
          {
            tmpTaxData = tmpTaxDataAry.TaxData;
            // Tax amounts are parsed in the invariant culture, thousands separators allowed, and
            // summed; an unparseable amount counts as 0. For example, "12.50" and "1,000.00" total
            // 1012.5.
            string[] values = tmpTaxData.Select(am => am.Amt).ToArray();
            double[] nums = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
              double.TryParse(values[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nums[i]);
            p_Total_Tax_Amount = nums.Sum();

            foreach (TaxData t_item in tmpTaxData)
            {
              double tax_total_amt = 0.00;
              double.TryParse(t_item.Amt, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tax_total_amt);
              // Every XML tax is labelled with the total currency.
              string taxt_total_curr = sGenQuoteDetails.TotCurrency;
              string taxt_total_country = t_item.Country;
              TdTax tdtax = new TdTax() { CountryCode = taxt_total_country, TaxAmount = tax_total_amt, TaxCurrency = taxt_total_curr };
              Tdtax_items.Add(tdtax);
            }
          }
          // The total may carry letters after the digits, and the pattern that matches decides how
          // many trailing characters are cut: "A" removes 1 (so "250.00A" becomes "250.00"),
          // "BULK" removes 4, and "BT" or "IT" removes 2. Each test runs on the original text, and
          // a later match overwrites an earlier one.
          string p_tmptotalamount = sGenQuoteDetails.TotAmt;
          string p_tmptotalamount_no_fop = string.Empty;
          if (!string.IsNullOrEmpty(p_tmptotalamount))
          {
            string pattern = @"[0-9\.]+A";
            string pattern_bulk = @"[0-9\.]+BULK";
            string pattern_bt = @"[0-9\.]+BT";
            string pattern_it = @"[0-9\.]+IT";
            p_tmptotalamount_no_fop = p_tmptotalamount;
            if (Regex.IsMatch(p_tmptotalamount, pattern))
            {
              p_tmptotalamount_no_fop = p_tmptotalamount.Substring(0, p_tmptotalamount.Length - 1);
            }
            if (Regex.IsMatch(p_tmptotalamount, pattern_bulk))
            {
              p_tmptotalamount_no_fop = p_tmptotalamount.Substring(0, p_tmptotalamount.Length - 4);
            }
            if (Regex.IsMatch(p_tmptotalamount, pattern_bt) | Regex.IsMatch(p_tmptotalamount, pattern_it))
            {
              p_tmptotalamount_no_fop = p_tmptotalamount.Substring(0, p_tmptotalamount.Length - 2);
            }
          }

          // An unparseable total leaves p_Total_Amount at 0.
          double.TryParse(p_tmptotalamount_no_fop, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out p_Total_Amount);
          p_Markup_Amount = sTicket.DgridMarkupAmount;
          p_currency_Total = sGenQuoteDetails.TotCurrency;
        // On this branch the tax currency is always the total currency.
        p_currency_BaseTax = p_currency_Total;
        // When the base fare currency differs from the total currency, the equivalent amount and
        // its currency replace the base fare. For example, a EUR base with a USD total reports the
        // equivalent amount and currency instead of the EUR figure.
        if (p_currency_Total.Equals(p_currency_BaseFare))
        {
          double.TryParse(sGenQuoteDetails.BaseFareAmt, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out p_BaseFare);
        }
        else
        {
          double.TryParse(sGenQuoteDetails.EquivAmt, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out p_BaseFare);
          p_currency_BaseFare = sGenQuoteDetails.EquivCurrency;
        }
        p_baseplusmarkup = p_BaseFare + p_Markup_Amount;
        // Unlike the filed-fare branch, the markup is not appended to the fare construction here.
        p_FareConstruction = sFareConstruction.FareConstructText;

        p_Endorsment = string.Empty;
          if (sEndorsementBox != null)
          {
            // The three endorsement lines are concatenated with no separator.
            p_Endorsment = sEndorsementBox.Endors1 + sEndorsementBox.Endors2 + sEndorsementBox.Endors3;
          }
          string p_cash = string.Empty;
          if (sOtherLFopList != null && sOtherLFopList.Any())
          {
            // Only the first other form of payment is examined. Type "1" gives "Credit", "2" gives
            // "Cash", and anything else, including no entry, gives " - ".
            p_cash = sOtherLFopList[0].Type;
          }
          if (p_cash.Equals("1"))
          {
            p_otherFopFOP = "Credit";
          }
          else if (p_cash.Equals("2"))
          {
            p_otherFopFOP = "Cash";
          }
          else
          {
            p_otherFopFOP = " - ";
          }
        }

        // For each XML coupon, the booking's AirSeg list is scanned for an entry with the same
        // carrier, flight, airports and date. The last match supplies the segment number and the
        // coupon's own number supplies the sequence; both stay 1 when nothing matches.
        if (sAirSegInfoList.Any())
        {
          foreach (AirSegInfo sAirSegInfo in sAirSegInfoList)
          {
            int iSegmentNumber = 1;
            int iSequence = 1;
            foreach (AirSeg pnrsegment in sAirSegList)
            {
              if (pnrsegment.AirV == sAirSegInfo.AirV && pnrsegment.FltNum == sAirSegInfo.FltNum && pnrsegment.StartAirp == sAirSegInfo.StartAirp && pnrsegment.EndAirp == sAirSegInfo.EndAirp && pnrsegment.Dt == sAirSegInfo.Dt)
              {
                  int.TryParse(pnrsegment.SegNum, out iSegmentNumber);
                  int.TryParse(sAirSegInfo.CouponNum, out iSequence);
              }
            }
            string sSegmentStatus = sAirSegInfo.Status;
              string sFlightNumber = sAirSegInfo.AirV + "-" + sAirSegInfo.FltNum;
              string sCarrierCode = sAirSegInfo.AirV;
              // The carrier name is decoded from the XML airline code, and OperatedBy is set to
              // that same name.
              string sCarrierName = this.util.DecodeAirVendors(sAirSegInfo.AirV).ShortName;
              string sConfCode = this.processpnr.GetSegmentConfirmationCode(sCarrierCode);
              string sOperatedBy = sCarrierName;
              string sOperatingFlightName = string.Empty;

              string startDateStr = sAirSegInfo.Dt;
              string startTimeStr = sAirSegInfo.StartTm;
              // Date and time are combined and parsed as "yyyyMMdd HHmm", so a time of "0930"
              // gives 09:30; a malformed value throws. The end time stays null on this branch.
              DateTime sStartDateTime = DateTime.ParseExact(startDateStr + " " + startTimeStr, "yyyyMMdd HHmm", System.Globalization.CultureInfo.InvariantCulture);
              DateTime? sEndDateTime = null;
              string sClassOfService = this.processpnr.DecodeBookingClass(sAirSegInfo.BIC, sCarrierCode);

              string et_journeyOrigin = sAirSegInfo.StartAirp;
              string et_journeyDestination = sAirSegInfo.EndAirp;

              // Airports are resolved through FindAirport, and IsAirport is always true for these
              // locations.
              CityLocationModel cm_journeyOrigin = this.processpnr.FindAirport(et_journeyOrigin);
              CityLocationModel cm_journeyDestination = this.processpnr.FindAirport(et_journeyDestination);

              LocationDetails sStarLocation = new LocationDetails
            {
              Code = cm_journeyOrigin.IataCode,
              IsAirport = true,
              Aiport = cm_journeyOrigin.Name,
              CityName = cm_journeyOrigin.CityName,
              CountryCode = cm_journeyOrigin.CountryName,
              CountryName = cm_journeyOrigin.CountryName
            };
            if (!this.CityPairs.Any(cp => cp.CityCode == cm_journeyOrigin.IataCode))
            {
              TravellerCity tcity = new TravellerCity()
              {
                CityCode = cm_journeyOrigin.IataCode,
                CityName = cm_journeyOrigin.CityName,
                Country = cm_journeyOrigin.CountryName
              };
              this.CityPairs.Add(tcity);
            }
            LocationDetails sEndLocation = new LocationDetails
            {
              Code = cm_journeyDestination.IataCode,
              IsAirport = true,
              Aiport = cm_journeyDestination.Name,
              CityName = cm_journeyDestination.CityName,
              CountryCode = cm_journeyDestination.CountryName,
              CountryName = cm_journeyDestination.CountryName
            };
            if (!this.CityPairs.Any(cp => cp.CityCode == cm_journeyDestination.IataCode))
            {
              TravellerCity tcity = new TravellerCity()
              {
                CityCode = cm_journeyDestination.IataCode,
                CityName = cm_journeyDestination.CityName,
                Country = cm_journeyDestination.CountryName
              };
              this.CityPairs.Add(tcity);
            }
            string sCouponStatus = sAirSegInfo.CouponStatus;
              string sBaggage = sAirSegInfo.AllowCnt + sAirSegInfo.AllowInd;
              string fare_basis = sAirSegInfo.FIC;
              // Empty validity dates become null; non-empty ones must be yyyyMMdd.
              DateTime? fare_restricted_date2 = string.IsNullOrEmpty(sAirSegInfo.NotValidAfterDt) ? (DateTime?)null : DateTime.ParseExact(sAirSegInfo.NotValidAfterDt, "yyyyMMdd", CultureInfo.InvariantCulture);
            DateTime? fare_restricted_date4 = string.IsNullOrEmpty(sAirSegInfo.NotValidBeforeDt) ? (DateTime?)null : DateTime.ParseExact(sAirSegInfo.NotValidBeforeDt, "yyyyMMdd", CultureInfo.InvariantCulture);

              eticket_segments.Add(new ETicketSegment()
            {
              SegmentNumber = iSegmentNumber,
              CouponNumber = iSequence,
              SegmentStatus = sSegmentStatus,
              CouponStatus = sCouponStatus,
              FlightNumber = sFlightNumber,
              CarrierCode = sCarrierCode,
              CarrierName = sCarrierName,
              ConfirmationCode = sConfCode,
              ClassOfService = sClassOfService,
              OperatedBy = sOperatedBy,
              OperatingFlightName = sOperatingFlightName,
              JourneyStartDateTime = sStartDateTime,
              JourneyEndtDateTime = sEndDateTime,
              JourneyOrigin = sStarLocation,
              JourneyDestination = sEndLocation,
              Baggage = sBaggage,
              FareBasis = fare_basis,
              NotValidBeforeDate = fare_restricted_date4,
              NotValidAfterDate = fare_restricted_date2
            });
          }
        }
      }

      // Both branches end here, writing into the object created at the start of the call. Total
      // plus markup adds the row's markup, e.g. total 300 and markup 25 give 325.
      this.ETicketDetails.PassengerName = p_LastName_FirstName_PREFIX;
      this.ETicketDetails.FrequentFlyer = p_FrequentFlyer;
      this.ETicketDetails.TicketNumber = sTicketNumber;
      this.ETicketDetails.ReservationNumber = pNRRecordLocator;
      this.ETicketDetails.IssueDate = issue_date2;
      this.ETicketDetails.ETicketSegmentList = eticket_segments;
      this.ETicketDetails.FormOfPayment = p_otherFopFOP;
      this.ETicketDetails.Endorsement = p_Endorsment;
      this.ETicketDetails.FareConstruction = p_FareConstruction;
      this.ETicketDetails.BaseAmount = p_BaseFare;
      this.ETicketDetails.BaseAmountCurrency = p_currency_BaseFare;
      this.ETicketDetails.BaseAmountplusMarkup = p_baseplusmarkup;
      this.ETicketDetails.TaxAmount = p_Total_Tax_Amount;
      this.ETicketDetails.TdTaxList = Tdtax_items;
      this.ETicketDetails.TaxCurrency = p_currency_BaseTax;
      this.ETicketDetails.TotalAmount = p_Total_Amount;
      this.ETicketDetails.MarkupAmount = p_Markup_Amount;
      this.ETicketDetails.TotalAmountCurrency = p_currency_Total;
        this.ETicketDetails.TotalAmountplusMarkup = p_Total_Amount + p_Markup_Amount;
      return ETicketDetails;
    }

      /// <summary>
      /// Hands the booking model the selected passenger numbers and the numbers of selected rows
      /// typed exactly "Air"; hotel, car and other rows are left out.
      /// </summary>
      public List<BfTicketInformation> ProcessSelectedPassengerTickets()
      {
        List<int> pass_number = new List<int>();
        List<int> seg_number = new List<int>();
        foreach (DgridPassenger p in SelectedPassList)
        {
          int sPassenger = p.DgridPassNumber;
          pass_number.Add(sPassenger);
        }
        foreach (DgridSegment p in SelectedSegList)
        {
          if (p.DgridSegmentType == "Air")
          {
            int sSegment = p.DgridSegmentNumber;
            seg_number.Add(sSegment);
          }
        }
        return this.processpnr.GetSelectedPassegerTickets(pass_number, seg_number);
      }

      /// <summary>
      /// Returns one associated-remark group per selected segment, kept only if it has remarks,
      /// followed by every unassociated remark in the booking.
      /// </summary>
      public ItineraryRemarks ProcessItineraryRemarks()
      {
      ItineraryRemarks pnrremarks = new ItineraryRemarks();
      List<AssociatedRemark> pAssociatedRemarks = new List<AssociatedRemark>();
      List<Remark> UnAssociatedRemarks = new List<Remark>();

      List<int> sSegNumber = new List<int>();
        if (this.SelectedSegList.Any())
        {
          foreach (DgridSegment s in this.SelectedSegList)
          {
            sSegNumber.Add(s.DgridSegmentNumber);
          }
        }
        foreach (int snum in sSegNumber)
        {
        AssociatedRemark assocRemarks = new AssociatedRemark();
        // GetAssociatedRemark chooses the group's text and remarks by segment type.
        assocRemarks = GetAssociatedRemark(snum);
        if (assocRemarks.Remarks.Any())
        {
          pAssociatedRemarks.Add(assocRemarks);
        }
        }

      // Unassociated remarks keep their booking line number and text.
      List<BookingFileRemark> sUnAssocRemarks = this.processpnr.GetUnAssociatedRemarks();
      foreach (BookingFileRemark r in sUnAssocRemarks)
      {
        Remark remark = new Remark();
        remark.LineNumber = r.Number;
        remark.RemarkText = r.Text;
        UnAssociatedRemarks.Add(remark);
      }

      pnrremarks.AssociatedRemarks = pAssociatedRemarks;
      pnrremarks.UnAssociatedRemarks = UnAssociatedRemarks;

      return pnrremarks;
    }

      /// <summary>
      /// Associated remarks are collected only for filed-fare tickets, and only for their segments
      /// not yet flown. Other tickets get the unassociated remarks alone.
      /// </summary>
      public ItineraryRemarks ProcessEticketItineraryRemarks(DgridTicketsInfo sTicket)
      {
      ItineraryRemarks pnrremarks = new ItineraryRemarks();
      List<AssociatedRemark> pAssociatedRemarks = new List<AssociatedRemark>();
      List<Remark> UnAssociatedRemarks = new List<Remark>();

        if (this.processpnr.TicketHasFiledFare(sTicket.DgridTicketNumber).Equals(true))
        {
        List<TicketInformation> p_ticketlist = this.processpnr.GetTicketInformationList();
        string sTicketNumber = sTicket.DgridTicketNumber;
        ReadOnlyCollection<int> p_segmentNumbers = p_ticketlist.Where(tn => tn.TicketNumber == sTicketNumber).FirstOrDefault().FiledFareQuote.SegmentNumbers;
        List <AirSegment> segmentList = this.processpnr.AirSegments;
        foreach (int segNumber in p_segmentNumbers)
        {
          // Flown state is read from the booking's air segment list, matched by segment number.
          if (!segmentList.Where(sn => sn.SegmentNumber == segNumber).FirstOrDefault().FlightHaveBeenFlown)
          {
            AssociatedRemark assocRemarks = new AssociatedRemark();
            assocRemarks = GetAssociatedRemark(segNumber);
            if (assocRemarks.Remarks.Any())
            {
              pAssociatedRemarks.Add(assocRemarks);
            }
          }
        }
        }

      List<BookingFileRemark> UnAssocRemarks = this.processpnr.GetUnAssociatedRemarks();
      foreach (BookingFileRemark r in UnAssocRemarks)
      {
        Remark remark = new Remark();
        remark.LineNumber = r.Number;
        remark.RemarkText = r.Text;
        UnAssociatedRemarks.Add(remark);
      }

      pnrremarks.AssociatedRemarks = pAssociatedRemarks;
      pnrremarks.UnAssociatedRemarks = UnAssociatedRemarks;

      return pnrremarks;
    }

      #endregion

      #region SMS Methods
      /// <summary>
      /// Builds the SMS text for the current selection. It refreshes XML ticket data for the
      /// selected passengers, builds one SMS segment per selected air row, and passes the collected
      /// airline references and passenger tickets to FormatSMSText. GetSMSOptions must already have
      /// run, since FormatSMSText reads SMSOptions.
      /// </summary>
      public void ProcessSMSMessage()
{
      List<Dictionary<string, SmsAirSegmentDetails>> smSSegments = new List<Dictionary<string, SmsAirSegmentDetails>>();
      Dictionary<string, string> airlineRefDict = new Dictionary<string, string>();
      List<PassengerTickets> passengerTickets = new List<PassengerTickets>();

      List<int> sPass = new List<int>();
      foreach (DgridPassenger s in SelectedPassList)
      {
        sPass.Add(s.DgridPassNumber);
      }

      // With no passengers selected, XmlTicketInfoDisplayList keeps whatever an earlier call left
      // in it.
      if (sPass.Any())
      {
        XmlTicketInfoDisplayList = this.processxml.GetXmlTicketInfoDisplayList(sPass);
      }
      foreach (DgridSegment s in SelectedSegList)
      {
        if (s.DgridSegmentType == "Air")
        {
          // airlineRefDict and passengerTickets are shared across all segments of this call, so
          // each carrier and each passenger appears once in the final text.
          SmsAirSegmentDetails aj = GetProcessedSMSAirSegments(s.DgridSegmentNumber, airlineRefDict, passengerTickets);
          if (aj != null) {
            // Each segment is wrapped in a one-entry dictionary under the key "air", the key
            // FormatSMSText looks for.
            Dictionary<string, SmsAirSegmentDetails> dict_air = new Dictionary<string, SmsAirSegmentDetails>()
            {
              { "air", aj }
            };
            smSSegments.Add(dict_air);
          }
        }
      }

      this._smsMessageText = FormatSMSText(passengerTickets, airlineRefDict, smSSegments);
    }

      /// <summary>
      /// This method formats a sms string using process sms data.
      /// </summary>
      /// <param name="passengerTickets"></param>
      /// <param name="airlineRefDict"></param>
      /// <param name="segmentsList"></param>
      /// <returns></returns>
      public string FormatSMSText(List<PassengerTickets> passengerTickets, Dictionary<string, string> airlineRefDict, List<Dictionary<string, SmsAirSegmentDetails>> segmentsList)
        {
          // Only the "default" template produces text; any other template returns an empty string.
          StringBuilder widget_HTML = new StringBuilder();
          if (SMSOptions.Template == "default")
          {
            string airlineRefList = string.Empty;
            // Airline references are written as "(carrier):reference" and joined with a leading
            // space before each, e.g. " (XY):REF1 (ZW):REF2".
            airlineRefList = airlineRefDict.Select(ar => string.Format("({0}):{1}", ar.Key, ar.Value))
                .Aggregate(string.Empty, (current, next) => current + " " + next);
            widget_HTML.AppendLine("Airline Ref: " + airlineRefList);
            foreach (PassengerTickets p in passengerTickets)
            {
              string li_pax_ticket = p.PassengerName;
              if (p.TicketNumbers.Any()){
                // The ticket suffix is added when there are several tickets or the single one is
                // non-empty, and tickets are joined with " , ", e.g. "DOE/JANE MS Ticket No: T1 ,
                // T2". A passenger whose only entry is empty gets just the name.
                if (p.TicketNumbers.Count > 1 || p.TicketNumbers[0] != string.Empty) { 
                  li_pax_ticket = li_pax_ticket + " Ticket No: " + p.TicketNumbers.Aggregate((concat, str) => String.Format("{0} , {1}", concat, str));
                }
              }
              widget_HTML.AppendLine(li_pax_ticket);
            }

            foreach (Dictionary<string, SmsAirSegmentDetails> seg_dict in segmentsList)
            {
              SmsAirSegmentDetails sig_aseg = new SmsAirSegmentDetails();
              if (seg_dict.TryGetValue("air", out sig_aseg))
              {
                {
                  // "dd-MMM-y" prints the year without century and without a leading zero. Times
                  // use the 24-hour "HH:mm" form.
                  string flight_date = sig_aseg.JourneyStartDateTime.ToString("dd-MMM-y");
                  string start_time = sig_aseg.JourneyStartDateTime.ToString("HH:mm");
                  string end_time = sig_aseg.JourneyEndtDateTime.ToString("HH:mm");
                  // Each line reads "Flight{index}: carrier name (flight number), origin city -
                  // destination city date start - end". The index is the segment's position among
                  // all air segments, not among the selected ones.
                  widget_HTML.AppendLine(string.Format("Flight{0}: {1} ({2}), {3} - {4} {5} {6} - {7}", sig_aseg.AirSegmentIndex, sig_aseg.CarrierName,
                    sig_aseg.FlightNumber, sig_aseg.JourneyOrigin.CityName, sig_aseg.JourneyDestination.CityName, flight_date, start_time, end_time));
                }
              }
            }
          }
          return widget_HTML.ToString();
        }
    #endregion

    #region Process PNR Details
        /// <summary>
        /// This method processes PNR segment details including service information and journey metrics. 
        /// </summary>
        /// <param name="segmentNumber">The current PNR segment number</param>
        /// <param name="segmentServiceInfoDict">A collection of service information</param>
        /// <param name="segServiceXmlDict">A collection of service xml data</param>
        /// <returns></returns>
        public SegmentDetails GetProcessedAirSegments(int segmentNumber, Dictionary<int, SegmentServiceInformation> segmentServiceInfoDict, Dictionary<int, string> segServiceXmlDict)
        {
          // The segment is passed to the desktop communication factory's SetSegmentDetails before
          // its legs and services are read below.
          AirSegment sSegment = this.processpnr.GetAirSegment(segmentNumber);
          Travelport.TravelData.Factory.CommunicationFactory sCommFactory = (Travelport.TravelData.Factory.CommunicationFactory)Helper.GetDesktopFactory();
          sCommFactory.SetSegmentDetails(sSegment);
          string sEquipment = string.Empty;
          // 1-based position of the segment among the booking's air segments, so the second flight
          // gets 2. A segment missing from that list would get 0.
          int iSegmentIndex = this.processpnr.AirSegments.IndexOf(sSegment) + 1;
          if (this.CityPairs == null) {
            this.CityPairs = new List<TravellerCity>();
          }
          LocationDetails seg_origin = new LocationDetails
          {
            Code = sSegment.Origin.Code,
            IsAirport = sSegment.Origin.IsAirport,
            Aiport = sSegment.Origin.IsAirport ? sSegment.Origin.Name : string.Empty,
            CityName = sSegment.Origin.CityName,
            CountryCode = sSegment.Origin.CountryCode,
            CountryName = sSegment.Origin.CountryName
          };
          if (!this.CityPairs.Any(cp => cp.CityCode == sSegment.Origin.Code))
          {
            TravellerCity tcity = new TravellerCity()
            {
              CityCode = sSegment.Origin.Code,
              CityName = sSegment.Origin.CityName,
              Country = sSegment.Origin.CountryName
            };
            this.CityPairs.Add(tcity);
          }
          LocationDetails seg_destination = new LocationDetails
          {
            Code = sSegment.Destination.Code,
            IsAirport = sSegment.Destination.IsAirport,
            Aiport = sSegment.Destination.IsAirport ? sSegment.Destination.Name : string.Empty,
            CityName = sSegment.Destination.CityName,
            CountryCode = sSegment.Destination.CountryCode,
            CountryName = sSegment.Destination.CountryName
          };
          if (!this.CityPairs.Any(cp => cp.CityCode == sSegment.Destination.Code))
          {
            TravellerCity tcity = new TravellerCity()
            {
              CityCode = sSegment.Destination.Code,
              CityName = sSegment.Destination.CityName,
              Country = sSegment.Destination.CountryName
            };
            this.CityPairs.Add(tcity);
          }
          string sLogoUrl = string.Empty;
          sLogoUrl = UIHelper.GetAirlineLogoUrl(sSegment.Carrier.Code, true);
          SegmentServiceInformation sSegmentServices = new SegmentServiceInformation
          {
          };
          // Service information is cached in the caller's dictionary by segment number. Passing
          // the same dictionary across calls fetches each segment's services once.
          if (segmentServiceInfoDict.ContainsKey(sSegment.SegmentNumber))
          {
            sSegmentServices = (SegmentServiceInformation)segmentServiceInfoDict[sSegment.SegmentNumber];
          }
          else
          {
            sSegmentServices = this.processpnr.GetSegmentServiceInfo(sSegment.SegmentNumber);
            segmentServiceInfoDict.Add(sSegment.SegmentNumber, sSegmentServices);
          }

          SegmentJourneyMetrics sJourneyMetrics = new SegmentJourneyMetrics
          {
          };
          // Journey metrics use the instance-level cache instead, which lasts as long as this view
          // model.
          if (this.segmentJourneyMetricsDict.ContainsKey(sSegment.SegmentNumber))
          {
            sJourneyMetrics = (SegmentJourneyMetrics)this.segmentJourneyMetricsDict[sSegment.SegmentNumber];
          }
          else
          {
            sJourneyMetrics = this.processpnr.GetJourneyMetrics(sSegment.SegmentNumber);
            this.segmentJourneyMetricsDict.Add(sSegment.SegmentNumber, sJourneyMetrics);
          }

          string fs_startDate = sSegment.StartDateTime.ToString("yyyyMMdd");
          string xClassOfService = string.Empty;
          // The flight-service XML is cached the same way in the caller's segServiceXmlDict. It is
          // fetched by carrier, flight number, yyyyMMdd date, airports and booking class.
          if (segServiceXmlDict.ContainsKey(sSegment.SegmentNumber))
          {
            xClassOfService = (string)segServiceXmlDict[sSegment.SegmentNumber];
          }
          else
          {
            xClassOfService = this.processxml.GetFlightService(sSegment.Carrier.Code, sSegment.FlightNumber, fs_startDate, sSegment.Origin.Code, sSegment.Destination.Code, sSegment.BookingClass);
            segServiceXmlDict.Add(sSegment.SegmentNumber, xClassOfService);
          }

          string bClass = this.processpnr.DecodeBookingClass(sSegment.BookingClass, sSegment.Carrier.Code);
          // The decoded class is tested for "Economy" or "economy" anywhere in the text, so
          // "Premium Economy" also counts. The result picks the economy or the premium emission
          // figure for every leg of the segment.
          string economyFLightType = "[Ee](conomy)";
          Match mtype = System.Text.RegularExpressions.Regex.Match(bClass, economyFLightType);
          decimal total_carbonemission = 0;
          List<LegsDetails> flightLegsDetails = new List<LegsDetails>();
          if (sSegment.Legs.Any())
          {
            foreach (var segLeg in sSegment.Legs)
            {
              // Legs are keyed by origin code followed by destination code, e.g. "AAA" and "BBB"
              // give "AAABBB". That key finds the leg's metrics, services and emissions.
              string legCityPair = segLeg.Origin.Code + segLeg.Destination.Code;
              LocationDetails legOrigin = new LocationDetails
              {
                Code = segLeg.Origin.Code,
                IsAirport = segLeg.Origin.IsAirport,
                Aiport = segLeg.Origin.IsAirport ? segLeg.Origin.Name : string.Empty,
                CityName = segLeg.Origin.CityName,
                CountryCode = segLeg.Origin.CountryCode,
                CountryName = segLeg.Origin.CountryName
              };
              string orig_term = segLeg.OriginTerminal == null ? string.Empty : segLeg.OriginTerminal;
              LocationDetails legDestination = new LocationDetails
              {
                Code = segLeg.Destination.Code,
                IsAirport = segLeg.Destination.IsAirport,
                Aiport = segLeg.Destination.IsAirport ? segLeg.Destination.Name : string.Empty,
                CityName = segLeg.Destination.CityName,
                CountryCode = segLeg.Destination.CountryCode,
                CountryName = segLeg.Destination.CountryName
              };
              string dest_term = segLeg.DestinationTerminal == null ? string.Empty : segLeg.DestinationTerminal;
              TimeSpan flightDuration = segLeg.FlightDuration;
              TimeSpan groundTime = new TimeSpan();
              // Without matching metrics, ground time is zero and the flight type is null.
              groundTime = sJourneyMetrics.LegMetricsList.Where(l => l.LegCityPair == legCityPair).Select(gt => gt.GroundTime).FirstOrDefault();
              string flightType = sJourneyMetrics.LegMetricsList.Where(l => l.LegCityPair == legCityPair).Select(gt => gt.FlightType).FirstOrDefault();
              // Aircraft type: with no equipment name, the decoded equipment group or else the raw
              // code; otherwise the short name. sEquipment is overwritten for each leg, so the
              // segment's aircraft type is the last leg's.
              if (string.IsNullOrEmpty(segLeg.Equipment.Name))
              {
                var craftGroupName = this.processpnr.DecodeEquimentGroupCodes(segLeg.Equipment.Code);
                sEquipment = string.IsNullOrEmpty(craftGroupName) ? segLeg.Equipment.Code : craftGroupName;
              }
              else
              {
                sEquipment = segLeg.Equipment.ShortName;
              }

              string tmp_meal = string.Empty;

              List<string> meal_descriptions = new List<string>();
              // Checks to see if the xml data collection exists before determining if a meal exists - checks all characters and assigns a description to a list.
              if (!xClassOfService.IsEmpty())
              {
                string tmp_meal_description = string.Empty;
                // The meal text comes from the InFltLegData element whose StartCity and EndCity
                // equal the leg's codes. When no element matches, the value is null and the leg
                // gets " - ".
                tmp_meal = XDocument.Parse(xClassOfService).Descendants("InFltLegData").Where(legData => legData.Element("StartCity").Value == segLeg.Origin.Code && legData.Element("EndCity").Value == segLeg.Destination.Code ).Select(legData => legData.Element("Meals").Value).FirstOrDefault();
                if (string.IsNullOrEmpty(tmp_meal) || string.IsNullOrWhiteSpace(tmp_meal))
                {
                  tmp_meal_description = " - ";
                  meal_descriptions.Add(tmp_meal_description);
                }
                else if (tmp_meal.Any())
                {
                  foreach (char c in tmp_meal)
                  {
                    tmp_meal_description = this.processpnr.DecodeMealCodes(c.ToString());
                    meal_descriptions.Add(tmp_meal_description);
                  }
                }
              }
              string mealCategory = sSegmentServices.LegServiceInfoList.Where(lp => lp.LegCityPair == legCityPair).Select(ls => ls.MealDescription).FirstOrDefault();
              string mealCode = sSegmentServices.LegServiceInfoList.Where(lp => lp.LegCityPair == legCityPair).Select(ls => ls.MealCode).FirstOrDefault();
              // Descriptions are joined with ", " and trailing commas and spaces are trimmed, e.g.
              // "Breakfast" and "Lunch" give "Breakfast, Lunch". Without service XML the meal is
              // empty.
              string meal = meal_descriptions.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
              string otherServices = sSegmentServices.LegServiceInfoList.Where(lp => lp.LegCityPair == legCityPair).Select(ls => ls.OtherServices).FirstOrDefault();

              decimal legCarbonEmission_e = sSegmentServices.LegCarbonEmissionList.Where(cs => cs.ClegCityPair == legCityPair).Select(ce => ce.CarbonEmission_Economy).FirstOrDefault();
              decimal legCarbonEmission_prem = sSegmentServices.LegCarbonEmissionList.Where(cs => cs.ClegCityPair == legCityPair).Select(ce => ce.CarbonEmission_Premium).FirstOrDefault();
              // The leg's economy or premium emission is added to the segment total, e.g. legs of
              // 80 and 45 give 125.
              decimal legCarbonEmission = mtype.Success ? legCarbonEmission_e : legCarbonEmission_prem;
              total_carbonemission = total_carbonemission + legCarbonEmission;

              flightLegsDetails.Add(new LegsDetails
              {
                Origin = legOrigin,
                OriginTerminal = orig_term,
                Destination = legDestination,
                DestinationTerminal = dest_term,
                FlightDuration = flightDuration,
                Meal = meal,
                MealCategory = mealCategory,
                OtherServices = otherServices,
                CarbonEmission = legCarbonEmission,
                GroundTimeDuration = groundTime,
                DomesticOrInternational = flightType
              });
            }
          }

          List<PassengerSegmentDetails> sPassengerSegments = new List<PassengerSegmentDetails>();

          foreach (DgridPassenger p in SelectedPassList)
          {
            Person sPassenger = this.processpnr.GetPassenger(p.DgridPassNumber);
            List<SpecialServiceRequest> sPassengerSsrList = new List<SpecialServiceRequest>();
            string sPassengerName = sPassenger.LastName + "/" + sPassenger.FirstNameAndPrefix;
            // Seats are looked up only when some booking file info entry reports seat data;
            // otherwise the seat is empty.
            string sPassengerSeat = BookingFileInfo.Exists(bfsd => bfsd.IsSeatDataExists) ? this.processpnr.GetSegmentPassengerSeat(sPassenger.PassengerNumber, sSegment.SegmentNumber) : string.Empty;
            // SSRs are fetched per passenger and segment, and a non-empty list sets
            // HasSpecialServices.
            sPassengerSsrList = this.processpnr.GetSegmentPassengerProgrammaticSsr(sPassenger.PassengerNumber, sSegment.SegmentNumber, ShowDOCSinItin.ToString());
            bool hasSSRData = false;
            if (sPassengerSsrList.Any())
            {
              hasSSRData = true;
            }
            // Whether the segment has a filed fare matters only when the passenger has no XML
            // ticket data.
            bool hasFiledFare = this.processpnr.SegmentHasFiledFare(sSegment.SegmentNumber);
            string sPassengerBaggageAllowance = string.Empty;
            string e_ticketNumber = string.Empty;
            // Baggage and ticket number come from this passenger's unused XML tickets. A ticket
            // counts when one of its coupons matches the segment's date, carrier and airports; the
            // flight number is not compared here. The last such ticket wins.
            if (XmlTicketInfoDisplayList.Any() || XmlTicketInfoDisplayList != null)
            {
              XmlTicketInfoDisplay newXmlTicket = XmlTicketInfoDisplayList.Where(tid => tid.XmlValidTicketInfo.PassengerNumber == sPassenger.PassengerNumber).FirstOrDefault();
              List<XmlTicket> sxmlTicket = new List<XmlTicket>();

              if (newXmlTicket != null)
              {
                sxmlTicket = newXmlTicket.XmlValidTicketInfo.XmlTickets;

                List<XmlTicket> s_existing_tickets = new List<XmlTicket>();
                if (sxmlTicket.Any())
                {
                  s_existing_tickets = sxmlTicket.Where(st => st.UsedTicket == false).ToList();
                }
                foreach (XmlTicket r in s_existing_tickets)
                {
                  var sAirInfo = r.AirSegInfo;
                  bool sTicketFound = false;

                  if (sAirInfo.Any())
                  {
                    AirSegInfo sAirSegInfo = sAirInfo.Where(sn => sn.Dt == fs_startDate && sn.AirV == sSegment.Carrier.Code && sn.StartAirp == sSegment.Origin.Code && sn.EndAirp == sSegment.Destination.Code).FirstOrDefault();

                    if (sAirSegInfo != null)
                    {
                      sTicketFound = true;
                      sPassengerBaggageAllowance = sAirSegInfo.AllowCnt + sAirSegInfo.AllowInd;
                    }
                  }
                  if (sTicketFound)
                  {
                    string l_ticketNo = r.ETicketNum.LastTkNum;
                    e_ticketNumber = string.IsNullOrEmpty(l_ticketNo) ? r.ETicketNum.AirV + r.ETicketNum.FirstTkNum : r.ETicketNum.AirV + r.ETicketNum.FirstTkNum + "-" + l_ticketNo;
                  }

                }
              }
              else
              {
                // Without XML ticket data for the passenger, baggage comes from the filed fare
                // when the segment has one and otherwise stays empty.
                if (hasFiledFare)
                {
                  sPassengerBaggageAllowance = this.processpnr.GetSegmentPassengerBaggageAllowance(sPassenger.PassengerNumber, sSegment.SegmentNumber);
                }
              }
            }
            // The baggage policy link is built from the carrier code, and the allowance and
            // carry-on detail objects are left empty.
            string s_bagPolicyUrl = @"http://viewtrip.travelport.com/BAGGAGEPOLICY/" + sSegment.Carrier.Code;
            BaggageAllowance sBaggageAllowanceDetails = new BaggageAllowance();
            CarryonAllowance sCarryOnAllowanceDetails = new CarryonAllowance();
            sPassengerSegments.Add(new PassengerSegmentDetails
            {
              PassengerName = sPassengerName,
              Seat = sPassengerSeat,
              HasSpecialServices = hasSSRData,
              SpecialServices = sPassengerSsrList,
              Baggage = sPassengerBaggageAllowance == null ? string.Empty : sPassengerBaggageAllowance,
              BaggageAllowanceDetails = sBaggageAllowanceDetails,
              CarryonAllowance = sCarryOnAllowanceDetails,
              BaggagePolicyURL = sPassengerBaggageAllowance == null ? string.Empty : s_bagPolicyUrl,
              Eticket = e_ticketNumber == null ? string.Empty : e_ticketNumber
            });
          }

          int sSegmentNumber = sSegment.SegmentNumber;
          string sSegmentType = Enum.GetName(typeof(SegmentType), sSegment.SegmentType);
          string sSegmentReport = "air";
          // Status is decoded from the segment's status code.
          string sSegmentStatus = processpnr.GetAirSegmentStatus(sSegment.SegmentStatusCode);
          string sFlightNumber = sSegment.Carrier.Code + "-" + sSegment.FlightNumber;
          string sCarrierCode = sSegment.Carrier.Code;
          string sCarrierName = sSegment.Carrier.Name;
          string sAircraftType = sEquipment;
          // A confirmation code is looked up only when some booking file info entry reports vendor
          // locator data.
          string sConfCode = BookingFileInfo.Exists(bfcc => bfcc.IsVendorLocatorDataExists) ? this.processpnr.GetSegmentConfirmationCode(sSegment.Carrier.Code) : string.Empty;
          int sNumLegs = sSegment.Legs.Count;
          string sOperatedBy = sSegment.OperatedBy == null ? string.Empty : sSegment.OperatedBy.Name;
          string sOperatingFlightName = sSegment.OperatingFlightName == null ? string.Empty : sSegment.OperatingFlightName;
          string sClassOfService = bClass == null ? string.Empty : bClass;
          string sBookingClass = sSegment.BookingClass == null ? string.Empty : sSegment.BookingClass;
          bool sIsOpByAnotherCarrier = sSegment.IsOperatedByAnotherCarrier;
          // Remarks tied to this segment in the booking are attached as they are.
          List<BookingFileRemark> sAssociatedRemarks = this.processpnr.GetSegmentItineraryRemarks(sSegment.SegmentNumber);
          DateTime sStartDateTime = sSegment.StartDateTime;
          string sStartTerminal = string.Empty;
          if (sSegment.Legs.Any())
          {
            // With legs, terminals come from the first leg's origin and the last leg's
            // destination; without legs, from the segment itself. Null terminals become empty
            // strings.
            sStartTerminal = sSegment.Legs.FirstOrDefault().OriginTerminal == null ? string.Empty : sSegment.Legs.FirstOrDefault().OriginTerminal;
          }
          else
          {
            sStartTerminal = sSegment.OriginTerminal == null ? string.Empty : sSegment.OriginTerminal;
          }

          DateTime sEndDateTime = sSegment.EndDateTime;
          string sEndTerminal = string.Empty;
          if (sSegment.Legs.Any())
          {
            sEndTerminal = sSegment.Legs.LastOrDefault().DestinationTerminal == null ? string.Empty : sSegment.Legs.LastOrDefault().DestinationTerminal;
          }
          else
          {
            sEndTerminal = sSegment.DestinationTerminal == null ? string.Empty : sSegment.DestinationTerminal;
          }
          // Journey duration is the total leg flight time plus the total ground time, e.g. legs of
          // 2:00 and 1:30 with 0:45 ground time give 4:15.
          TimeSpan tFlightDuration = new TimeSpan(flightLegsDetails.Sum(jt => jt.FlightDuration.Ticks));
          TimeSpan tGroundTime = new TimeSpan(flightLegsDetails.Sum(gt => gt.GroundTimeDuration.Ticks));
          TimeSpan totalJourneyDuration = tFlightDuration.Add(tGroundTime);

          int s_flownmiles = sJourneyMetrics.FlownMiles;

          // The check-in URL is always empty.
          string sCheckInUrl = string.Empty;

          return new Zenvovex.Models.SegmentDetails(){
            SegmentNumber = sSegmentNumber,
            AirSegmentIndex = iSegmentIndex,
            SegmentType = sSegmentType,
            SegmentReport = sSegmentReport,
            FlightNumber = sFlightNumber,
            CarrierCode = sCarrierCode,
            CarrierName = sCarrierName,
            AircraftType = sAircraftType,
            ConfirmationCode = sConfCode,
            IsOperatedByAnotherCarrier = sIsOpByAnotherCarrier,
            NumberOfLegs = sNumLegs,
            OperatedBy = sOperatedBy,
            OperatingFlightName = sOperatingFlightName,
            ClassOfService = sClassOfService,
            BookingClass = sBookingClass,
            SegmentStatus = sSegmentStatus,
            JourneyOrigin = seg_origin,
            JourneyStartTerminal = sStartTerminal,
            JourneyStartDateTime = sStartDateTime,
            JourneyDestination = seg_destination,
            JourneyEndTerminal = sEndTerminal,
            JourneyEndtDateTime = sEndDateTime,
            JourneyDuration = totalJourneyDuration,
            AssociateRemarks = sAssociatedRemarks,
            Legs = flightLegsDetails,
            PassengerSegmentDetailsList = sPassengerSegments,
            SegmentFlownMiles = s_flownmiles,
            LogoURL = sLogoUrl,
            CheckinURL = sCheckInUrl,
            CarbonEmission = total_carbonemission
          };
        }

      /// <summary>
      /// Method is used to process SMS air segment data collection, including baggage allowance, seat number and etickets.
      /// </summary>
      /// <param name="segmentNumber">Current PNR air segment number</param>
      /// <param name="airlineRefDict">A collection of airliner reference numbers</param>
      /// <param name="passengerTickets">Collection of passenger ticekts</param>
      /// <returns></returns>
      public SmsAirSegmentDetails GetProcessedSMSAirSegments(int segmentNumber, Dictionary<string, string> airlineRefDict, List<PassengerTickets> passengerTickets)
      {
          // A lighter version of GetProcessedAirSegments. It returns origin, destination, carrier
          // and per-passenger seat, baggage and ticket, and it adds to the caller's airline
          // reference and passenger ticket collections.
          AirSegment sSegment = this.processpnr.GetAirSegment(segmentNumber);
          Travelport.TravelData.Factory.CommunicationFactory sCommFactory = (Travelport.TravelData.Factory.CommunicationFactory)Helper.GetDesktopFactory();
          sCommFactory.SetSegmentDetails(sSegment);

          // Determine the Journey Locations
          LocationDetails seg_origin = new LocationDetails()
          {
            Code = sSegment.Origin.Code,
            IsAirport = sSegment.Origin.IsAirport,
            Aiport = sSegment.Origin.IsAirport ? sSegment.Origin.Name : string.Empty,
            CityName = sSegment.Origin.CityName,
            CountryCode = sSegment.Origin.CountryCode,
            CountryName = sSegment.Origin.CountryName
          };

          LocationDetails seg_destination = new LocationDetails()
          {
            Code = sSegment.Destination.Code,
            IsAirport = sSegment.Destination.IsAirport,
            Aiport = sSegment.Destination.IsAirport ? sSegment.Destination.Name : string.Empty,
            CityName = sSegment.Destination.CityName,
            CountryCode = sSegment.Destination.CountryCode,
            CountryName = sSegment.Destination.CountryName
          };
          string sCarrierCode = sSegment.Carrier.Code;
          // Only the first segment of each carrier records a reference. The confirmation code is
          // looked up by carrier, and it is empty when no vendor locator data exists.
          if (!airlineRefDict.Keys.Contains(sCarrierCode))
          {
            string confCode =  BookingFileInfo.Exists(bfcc => bfcc.IsVendorLocatorDataExists) ? this.processpnr.GetSegmentConfirmationCode(sSegment.Carrier.Code) : string.Empty;
            airlineRefDict.Add(sCarrierCode, confCode);
          }

          string fs_startDate = sSegment.StartDateTime.ToString("yyyyMMdd");
          List<PassengerSegmentService> passengerSegments = new List<PassengerSegmentService>();
          foreach (DgridPassenger sPass in SelectedPassList)
          {
            Person sPassenger = this.processpnr.GetPassenger(sPass.DgridPassNumber);
            // Process Passenger Information
            string sPassengerName = sPassenger.LastName + "/" + sPassenger.FirstNameAndPrefix;
            string sPassengerSeat = BookingFileInfo.Exists(bfsd => bfsd.IsSeatDataExists) ? this.processpnr.GetSegmentPassengerSeat(sPassenger.PassengerNumber, sSegment.SegmentNumber) : string.Empty;
            bool hasFiledFare = this.processpnr.SegmentHasFiledFare(sSegment.SegmentNumber);
            string sPassengerBaggageAllowance = string.Empty;
            string ps_eticket = string.Empty;
            // If passenger has a corresponding ticket then process their baggage allowance and their ticket number
            if (XmlTicketInfoDisplayList.Any() || XmlTicketInfoDisplayList != null)
            {
              XmlTicketInfoDisplay newXmlTicket = XmlTicketInfoDisplayList.Where(tid => tid.XmlValidTicketInfo.PassengerNumber == sPassenger.PassengerNumber).FirstOrDefault();
              List<XmlTicket> sxmlTicket = new List<XmlTicket>();
              if (newXmlTicket != null)
              {
                sxmlTicket = newXmlTicket.XmlValidTicketInfo.XmlTickets;
                
                List<XmlTicket> s_existing_tickets = new List<XmlTicket>();
                if (sxmlTicket.Any()) {
                  s_existing_tickets = sxmlTicket.Where(st => st.UsedTicket == false).ToList();
                }
                foreach (XmlTicket r in s_existing_tickets)
                {
                  var sAirInfo = r.AirSegInfo;
                  bool sTicketFound = false;

                  if (sAirInfo.Any())
                  {
                    // Same match rule as in GetProcessedAirSegments: date, carrier and airports
                    // only.
                    AirSegInfo sAirSegInfo = sAirInfo.Where(sn => sn.Dt == fs_startDate && sn.AirV == sSegment.Carrier.Code && sn.StartAirp == sSegment.Origin.Code && sn.EndAirp == sSegment.Destination.Code).FirstOrDefault();

                    if (sAirSegInfo != null)
                    {
                      sTicketFound = true;
                      sPassengerBaggageAllowance = sAirSegInfo.AllowCnt + sAirSegInfo.AllowInd;
                    }
                  }
                  if (sTicketFound)
                  {
                    string l_ticketNo = r.ETicketNum.LastTkNum;
                    ps_eticket = string.IsNullOrEmpty(l_ticketNo) ? r.ETicketNum.AirV + r.ETicketNum.FirstTkNum : r.ETicketNum.AirV + r.ETicketNum.FirstTkNum + "-" + l_ticketNo;
                  }
                }
              } else {
                if (hasFiledFare)
                {
                    sPassengerBaggageAllowance = this.processpnr.GetSegmentPassengerBaggageAllowance(sPassenger.PassengerNumber, sSegment.SegmentNumber);
                }
              }
            }

            // Collect processed information for the current passenger
            if (!passengerTickets.Any(p => p.PassengerNumber == sPass.DgridPassNumber))
            {
                // A passenger seen for the first time gets a list holding this ticket number,
                // which may be empty.
                List<string> ticketNumberList = new List<string>();
                ticketNumberList.Add(ps_eticket);
                PassengerTickets sPassengerTickets = new PassengerTickets() { PassengerNumber = sPass.DgridPassNumber, PassengerName = sPassengerName, TicketNumbers = ticketNumberList };
                passengerTickets.Add(sPassengerTickets);
            }
            else if (passengerTickets.Any(p => p.PassengerNumber == sPass.DgridPassNumber) && !passengerTickets.Any(p => p.TicketNumbers.Any(tn => tn.Equals(ps_eticket))))
            {
              // Later segments append the number only if no passenger's list holds it yet, so a
              // ticket covering two flights is listed once. The check spans every passenger, not
              // just this one.
              passengerTickets.Where(pt => pt.PassengerNumber == sPass.DgridPassNumber).Select(tns => tns.TicketNumbers).FirstOrDefault().Add(ps_eticket);
            }
            passengerSegments.Add(new PassengerSegmentService
            {
              PassengerName = sPassengerName,
              Eticket = ps_eticket,
              Baggage = sPassengerBaggageAllowance,
              Seat = sPassengerSeat
            });
          }
          int sSegmentNumber = sSegment.SegmentNumber;
          // Index among all air segments, as in GetProcessedAirSegments. The carrier name here is
          // the short name rather than the full name.
          int sSegmentIndex = this.processpnr.AirSegments.IndexOf(sSegment) + 1;
          string sSegmentType = Enum.GetName(typeof(SegmentType), sSegment.SegmentType);
          string sFlightNumber = sSegment.Carrier.Code + "-" + sSegment.FlightNumber;
          string sCarrierName = sSegment.Carrier.ShortName;
          DateTime sStartDateTime = sSegment.StartDateTime;
          DateTime sEndDateTime = sSegment.EndDateTime;

          SmsAirSegmentDetails sAirSegment = new SmsAirSegmentDetails
          {
            SegmentNumber = sSegmentNumber,
            AirSegmentIndex = sSegmentIndex,
            SegmentType = sSegmentType,
            CarrierCode = sCarrierCode,
            FlightNumber = sFlightNumber,
            CarrierName = sCarrierName,
            JourneyOrigin = seg_origin,
            JourneyDestination = seg_destination,
            JourneyStartDateTime = sStartDateTime,
            JourneyEndtDateTime = sEndDateTime,
            PassengerSegmentServices = passengerSegments
          };

          return sAirSegment;
      }

      #endregion

      #region Counter for Hotel, SurfaceCar and Other Segs
      /// <summary>
      /// Builds the hotel report model only when FillSegmentlist found hotel segments and the
      /// booking model returns this segment; otherwise the empty model is returned.
      /// </summary>
      public HotelSegmentDetails GetProcessedHotelSegments(DgridSegment s)
      {
      HotelSegmentDetails sHotel_segment = new HotelSegmentDetails();
      LocationDetails sProperyLocation = new LocationDetails
      {
      };
      if (this.hotelSegmentList.Any())
      {
        HotelSegment sHotelSegment = new HotelSegment();
        sHotelSegment = this.processpnr.GetHotelSegment(s.DgridSegmentNumber);
        if (sHotelSegment != null)
        {
          if (sHotelSegment.PropertyLocation != null)
          {
            sProperyLocation = new LocationDetails
            {
              Code = sHotelSegment.PropertyLocation.Code,
              IsAirport = sHotelSegment.PropertyLocation.IsAirport,
              Aiport = sHotelSegment.PropertyLocation.IsAirport ? sHotelSegment.PropertyLocation.Name : string.Empty,
              CityName = sHotelSegment.PropertyLocation.CityName,
              CountryCode = sHotelSegment.PropertyLocation.CountryCode,
              CountryName = sHotelSegment.PropertyLocation.CountryName
            };
          }
          string propertynumber = sHotelSegment.PropertyNumber;
          List<string> sAddressLines = new List<string>();
          string hotelName = string.Empty;
          DateTime? cktime = new DateTime?();
          DateTime? ckotime = new DateTime?();
          string phonenumber = string.Empty;
          string faxnumber = string.Empty;
          HotelDescriptionResponse sPropertyDescription = new HotelDescriptionResponse();
          string sHotelAddress;
          if (!propertynumber.IsEmpty())
          {
            // With a property number, the hotel description is fetched through the desktop
            // factory. The advertiser description and "LOCA" description calls come before
            // GetHotelDescriptionCategories, whose result supplies name, times, phone, fax and
            // address.
            var sProperty = new HotelProperty(propertynumber, sHotelSegment.StartDateTime, sHotelSegment.EndDateTime);
            var sRequest = new Travelport.TravelData.Search.HotelDescriptionRequest(sProperty);
            Travelport.TravelData.Factory.CommunicationFactory sCommFactory = (Travelport.TravelData.Factory.CommunicationFactory)Helper.GetDesktopFactory();
            sCommFactory.GetHotelAdvertiserDescription(sRequest);
            sCommFactory.GetHotelDescription(sProperty, "LOCA");

            //This gets hotel description in terms of address, phonenumber etc.
            sPropertyDescription = sCommFactory.GetHotelDescriptionCategories(sProperty);
            hotelName = sPropertyDescription.Property.ShortName == null ? string.Empty : sPropertyDescription.Property.ShortName;
            DateTime outcktime;
            // The text form of the check-in and check-out times is parsed as "HH:mm:ss". A
            // time-only parse puts the current day in the date part, so "14:00:00" becomes 14:00
            // today; a failed parse leaves the time null.
            bool sCheckinExists = DateTime.TryParseExact(sPropertyDescription.Property.CheckInTime.ToString(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outcktime);
            DateTime outckotime;
            bool sCheckoutExists = DateTime.TryParseExact(sPropertyDescription.Property.CheckOutTime.ToString(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outckotime);
            if (sCheckinExists) { 
              cktime = outcktime;
            }
            if (sCheckoutExists)
            { 
              ckotime = outckotime;
            }
            phonenumber = sPropertyDescription.Property.PhoneNumber;
            faxnumber = sPropertyDescription.Property.FaxNumber;
            ReadOnlyCollection<string> addressLines = sPropertyDescription.Property.AddressLines;
            if (addressLines.Any())
            {
              foreach (string i in addressLines)
              {
                // '@' characters in address lines become spaces, and the lines are joined with ",
                // ", e.g. "A@B" and "C" give "A B, C".
                string sNew = i.Replace('@', ' ');
                sAddressLines.Add(sNew);
              }
            }
          }

          sHotelAddress = string.Empty;
          if (sAddressLines.Any())
          {
            sHotelAddress = sAddressLines.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
          }

          sHotel_segment.SegmentNumber = sHotelSegment.SegmentNumber;
          sHotel_segment.SegmentType = Enum.GetName(typeof(SegmentType), sHotelSegment.SegmentType);
          sHotel_segment.SegmentReport = "hotel";
          // Status is decoded with the same routine used for air segments.
          sHotel_segment.SegmentStatus = this.processpnr.GetAirSegmentStatus(sHotelSegment.StatusCode);
          sHotel_segment.VendorCode = sHotelSegment.Vendor.Code;
          sHotel_segment.VendorName = sHotelSegment.Vendor.ShortName;
          sHotel_segment.PropertyNumber = sHotelSegment.PropertyNumber;
          sHotel_segment.HotelName = hotelName;
          sHotel_segment.ProperyLocation = sProperyLocation;
          sHotel_segment.SegmentStartDateTime = sHotelSegment.StartDateTime;
          sHotel_segment.SegmentEndDateTime = sHotelSegment.EndDateTime;
          sHotel_segment.NumberOfNights = sHotelSegment.NumberOfNights;
          sHotel_segment.NumberOfPersons = sHotelSegment.NumberOfPersons;
          sHotel_segment.NumberOfRooms = sHotelSegment.NumberOfRooms;
          sHotel_segment.HotelAddress = sHotelAddress;
          sHotel_segment.HotelPhoneNumber = phonenumber;
          sHotel_segment.HotelFaxNumber = faxnumber;
          sHotel_segment.CheckInTime = cktime;
          sHotel_segment.CheckOutTime = ckotime;
          sHotel_segment.ConfirmationNumber = sHotelSegment.ConfirmationNumber;
          // Room type is the decoded rate code.
          sHotel_segment.RoomType = this.processpnr.DecodeHotelRateCode(sHotelSegment.RateCode);
        }
      }
      return sHotel_segment;
      }

      /// <summary>
      /// Reads the car from CarSegmentList, so FillSegmentlist must run first. Pickup and drop-off
      /// times stay null, and a "ZZ" vendor code gives an empty vendor name rather than the "ZZ"
      /// shown in the grid.
      /// </summary>
      public CarRentalSegmentDetails GetProcessedCarRentalSegments(DgridSegment s)
      {
      CarRentalSegmentDetails sCarRental_segment = new CarRentalSegmentDetails();
      LocationDetails sStartLocation = new LocationDetails
      {
      };

      LocationDetails sEndLocation = new LocationDetails
      {
      };
      CarRentalSegment sCarSegment = this.CarSegmentList.Where(crs => crs.SegmentNumber == s.DgridSegmentNumber).FirstOrDefault();
      if (sCarSegment.Location != null)
      {
        sStartLocation = new LocationDetails
        {
          Code = sCarSegment.Location.Code,
          IsAirport = sCarSegment.Location.IsAirport,
          Aiport = sCarSegment.Location.IsAirport ? sCarSegment.Location.Name : string.Empty,
          CityName = sCarSegment.Location.CityName,
          CountryCode = sCarSegment.Location.CountryCode,
          CountryName = sCarSegment.Location.CountryName
        };
      }
      if (sCarSegment.DropLocation != null)
      {
        sEndLocation = new LocationDetails
        {
          Code = sCarSegment.DropLocation.Code,
          IsAirport = sCarSegment.DropLocation.IsAirport,
          Aiport = sCarSegment.DropLocation.IsAirport ? sCarSegment.DropLocation.Name : string.Empty,
          CityName = sCarSegment.DropLocation.CityName,
          CountryCode = sCarSegment.DropLocation.CountryCode,
          CountryName = sCarSegment.DropLocation.CountryName
        };
      }
      DateTime? pTime = new DateTime?();
      DateTime? dTime = new DateTime?();
      string vendorName = string.Empty;
      if (!sCarSegment.Vendor.Code.Equals("ZZ"))
      {
        vendorName = this.util.DecodeCarRentalVendorCodes(sCarSegment.Vendor.Code);
      }

      sCarRental_segment.SegmentNumber = sCarSegment.SegmentNumber;
      sCarRental_segment.SegmentType = Enum.GetName(typeof(SegmentType), sCarSegment.SegmentType);
      sCarRental_segment.SegmentSubType = "Car";
      sCarRental_segment.SegmentReport = "carRental";
      sCarRental_segment.SegmentStatus = this.processpnr.GetAirSegmentStatus(sCarSegment.SegmentStatus);
      sCarRental_segment.VendorCode = sCarSegment.Vendor.Code;
      sCarRental_segment.VendorName = vendorName;
      sCarRental_segment.StartLocation = sStartLocation;
      sCarRental_segment.EndLocation = sEndLocation;
      sCarRental_segment.SegmentStartDateTime = sCarSegment.StartDateTime;
      sCarRental_segment.SegmentEndDateTime = sCarSegment.EndDateTime;
      sCarRental_segment.NumberOfCars = sCarSegment.SegmentNumberOfCars;
      sCarRental_segment.RateCode = sCarSegment.RateCode;
      sCarRental_segment.PickupTime = pTime;
      sCarRental_segment.DropOffTime = dTime;
      sCarRental_segment.ConfirmationNumber = sCarSegment.ConfirmationNumber;
      // CarType is used twice: its ToString form as the car type and its Description as the
      // description.
      sCarRental_segment.CarType = sCarSegment.CarType.ToString();
      sCarRental_segment.CarDescription = sCarSegment.CarType.Description;

      return sCarRental_segment;
    }

      /// <summary>
      /// Builds the report model for an other segment whose subtype contains "HTL"; for any other
      /// subtype the empty model comes back. Its details are parsed out of the free-text
      /// description.
      /// </summary>
      public OtherHotelSegmentDetails GetProcessedOtherHotelSegments(DgridSegment s)
      {
        OtherHotelSegmentDetails sOtherHotelSegment = new OtherHotelSegmentDetails();
        OtherSegment sOSegment = this.processpnr.GetOtherSegment(s.DgridSegmentNumber);
        LocationDetails sStartLocation = new LocationDetails
        {
        };
        LocationDetails sEndLocation = new LocationDetails
        {
        };
        if (sOSegment.SegmentSubtype.Contains("HTL"))
        {
          if (sOSegment.StartLocation != null)
          {
            sStartLocation = new LocationDetails
            {
              Code = sOSegment.StartLocation.Code,
              IsAirport = sOSegment.StartLocation.IsAirport,
              Aiport = sOSegment.StartLocation.IsAirport ? sOSegment.StartLocation.Name : string.Empty,
              CityName = sOSegment.StartLocation.CityName,
              CountryCode = sOSegment.StartLocation.CountryCode,
              CountryName = sOSegment.StartLocation.CountryName
            };
          }
          if (sOSegment.EndLocation != null)
          {
            sEndLocation = new LocationDetails
            {
              Code = sOSegment.EndLocation.Code,
              IsAirport = sOSegment.EndLocation.IsAirport,
              Aiport = sOSegment.EndLocation.IsAirport ? sOSegment.EndLocation.Name : string.Empty,
              CityName = sOSegment.EndLocation.CityName,
              CountryCode = sOSegment.EndLocation.CountryCode,
              CountryName = sOSegment.EndLocation.CountryName
            };
          }
          string sDescription = sOSegment.Description;
          string sPropertyCode = string.Empty;
          string sConfNum = string.Empty;
          string sSegTime = string.Empty;
          List<string> sAddressLines = new List<string>();
          string sVendorCodePricingRef = string.Empty;
          // The description is split on '/', and each piece is tested against every pattern. The
          // patterns are unanchored, so "CF-." matches a piece containing "CF-" and any further
          // character. A later piece overwrites the value from an earlier one.
          string[] oSegments = sDescription.Split('/');
          string Confirmation = "P-.";
          string Date = "CF-.";
          string Phone = "H-.";
          string Address = "W-.";
          string Rate = "R-.";
          foreach (string oType in oSegments)
          {
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, Confirmation))
            {
              // A fixed prefix length is cut off: "P-ABC" gives property code "ABC" and "CF-123"
              // gives confirmation "123". The "H-" piece feeds sSegTime and the "R-" piece the
              // room type.
              sPropertyCode = oType.Substring(2);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, Date))
            {
              sConfNum = oType.Substring(3);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, Phone))
            {
              sSegTime = oType.Substring(2);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, Address))
            {
              // Address pieces are split on '*', e.g. "W-LINE1*LINE2" gives "LINE1" and "LINE2".
              string[] Addresses = oType.Substring(2).Split('*');
              foreach (string oAddress in Addresses)
              {
                sAddressLines.Add(oAddress);
              }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, Rate))
            {
              sVendorCodePricingRef = oType.Substring(2);
            }
          }
          List<string> sAddressresult = new List<string>();
          string phonenumber = string.Empty;
          string faxnumber = string.Empty;
          string hotelName = string.Empty;
          DateTime outcktime = new DateTime();
          DateTime outckotime = new DateTime();
          HotelDescriptionResponse sPropertyDescription = new HotelDescriptionResponse();
          // Only a property code triggers the description calls. Unparsed check-in and check-out
          // times stay DateTime's default value here, not null as in GetProcessedHotelSegments.
          if (!sPropertyCode.IsEmpty())
          {
            var sProperty = new HotelProperty(sPropertyCode, sOSegment.StartDateTime, sOSegment.EndDateTime);
            var sRequest = new Travelport.TravelData.Search.HotelDescriptionRequest(sProperty);
            Travelport.TravelData.Factory.CommunicationFactory sCommFactory = (Travelport.TravelData.Factory.CommunicationFactory)Helper.GetDesktopFactory();
            sCommFactory.GetHotelAdvertiserDescription(sRequest);
            sCommFactory.GetHotelDescription(sProperty, "LOCA");
            sPropertyDescription = sCommFactory.GetHotelDescriptionCategories(sProperty);

            hotelName = sPropertyDescription.Property.ShortName == null ? string.Empty : sPropertyDescription.Property.ShortName;
            DateTime.TryParseExact(sPropertyDescription.Property.CheckInTime.ToString(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outcktime);
            DateTime.TryParseExact(sPropertyDescription.Property.CheckOutTime.ToString(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outckotime);
            phonenumber = sPropertyDescription.Property.PhoneNumber;
            faxnumber = sPropertyDescription.Property.FaxNumber;
            ReadOnlyCollection<string> addressLines = sPropertyDescription.Property.AddressLines;
            if (addressLines.Any())
            {
              foreach (string i in addressLines)
              {
                string sNew = i.Replace('@', ' ');
                sAddressresult.Add(sNew);
              }

            }
          }

          string hotelAddress = string.Empty;
          string hotelAddress2 = string.Empty;
          if (sAddressresult.Any())
          {
            hotelAddress = sAddressresult.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
          }
          if (sAddressLines.Any())
          {
            hotelAddress2 = sAddressLines.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + ", ").TrimEnd(',', ' ');
          }
          string sVendorName = string.Empty;
          if (!sOSegment.VendorCode.Equals("ZZ"))
          {
            sVendorName = this.util.DecodeHotelVendorCodes(sOSegment.VendorCode);
          }

          sOtherHotelSegment.SegmentNumber = sOSegment.SegmentNumber;
          sOtherHotelSegment.SegmentType = Enum.GetName(typeof(SegmentType), sOSegment.SegmentType);
          sOtherHotelSegment.SegmentSubType = "Hotel";
          sOtherHotelSegment.SegmentReport = "otherHotel";
          sOtherHotelSegment.SegmentStatus = this.processpnr.GetAirSegmentStatus(sOSegment.SegmentStatusCode);
          sOtherHotelSegment.VendorCode = sOSegment.VendorCode;
          sOtherHotelSegment.PropertyCode = sPropertyCode;
          sOtherHotelSegment.VendorName = sVendorName;
          // The hotel name prefers the description's short name and falls back to the text of the
          // "H-" piece.
          sOtherHotelSegment.HotelName = (!hotelName.IsEmpty()) ? hotelName : sSegTime;
          sOtherHotelSegment.StartLocation = sStartLocation;
          sOtherHotelSegment.EndLocation = sEndLocation;
          sOtherHotelSegment.SegmentStartDateTime = sOSegment.StartDateTime;
          sOtherHotelSegment.SegmentEndDateTime = sOSegment.EndDateTime;
          sOtherHotelSegment.NumberOfNights = sOSegment.NumberOfNights;
          sOtherHotelSegment.NumberOfPersons = sOSegment.NumberOfPersons;
          sOtherHotelSegment.CheckInTime = outcktime;
          sOtherHotelSegment.CheckOutTime = outckotime;
          sOtherHotelSegment.HotelPhoneNumber = phonenumber;
          sOtherHotelSegment.FaxNumber = faxnumber;
          // An address from the property description wins over the address parsed from the segment
          // text.
          sOtherHotelSegment.HotelAddress = sAddressresult.Any() ? hotelAddress : hotelAddress2;
          sOtherHotelSegment.ConfirmationNumber = sConfNum;
          sOtherHotelSegment.RoomType = sVendorCodePricingRef;
        }
        return sOtherHotelSegment;
      }

      /// <summary>
      /// Builds the report model for an other segment whose subtype contains "CAR", parsed from the
      /// '/'-separated description; other subtypes return the empty model.
      /// </summary>
      public OtherCarSegmentDetails GetProcessedOtherCarSegments(DgridSegment s)
      {
      OtherSegment sOSegment = this.processpnr.GetOtherSegment(s.DgridSegmentNumber);
      OtherCarSegmentDetails sOtherCarSegment = new OtherCarSegmentDetails();
      LocationDetails sStartLocation = new LocationDetails
      {
      };

      LocationDetails sEndLocation = new LocationDetails
      {
      };
      if (sOSegment.SegmentSubtype.Contains("CAR"))
      {
        if (sOSegment.StartLocation != null)
        {
          sStartLocation = new LocationDetails
          {
            Code = sOSegment.StartLocation.Code,
            IsAirport = sOSegment.StartLocation.IsAirport,
            Aiport = sOSegment.StartLocation.IsAirport ? sOSegment.StartLocation.Name : string.Empty,
            CityName = sOSegment.StartLocation.CityName,
            CountryCode = sOSegment.StartLocation.CountryCode,
            CountryName = sOSegment.StartLocation.CountryName
          };
        }
        if (sOSegment.EndLocation != null)
        {
          sEndLocation = new LocationDetails
          {
            Code = sOSegment.EndLocation.Code,
            IsAirport = sOSegment.EndLocation.IsAirport,
            Aiport = sOSegment.EndLocation.IsAirport ? sOSegment.EndLocation.Name : string.Empty,
            CityName = sOSegment.EndLocation.CityName,
            CountryCode = sOSegment.EndLocation.CountryCode,
            CountryName = sOSegment.EndLocation.CountryName
          };
        }
        string sDescription = sOSegment.Description;
        string sConfNum = string.Empty;
        string sVendorSegTime = string.Empty;
        string sOrigSegTime = string.Empty;
        string sVendorName = string.Empty;
        DateTime? pickUpTime1 = null;
        DateTime? dropOffTime = null;
        string[] oSegments = sDescription.Split('/');
        string Confirmation = "CF-.";
        string Vendor = "ARR-.";
        string Original = "DT-.";
        foreach (string oType in oSegments)
        {

          // "CF-" pieces give the confirmation after 3 characters, "ARR-" pieces the pickup time
          // after 4, and "DT-" pieces the drop-off time after 3.
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, Confirmation))
          {
            sConfNum = oType.Substring(3);
          }
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, Vendor))
          {
            sVendorSegTime = oType.Substring(4);
          }
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, Original))
          {
            sOrigSegTime = oType.Substring(3);
          }
        }

        // The pickup time joins the segment start date with the four-digit ARR time, so "0930"
        // gives 09:30 on the start date.
        if (!sVendorSegTime.IsEmpty())
        {
          DateTime pTimeThing = sOSegment.StartDateTime;
          sVendorSegTime = pTimeThing.ToString("ddMMMyyyy") + " " + sVendorSegTime;
          pickUpTime1 = DateTime.ParseExact(sVendorSegTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
        }
        // The first five characters of the first piece are read as day and month ("ddMMM") and
        // given the current year. ParseExact throws if they do not fit that form.
        string sPickupDatestr = oSegments.First().Substring(0, 5);
        string sPickupYear = DateTime.Now.Year.ToString();
        string pickupStr = sPickupDatestr + sPickupYear;
        DateTime? pickUpTime2 = null;
        pickUpTime2 = DateTime.ParseExact(pickupStr, "ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
        // The drop-off time puts the DT time on that same derived date.
        if (!sOrigSegTime.IsEmpty())
        {
          dropOffTime = DateTime.ParseExact(pickupStr + " " + sOrigSegTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
        }
        // If the segment starts after the derived date, that date and the drop-off time both move
        // one year forward.
        if (sOSegment.StartDateTime > pickUpTime2)
        {
          DateTime tmpNextDate = DateTime.ParseExact(pickupStr, "ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
          pickUpTime2 = tmpNextDate.AddYears(1);
          if (!sOrigSegTime.IsEmpty())
          {
            tmpNextDate = DateTime.ParseExact(pickupStr + " " + sOrigSegTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
            dropOffTime = tmpNextDate.AddYears(1);
          }
        }
        if (!sOSegment.VendorCode.Equals("ZZ"))
        {
          sVendorName = this.util.DecodeCarRentalVendorCodes(sOSegment.VendorCode);
        }

        sOtherCarSegment.SegmentNumber = sOSegment.SegmentNumber;
        sOtherCarSegment.SegmentType = Enum.GetName(typeof(SegmentType), sOSegment.SegmentType);
        sOtherCarSegment.SegmentSubType = "Car";
        sOtherCarSegment.SegmentReport = "otherCarRental";
        sOtherCarSegment.SegmentStatus = this.processpnr.GetAirSegmentStatus(sOSegment.SegmentStatusCode);
        sOtherCarSegment.VendorCode = sOSegment.VendorCode;
        sOtherCarSegment.VendorName = sVendorName;
        sOtherCarSegment.StartLocation = sStartLocation;
        sOtherCarSegment.EndLocation = sEndLocation;
        sOtherCarSegment.SegmentStartDateTime = sOSegment.StartDateTime;
        // The derived date, not the booking's end time, is stored as the segment end.
        sOtherCarSegment.SegmentEndDateTime = pickUpTime2;
        sOtherCarSegment.NumberOfNights = sOSegment.NumberOfNights;
        sOtherCarSegment.NumberOfPersons = sOSegment.NumberOfPersons;
        sOtherCarSegment.PickupTime = pickUpTime1;
        sOtherCarSegment.DropOffTime = dropOffTime;
        sOtherCarSegment.ConfirmationNumber = sConfNum;
        
      }
      return sOtherCarSegment;
      }


      /// <summary>
      /// Builds the surface/limo report model for other segments whose subtype contains "SUR",
      /// parsed from the '/'-separated description; other subtypes return the empty model.
      /// </summary>
      public OtherSurfaceSegmentDetails GetProcessedOtherSurfaceSegments(DgridSegment s)
      {
      OtherSegment sOSegment = this.processpnr.GetOtherSegment(s.DgridSegmentNumber);
      OtherSurfaceSegmentDetails sOtherSurfaceSegment = new OtherSurfaceSegmentDetails();
      LocationDetails sStartLocation = new LocationDetails
      {
      };

      LocationDetails sEndLocation = new LocationDetails
      {
      };
      if (sOSegment.SegmentSubtype.Contains("SUR"))
      {
        if (sOSegment.StartLocation != null)
        {
          sStartLocation = new LocationDetails
          {
            Code = sOSegment.StartLocation.Code,
            IsAirport = sOSegment.StartLocation.IsAirport,
            Aiport = sOSegment.StartLocation.IsAirport ? sOSegment.StartLocation.Name : string.Empty,
            CityName = sOSegment.StartLocation.CityName,
            CountryCode = sOSegment.StartLocation.CountryCode,
            CountryName = sOSegment.StartLocation.CountryName
          };
        }
        if (sOSegment.EndLocation != null)
        {
          sEndLocation = new LocationDetails
          {
            Code = sOSegment.EndLocation.Code,
            IsAirport = sOSegment.EndLocation.IsAirport,
            Aiport = sOSegment.EndLocation.IsAirport ? sOSegment.EndLocation.Name : string.Empty,
            CityName = sOSegment.EndLocation.CityName,
            CountryCode = sOSegment.EndLocation.CountryCode,
            CountryName = sOSegment.EndLocation.CountryName
          };
        }
        string sPickupType = string.Empty;
        string sPickupTime = string.Empty;
        DateTime? pickupDateTime = null;
        string sPickupLocation = string.Empty;
        string sDescription = sOSegment.Description;

        string categoryA = "CD[AD]";
        string categoryB = @"^U\s\d{4}.+";

        string categoryC = @"^[A-Z]{3}\.PU.+";

        System.Text.RegularExpressions.Regex catDRegex = new System.Text.RegularExpressions.Regex(@"(\d{4}HR)");

        string[] oSegments = sDescription.Split('/');
        foreach (string oType in oSegments)
        {
          // Exactly "CDA" or "CDD" sets the pickup type; other pieces matching the pattern leave
          // it unchanged.
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, categoryA))
          {
            var val = oType;
            if (oType.Equals("CDA"))
            {
              sPickupType = "Chauffeur Drive Arrival";
            }
            if (val.Equals("CDD"))
            {
              sPickupType = "Chauffeur Drive Departure";
            }
          }
          // Four digits followed by "HR" anywhere in a piece set the pickup time on the segment
          // start date, so "1430HR" gives 14:30.
          foreach (System.Text.RegularExpressions.Match m in catDRegex.Matches(oType))
          {
            if (m.Success)
              sPickupTime = m.Value.Substring(0, 4);
            if (!sPickupTime.IsEmpty())
            {
              sPickupTime = sOSegment.StartDateTime.ToString("ddMMMyyyy") + " " + sPickupTime;
              pickupDateTime = DateTime.ParseExact(sPickupTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
            }
          }

          // A piece starting with "U", a space and four digits takes its time from the four
          // characters after "U " and its location from index 9 on.
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, categoryB))
          {
            sPickupTime = oType.Substring(2, 4);

            if (!sPickupTime.IsEmpty())
            {
              sPickupTime = sOSegment.StartDateTime.ToString("ddMMMyyyy") + " " + sPickupTime;
              pickupDateTime = DateTime.ParseExact(sPickupTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
            }

            sPickupLocation = oType.Substring(9);

          }
          // A piece starting with three capitals and ".PU" takes its location after the first
          // seven characters. When a space-framed four-digit time follows ".PU", that time and the
          // text from index 16 replace it.
          if (System.Text.RegularExpressions.Regex.IsMatch(oType, categoryC))
          {
            sPickupLocation = oType.Substring(7);
            string categoryC2 = @"^[A-Z]{3}\.PU\s\d{4}\s.+";
            if (System.Text.RegularExpressions.Regex.IsMatch(oType, categoryC2))
            {
              sPickupTime = oType.Substring(7, 4);

              sPickupTime = sOSegment.StartDateTime.ToString("ddMMMyyyy") + " " + sPickupTime;
              pickupDateTime = DateTime.ParseExact(sPickupTime, "ddMMMyyyy HHmm", System.Globalization.CultureInfo.InvariantCulture);
              sPickupLocation = oType.Substring(16);
            }
          }
        }

        string tmpVendor = sOSegment.VendorCode;
        // The vendor name is found as in the grid: the air vendor cache's short name when the code
        // is known, else the raw code.
        if (Travelport.Smartpoint.CommonLibrary.Helpers.TravelDataCacheHelper.Instance.AirVendorObservableCollection.Where(vc => vc.Code == sOSegment.VendorCode).Any())
        {
          tmpVendor = this.util.DecodeAirVendors(sOSegment.VendorCode).ShortName;
        }

        sOtherSurfaceSegment.SegmentNumber = sOSegment.SegmentNumber;
        sOtherSurfaceSegment.SegmentType = Enum.GetName(typeof(SegmentType), sOSegment.SegmentType);
        sOtherSurfaceSegment.SegmentSubType = "Surface/Limo";
        sOtherSurfaceSegment.SegmentReport = "otherSurface";
        sOtherSurfaceSegment.SegmentStatus = this.processpnr.GetAirSegmentStatus(sOSegment.SegmentStatusCode);
        sOtherSurfaceSegment.VendorCode = sOSegment.VendorCode;
        sOtherSurfaceSegment.VendorName = tmpVendor;
        sOtherSurfaceSegment.StartLocation = sStartLocation;
        sOtherSurfaceSegment.EndLocation = sEndLocation;
        sOtherSurfaceSegment.SegmentStartDateTime = sOSegment.StartDateTime;
        sOtherSurfaceSegment.SegmentEndDateTime = sOSegment.EndDateTime;
        sOtherSurfaceSegment.NumberOfPersons = sOSegment.NumberOfPersons;
        sOtherSurfaceSegment.PickupTime = pickupDateTime;
        sOtherSurfaceSegment.PickupType = sPickupType;
        sOtherSurfaceSegment.PickupLocation = sPickupLocation;

      }
      return sOtherSurfaceSegment;
    }

      #region Case 1.2 Associated RMKS for each flt segment

      /// <summary>
      /// Builds the remark group for one segment, picking the branch by type name in the same order
      /// as FillSegmentlist. The group text names the segment; for example, carrier "XY", flight
      /// 100, "AAA" to "BBB" gives "Flight - XY100-AAABBB".
      /// </summary>
      private AssociatedRemark GetAssociatedRemark(int segmentNumber)
      {
        AssociatedRemark ar = new AssociatedRemark();
      List<Remark> Remarks = new List<Remark>();
      Segment segment = this.processpnr.GetSegment(segmentNumber);
      string sSegmentType = Enum.GetName(typeof(SegmentType), segment.SegmentType);
      if (sSegmentType.Contains("Air"))
      {
        AirSegment airSegment = this.processpnr.GetAirSegment(segmentNumber);
        List<BookingFileRemark> sAssociatedRemarks = this.processpnr.GetSegmentItineraryRemarks(airSegment.SegmentNumber);
        int sAirSegmentNumber = airSegment.SegmentNumber;
        string sSegmentText = "Flight - " + airSegment.Carrier.Code + airSegment.FlightNumber + "-" + airSegment.Origin.Code + airSegment.Destination.Code;
        foreach (BookingFileRemark r in sAssociatedRemarks)
        {
          
          Remark remark = new Remark();
          remark.LineNumber = r.Number;
          remark.RemarkText = r.Text;
          Remarks.Add(remark);
        }
        ar.SegmentNumber = sAirSegmentNumber;
        ar.SegmentText = sSegmentText;
        ar.Remarks = Remarks;
      }
      else if (sSegmentType.Contains("Hotel"))
      {
        List<BookingFileRemark> sHAssociatedRemarks = new List<BookingFileRemark>();
        HotelSegment hotelSegment = new HotelSegment();
        string sHotelSegmentText = string.Empty;
        // Hotel and car groups are filled only when the segment is in the lists from
        // FillSegmentlist; otherwise the group keeps its initial values.
        if (this.HotelSegmentList.Any())
        {
          hotelSegment = this.HotelSegmentList.Where(hs => hs.SegmentNumber == segmentNumber).FirstOrDefault();
          if (hotelSegment != null)
          {
            List<BookingFileRemark> hotelAssociatedRemarks = this.processpnr.GetSegmentItineraryRemarks(hotelSegment.SegmentNumber);
            string vendorShortName = hotelSegment.Vendor.ShortName;
            sHotelSegmentText = "Hotel" + " - " + vendorShortName;
            foreach (BookingFileRemark r in hotelAssociatedRemarks)
            {
              Remark hremark = new Remark();
              hremark.LineNumber = r.Number;
              hremark.RemarkText = r.Text;
              Remarks.Add(hremark);
            }
            ar.SegmentNumber = hotelSegment.SegmentNumber;
            ar.SegmentText = sHotelSegmentText;
            ar.Remarks = Remarks;
          }
        }
      }
      else if (sSegmentType.Contains("CarRental"))
      {
        List<BookingFileRemark> sCAssociatedRemarks = new List<BookingFileRemark>();
        string sCarRentalSegmentText = string.Empty;
        if (this.CarSegmentList.Any())
        {
          CarRentalSegment carRentalSegment = this.CarSegmentList.Where(crs => crs.SegmentNumber == segmentNumber).FirstOrDefault();
          if (carRentalSegment != null)
          {
            List<BookingFileRemark> cAssociatedRemarks = this.processpnr.GetSegmentItineraryRemarks(carRentalSegment.SegmentNumber);
            string sVendorShortName = carRentalSegment.Vendor.ShortName;
            sCarRentalSegmentText = "Car Rental" + " - " + sVendorShortName;
            foreach (BookingFileRemark r in cAssociatedRemarks)
            {
              Remark remark = new Remark();
              remark.LineNumber = r.Number;
              remark.RemarkText = r.Text;
              Remarks.Add(remark);
            }
            ar.SegmentNumber = carRentalSegment.SegmentNumber;
            ar.SegmentText = sCarRentalSegmentText;
            ar.Remarks = Remarks;
          }
        }
      }
      else if (sSegmentType.Contains("Other"))
      {
        // Other segments get "Hotel - " or "Car - " with the decoded vendor, or "ZZ" when the code
        // is "ZZ". A surface segment gets empty text but still carries its remarks.
        OtherSegment oSeg = this.processpnr.GetOtherSegment(segmentNumber);
        List<BookingFileRemark> sOtherAssRemarks = new List<BookingFileRemark>();
        if (this.processpnr.GetSegmentItineraryRemarks(oSeg.SegmentNumber).Any())
        {
          sOtherAssRemarks = this.processpnr.GetSegmentItineraryRemarks(oSeg.SegmentNumber);
        }
        string sOtherAssRemarksText = string.Empty;
        int sOtherSegNumber = oSeg.SegmentNumber;
        if (oSeg.SegmentSubtype.Contains("HTL"))
        {
          string sCodeAssRemarks = "ZZ";
          if (!oSeg.VendorCode.Equals("ZZ"))
          {
            sCodeAssRemarks = this.util.DecodeHotelVendorCodes(oSeg.VendorCode);
          }
          sOtherAssRemarksText = "Hotel" + " - " + sCodeAssRemarks;
        }
        if (oSeg.SegmentSubtype.Contains("CAR"))
        {
          string sCodeAssRemarks = "ZZ";
          if (!oSeg.VendorCode.Equals("ZZ"))
          {
            sCodeAssRemarks = this.util.DecodeCarRentalVendorCodes(oSeg.VendorCode);
          }
          sOtherAssRemarksText = "Car" + " - " + sCodeAssRemarks;
        }
        foreach (BookingFileRemark r in sOtherAssRemarks)
        {
          Remark remark = new Remark();
          remark.LineNumber = r.Number;
          remark.RemarkText = r.Text;
          Remarks.Add(remark);
        }

        // The other-segment branch sets number, text and remarks even when there are no remarks;
        // ProcessItineraryRemarks then drops such empty groups.
        ar.SegmentNumber = sOtherSegNumber;
        ar.SegmentText = sOtherAssRemarksText;
        ar.Remarks = Remarks;
      }
      return ar;
    }

      #endregion
    #endregion
  }
}
