/*
 * Describes one itinerary segment by flight, cities, times as strings, type, subtype and vendor,
 * with a one-line text form.
 */
namespace Zenvovex.Models
{
    public class DgridSegment
    {
        public int DgridSegmentNumber { get; set; }
        public string DgridCarrierCode { get; set; }
        public int DgridFlightNumber { get; set; }
        public string DgridOriginCity { get; set; }
        public string DgridStartDateTime { get; set; }
        public string DgridDestinationCity { get; set; }
        public string DgridEndDateTime { get; set; }
        public string DgridSegmentString { get; set; }
        public string DgridSegmentType { get; set; }
        public string DgridSegmentSubType { get; set; }
        public string DgridVendorName { get; set; }

        public override string ToString()
        {
            // The carrier code and flight number are joined with no separator, e.g. carrier "XX"
            // and flight 123 give "XX123 - AAA (t1)  - BBB (t2) ", with a double space before the
            // second dash and a trailing space.
            return $@"{DgridCarrierCode}{DgridFlightNumber} - {DgridOriginCity} ({DgridStartDateTime})  - {DgridDestinationCity} ({DgridEndDateTime}) ";
        }
    }
}
