// Stand-in for the host SDK's travel data model (Travelport.TravelData): the open booking file and
// its parts, as the host hands them to the plug-in. Plain data classes the tests and the example fill.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Travelport.TravelData
{
    public class BookingFile
    {
        public string RecordLocator { get; set; }
        public List<Person> Passengers { get; set; } = new List<Person>();
        public List<Segment> Segments { get; set; } = new List<Segment>();
        public List<EmailAddress> EmailAddresses { get; set; } = new List<EmailAddress>();
        public List<AirFiledFareQuote> FiledFares { get; set; } = new List<AirFiledFareQuote>();
        public List<BookingFileVendorLocator> VendorLocators { get; set; } = new List<BookingFileVendorLocator>();
        public List<SeatAllocation> SeatAllocations { get; set; } = new List<SeatAllocation>();
        public List<BookingFileProgrammaticSsr> ProgrammaticSsrs { get; set; } = new List<BookingFileProgrammaticSsr>();
        public List<BookingFileManualSsr> ManualSsrs { get; set; } = new List<BookingFileManualSsr>();
        public List<BookingFileRemark> Remarks { get; set; } = new List<BookingFileRemark>();
        public FormOfPayment FormOfPayment { get; set; }

        /// <summary>Ticket records of the booking, by passenger: what the host's ticket requests read.</summary>
        public List<TicketRecord> Tickets { get; set; } = new List<TicketRecord>();

        public bool IsEmpty { get { return string.IsNullOrEmpty(RecordLocator) && Passengers.Count == 0 && Segments.Count == 0; } }
        public IEnumerable<AirSegment> AirSegments { get { return Segments.OfType<AirSegment>(); } }
        public IEnumerable<HotelSegment> HotelSegments { get { return Segments.OfType<HotelSegment>(); } }
        public IEnumerable<CarRentalSegment> CarRentalSegments { get { return Segments.OfType<CarRentalSegment>(); } }
        public ReadOnlyCollection<BookingFileRemark> ItineraryRemarks { get { return Remarks.AsReadOnly(); } }
        public bool TicketNumbersExists { get { return Tickets.Count > 0; } }
        public bool IsFiledFaredataExists { get { return FiledFares.Count > 0; } }
        public bool IsSeatDataExists { get { return SeatAllocations.Count > 0; } }
        public bool IsVendorLocatorDataExists { get { return VendorLocators.Count > 0; } }
    }

    public class Person
    {
        public int PassengerNumber { get; set; }
        public int LastNameNumber { get; set; }
        public int FirstNameNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Prefix { get; set; }
        public string FullName { get { return LastName + "/" + FirstName; } }
        public string FirstNameAndPrefix { get { return string.IsNullOrEmpty(Prefix) ? FirstName : FirstName + " " + Prefix; } }
        public PassengerType PassengerType { get; set; }
        public string Nationality { get; set; }
        public string NameRemark { get; set; }
        public List<FrequentFlyerCard> FrequentFlyerCards { get; set; } = new List<FrequentFlyerCard>();
    }

    public class FrequentFlyerCard
    {
        public Vendor Airline { get; set; }
        public string Number { get; set; }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
        public bool IsToAddress { get; set; }
    }

    public enum SegmentType
    {
        Air,
        Hotel,
        CarRental,
        Other
    }

    public abstract class Segment
    {
        public abstract SegmentType SegmentType { get; }
        public int SegmentNumber { get; set; }
        public string StatusCode { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class Location
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsAirport { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }

    public class Vendor
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public class AirSegment : Segment
    {
        public override SegmentType SegmentType { get { return SegmentType.Air; } }
        public string SegmentStatusCode { get { return StatusCode; } set { StatusCode = value; } }
        public Vendor Carrier { get; set; }
        public int FlightNumber { get; set; }
        public string BookingClass { get; set; }
        public Location Origin { get; set; }
        public Location Destination { get; set; }
        public string OriginTerminal { get; set; }
        public string DestinationTerminal { get; set; }
        public bool FlightHaveBeenFlown { get; set; }
        public Vendor OperatedBy { get; set; }
        public string OperatingFlightName { get; set; }
        public bool IsOperatedByAnotherCarrier { get { return OperatedBy != null; } }
        public List<AirSegmentLeg> Legs { get; set; } = new List<AirSegmentLeg>();
    }

    public class AirSegmentLeg
    {
        public Location Origin { get; set; }
        public Location Destination { get; set; }
        public string OriginTerminal { get; set; }
        public string DestinationTerminal { get; set; }
        public TimeSpan FlightDuration { get; set; }
        public Vendor Equipment { get; set; }
    }

    public class HotelSegment : Segment
    {
        public override SegmentType SegmentType { get { return SegmentType.Hotel; } }
        public Vendor Vendor { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public Location PropertyLocation { get; set; }
        public string RateCode { get; set; }
        public string ConfirmationNumber { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public int NumberOfRooms { get; set; }
    }

    public class CarType
    {
        public string Code { get; set; }
        public string Description { get; set; }

        public override string ToString()
        {
            return Code;
        }
    }

    public class CarRentalSegment : Segment
    {
        public override SegmentType SegmentType { get { return SegmentType.CarRental; } }
        public string SegmentStatus { get { return StatusCode; } set { StatusCode = value; } }
        public Vendor Vendor { get; set; }
        public CarType CarType { get; set; }
        public Location Location { get; set; }
        public Location DropLocation { get; set; }
        public string RateCode { get; set; }
        public string ConfirmationNumber { get; set; }
        public int SegmentNumberOfCars { get; set; }
    }

    /// <summary>A passive segment; SegmentSubtype holds its kind (HTL, CAR, SUR...).</summary>
    public class OtherSegment : Segment
    {
        public override SegmentType SegmentType { get { return SegmentType.Other; } }
        public string SegmentStatusCode { get { return StatusCode; } set { StatusCode = value; } }
        public string SegmentSubtype { get; set; }
        public string VendorCode { get; set; }
        public string Description { get; set; }
        public Location StartLocation { get; set; }
        public Location EndLocation { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
    }

    public class BookingFileVendorLocator
    {
        public Vendor Vendor { get; set; }
        public string RecordLocator { get; set; }
    }

    public class SeatAllocation
    {
        public Person Passenger { get; set; }
        public Segment Segment { get; set; }
        public int RowNumber { get; set; }
        public string SeatCode { get; set; }
    }

    public class BookingFileProgrammaticSsr
    {
        public string Code { get; set; }
        public string StatusCode { get; set; }
        public string Text { get; set; }
        public string SSRQty { get; set; }
        public Segment Segment { get; set; }
        public List<Person> Passengers { get; set; } = new List<Person>();
    }

    public class BookingFileManualSsr
    {
        public string Code { get; set; }
        public string StatusCode { get; set; }
        public string Text { get; set; }
    }

    public class BookingFileRemark
    {
        public int Number { get; set; }
        public int? SegmentNumber { get; set; }
        public string Text { get; set; }
    }

    public enum TypeOfPayment
    {
        Cash,
        Check,
        CreditCard,
        Invoice,
        Other
    }

    public class FormOfPayment
    {
        public TypeOfPayment TypeOfPayment { get; set; }
    }

    public enum PassengerType
    {
        Adult,
        Child,
        Infant
    }

    /// <summary>One ticket of the booking as the host's ticket records hold it.</summary>
    public class TicketRecord
    {
        public int PassengerNumber { get; set; }
        public string AirlineCode { get; set; }
        public string TicketNumber { get; set; }
        public string LastTicketNumber { get; set; }
        public DateTime? VendorIssueDate { get; set; }
        public List<TicketSegment> TicketSegments { get; set; } = new List<TicketSegment>();
    }

    /// <summary>One coupon of a ticket.</summary>
    public class TicketSegment
    {
        public string CarrierCode { get; set; }
        public int FlightNumber { get; set; }
        public string OriginAirport { get; set; }
        public string DestinationAirport { get; set; }
        public DateTime DepartureDate { get; set; }
        public string DepartureTime { get; set; }
        public string CouponStatus { get; set; }
    }

    public class TicketInfo
    {
        public List<TicketRecord> TicketData { get; set; } = new List<TicketRecord>();
    }
}
