/*
 * Holds one car segment: type, status, vendor, start and end locations, times, night and person
 * counts, and a confirmation number.
 */
using System;

namespace Zenvovex.Models
{
    public class OtherCarSegmentDetails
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
        /// The nullable DateTime fields stay null when a time is not known, while the int counts
        /// just default to zero and cannot tell unknown from none.
        /// </summary>
        public DateTime? SegmentStartDateTime { get; set; }
        public DateTime? SegmentEndDateTime { get; set; }
        public int NumberOfNights { get; set; }
        public int NumberOfPersons { get; set; }
        public DateTime? PickupTime { get; set; }
        public DateTime? DropOffTime { get; set; }
        public string ConfirmationNumber { get; set; }
    }
} 
