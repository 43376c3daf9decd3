/*
 * Plain data shapes with no behaviour of their own. AppConnection receives the two web addresses
 * that AppSettingsVM reads from its JSON file, and the remaining types describe air, hotel and car
 * segments with their passengers, legs and places. The segment types are classes, while the small
 * records such as LocationDetails, LegsDetails and Passenger are structs, so every read of a
 * struct-typed property or list element hands back a copy. The list properties start as null until
 * a caller assigns them.
 */
using System.Collections.Generic;

namespace Zenvovex.Models
{
    /// <summary>
    /// AppSettingsVM.LoadAppUrl fills this with Newtonsoft.Json from appsettings.json. A key
    /// missing from the file leaves its property null, and that method then keeps its built-in
    /// address for it.
    /// </summary>
    public class AppConnection
    {
        public string Url { get; set; }
        
        public string TDOrgProfileUrl { get; set; }
    }

    /// <summary>
    /// As a value type, a default SSRCodes can never be null itself; its three strings are null
    /// instead, so an empty entry is spotted by testing a field rather than the value.
    /// </summary>
    public struct SSRCodes
    {
        public string Code { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
    }
    public struct DecodedSSR
    {
        public string Category { get; set; }
        public string Service { get; set; }
    }

    public struct AirVendorHosts
    {
        public string Vendor { get; set; }
        public string Host { get; set; }
    }
    public struct CabinClass
    {
        public string ClassCode { get; set; }
        public string AirlineCode { get; set; }
        public string Description { get; set; }
    }

    public struct EquipmentGroupCodes
    {
        public string Group_code { get; set; }
        public string Aircraft { get; set; }
    }

    /// <summary>
    /// FullName and FirstNameAndPrefix are stored separately, not computed from FirstName, LastName
    /// and Prefix, so changing one part leaves them as they were unless the caller also updates
    /// them. A default Passenger has PassengerNumber 0.
    /// </summary>
    public struct Passenger
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public int PassengerNumber { get; set; }
        public string PassengerType { get; set; }
        public string Nationality { get; set; }
        public string Prefix { get; set; }
        public string FrequentFlyer { get; set; }
        public string NameRemark { get; set; }
        public string FirstNameAndPrefix { get; set; }
    }
    /// <summary>
    /// Held by value inside SegmentDetails.Legs, so segment.Legs[i].Meal = x does not compile
    /// because the indexer returns a copy. Read the element, change it, then write it back with
    /// segment.Legs[i] = leg.
    /// </summary>
    public struct LegsDetails
    {
        /// <summary>
        /// Origin is itself a struct, so leg.Origin.Code = x is rejected by the compiler; assign a
        /// whole new LocationDetails instead.
        /// </summary>
        public LocationDetails Origin { get; set; }

        public string OriginTerminal { get; set; }

        public LocationDetails Destination { get; set; }

        public string DestinationTerminal { get; set; }
        /// <summary>
        /// Both durations are TimeSpan.Zero when never set, which cannot be told apart from a
        /// genuinely zero time.
        /// </summary>
        public System.TimeSpan FlightDuration { get; set; }
        public System.TimeSpan GroundTimeDuration { get; set; }
        public string Meal { get; set; }
        public string MealCategory { get; set; }
        public string OtherServices { get; set; }
        public string DomesticOrInternational { get; set; }
        public decimal CarbonEmission { get; set; }
    }

    /// <summary>
    /// Every place in these types uses this struct. IsAirport is false by default, so a location
    /// built without setting it reads as not an airport.
    /// </summary>
    public struct LocationDetails
    {
        public string Code { get; set; }

        public bool IsAirport { get; set; }
        public string Aiport { get; set; }

        public string CityName { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }
    }
    /// <summary>
    /// A class, so one SegmentDetails passed between methods is shared. Its struct members
    /// JourneyOrigin and JourneyDestination still come back as copies, so changing them means
    /// assigning a whole new value.
    /// </summary>
    public class SegmentDetails
    {
        public int SegmentNumber { get; set; }

        public int AirSegmentIndex { get; set; }

        public string SegmentType { get; set; }
        public string SegmentReport { get; set; }

        public string FlightNumber { get; set; }

        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string LogoURL { get; set; }
        public string AircraftType { get; set; }

        public string ConfirmationCode { get; set; }

        /// <summary>
        /// Stored on its own; nothing here keeps it equal to Legs.Count.
        /// </summary>
        public int NumberOfLegs { get; set; }


        public bool IsOperatedByAnotherCarrier { get; set; }
        public string OperatedBy { get; set; }
        public string OperatingFlightName { get; set; }

