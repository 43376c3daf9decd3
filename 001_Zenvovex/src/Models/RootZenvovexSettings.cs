/*
 * Settings and document data classes made only of auto-properties, with no logic.
 * RootZenvovexSettings groups one ItineraryOptions and one EticketOptions. SMSOptions,
 * TravelAgencyDetails, ETicketDetails and TravellerCity stand alone here, and TravellerCity is
 * also the entry type of CityPairs in both option classes. Most flags are strings rather than
 * bools, so readers compare text, and a flag that was never set is null.
 */
using System;
using System.Collections.Generic;

namespace Zenvovex.Models
{

    /// <summary>
    /// Both option objects start null until they are assigned, so code that reads them needs a null
    /// check.
    /// </summary>
    public class RootZenvovexSettings
    {
        public ItineraryOptions ItineraryOptions { get; set; }
        public EticketOptions EticketOptions { get; set; }

    }

    /// <summary>
    /// Options for itinerary documents. Only EmailSysGenerated is a bool; every other flag is a
    /// string whose accepted values this class neither defines nor checks.
    /// </summary>
    public class ItineraryOptions
    {
        public string Document { get; set; }
        public string ShowBookingClass { get; set; }
        public string ShowItineraryRemarks { get; set; }
        public string SDocumentType { get; set; }
        public string SelectedTemplate { get; set; }
        public string ShowBaggageDetails { get; set; }
        public string Show24hrsFormat { get; set; }
        public string ShowWeatherInfo { get; set; }
        public string ShowDOCS { get; set; }
        public string ShowConsultant { get; set; }
        public string ShowConsultantInFooter { get; set; }
        public string SeparateItinerary { get; set; }
        public string DocumentName { get; set; }
        public bool EmailSysGenerated { get; set; }
        public string ShowAdditionalInfo { get; set; }
        public string GroupSegmentType { get; set; }
        /// <summary>
        /// Null until assigned, since no empty list is created here.
        /// </summary>
        public List<TravellerCity> CityPairs { get; set; }

        public string RptVersion { get; set; }
    }
    /// <summary>
    /// Options for e-ticket documents. It repeats many ItineraryOptions names but is a separate
    /// class, so a setting added to one does not appear in the other. EticketPassgerNum is an int
    /// and is 0 when unset.
    /// </summary>
    public class EticketOptions
    {
        public string Document { get; set; }
        public string SDocumentType { get; set; }
        public string ShowBookingClass { get; set; }
        public string SelectedTemplate { get; set; }
        public string ShowFare { get; set; }
        public string ShowServiceCharge { get; set; }
        public string ShowFareConstruction { get; set; }
        public string ShowTaxBreakdown { get; set; }
        public string ShowItineraryRemarks { get; set; }
        public string ShowBaggageDetails { get; set; }
        public string Show24hrsFormat { get; set; }
        public string ShowWeatherInfo { get; set; }
        public string ShowConsultant { get; set; }
        public string ShowConsultantInFooter { get; set; }
        public string ShowDOCS { get; set; }
        public string DocumentName { get; set; }
        public bool EmailSysGenerated { get; set; }
        public string MergePassgrTickets { get; set; }
        public int EticketPassgerNum { get; set; }
        public string ShowEtkAdditionalInfo { get; set; }
        public string GroupEtkSegmentType { get; set; }

        public List<TravellerCity> CityPairs { get; set; }

        public string RptVersion { get; set; }
    }

    public class SMSOptions
    {
        public string Template { get; set; }
        public string MessageFooter { get; set; }
    }

    public class TravelAgencyDetails
    {
        public string Pcc { get; set; }
        public string AgencyName { get; set; }
        public string Logo { get; set; }
        public string PoAddress { get; set; }
        public string StreetAddress { get; set; }
        public string AgencyEmail { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Telephone { get; set; }
        public string Website { get; set; }
        public string ConsultantName { get; set; }
        public string ConsultantEmail { get; set; }
        public string ConsultantTitle { get; set; }

    }
    /// <summary>
    /// Ticket data for one passenger as amounts, currencies and text. IssueDate is nullable, so a
    /// missing date is null rather than DateTime.MinValue.
    /// </summary>
    public class ETicketDetails
    {

        public string PassengerName { get; set; }
        public string FrequentFlyer { get; set; }
        public string TicketNumber { get; set; }
        public string ReservationNumber { get; set; }
        public DateTime? IssueDate { get; set; }
        public List<ETicketSegment> ETicketSegmentList { get; set; }
        public string FormOfPayment { get; set; }
        /// <summary>
        /// Amounts are doubles, stored side by side with and without markup. Nothing here computes
        /// TotalAmount or the plus-markup values from the others, so whatever fills this object has
        /// to keep them consistent.
        /// </summary>
        public double BaseAmount { get; set; }
        public double BaseAmountplusMarkup { get; set; }
        public string BaseAmountCurrency { get; set; }
        public double TaxAmount { get; set; }
        public string TaxCurrency { get; set; }
        public List<TdTax> TdTaxList { get; set; }
        public double TotalAmount { get; set; }
        public double MarkupAmount { get; set; }
        public string TotalAmountCurrency { get; set; }
        public double TotalAmountplusMarkup { get; set; }
        public string FareConstruction { get; set; }
        public string Endorsement { get; set; }

    }
    public class TravellerCity
    {
        public string CityCode { get; set; }
        public string CityName { get; set; }
        public string Country { get; set; }
    }

}
