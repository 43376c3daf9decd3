/*
 * Pairs a passenger number with one line of ticket display text.
 */
namespace Zenvovex.Models
{
    public class TicketInfoDisplay
    {
        public int PassengerNumber { get; set; }
        public string TicketInfoDisplay1 { get; set; }
    }
}
