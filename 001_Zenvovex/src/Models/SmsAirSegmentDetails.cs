/*
 * Holds one air segment for SMS output: numbering, flight and carrier, journey ends and times, and
 * per-passenger services.
 */
using System;
using System.Collections.Generic;

namespace Zenvovex.Models
{
    public class SmsAirSegmentDetails
    {
        public int SegmentNumber { get; set; }
        public int AirSegmentIndex { get; set; }
        public string SegmentType { get; set; }
        public string FlightNumber { get; set; }
        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public LocationDetails JourneyOrigin { get; set; }
        public LocationDetails JourneyDestination { get; set; }
        /// <summary>
        /// Start and end times are non-nullable here, unlike ETicketSegment, so an unset time reads
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime JourneyStartDateTime { get; set; }
        public DateTime JourneyEndtDateTime { get; set; }
        public List<PassengerSegmentService> PassengerSegmentServices { get; set; }        
    }
} 
