/*
 * Holds the data shapes for a travel booking: passengers, air segments with their legs and
 * per-passenger details, hotel, car and surface segments, tickets, filed fares, remarks and
 * baggage allowances. Every type is a plain property bag with no behaviour, and no list property
 * has an initializer, so each list is null until a caller assigns one. The nested schema class
 * holds fixed-width record layouts for FileHelpers that cut text lines into columns. Every layout
 * spans 63 characters. Their fields mirror the leg-level classes here: city pair, meal, emissions,
 * fly and ground time, and flown miles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zenvovex.Common;
using Zenvovex.ViewModels;
using Zenvovex.Views;
using Newtonsoft.Json.Linq;
using Travelport.TravelData;
using FileHelpers;

namespace Zenvovex.DataLayer
{
    /// <summary>
    /// A struct, so copying it from a list or variable copies every field, and changing the copy
    /// leaves the original untouched.
    /// </summary>
    public struct Passenger
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string fullName { get; set; }
        public int passengerNumber { get; set; }
        public string passengerType { get; set; }
        public string nationality { get; set; }
        public string prefix { get; set; }
        public string frequentFlyer { get; set; }
        public string nameRemark { get; set; }

    }
    /// <summary>
    /// One air segment with its route, times, status and the nested per-leg and per-passenger data;
    /// instances are built with an object initializer because no constructor is declared.
    /// </summary>
    public class SegmentDetails
    {
        public int segmentNumber { get; set; }
        public int airSegmentIndex { get; set; }
        public string segmentType { get; set; }
        public string flightNumber { get; set; }
        public string carrierCode { get; set; }
        public string carrierName { get; set; }
        public string logoURL { get; set; }
        public string aircraftType { get; set; }
        public string confirmationCode { get; set; }
        public int numberOfLegs { get; set; }
        public bool isOperatedByAnotherCarrier { get; set; }
        public string operatedBy { get; set; }
        public string operatingFlightName { get; set; }
        /// <summary>
        /// The location properties here are struct-typed, so journeyOrigin.code = x does not
        /// compile; build a whole locationDetails and assign it instead.
        /// </summary>
        public locationDetails journeyOrigin { get; set; }
        public locationDetails journeyDestination { get; set; }
        /// <summary>
        /// DateTime here is not nullable, so an unset start or end time reads as DateTime.MinValue
        /// rather than null, unlike the nullable times on the other segment kinds.
        /// </summary>
        public DateTime journeyStartDateTime { get; set; }
        public string journeyStartTerminal { get; set; }
        public DateTime journeyEndtDateTime { get; set; }
        public string journeyEndTerminal { get; set; }
        public TimeSpan journeyDuration { get; set; }
        public string classOfService { get; set; }
        public string bookingClass { get; set; }
        public string segmentStatus { get; set; }
        /// <summary>
        /// Stays null until assigned, so check it before adding remarks or enumerating.
        /// </summary>
        public List<BookingFileRemark> associateRemarks { get; set; }

        public List<LegsDetails> legs { get; set; }
        public List<passengerSegmentDetails> passengerSegmentDetailsList { get; set; }
        public int segmentFlownMiles { get; set; }
        public string checkinURL { get; set; }

    }
    /// <summary>
    /// A hotel segment; its times are nullable, so a missing check-in, check-out or segment time is
    /// null rather than a default date.
    /// </summary>
    public class OtherHotelSegmentDetails
    {
        public int segmentNumber { get; set; }
        public string segmentType { get; set; }
        public string segmentSubType { get; set; }
        public string segmentStatus { get; set; }
        public String vendorCode { get; set; }
        public String vendorName { get; set; }
        public String propertyCode { get; set; }
        public String hotelName { get; set; }
        public locationDetails startLocation { get; set; }
        public locationDetails endLocation { get; set; }
        public DateTime? segmentStartDateTime { get; set; }
        public DateTime? segmentEndDateTime { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public String hotelAddress { get; set; }
        public String hotelPhoneNumber { get; set; }
        public String FaxNumber { get; set; }
        public DateTime? checkInTime { get; set; }
        public DateTime? checkOutTime { get; set; }
        public String confirmationNumber { get; set; }
        public String roomType { get; set; }
    }
    /// <summary>
    /// A car segment. It has the same header fields as the hotel segment but pickup and drop-off
    /// times in place of hotel details.
    /// </summary>
    public class OtherCarSegmentDetails
    {
        public int segmentNumber { get; set; }
        public string segmentType { get; set; }
        public string segmentSubType { get; set; }
        public string segmentStatus { get; set; }
        public String vendorCode { get; set; }
        public String vendorName { get; set; }
        public locationDetails startLocation { get; set; }
        public locationDetails endLocation { get; set; }
        public DateTime? segmentStartDateTime { get; set; }
        public DateTime? segmentEndDateTime { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public DateTime? pickupTime { get; set; }
        public DateTime? dropOffTime { get; set; }
        public String confirmationNumber { get; set; }
    }
    /// <summary>
    /// A surface segment; it has no NumberOfNights or confirmationNumber, and it adds a pickup type
    /// and location as free text.
    /// </summary>
    public class OtherSurfaceSegmentDetails
    {
        public int segmentNumber { get; set; }
        public string segmentType { get; set; }
        public string segmentSubType { get; set; }
        public string segmentStatus { get; set; }
        public String vendorCode { get; set; }
        public String vendorName { get; set; }
        public locationDetails startLocation { get; set; }
        public locationDetails endLocation { get; set; }
        public DateTime? segmentStartDateTime { get; set; }
        public DateTime? segmentEndDateTime { get; set; }
        public int NumberOfPersons { get; set; }
        public DateTime? pickupTime { get; set; }
        public DateTime? dropOffTime { get; set; }
        public string pickupType { get; set; }
        public string pickupLocation { get; set; }
    }
    /// <summary>
    /// One leg of an air segment. Durations are TimeSpan, and carbonEmission is a decimal with no
    /// unit stored alongside it.
    /// </summary>
    public struct LegsDetails
    {
        public locationDetails origin { get; set; }
        public string originTerminal { get; set; }
        public locationDetails destination { get; set; }
        public string destinationTerminal { get; set; }
        public TimeSpan flightDuration { get; set; }
        public TimeSpan groundTimeDuration { get; set; }
        public string meal { get; set; }
        public string mealCategory { get; set; }
        public string otherServices { get; set; }
        public string domesticOrInternational { get; set; }
        public decimal carbonEmission { get; set; }
    }
    /// <summary>
    /// A struct location: a default value has null strings and isAirport false, which is what an
    /// unassigned origin or destination property returns.
    /// </summary>
    public struct locationDetails
    {
        public string code { get; set; }
        public bool isAirport { get; set; }
        public string aiport { get; set; }
        public string cityName { get; set; }
        public string countryCode { get; set; }
        public string countryName { get; set; }
    }
    /// <summary>
    /// Per-passenger data for one segment. The baggage text sits next to structured checked and
    /// carry-on allowances, and hasSpecialServices is a separate flag that nothing here ties to the
    /// specialServices list.
    /// </summary>
    public class passengerSegmentDetails
    {
        public string passengerName { get; set; }
        public string seat { get; set; }
        public string eticket{ get; set; }
        public string baggage{ get; set; }
        public string baggagePolicyURL { get; set; }
        public bool hasSpecialServices { get; set; }

        public BaggageAllowance baggageAllowanceDetails { get; set; }
        public CarryonAllowance carryonAllowance { get; set; }
        public List<specialServiceRequest> specialServices { get; set; }
    }
    /// <summary>
    /// One code/category/description row, presumably looked up to fill DecodedSSR or
    /// specialServiceRequest values; the structs carry no lookup logic themselves.
    /// </summary>
    public struct SSRCodes
    {
        public string Code { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
    }
    public struct DecodedSSR
    {
        public string category { get; set; }
        public string service { get; set; }
    }
    /// <summary>
    /// A vendor-to-host string pair, kept as a struct like the other small lookup rows.
    /// </summary>
    public struct AirVendorHosts
    {
        public string Vendor { get; set; }
        public string Host { get; set; }
    }
    /// <summary>
    /// A class code is paired with an airline code, so the same class code can carry a different
    /// description per airline.
    /// </summary>
    public struct CabinClass
    {
        public string classCode { get; set; }
        public string airlineCode { get; set; }
        public string description { get; set; }
    }
    /// <summary>
    /// Maps an equipment group code to an aircraft description.
    /// </summary>
    public struct EquipmentGroupCodes
    {
        public string group_code { get; set; }
        public string Aircraft { get; set; }
    }
    /// <summary>
    /// Booking-level facts: the four bool flags record which kinds of data were found, and the
    /// remarks and ticket lists start null.
    /// </summary>
    public class BookingfileInfo
    {
        public string recordLocator { get; set; }
        public bool isFiledFaredataExists { get; set; }
        public bool isTicketNumbersExists { get; set; }
        public bool isSeatDataExists { get; set; }
        public bool isVendorLocatorDataExists { get; set; }
        public string formOfPayment { get; set; }
        public DateTime? ticketIssueDate { get; set; }
        public List<BookingFileRemark> unAssociatedRemarks { get; set; }
        public List<bfTicketInformation> bfTicketInformation { get; set; }
        /// <summary>
        /// A plain array of addresses, unlike the List properties elsewhere, so its length is fixed
        /// once assigned.
        /// </summary>
        public String[] toAddresses { get; set; }
    }
    public class specialServiceRequest
    {
        public string service { get; set; }
        public string serviceCategory { get; set; }
        public string quantity { get; set; }
        public string description { get; set; }
        public string status { get; set; }
    }
    /// <summary>
    /// One segment number paired with its baggage text.
    /// </summary>
    public class segBaggageAllowance
    {
        public int segNo { get; set; }
        public string baggage { get; set; }
    }

    /// <summary>
    /// Groups passengers who share the same baggage per segment, so one entry covers several
    /// passenger numbers.
    /// </summary>
    public class passengerSegBaggageAllowance
    {
        public List<int> passengerNumbers { get; set; }
        public List<segBaggageAllowance> segBaggageAllowanceList { get; set; }
    }

    /// <summary>
    /// A ticket for one passenger, together with the filed fare quote object from the travel data
    /// library.
    /// </summary>
    public class ticketInformation
    {
        public bool hasBeenTicketed{ get; set; }
        public string ticketNumber { get; set; }
        public string fareGuaranteeCode { get; set; }
        public int passengerNo { get; set; }
        public string passengerFullName { get; set; }
        public AirFiledFareQuote filedFareQuote { get; set; }
    }
    /// <summary>
    /// Carries the same ticket fields as ticketInformation without the fare quote; note
    /// HasBeenTicketed is capitalised here but not there.
    /// </summary>
    public class bfTicketInformation
    {
        public string ticketNumber { get; set; }
        public int passengerNo { get; set; }
        public string passengerFullName { get; set; }
        public bool HasBeenTicketed { get; set; }
    }
    /// <summary>
    /// Links a set of passenger tickets to the segment numbers they cover, as two independent lists
    /// with no enforced pairing.
    /// </summary>
    public class ticketSegmentInformation
    {
        public List<ticketInformation> ticketPassInformationList { get; set; } 
        public List<int> segmentNumbers { get; set; }
    }
    public class legServiceInfo
    {
        public string legCityPair { get; set; }
        public string mealCode { get; set; }
        public string mealDescription { get; set; }
        public string otherServices { get; set; }
    }
    /// <summary>
    /// Both emission figures are held for each leg city pair, one for economy and one for premium.
    /// The carbon emission layout below reads the same pair.
    /// </summary>
    public class legCarbonEmission
    {
        public string clegCityPair { get; set; }
        public decimal carbonEmission_Economy { get; set; }
        public decimal carbonEmission_Premium { get; set; }
    }
    /// <summary>
    /// Gathers per-leg service and emission rows under one segment number.
    /// </summary>
    public class segmentServiceInformation
    {
        public int segmentNumber { get; set; }
        public List<legServiceInfo> legServiceInfoList { get; set; }
        public List<legCarbonEmission> legCarbonEmissionList { get; set; }
    }
    /// <summary>
    /// Fly and ground time per leg city pair, matching what the journey time layout reads.
    /// </summary>
    public class legMetrics
    {
        public string legCityPair { get; set; }
        public TimeSpan flyTime { get; set; }
        public TimeSpan groundTime { get; set; }
        public string flightType { get; set; }
    }
    /// <summary>
    /// Flown miles per segment plus per-leg metrics, matching the flown miles and journey time
    /// layouts.
    /// </summary>
    public class segmentJourneyMetrics
    {
        public int segmentNumber { get; set; }
        public int flownMiles { get; set; }
        public List<legMetrics> legMetricsList { get; set; }
    }
    /// <summary>
    /// Fare basis, baggage and validity window for one segment; both dates are nullable, so either
    /// bound may be absent.
    /// </summary>
    public class filedfareSegmentInfo
    {
        public string baggageAllowance { get; set; }
        public int segmentNumber { get; set; }
        public string fareBasis { get; set; }
        public DateTime? notValidAfterDate { get; set; }
        public DateTime? notValidBeforeDate { get; set; }

    }
    /// <summary>
    /// Money amounts are doubles, each with its own currency string, so base, tax and total may
    /// carry different currencies.
    /// </summary>
    public class filedFareAmountsDetails
    {
        public double baseAmount { get; set; }
        public string baseAmountCurrency { get; set; }
        /// <summary>
        /// Read-only, so the tax list is replaced as a whole rather than edited in place.
        /// </summary>
        public ReadOnlyCollection<AirTax> taxes { get; set; }
        public double taxAmount { get; set; }
        public string taxCurrency { get; set; }
        public double totalAmount { get; set; }
        public string totalAmountCurrency { get; set; }
        public string passengerType { get; set; }
        public string specificPassengerTypeCode { get; set; }
        public string fareConstruction { get; set; }
        public string endorsmentInformation { get; set; }
        public List<filedfareSegmentInfo> filedfareSegmentInfoList { get; set; }

    }
    /// <summary>
    /// One coupon of an electronic ticket. The route and times mirror SegmentDetails, but the times
    /// are nullable and the coupon status and fare basis are added.
    /// </summary>
    public class eTicketSegment
    {
        public int segmentNumber { get; set; }
        public string segmentStatus { get; set; }
        public string couponStatus{ get; set; }
        public string flightNumber { get; set; }
        public string carrierCode { get; set; }
        public string carrierName { get; set; }
        public string confirmationCode { get; set; }
        public string classOfService { get; set; }
        public string fareBasis { get; set; }
        public string operatedBy { get; set; }
        public string operatingFlightName { get; set; }
        public locationDetails journeyOrigin { get; set; }
        public locationDetails journeyDestination { get; set; }
        public DateTime? journeyStartDateTime { get; set; }
        public DateTime? journeyEndtDateTime { get; set; }
        public string baggage { get; set; }
        public DateTime? notValidAfterDate { get; set; }
        public DateTime? notValidBeforeDate { get; set; }
    }
    /// <summary>
    /// Pairs one filed fare quote number with the segment numbers it prices.
    /// </summary>
    public class SegmentsFiledFareQuotesMap
    {
        public int FiledFareQuote { get; set; }
        public List<Int32> Segments { get; set; }
    }
    
    /// <summary>
    /// Remarks nest three deep: ItineraryRemarks holds AssociatedRemark entries, each carrying its
    /// segment number, and also holds a flat list of remarks tied to no segment.
    /// </summary>
    public class Remark
    {
        public int LineNumber { get; set; }
        public string RemarkText { get; set; }
    }
    public class AssociatedRemark
    {
        public List<Remark> Remarks { get; set; }
        public int SegmentNumber { get; set; }
        public string SegmentText { get; set; }
    }
    public class ItineraryRemarks
    {
        public List<AssociatedRemark> AssociatedRemarks { get; set; }
        public List<Remark> UnAssociatedRemarks { get; set; }
    }
    /// <summary>
    /// The checked allowance carries a passenger type, and the carry-on allowance below does not.
    /// </summary>
    public class BaggageAllowance
    {
        public int AllowanceValue { get; set; }
        public string AllowanceUnit { get; set; }
        public string PassengerType { get; set; }
        public List<BagDetails> BagDetailsList { get; set; }
    }
    public class CarryonAllowance
    {
        public int AllowanceValue { get; set; }
        public string AllowanceUnit { get; set; }
        public List<BagDetails> BagDetailsList { get; set; }
    }
    /// <summary>
    /// The fee is held twice, as the numeric BaggageFee with its currency and as the free-text
    /// Cost.
    /// </summary>
    public class BagDetails
    {
        public String BagNumber { get; set; }
        public double BaggageFee { get; set; }
        public String Currency { get; set; }
        public String Cost { get; set; }
        public String Dimensions { get; set; }

    }
    /// <summary>
    /// Preformatted ticket text keyed by passenger number.
    /// </summary>
    public class TicketInfoDisplay
    {
        public int passengerNumber { get; set; }
        public string ticketInfoDisplay { get; set; }
    }
    /// <summary>
    /// FileHelpers layouts, each summing to 63 characters of fixed columns; FieldValueDiscarded
    /// columns are skipped but still count toward each offset.
    /// </summary>
    public class GalileoFormatSchemas
    {
        /// <summary>
        /// AllowVariableLength lets a line shorter than 63 characters still be read. Columns 22 to
        /// 62 are taken as the services text and trimmed on both sides.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength)]
        public class OtherServicesSection
        {
            [FieldFixedLength(22), FieldValueDiscarded]
            public string ignoredFieldOne;

            [FieldFixedLength(41)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string otherFlightServices;
        }
        /// <summary>
        /// Column widths 3+4+5+2+8+5+31+5 give 63. The city pair therefore starts at offset 14, the
        /// equipment at 22 and the meal at 27.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength)]
        public class SegmentHeader
        {
            /// <summary>
            /// Read as int after trimming, so this column must hold digits such as " 1 " to
            /// convert.
            /// </summary>
            [FieldFixedLength(3)]
            [FieldTrim(TrimMode.Both)]
            public int segmentNo;

            [FieldFixedLength(4)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string airlineCode;

            /// <summary>
            /// Also converted to int after trimming, so any letters in this five-character column
            /// cannot be stored here.
            /// </summary>
            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public int flightNumber;

            [FieldFixedLength(2)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string mealCode;

            [FieldFixedLength(8)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string cityPair;

            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string Equipment;

            [FieldFixedLength(31)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string meal;

            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldValueDiscarded]
            public string ignoredField;
        }
        /// <summary>
        /// A continuation line for a further leg. Its first 14 characters are skipped because
        /// 3+4+5+2 = 14 in the segment header, which puts cityPair, Equipment and meal at the same
        /// offsets as there.
        /// </summary>
        [FixedLengthRecord(FixedMode.AllowVariableLength)]
        public class legSection
        {
            [FieldFixedLength(14), FieldValueDiscarded]
            public string ignoredField;

            [FieldFixedLength(8)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string cityPair;

            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string Equipment;

            [FieldFixedLength(31)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string meal;

            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldValueDiscarded]
            public string ignoredFieldDepTime;
        }
        /// <summary>
        /// FixedLengthRecord without a mode expects each line to be exactly 63 characters:
        /// 4+4+7+7+11+4+7+11+3+5.
        /// </summary>
        [FixedLengthRecord]
        public class carbonEmissionSection
        {
            [FieldFixedLength(4), FieldValueDiscarded]
            public string ignoredField1;

            [FieldFixedLength(4)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string co2label;

            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string cityPair;

            /// <summary>
            /// The labels have no trim attribute, so their padding is kept as read.
            /// </summary>
            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string economyLabel;

            // To remove unit of measure e.g. kg from the string 
            [FieldFixedLength(11)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            [FieldConverter(ConverterKind.Decimal)]
            public decimal economyEmission;

            [FieldFixedLength(4)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string unitOfMeasure1;

            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Left, ' ')]
            public string premiumLabel;

            // To remove unit of measure e.g. kg from the string 
            [FieldFixedLength(11)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            [FieldConverter(ConverterKind.Decimal)]
            public decimal premiumEmission;

            [FieldFixedLength(3)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string unitOfMeasure2;

            [FieldFixedLength(5), FieldValueDiscarded]
            public string ignoredField2;
        }
        /// <summary>
        /// Widths total 63. flyTimeHours starts at offset 39, then come a separator at 41, minutes
        /// at 42–43, a separator at 44, ground hours at 45–46, a separator at 47 and ground minutes
        /// at 48–49.
        /// </summary>
        [FixedLengthRecord]
        public class journeyTimeSection
        {
            /// <summary>
            /// Only the cities and flight type are kept from the first 39 characters; times,
            /// terminals and symbols there are discarded.
            /// </summary>
            [FieldFixedLength(4)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string originCity;

            [FieldFixedLength(5), FieldValueDiscarded]
            public string ignoredDeptTime;

            [FieldFixedLength(5), FieldValueDiscarded]
            public string ignoredDeptTerminal;

            [FieldFixedLength(4)]
            [FieldTrim(TrimMode.Both)]
            public string flightType;

            [FieldFixedLength(5)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string destinationCity;

            [FieldFixedLength(5), FieldValueDiscarded]
            public string ignoredArrivalTime;

            [FieldFixedLength(2), FieldValueDiscarded]
            public string ignoredSymbol;

            [FieldFixedLength(3), FieldValueDiscarded]
            public string ignoredDestinationTerminal;

            [FieldFixedLength(6), FieldValueDiscarded]
            public string IgnoreflightType2;

            /// <summary>
            /// With no trim on these two-digit fields, blank text becomes "00" through the
            /// converter, and other text is kept exactly as read.
            /// </summary>
            [FieldFixedLength(2), FieldNullValue("00"), FieldConverter(typeof(MyEmptyFieldConverter))]
            public string flyTimeHours;

            [FieldFixedLength(1), FieldValueDiscarded]
            public string discardSeparator2;

            [FieldFixedLength(2), FieldNullValue("00"), FieldConverter(typeof(MyEmptyFieldConverter))]
            public string flyTimeMinutes;

            [FieldFixedLength(1), FieldValueDiscarded]
            public string discardSeparator;

            [FieldFixedLength(2), FieldNullValue("00"), FieldConverter(typeof(MyEmptyFieldConverter))]
            public string groundTimeHours;

            [FieldFixedLength(1), FieldValueDiscarded]
            public string discardSeparator3;

            [FieldFixedLength(2), FieldNullValue("00"), FieldConverter(typeof(MyEmptyFieldConverter))]
            public string groundTimeMinutes;

            [FieldFixedLength(9), FieldValueDiscarded]
            public string IgnoreEquipment;

            [FieldFixedLength(4), FieldValueDiscarded]
            public string Ignorefield2;
        }
        /// <summary>
        /// Widths 6+1+7+49 give 63. The city pair sits in the first six characters and the miles,
        /// right-aligned, in offsets 7 to 13.
        /// </summary>
        [FixedLengthRecord]
        public class flownMilesSection
        {
            [FieldFixedLength(6)]
            [FieldAlign(AlignMode.Left, ' ')]
            [FieldTrim(TrimMode.Both)]
            public string cityPair;

            [FieldFixedLength(1), FieldValueDiscarded]
            public string ignoredSpace;

            /// <summary>
            /// Trimmed and converted to int, so " 1234  " yields 1234.
            /// </summary>
            [FieldFixedLength(7)]
            [FieldAlign(AlignMode.Right, ' ')]
            [FieldTrim(TrimMode.Both)]
            public int flownMiles;

            [FieldFixedLength(49), FieldValueDiscarded]
            public string ignoredSpace2;
        }
        /// <summary>
        /// Turns a blank time field into "00" so the hour and minute text is never empty.
        /// </summary>
        public class MyEmptyFieldConverter : ConverterBase
        {
            /// <summary>
            /// Returning true makes FileHelpers pass empty values to StringToField instead of
            /// applying its own null handling.
            /// </summary>
            protected override bool CustomNullHandling
            {
                get
                {
                    return true;
                }
            }

            public override object StringToField(string from)
            {
                // Null, empty or all-space input, such as "  ", returns "00"; any other input,
                // such as "07" or " 5", is returned unchanged.
                if (String.IsNullOrWhiteSpace(from))
                {
                    return "00";
                }

                return from;
            }
        }
    }
}
