/*
 * Data shapes for electronic ticket coupons per segment, the mapping of filed fare quotes to
 * segments, and itinerary remarks split into segment-linked and free-standing lists.
 */
using System;
using Travelport.TravelData;

namespace Zenvovex.Models
{
    /// <summary>
    /// One coupon of one segment, pairing segment and coupon statuses with flight, carrier, fare
    /// basis, journey ends and times, baggage and validity dates; all dates are nullable.
    /// </summary>
    public class ETicketSegment
    {
        public int SegmentNumber { get; set; }
        public int CouponNumber { get; set; }
        public string SegmentStatus { get; set; }
        public string CouponStatus { get; set; }
        public string FlightNumber { get; set; }
        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string ConfirmationCode { get; set; }
        public string ClassOfService { get; set; }
        public string FareBasis { get; set; }
        public string OperatedBy { get; set; }
        public string OperatingFlightName { get; set; }
        public LocationDetails JourneyOrigin { get; set; }
        public LocationDetails JourneyDestination { get; set; }
        public DateTime? JourneyStartDateTime { get; set; }
        public DateTime? JourneyEndtDateTime { get; set; }
        public string Baggage { get; set; }
		public DateTime? NotValidAfterDate { get; set; }
		public DateTime? NotValidBeforeDate { get; set; }
    }
    
    /// <summary>
    /// Maps a filed fare quote number to the segment numbers it prices.
    /// </summary>
    public class SegmentsFiledFareQuotesMap
    {
        public int FiledFareQuote { get; set; }
        public System.Collections.Generic.List<int> Segments { get; set; }
    }

    public class Remark
    {
        public int LineNumber { get; set; } 
        public string RemarkText { get; set; }
    }

    /// <summary>
    /// Ties a list of remarks to a segment number and its text.
    /// </summary>
    public class AssociatedRemark
    {
        public System.Collections.Generic.List <Remark> Remarks { get; set; }
        public int SegmentNumber { get; set; }
        public string SegmentText { get; set; }
    }

    public class ItineraryRemarks
    {
        public System.Collections.Generic.List<AssociatedRemark> AssociatedRemarks { get; set; }
        /// <summary>
        /// Remarks without a segment are kept in their own list.
        /// </summary>
        public System.Collections.Generic.List<Remark> UnAssociatedRemarks { get; set; }
    }
}
