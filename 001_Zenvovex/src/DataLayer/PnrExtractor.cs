/// <summary>
/// PnrExtractor turns the open booking file into the JSON the document and messenger pages read.
/// </summary>
namespace Zenvovex.DataLayer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using Zenvovex.Common;
    using Travelport.TravelData;

    /// <summary>
    /// Each Extract call reads the booking file through one shared Processdata and the agency
    /// values in Utils, and builds a new JObject; the warnings field holds only the failures of the
    /// latest Extract call.
    /// </summary>
    internal class PnrExtractor
    {
        /// <summary>
        /// Dates are written to the second with no fraction and no offset, e.g. 2:05 pm becomes
        /// "T14:05:00".
        /// </summary>
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
        private readonly BookingFile bookingFile;
        private readonly Utils util;
        private readonly Processdata processdata;
        /// <summary>
        /// Holds one "part: message" string per part that threw; it is filled by AddPart and handed
        /// out as extraction_warnings.
        /// </summary>
        private JArray warnings;

        /// <summary>
        /// Agency information must already be loaded into utils.
        /// </summary>
        public PnrExtractor(BookingFile bFile, Utils utils)
        {
            this.bookingFile = bFile;
            this.util = utils;
            // The Processdata is built once from the same booking file and then serves the
            // passenger, segment, ticket and remark reads and GetTicketInfoXmlByPassenger.
            this.processdata = new Processdata(bFile);
        }

        /// <summary>
        /// Extract the booking. A part whose reading throws is left out and its message is listed
        /// under extraction_warnings, so the rest still reaches the page.
        /// </summary>
        /// <returns>booking as JSON</returns>
        public JObject Extract()
        {
            // A new array on each call keeps warnings from an earlier call out of this result, and
            // it has to exist before the first AddPart, which adds to it.
            this.warnings = new JArray();
            // request_id is a new GUID every time, so two extractions of the same booking differ
            // there; a missing record locator becomes "" rather than null.
            var result = new JObject
            {
                ["request_id"] = Guid.NewGuid().ToString(),
                ["record_locator"] = this.bookingFile.RecordLocator ?? string.Empty
            };

            // The calls set the key order of the output; a part that throws is left out of the
            // result entirely rather than set to null, while the later parts still run.
            this.AddPart(result, "agency", this.ExtractAgency);
            this.AddPart(result, "passengers", this.ExtractPassengers);
            this.AddPart(result, "segments", this.ExtractSegments);
            this.AddPart(result, "tickets", this.ExtractTickets);
            this.AddPart(result, "remarks", this.ExtractRemarks);
            // Set after all parts so it lists every failure; it is an empty array when nothing
            // threw.
            result["extraction_warnings"] = this.warnings;
            return result;
        }

        /// <summary>
        /// Ticket-info XML of each passenger that holds tickets, read by ProcessXMLData.
        /// </summary>
        /// <returns>passenger number to XML</returns>
        public Dictionary<int, string> GetTicketInfoXmlByPassenger()
        {
            var retdata = new Dictionary<int, string>();
            var xmlData = new ProcessXMLData(this.bookingFile);
            foreach (var passenger in this.processdata.GetPassengers())
            {
                // A passenger is skipped when this lookup gives null or a ticket with no
                // TicketData entries.
                var ticket = this.processdata.GetValidTicketInfoMods(passenger, "E");
                if (ticket != null && ticket.TicketData != null && ticket.TicketData.Any())
                {
                    string xml = xmlData.GetTicketInfoDisplay(passenger.PassengerNumber);
                    // Only a non-empty display is kept, so a passenger with tickets can still be
                    // missing from the dictionary; a repeated passenger number keeps the last XML.
                    if (!string.IsNullOrEmpty(xml))
                    {
                        retdata[passenger.PassengerNumber] = xml;
                    }
                }
            }

            return retdata;
        }

        /// <summary>
        /// Runs read once; any exception is caught, so one bad part cannot stop Extract, and only
        /// its message (no stack) goes to the page and the diagnostic log.
        /// </summary>
        private void AddPart(JObject result, string part, Func<JToken> read)
        {
            try
            {
                result[part] = read();
            }
            catch (Exception ex)
            {
                this.warnings.Add(part + ": " + ex.Message);
                DiagnosticLog.Warn("PnrExtractor." + part, ex.Message);
            }
        }

        private JToken ExtractAgency()
        {
            return new JObject
            {
                ["name"] = this.util.AgencyName,
                ["number"] = this.util.AgencyNumber,
                ["address"] = this.util.AgencyAddress,
                ["city"] = this.util.AgencyCity,
                ["country"] = this.util.AgencyCountry,
                ["pcc"] = this.util.AgencyPCC,
                ["agent_id"] = this.util.AgentId,
                ["agent_initials"] = this.util.AgentInitials
            };
        }

        private JToken ExtractPassengers()
        {
            // Passengers keep the order GetPassengers gives them.
            return new JArray(this.processdata.GetPassengers().Select(p => new JObject
            {
                ["passenger_number"] = p.PassengerNumber,
                ["first_name"] = p.FirstName,
                ["last_name"] = p.LastName,
                ["full_name"] = p.FullName
            }));
        }

        private JToken ExtractSegments()
        {
            var segments = new JArray();
            foreach (var segment in this.processdata.GetSegments())
            {
                // These four fields are set for every segment; the type-specific fields are added
                // below.
                var item = new JObject
                {
                    ["segment_number"] = segment.SegmentNumber,
                    ["status"] = segment.StatusCode,
                    ["start_date"] = segment.StartDateTime.ToString(DateFormat),
                    ["end_date"] = segment.EndDateTime.ToString(DateFormat)
                };

                // The type tests run in order; a segment of none of the four types keeps only the
                // common fields and gets no "type" key.
                if (segment is AirSegment air)
                {
                    item["type"] = "air";
                    item["carrier"] = air.Carrier?.Code;
                    item["carrier_name"] = air.Carrier?.Name;
                    item["flight_number"] = air.FlightNumber;
                    item["booking_class"] = air.BookingClass;
                    item["origin"] = air.Origin?.Code;
                    item["destination"] = air.Destination?.Code;
                    // A null status code is passed as "" so the status lookup always gets a
                    // string.
                    item["status_description"] = this.processdata.GetAirSegmentStatus(segment.StatusCode ?? string.Empty);
                }
                else if (segment is HotelSegment hotel)
                {
                    item["type"] = "hotel";
                    item["property_code"] = hotel.PropertyNumber;
                    item["property_name"] = hotel.PropertyName;
                    item["rate_code"] = hotel.RateCode;
                    item["room_type"] = this.processdata.DecodeHotelRateCode(hotel.RateCode);
                }
                else if (segment is CarRentalSegment car)
                {
                    item["type"] = "car";
                    item["vendor"] = car.Vendor?.Code;
                    // The vendor name is decoded only when a vendor is present; otherwise it is
                    // JSON null, like the other fields read through "?.".
                    item["vendor_name"] = car.Vendor == null ? null : this.util.DecodeCarRentalVendorCodes(car.Vendor.Code);
                    item["car_type"] = car.CarType?.Code;
                    item["car_description"] = car.CarType?.Description;
                }
                else if (segment is OtherSegment other)
                {
                    item["type"] = "passive";
                    item["subtype"] = other.SegmentSubtype;
                    item["vendor_code"] = other.VendorCode;
                    item["description"] = other.Description;
                }

                segments.Add(item);
            }

            return segments;
        }

        private JToken ExtractTickets()
        {
            var tickets = new JArray();
            // With no ticket numbers on the file the part is an empty array, not a missing key.
            if (!this.bookingFile.TicketNumbersExists)
            {
                return tickets;
            }

            var passengers = this.processdata.GetPassengers();
            var ticketInfoList = this.processdata.GetTicketInfoList();
            // ticketInfoList is read by passenger position, so its i-th entry is paired with the
            // i-th passenger and must exist for each index up to passengers.Count.
            for (int i = 0; i < passengers.Count; i++)
            {
                // A passenger with no ticket info or no ticket data adds no rows.
                if (ticketInfoList[i] == null || ticketInfoList[i].TicketData == null)
                {
                    continue;
                }

                foreach (var tn in ticketInfoList[i].TicketData)
                {
                    // A conjunction ticket is shown as its first and last number, as in
                    // Processdata.GetBookingfileInfo.
                    string ticketno = tn.AirlineCode + tn.TicketNumber;
                    // One row per ticket entry: airline code "125", number "1234567890" and last
                    // number "91" give "1251234567890-91"; with no last number the result is just
                    // "1251234567890". A missing issue date gives null.
                    tickets.Add(new JObject
                    {
                        ["passenger_number"] = passengers[i].PassengerNumber,
                        ["ticket_number"] = string.IsNullOrEmpty(tn.LastTicketNumber) ? ticketno : ticketno + "-" + tn.LastTicketNumber,
                        ["issue_date"] = tn.VendorIssueDate?.ToString(DateFormat)
                    });
                }
            }

            return tickets;
        }

        private JToken ExtractRemarks()
        {
            return new JArray(this.processdata.GetItineraryRemarks().Select(r => new JObject
            {
                ["segment_number"] = r.SegmentNumber,
                ["text"] = r.Text
            }));
        }
    }
}
