// Stand-in for the host SDK's connection factories (Travelport.TravelData.Factory): they answer the
// plug-in's requests from the host state held here (the open booking file, the session, and the
// terminal's replies), as the host would answer them from its connection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Travelport.TravelData
{
    public class HostUserSettings
    {
        public string CurrentPcc { get; set; }
        public SessionInformation CurrentSession { get; set; } = new SessionInformation();
        public AgencyInformation CurrentAgencyInformation { get; set; }
    }

    public class SessionInformation
    {
        public WorkArea ActiveArea { get; set; } = new WorkArea();
    }

    public class WorkArea
    {
        public string AgentDutyCode { get; set; }
        public string AgentPcc { get; set; }
        public string AgentInitials { get; set; }
        public string CityCode { get; set; }
        public string SignOnIdentifier { get; set; }
        public string SignOnCity { get; set; }
    }

    public class AgencyInformation
    {
        public string Address { get; set; }
        public string AgencyAccountNumber { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public Country Country { get; set; }
    }

    public class Country
    {
        public string Name { get; set; }
    }
}

namespace Travelport.TravelData
{
    public class HotelProperty
    {
        /// <summary>The stand-in's hotel database answers by property number, whatever the stay.</summary>
        public HotelProperty(string propertyNumber, DateTime startDate, DateTime endDate)
        {
            PropertyNumber = propertyNumber;
        }

        public string PropertyNumber { get; private set; }
    }

    /// <summary>A hotel property's description as the host's hotel database holds it.</summary>
    public class HotelPropertyDescription
    {
        public string ShortName { get; set; }
        public TimeSpan? CheckInTime { get; set; }
        public TimeSpan? CheckOutTime { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public ReadOnlyCollection<string> AddressLines { get; set; } = new List<string>().AsReadOnly();
    }

    public class HotelDescriptionResponse
    {
        public HotelPropertyDescription Property { get; set; }
    }
}

namespace Travelport.TravelData.Search
{
    public class HotelDescriptionRequest
    {
        public HotelDescriptionRequest(HotelProperty property)
        {
            Property = property;
        }

        public HotelProperty Property { get; private set; }
    }
}

namespace Travelport.TravelData.Factory
{
    public abstract class CommunicationFactory
    {
        /// <summary>The booking file open in the host.</summary>
        public BookingFile CurrentBookingFile { get; set; }

        public SessionInformation Session { get; set; } = new SessionInformation();

        /// <summary>The host's hotel database, by property number.</summary>
        public Dictionary<string, HotelPropertyDescription> HotelProperties { get; } = new Dictionary<string, HotelPropertyDescription>();

        public HotelDescriptionResponse GetHotelDescriptionCategories(HotelProperty property)
        {
            HotelPropertyDescription description;
            HotelProperties.TryGetValue(property.PropertyNumber, out description);
            return new HotelDescriptionResponse { Property = description };
        }

        public HotelDescriptionResponse GetHotelDescription(HotelProperty property, string category)
        {
            return GetHotelDescriptionCategories(property);
        }

        public HotelDescriptionResponse GetHotelAdvertiserDescription(Search.HotelDescriptionRequest request)
        {
            return GetHotelDescriptionCategories(request.Property);
        }

        /// <summary>The host loads a segment's details (legs, equipment) from its connection; the
        /// stand-in's segments already hold theirs.</summary>
        public void SetSegmentDetails(Segment segment)
        {
        }

        public SessionInformation GetSessionInformation()
        {
            return Session;
        }

        /// <summary>
        /// Answers a native XML request from the open booking. TicketInfoDisplay_11 gives the ticket
        /// records of the passenger named in AbsNameNum; any other request gets an error reply.
        /// </summary>
        public XmlElement SendNativeXmlRequest(XmlDocument request)
        {
            var reply = new XmlDocument();
            var root = reply.CreateElement(request.DocumentElement.Name);
            reply.AppendChild(root);
            if (request.DocumentElement.Name != "TicketInfoDisplay_11" || CurrentBookingFile == null)
            {
                Add(root, "ErrText", "Request not supported");
                return root;
            }

            int passengerNumber = int.Parse(request.SelectSingleNode("//AbsNameNum").InnerText);
            var pnr = Add(root, "PNRBFRetrieve", null);
            var control = Add(pnr, "Control", null);
            Add(control, "RecLoc", CurrentBookingFile.RecordLocator);

            var valid = Add(root, "ValidTicketInfo", null);
            var person = CurrentBookingFile.Passengers.FirstOrDefault(p => p.PassengerNumber == passengerNumber);
            foreach (var ticket in CurrentBookingFile.Tickets.Where(t => t.PassengerNumber == passengerNumber))
            {
                var number = Add(valid, "ETicketNum", null);
                Add(number, "Name", person == null ? string.Empty : person.FullName);
                Add(number, "AirV", ticket.AirlineCode);
                Add(number, "FirstTkNum", ticket.TicketNumber);
                Add(number, "LastTkNum", ticket.LastTicketNumber ?? string.Empty);
                Add(number, "VndIssueDt", ticket.VendorIssueDate.HasValue ? ticket.VendorIssueDate.Value.ToString("yyyyMMdd") : string.Empty);

                var assoc = Add(valid, "AssocPsgrs", null);
                var psgr = Add(Add(assoc, "PsgrAry", null), "Psgr", null);
                Add(psgr, "AbsNameNum", passengerNumber.ToString());

                int coupon = 0;
                foreach (var segment in ticket.TicketSegments)
                {
                    var seg = Add(valid, "AirSegInfo", null);
                    Add(seg, "CouponNum", (++coupon).ToString());
                    Add(seg, "AirV", segment.CarrierCode);
                    Add(seg, "FltNum", segment.FlightNumber.ToString());
                    Add(seg, "StartAirp", segment.OriginAirport);
                    Add(seg, "EndAirp", segment.DestinationAirport);
                    Add(seg, "Dt", segment.DepartureDate.ToString("yyyyMMdd"));
                    Add(seg, "StartTm", segment.DepartureTime);
                    Add(seg, "CouponStatus", segment.CouponStatus);
                }
            }
            return root;
        }

        static XmlElement Add(XmlElement parent, string name, string text)
        {
            var element = parent.OwnerDocument.CreateElement(name);
            if (text != null)
            {
                element.InnerText = text;
            }
            parent.AppendChild(element);
            return element;
        }
    }

    public class GalileoFactory : CommunicationFactory
    {
        public TicketInfo GetValidTicketInfoMods(Person person, string ticketType)
        {
            var info = new TicketInfo();
            if (CurrentBookingFile != null)
            {
                info.TicketData.AddRange(CurrentBookingFile.Tickets.Where(t => t.PassengerNumber == person.PassengerNumber));
            }
            return info;
        }
    }

    public class GalileoDesktopFactory : GalileoFactory
    {
        /// <summary>What the host's terminal answers to an entry; an unknown entry gets no lines.</summary>
        public Dictionary<string, List<string>> TerminalReplies { get; } = new Dictionary<string, List<string>>();

        public BookingFile RetrieveCurrentBookingFile(Collection<int> filedFareNumbers)
        {
            return CurrentBookingFile;
        }

        public ReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            List<string> lines;
            return (TerminalReplies.TryGetValue(command, out lines) ? lines : new List<string>()).AsReadOnly();
        }
    }
}
