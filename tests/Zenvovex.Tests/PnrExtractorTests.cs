/*
 * Checks three things. PnrExtractor.Extract turns the open booking and agency details into the
 * JSON the page reads. GetTicketInfoXmlByPassenger gives ticket XML per passenger.
 * PiiRedactor.RedactJson masks personal data. Extract catches a part that throws, leaves that key
 * null and records a warning, so the other parts still come through.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvovex.Common;
using Zenvovex.DataLayer;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class PnrExtractorTests
    {
        [Fact]
        public void Extract_GivesTheBookingAsThePageReadsIt()
        {
            var booking = Host.Open(Host.SampleBooking());
            var utils = new Utils();
            // Loads the agency details that Host.Open set; they fill the agency block of the
            // result.
            utils.GetAgencyInformation();

            var pnr = new PnrExtractor(booking, utils).Extract();

            Assert.Equal("ABC123", (string)pnr["record_locator"]);
            Assert.Equal("Test Travel", (string)pnr["agency"]["name"]);
            Assert.Equal("ZZ123AB", (string)pnr["agency"]["agent_id"]);
            Assert.Equal(new[] { "SMITH/ANNA MRS", "JONES/PETER MR" }, pnr["passengers"].Select(p => (string)p["full_name"]));
            // Types follow the segment order; the OtherSegment is reported as passive.
            Assert.Equal(new[] { "air", "hotel", "passive" }, pnr["segments"].Select(s => (string)s["type"]));
            var hotel = pnr["segments"][1];
            Assert.Equal(2, (int)hotel["segment_number"]);
            Assert.Equal("12345", (string)hotel["property_code"]);
            Assert.Equal("A1KRAC", (string)hotel["rate_code"]);
            // Start dates come out in ISO form without an offset. The hotel's start is one day
            // after the flight's departure time.
            Assert.Equal("2027-03-11T08:30:00", (string)hotel["start_date"]);
            Assert.Equal("1251234567890", (string)pnr["tickets"].Single()["ticket_number"]);
            Assert.Empty(pnr["extraction_warnings"]);
            // Each Extract call gets a new request_id, even for the same booking.
            Assert.NotEqual((string)pnr["request_id"], (string)new PnrExtractor(booking, utils).Extract()["request_id"]);
        }

        [Fact]
        public void Extract_LeavesOutAPartThatThrowsAndListsItsMessage()
        {
            var booking = Host.SampleBooking();
            // With remarks null, that part throws inside Extract.
            booking.Remarks = null;
            Host.Open(booking);

            var pnr = new PnrExtractor(booking, new Utils()).Extract();

            Assert.Null(pnr["remarks"]);
            Assert.StartsWith("remarks: ", (string)pnr["extraction_warnings"].Single());
            // The failing remarks part does not cost the segments; all three are still there.
            Assert.Equal(3, pnr["segments"].Count());
        }

        [Fact]
        public void GetTicketInfoXmlByPassenger_HoldsOnlyPassengersWithTickets()
        {
            Host.InstallDfl();
            var booking = Host.Open(Host.SampleBooking());

            var xml = new PnrExtractor(booking, new Utils()).GetTicketInfoXmlByPassenger();

            // Passenger 2 has no ticket, so 1 is the only key.
            Assert.Equal(new[] { 1 }, xml.Keys);
            Assert.Contains("<FirstTkNum>1234567890</FirstTkNum>", xml[1]);
        }

        [Fact]
        public void RedactJson_MasksPersonalValuesInACopyAndContactDataInText()
        {
            // The source mixes values masked by key name (full_name, Email) with values kept. It
            // also has a remark holding a phone number, an email and a card-length number.
            var source = JObject.Parse(@"{ passengers: [ { full_name: 'SMITH/ANNA', Email: 'anna@example.com', passenger_number: 1 } ],
                remarks: [ { text: 'CALL +44 7700 900123 OR MAIL anna@example.com CARD 4111111111111111' } ], hotel_name: 'HARBOUR HOTEL' }");

            var redacted = PiiRedactor.RedactJson(source);

            Assert.Equal("***", (string)redacted["passengers"][0]["full_name"]);
            Assert.Equal("***", (string)redacted["passengers"][0]["Email"]);
            Assert.Equal(1, (int)redacted["passengers"][0]["passenger_number"]);
            // Inside free text, only the contact patterns are replaced by their tags; the
            // surrounding words stay.
            Assert.Equal("CALL [phone] OR MAIL [email] CARD [number]", (string)redacted["remarks"][0]["text"]);
            Assert.Equal("HARBOUR HOTEL", (string)redacted["hotel_name"]);
            // The source object is left unchanged, so RedactJson returns a masked copy.
            Assert.Equal("SMITH/ANNA", (string)source["passengers"][0]["full_name"]);
        }
    }
}
