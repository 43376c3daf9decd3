/*
 * Per-passenger services on a segment, with the base class holding name, seat, e-ticket and
 * baggage text.
 */
using System.Collections.Generic;

namespace Zenvovex.Models
{
    public class PassengerSegmentService
    {
        public string PassengerName { get; set; }
        public string Seat { get; set; }
        public string Eticket { get; set; }
        public string Baggage { get; set; }
    }
    
    /// <summary>
    /// Extends the base service fields with a baggage policy link, checked and carry-on allowance
    /// objects, and special service requests, whose presence is also flagged separately by
    /// HasSpecialServices.
    /// </summary>
    public class PassengerSegmentDetails : PassengerSegmentService
    {        
        public string BaggagePolicyURL { get; set; }
        public bool HasSpecialServices { get; set; }
        public BaggageAllowance BaggageAllowanceDetails { get; set; }
        public CarryonAllowance CarryonAllowance { get; set; }
        public List<SpecialServiceRequest> SpecialServices { get; set; }
    }
}
