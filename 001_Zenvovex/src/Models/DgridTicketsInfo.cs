/*
 * Links a ticket number to a passenger number, name, last name and passenger type, plus a markup
 * amount held as a double.
 */
namespace Zenvovex.Models
{
    public class DgridTicketsInfo
    {
        public string DgridTicketNumber { get; set; }
        public int DgridPassengerNumber { get; set; }
        public string DgridPassenger { get; set; }
        public string DgridLastName { get; set; }
        public string DgridPassengerType { get; set; }
        public double DgridMarkupAmount { get; set; }
    }
}
