/*
 * A value-type pair of an itinerary template identifier and its name.
 */
namespace Zenvovex.Models
{
   public struct ItineraryTempate
    {
        public string ItinID { get; set; }
        public string ItineraryName { get; set; }
    }
}
