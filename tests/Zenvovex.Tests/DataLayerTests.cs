/*
 * Checks the booking readers against the sample booking that Host opens. Processdata reads
 * passengers, segments and tickets, ProcessXMLData reads the ticket-info XML, and ProcessRefData
 * reads SSR codes from a SQLite cache file. Host.Open must run before Helper.GetBookingFile, so
 * each reader is built over the booking just set.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Xunit;
using Zenvovex.Common;
using Zenvovex.DataLayer;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class DataLayerTests
    {
        [Fact]
        public void Processdata_ReadsPassengersSegmentsAndTicketsOfTheOpenBooking()
        {
            Host.Open(Host.SampleBooking());
            var data = new Processdata(Helper.GetBookingFile());

            Assert.Equal(new[] { "SMITH/ANNA MRS", "JONES/PETER MR" }, data.GetPassengers().Select(p => p.FullName));
            Assert.Equal(new[] { 1, 2, 3 }, data.GetSegments().Select(s => s.SegmentNumber));
            Assert.Equal("BA", data.GetAirSegments().Single().Carrier.Code);
            Assert.Equal("HARBOUR HOTEL", data.GetHotelSegments().Single().PropertyName);
            // TicketData keeps the bare ticket number. The selected-passenger lookup below returns
            // the airline code joined to it: 125 + 1234567890 gives 1251234567890.
            var tickets = data.GetTicketInfoList();
            // Passenger 1 holds the only ticket record. Passenger 2 still gets an entry, with an
            // empty list.
            Assert.Equal("1234567890", tickets[0].TicketData.Single().TicketNumber);
            Assert.Empty(tickets[1].TicketData);
            // Only tickets whose coupon matches a selected air segment count.
            Assert.Equal("1251234567890", data.GetSelectedPassegerTickets(new[] { 1, 2 }.ToList(), new[] { 1 }.ToList()).Single().TicketNumber);
            // A selected hotel segment has no coupons and is passed over.
            Assert.Equal("1251234567890", data.GetSelectedPassegerTickets(new[] { 1 }.ToList(), new[] { 2, 1 }.ToList()).Single().TicketNumber);
        }

        [Fact]
        public void ProcessXMLData_ReadsThePassengersTicketInfo()
        {
            // The XML reader runs only after InstallDfl has written its file.
            Host.InstallDfl();
            Host.Open(Host.SampleBooking());

            var display = new ProcessXMLData(Helper.GetBookingFile()).GetXmlTicketInfoDisplay(1);

            // Single() fails unless exactly one ticket comes back for passenger 1.
            var ticket = display.XmlValidTicketInfo.XmlTickets.Single();
            Assert.Equal("1234567890", ticket.ETicketNum.FirstTkNum);
            Assert.Equal("JFK", ticket.AirSegInfo.Single().EndAirp);
            Assert.False(ticket.UsedTicket);
            // The passenger's name number comes back as the string "1", not an int.
            Assert.Equal("1", ticket.AssocPsgrs.PsgrAry.Psgr.AbsNameNum);
        }

        [Fact]
        public void ProcessXMLData_WithNoBookingOpen_SendsNothingAndSaysSo()
        {
            Host.InstallDfl();
            // An empty BookingFile counts as no booking open. The call returns an empty string and
            // posts a message instead of throwing.
            Host.Open(new BookingFile());

            var xml = new ProcessXMLData(Helper.GetBookingFile()).GetTicketInfoDisplay(1);

            Assert.Equal(string.Empty, xml);
            Assert.Contains("Zenvovex: No booking file open.", UIHelper.Instance.Messages);
        }
    
        [Fact]
        public void ProcessRefData_ReadsTheHostsSsrCodesOfCoreSystemG()
        {
            // The reader looks for this cache path and this table layout. The file is deleted
            // first so each run starts with exactly the four rows inserted below.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Travelport/TravelData/cache");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "Traveldata.sdf");
            File.Delete(file);
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE SpecialServiceRequests (Code TEXT, Type TEXT, Description TEXT, CoreSystem TEXT);"
                    + "INSERT INTO SpecialServiceRequests VALUES ('WCHR', 'W', 'Wheelchair to ramp', 'G'), ('VGML', 'M', 'Vegetarian meal', 'G'),"
                    + " ('XBAG', 'X', 'Excess bag', 'G'), ('WCHS', 'W', 'Wheelchair to steps', '1');";
                command.ExecuteNonQuery();
            }

            var codes = ProcessRefData.PopulateSSRCodesRefList();

            // Of the four rows, only the three with core system G come back, in insert order. WCHR
            // gets the category Wheelchair, VGML gets Meal and XBAG gets an empty category.
            Assert.Equal(new[] { "WCHR:Wheelchair", "VGML:Meal", "XBAG:" }, codes.Select(c => c.Code + ":" + c.Category));
        }
    }
}
