// Stand-in for the host SDK's air fare model (Travelport.TravelData.Air and its Request and Response
// namespaces): filed fares of the open booking, as plain data classes the tests and the example fill.
using System;
using System.Collections.Generic;

namespace Travelport.TravelData
{
    using System.Collections.ObjectModel;
    using Travelport.TravelData.Air;

    public class AirFiledFareQuote
    {
        public int Number { get; set; }
        public ReadOnlyCollection<int> SegmentNumbers { get; set; } = new List<int>().AsReadOnly();
        public List<AdditionalPassengerInformation> AdditionalPassengerInformation { get; set; } = new List<AdditionalPassengerInformation>();
        public List<AirFiledFare> Fares { get; set; } = new List<AirFiledFare>();
    }

    public class AdditionalPassengerInformation
    {
        public Person Passenger { get; set; }
        public string TicketNumber { get; set; }
        public bool HasBeenTicketed { get; set; }
        public string FareGuaranteeCode { get; set; }
    }

    public class AirTax
    {
        public string Code { get; set; }
        public double Amount { get; set; }
    }
}

namespace Travelport.TravelData.Air
{
    using System.Collections.ObjectModel;

    public class AirFiledFare
    {
        public List<Person> Passengers { get; set; } = new List<Person>();
        public List<AirFiledFareSegmentInformation> SegmentInformation { get; set; } = new List<AirFiledFareSegmentInformation>();
        public PassengerType PassengerType { get; set; }
        public string SpecificPassengerTypeCode { get; set; }
        public double BaseAmount { get; set; }
        public string BaseAmountCurrency { get; set; }
        public int BaseAmountDecimalPlaces { get; set; }
        public double? EquivalentAmount { get; set; }
        public string EquivalentAmountCurrency { get; set; }
        public int EquivalentAmountDecimalPlaces { get; set; }
        public ReadOnlyCollection<AirTax> Taxes { get; set; } = new List<AirTax>().AsReadOnly();
        public double TaxAmount { get; set; }
        public string TaxCurrency { get; set; }
        public double TotalAmount { get; set; }
        public string TotalAmountCurrency { get; set; }
        public int TotalAmountDecimalPlaces { get; set; }
        public string FareConstruction { get; set; }
        public List<string> FareNotes { get; set; } = new List<string>();
    }

    public class AirFiledFareSegmentInformation
    {
        public int SegmentNumber { get; set; }
        public string BaggageAllowance { get; set; }
        public string FareBasis { get; set; }
        public DateTime? NotValidBeforeDate { get; set; }
        public DateTime? NotValidAfterDate { get; set; }
    }
}

namespace Travelport.TravelData.Air.Request
{
    public class ETicketRetrievalRequest
    {
    }
}

namespace Travelport.TravelData.Air.Response
{
    public class ETicketRetrievalResponse
    {
    }
}