        public LocationDetails JourneyOrigin { get; set; }
        public LocationDetails JourneyDestination { get; set; }
        /// <summary>
        /// Non-nullable, so an unset start or end time reads as DateTime.MinValue. The hotel and
        /// car types use nullable dates and show absence as null instead.
        /// </summary>
        public System.DateTime JourneyStartDateTime { get; set; }
        public string JourneyStartTerminal { get; set; }
        public System.DateTime JourneyEndtDateTime { get; set; }

        public string JourneyEndTerminal { get; set; }

        public System.TimeSpan JourneyDuration { get; set; }

        public string ClassOfService { get; set; }

        public string BookingClass { get; set; }

        public string SegmentStatus { get; set; }

        /// <summary>
        /// Uses the remark type from Travelport.TravelData. Like Legs and
        /// PassengerSegmentDetailsList, it is null until assigned, so readers check before
        /// enumerating.
        /// </summary>
        public System.Collections.Generic.List<Travelport.TravelData.BookingFileRemark> AssociateRemarks { get; set; }
        public List<LegsDetails> Legs { get; set; }
        public List<PassengerSegmentDetails> PassengerSegmentDetailsList { get; set; }
        public int SegmentFlownMiles { get; set; }
        public string CheckinURL { get; set; }
        public decimal CarbonEmission { get; set; }
    }

    /// <summary>
    /// Dates and check-in or check-out times are nullable here, so a missing value is null rather
    /// than DateTime.MinValue.
    /// </summary>
    public class HotelSegmentDetails
    {
        public int SegmentNumber { get; set; }

        public string SegmentType { get; set; }
        public string SegmentReport { get; set; }
        public string SegmentStatus { get; set; }

        public string VendorCode { get; set; }

        public string VendorName { get; set; }

        public string PropertyNumber { get; set; }

        public string HotelName { get; set; }
        public LocationDetails ProperyLocation { get; set; }
        public System.Nullable<System.DateTime> SegmentStartDateTime { get; set; }
        public System.Nullable<System.DateTime> SegmentEndDateTime { get; set; }

        /// <summary>
        /// NumberOfNights is stored, not derived from the start and end dates, so the two can
        /// disagree if only one is changed.
        /// </summary>
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public int NumberOfRooms { get; set; }
        public string HotelAddress { get; set; }
        public string HotelPhoneNumber { get; set; }
        public string HotelFaxNumber { get; set; }
        public System.Nullable<System.DateTime> CheckInTime { get; set; }
        public System.Nullable<System.DateTime> CheckOutTime { get; set; }
        public string ConfirmationNumber { get; set; }

        public string RoomType { get; set; }
    }

    /// <summary>
    /// Pickup and drop-off times are kept apart from the segment start and end dates, and each of
    /// the four can be null independently.
    /// </summary>
    public class CarRentalSegmentDetails
    {
        public int SegmentNumber { get; set; }

        public string SegmentType { get; set; }
        public string SegmentSubType { get; set; }
        public string SegmentReport { get; set; }
        public string SegmentStatus { get; set; }

        public string VendorCode { get; set; }

        public string VendorName { get; set; }
        public LocationDetails StartLocation { get; set; }
        public LocationDetails EndLocation { get; set; }
        public System.Nullable<System.DateTime> SegmentStartDateTime { get; set; }
        public System.Nullable<System.DateTime> SegmentEndDateTime { get; set; }

        public int NumberOfCars { get; set; }
        public string RateCode { get; set; }
        public System.Nullable<System.DateTime> PickupTime { get; set; }
        public System.Nullable<System.DateTime> DropOffTime { get; set; }
        public string ConfirmationNumber { get; set; }
        public string CarDescription { get; set; }
        public string CarType { get; set; }
    }
    /// <summary>
    /// Close to HotelSegmentDetails, but it adds SegmentSubType and start and end locations, uses
    /// PropertyCode and FaxNumber, and has no room count.
    /// </summary>
    public class OtherHotelSegmentDetails
    {
        public int SegmentNumber { get; set; }

        public string SegmentType { get; set; }
        public string SegmentSubType { get; set; }
        public string SegmentReport { get; set; }
        public string SegmentStatus { get; set; }

        public string VendorCode { get; set; }

        public string VendorName { get; set; }

        public string PropertyCode { get; set; }

        public string HotelName { get; set; }

        public LocationDetails StartLocation { get; set; }
        public LocationDetails EndLocation { get; set; }
        public System.Nullable<System.DateTime> SegmentStartDateTime { get; set; }
        public System.Nullable<System.DateTime> SegmentEndDateTime { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public string HotelAddress { get; set; }
        public string HotelPhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public System.Nullable<System.DateTime> CheckInTime { get; set; }
        public System.Nullable<System.DateTime> CheckOutTime { get; set; }
        public string ConfirmationNumber { get; set; }

        public string RoomType { get; set; }
    }
}
