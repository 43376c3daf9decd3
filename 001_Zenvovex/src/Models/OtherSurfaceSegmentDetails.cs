/*
 * Holds one surface segment: type, status, vendor, start and end locations, times, person count,
 * and pickup type with pickup and drop-off places.
 */
using System;

namespace Zenvovex.Models
{
    public class OtherSurfaceSegmentDetails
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
        /// <summary>
        /// Times are nullable and stay null when unknown; NumberOfPersons defaults to zero if it is
        /// never set.
        /// </summary>
        public DateTime? SegmentStartDateTime { get; set; }
        public DateTime? SegmentEndDateTime { get; set; }
        public int NumberOfPersons { get; set; }
        public DateTime? PickupTime { get; set; }
        public DateTime? DropOffTime { get; set; }
        public string PickupType { get; set; }
        public string PickupLocation { get; set; }
        public string DropoffLocation { get; set; }
    }
} 
