/*
 * Defines plain data carriers with no logic beyond one display string: passenger, segment and
 * ticket rows, option sets for itinerary and e-ticket output, document type and template pairs,
 * agency details and e-ticket details. No type here calls another, and eTicketDetails only holds a
 * list of segment objects from DataLayer. Every member is an auto-property, so any value,
 * including a null string, passes through unchecked.
 */
using System;
using System.Collections.Generic;

namespace Zenvovex.ViewModels
{
    public class dgridPassenger
    {
        public int dgridPassNumber { get; set; }
        public string dgridFullName { get; set; }
    }
    public class dgridSegment
    {
        public int dgridSegmentNumber { get; set; }
        public string dgridCarrierCode { get; set; }
        public int dgridFlightNumber { get; set; }
        public string dgridOriginCity { get; set; }
        public string dgridStartDateTime { get; set; }
        public string dgridDestinationCity { get; set; }
        public string dgridEndDateTime { get; set; }
        public string dgridSegmentString { get; set; }
        public string dgridSegmentType { get; set; }
        public string dgridSegmentSubType { get; set; }
        public string dgridVendorName { get; set; }

        /// <summary>
        /// The carrier code and flight number are joined with no separator. Carrier "XY" with
        /// flight 123 from "AAA" at "10:00" to "BBB" at "12:00" yields "XY123 - AAA (10:00)  - BBB
        /// (12:00) ", with a double space before the second dash and a trailing space. Null string
        /// parts come out as empty text.
        /// </summary>
        public override string ToString()
        {
            return dgridCarrierCode + dgridFlightNumber + " - " + dgridOriginCity + " (" + dgridStartDateTime + ")  - " + dgridDestinationCity + " (" + dgridEndDateTime + ") ";
        }
    }

    public class dgridTicketsInfo
    {
        public string dgridTicketNumber { get; set; }
        public int dgridPassengerNumber { get; set; }
        public string dgridPassenger { get; set; }
        public string dgridLastName { get; set; }
        public string dgridPassengerType { get; set; }
        public double dgridMarkupAmount { get; set; }
    }

/// <summary>
/// As a struct, an ItineraryOptions value is copied on assignment and when passed by value, so
/// setting a property on a copy leaves the original unchanged. The show flags are strings, and
/// nothing here limits what they hold.
/// </summary>
public struct ItineraryOptions
    {
        public string showBookingClass { get; set; }
        public string showItineraryRemarks { get; set; }
        public string document { get; set; }
        public string sDocumentType { get; set; }
        public string selectedTemplate { get; set; }
        public string showBaggageDetails { get; set; }
    }

    /// <summary>
    /// This is also a struct with the same copy behaviour, and its show and include flags are
    /// likewise unconstrained strings.
    /// </summary>
    public struct EticketOptions
    {
        public string document { get; set; }
        public string sDocumentType { get; set; }
        public string showFare { get; set; }
        public string showServiceCharge { get; set; }
        public string showFareConstruction { get; set; }
        public string includeDetailedItin { get; set; }
        public string showItineraryRemarks { get; set; }
        public string showBaggageDetails { get; set; }
    }
    public struct documentType
    {
        public string typeID { get; set; }
        public string typeName { get; set; }
    }
    public struct itineraryTempate
    {
        public string itinID { get; set; }
        public string itineraryName { get; set; }
    }
    public class travelAgencyDetails
    {
        public string pcc { get; set; }
        public string agencyName { get; set; }
        public string logo { get; set; }
        public string poAddress { get; set; }
        public string streetAddress { get; set; }
        public string agencyEmail { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string telephone { get; set; }
        public string website { get; set; }
        public string consultantName { get; set; }
        public string consultantEmail { get; set; }
    }
    public class eTicketDetails
    {
        public string passengerName { get; set; }
        public string frequentFlyer { get; set; }
        public string ticketNumber { get; set; }
        public string reservationNumber { get; set; }
        /// <summary>
        /// This is nullable, so an issue date may be absent and readers must handle null.
        /// </summary>
        public DateTime? issueDate { get; set; }
        /// <summary>
        /// There is no initializer, so the list is null until a caller assigns one.
        /// </summary>
        public List<DataLayer.eTicketSegment> eTicketSegmentList { get; set; }
        public string formOfPayment { get; set; }
        public double baseAmount { get; set; }
        /// <summary>
        /// Nothing here derives this from baseAmount and markupAmount, so whoever changes either
        /// must set this value too.
        /// </summary>
        public double baseAmountplusMarkup { get; set; }
        public string baseAmountCurrency { get; set; }
        public double taxAmount { get; set; }
        public string taxCurrency { get; set; }
        public double totalAmount { get; set; }
        public double markupAmount { get; set; }
        public string totalAmountCurrency { get; set; }
        /// <summary>
        /// Like baseAmountplusMarkup, this is set independently of totalAmount and markupAmount.
        /// </summary>
        public double totalAmountplusMarkup { get; set; }
        public string fareConstruction { get; set; }
        public string endorsement { get; set; }
    }
}
