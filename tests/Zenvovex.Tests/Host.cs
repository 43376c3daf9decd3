/*
 * Puts the host into a known state before a test: Open signs the agent on for PCC 7ABC and sets
 * the current booking. InstallDfl writes the file the XML ticket path needs. SampleBooking builds
 * one booking with two passengers, three kinds of segment and one ticket. All of this is written
 * through UIHelper.Instance and the connection's factory, so state carries from one test to the
 * next until Open replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Travelport.TravelData.Factory;

namespace Zenvovex.Tests
{
    /// <summary>Sets the host stand-in's state: a signed-on terminal with a booking open.</summary>
    internal static class Host
    {
        /// <summary>
        /// The cast expects the current connection's factory to be a GalileoDesktopFactory; any
        /// other type throws InvalidCastException.
        /// </summary>
        public static GalileoDesktopFactory Factory
        {
            get { return (GalileoDesktopFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory; }
        }

        /// <summary>Signs the agent on and opens the booking.</summary>
        public static BookingFile Open(BookingFile booking)
        {
            // Clearing the messages first lets a test assert on exactly the messages its own calls
            // post.
            UIHelper.Instance.Messages.Clear();
            var settings = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings;
            // PCC 7ABC and sign-on ZZ123AB are the values the auth tests log in with.
            settings.CurrentPcc = "7ABC";
            settings.CurrentSession.ActiveArea = new WorkArea { AgentPcc = "7ABC", SignOnIdentifier = "ZZ123AB", AgentInitials = "AB" };
            settings.CurrentAgencyInformation = new AgencyInformation { Name = "Test Travel", City = "London", Country = new Country { Name = "United Kingdom" } };
            // Setting the booking here is what the readers pick up. Passing a new, empty
            // BookingFile is how tests get the no-booking case.
            Factory.CurrentBookingFile = booking;
            return booking;
        }

        /// <summary>The host's native XML service is installed when its DFL file is in place.</summary>
        public static void InstallDfl()
        {
            // A slash is appended to the Program Files path before combining. The file is written
            // empty.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "/", "Common Files/Galileo International Shared/UtaDAA/DFL");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "TicketInfoDisplay_11.dfl"), string.Empty);
        }

        public static BookingFile SampleBooking()
        {
            // Passenger numbers 1 and 2 are what tickets refer to. FirstName carries the title, so
            // full names come out as last name, slash, first name and title.
            var smith = new Person { PassengerNumber = 1, LastName = "SMITH", FirstName = "ANNA MRS" };
            var jones = new Person { PassengerNumber = 2, LastName = "JONES", FirstName = "PETER MR" };
            // Every segment time is derived from this departure. For example, the hotel starts one
            // day later at the same time, which the extractor test checks as its start date.
            var departure = new DateTime(2027, 3, 10, 8, 30, 0);
            var booking = new BookingFile
            {
                RecordLocator = "ABC123",
                Passengers = new List<Person> { smith, jones },
                EmailAddresses = new List<EmailAddress> { new EmailAddress { Address = "anna.smith@example.com", IsToAddress = true } },
                Segments = new List<Segment>
                {
                    new AirSegment
                    {
                        // The flight's carrier, number, airports and date match the ticket coupon
                        // below, so a ticket lookup for segment 1 finds that ticket.
                        SegmentNumber = 1, StatusCode = "HK", Carrier = new Vendor { Code = "BA" }, FlightNumber = 117,
                        BookingClass = "J", Origin = new Location { Code = "LHR" }, Destination = new Location { Code = "JFK" },
                        StartDateTime = departure, EndDateTime = departure.AddHours(8)
                    },
                    new HotelSegment
                    {
                        SegmentNumber = 2, StatusCode = "HK", PropertyName = "HARBOUR HOTEL", PropertyNumber = "12345",
                        RateCode = "A1KRAC", StartDateTime = departure.AddDays(1), EndDateTime = departure.AddDays(4)
                    },
                    new OtherSegment { SegmentNumber = 3, StatusCode = "GK", SegmentSubtype = "HTL", VendorCode = "HY", Description = "P-NYC123/CF-4455" }
                },
                Remarks = new List<BookingFileRemark> { new BookingFileRemark { Text = "CALL PAX ON +44 7700 900123" } }
            };
            // Tickets is added to rather than assigned, so BookingFile must already hold a list
            // there. The single record belongs to passenger 1 and has one OPEN coupon for segment
            // 1's flight.
            booking.Tickets.Add(new TicketRecord
            {
                PassengerNumber = 1, AirlineCode = "125", TicketNumber = "1234567890", VendorIssueDate = new DateTime(2027, 1, 5),
                TicketSegments = { new TicketSegment { CarrierCode = "BA", FlightNumber = 117, OriginAirport = "LHR", DestinationAirport = "JFK", DepartureDate = departure.Date, DepartureTime = "08:30", CouponStatus = "OPEN" } }
            });
            return booking;
        }
    }
}
