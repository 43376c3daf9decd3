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
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get { return LastName + "/" + FirstName; } }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
        public bool IsToAddress { get; set; }
    }

    public abstract class Segment
    {
        public int SegmentNumber { get; set; }
        public string StatusCode { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class Location
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class Vendor
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class AirSegment : Segment
    {
        public Vendor Carrier { get; set; }
        public string FlightNumber { get; set; }
        public string ClassOfService { get; set; }
        public Location Origin { get; set; }
        public Location Destination { get; set; }
    }

    public class HotelSegment : Segment
    {
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public string RateCode { get; set; }
        public string City { get; set; }
    }

    public class CarRentalSegment : Segment
    {
        public Vendor Vendor { get; set; }
        public string CarType { get; set; }
        public string City { get; set; }
    }

    public class OtherSegment : Segment
    {
        public string Text { get; set; }
        public string City { get; set; }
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
        public string FlightNumber { get; set; }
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
