/// <summary>
/// Processdata provides processing data from the bookingfile
/// for the various other processes in the app.
/// </summary>
namespace Zenvovex.DataLayer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using FileHelpers;
    using Newtonsoft.Json;
    using Zenvovex.Common;
    using Zenvovex.Models;
    using static Zenvovex.Models.GalileoFormatSchemas;
    using Travelport.Smartpoint.CommonLibrary.Helpers;
    using Travelport.Smartpoint.CommonLibrary.Model;
    using Travelport.Smartpoint.Helpers.UI;
    using Travelport.TravelData;
    using Travelport.TravelData.Air;
    using Travelport.TravelData.Air.Request;
    using Travelport.TravelData.Air.Response;
    using Travelport.TravelData.Factory;

    /// <summary>
    /// Wraps one booking file and turns its passengers, segments, tickets, filed fares, SSRs and
    /// terminal output into the app's own models. It also loads the reference tables used to decode
    /// codes. Many Get methods rebuild a list from the booking file and store it in the matching
    /// property before returning it. GetPassenger, GetSegment, GetAirSegment, GetHotelSegment and
    /// GetOtherSegment only search those stored lists, so the matching Get...s method must run
    /// first. The decoders that read CabinClassRefList, SSRCodesRefList or AirVendorHostsRefList
    /// need LoadSQLcerefData, which GetBookingfileInfo calls, to have run.
    /// </summary>
    internal class Processdata
    {
        /// <summary>
        /// Static, so every Processdata instance shares it: constructing a new instance replaces
        /// the booking file that all existing instances read.
        /// </summary>
        private static BookingFile bookingFile;
        private Utils util = new Utils();

        public Processdata(BookingFile bFile)
        {
            bookingFile = bFile;
        }

        /// <summary>
        /// Filled by GetPassengers and read by GetPassenger. It stays null until GetPassengers or
        /// GetTicketInfoList runs, or GetBookingfileInfo runs on a file with ticket numbers.
        /// </summary>
        public List<Person> Passengers { get; set; }


        /// <summary>
        /// Filled only by GetSegments; GetSegment and GetOtherSegment search it.
        /// </summary>
        public List<Segment> Segments { get; set; }

        /// <summary>
        /// Filled only by GetAirSegments. GetAirSegment searches it, and so do
        /// GetSegmentPassengerProgrammaticSsr and GetSelectedPassegerTickets through GetAirSegment.
        /// </summary>
        public List<AirSegment> AirSegments { get; set; }

        /// <summary>
        /// Filled by GetHotelSegments and searched by GetHotelSegment.
        /// </summary>
        public List<HotelSegment> HotelSegments { get; set; }

        public List<CarRentalSegment> CarRentalSegments { get; set; }

        /// <summary>
        /// Quote numbers taken from the booking file's filed fares; GetAirFiledFareQuotes passes
        /// them to the host retrieval.
        /// </summary>
        public Collection<Int32> FiledFareQuoteNumbers { get; set; }

        /// <summary>
        /// Replaced on each call of GetAirFiledFareQuotes. Every filed-fare method that takes no
        /// quote argument calls it again instead of reusing this list.
        /// </summary>
        public List<AirFiledFareQuote> AirFiledFareQuotes { get; set; }

        /// <summary>
        /// Holds the last result of DecodeBookingClass and is overwritten on each call.
        /// </summary>
        public string ClassOfServiceDescription { get; set; }

        /// <summary>
        /// Cabin descriptions keyed by airline and class code; filled by LoadSQLcerefData and read
        /// by DecodeBookingClass.
        /// </summary>
        public List<CabinClass> CabinClassRefList { get; set; }

        /// <summary>
        /// Filled by DeserializeJsonEquipGroupsDecoder, which DecodeEquimentGroupCodes calls every
        /// time.
        /// </summary>
        public List<EquipmentGroupCodes> EquipmentGroupCodesList { get; set; }

        /// <summary>
        /// Carrier-to-host pairs from AirVendorHosts.json. GetSegmentConfirmationCode uses them to
        /// match a carrier against a locator filed under its host's code.
        /// </summary>
        public List<AirVendorHosts> AirVendorHostsRefList { get; set; }

        /// <summary>
        /// Holds the last result of GetSegmentConfirmationCode.
        /// </summary>
        public string SegmentConfirmationCode { get; set; }

        public List<BookingFileVendorLocator> VendorlocatorList { get; set; }

        public List<SeatAllocation> SeatAllocationList { get; set; }

        /// <summary>
        /// Holds the last result of GetSegmentPassengerSeat, row number followed by seat letter.
        /// </summary>
        public string PassSegmentSeat { get; set; }

        /// <summary>
        /// Holds the last result of DecodeEquimentGroupCodes.
        /// </summary>
        public string AirCraft { get; set; }

        public List<BookingFileProgrammaticSsr> ProgrammaticSsrList { get; set; }

        public List<BookingFileManualSsr> ManualSsrList { get; set; }

        /// <summary>
        /// SSR code table used by DecodeSSRCode; filled by LoadSQLcerefData.
        /// </summary>
        public List<SSRCodes> SSRCodesRefList { get; set; }

        public List<PassengerSegBaggageAllowance> PassengerSegBaggageAllowanceList { get; set; }

        /// <summary>
        /// Holds the last result of GetSegmentPassengerBaggageAllowance, which can be null as well
        /// as empty.
        /// </summary>
        public string BaggageAllowance { get; set; }

        public List<TicketSegmentInformation> TicketSegmentInformationList { get; set; }

        /// <summary>
        /// Holds the last result of GetSegmentPassengerEticket, which can be null as well as empty.
        /// </summary>
        public string ETicketNumber { get; set; }

        public List<TicketInfo> TicketInfoList { get; set; }

        /// <summary>
        /// Holds the result of the last GetSegmentServiceInfo call, for whichever segment was
        /// asked.
        /// </summary>
        public SegmentServiceInformation SegmentServiceInfo { get; set; }

        /// <summary>
        /// Holds the result of the last GetJourneyMetrics call.
        /// </summary>
        public SegmentJourneyMetrics JourneyMetrics { get; set; }

        /// <summary>
        /// Load SQLCE ref data.
        /// </summary>
        public void LoadSQLcerefData()
        {
            // Fills the reference lists through a fallback chain. SSR codes come from
            // ProcessRefData and, if that yields nothing, from SSRcodes.json. Cabin classes try
            // the web class mapper, then the local class mapper, then ClassCabinMapper.json. The
            // empty lists assigned first are replaced by the calls that follow. The Any() checks
            // need ProcessRefData to return a list rather than null.
            this.SSRCodesRefList = new List<SSRCodes>();
            this.CabinClassRefList = new List<CabinClass>();
            this.SSRCodesRefList = ProcessRefData.PopulateSSRCodesRefList();
            if (!this.SSRCodesRefList.Any())
            {
                this.SSRCodesRefList = this.DeserializeJsonSSRCodesDecoder();
            }

            this.CabinClassRefList = ProcessRefData.PopulateWebClassmapperList();

            if (!this.CabinClassRefList.Any())
            {
                this.CabinClassRefList = ProcessRefData.PopulateClassmapperList();
                if (!this.CabinClassRefList.Any())
                {
                    this.CabinClassRefList = this.DeserializeJsonBookingClassDecoder();
                }
            }

            // Vendor hosts come only from the JSON file. A missing file leaves an empty list, and
            // GetSegmentConfirmationCode then matches locators only by the carrier's own code.
            this.AirVendorHostsRefList = this.DeserializeJsonVendorHostDecoder();
        }

        /// <summary>
        /// This method deserializes a json object into a CLASS MODEL
        /// reference data is a one time load and the data is stored on an in memory list
        /// </summary>
        /// <returns>List<CabinClass> object</returns>
        public List<CabinClass> DeserializeJsonBookingClassDecoder()
        {
            // A 32-bit process on 64-bit Windows gets the x86 folder from
            // SpecialFolder.ProgramFiles. In that case the ProgramW6432 environment variable is
            // read to reach the 64-bit Program Files folder; in any other case the special folder
            // is used. Each JSON loader below repeats this lookup.
            string programFilesPath = string.Empty;
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                programFilesPath = Environment.GetEnvironmentVariable("ProgramW6432");
            }
            else
            {
                programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            string val = $@"{programFilesPath}\Zenvovex\Refdata\ClassCabinMapper.json";
            List<CabinClass> ccmappers = new List<CabinClass>();
            // A missing file shows a popup and returns the empty list, so callers see no entries
            // rather than an exception. A file that exists but holds malformed JSON makes
            // DeserializeObject throw.
            if (File.Exists(val))
            {
                ccmappers = JsonConvert.DeserializeObject<List<CabinClass>>(File.ReadAllText(val));
            }
            else
            {
                Zenvovex.Common.Helper.DispShowPopup("Reference data missing", 10);
            }

            return ccmappers;
        }


        /// <summary>
        /// This method deserializes a json object into a CLASS MODEL
        /// used to resolve Air vendors
        /// </summary>
        /// <returns>List<AirVendorHosts> object</returns>
        public List<AirVendorHosts> DeserializeJsonVendorHostDecoder()
        {
            // Same Program Files resolution as the class mapper loader, here reading
            // AirVendorHosts.json.
            string programFilesPath = string.Empty;
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                programFilesPath = Environment.GetEnvironmentVariable("ProgramW6432");
            }
            else
            {
                programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            string val = $@"{programFilesPath}\Zenvovex\Refdata\AirVendorHosts.json";
            List<AirVendorHosts> ccmappers = new List<AirVendorHosts>();
            // A missing file gives a popup and an empty list, so the host branch in
            // GetSegmentConfirmationCode never matches.
            if (File.Exists(val))
            {
                ccmappers = JsonConvert.DeserializeObject<List<AirVendorHosts>>(File.ReadAllText(val));
            }
            else
            {
                Zenvovex.Common.Helper.DispShowPopup("Reference data missing", 10);
            }

            return ccmappers;
        }

        /// <summary>
        /// This method deserializes a json object into a CLASS MODEL
        /// used to decode SSR's
        /// </summary>
        /// <returns>List<SSRCodes> object</returns>
        public List<SSRCodes> DeserializeJsonSSRCodesDecoder()
        {
            // Same path resolution, reading SSRcodes.json. LoadSQLcerefData calls this only when
            // ProcessRefData returns no SSR codes.
            string programFilesPath = string.Empty;
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                programFilesPath = Environment.GetEnvironmentVariable("ProgramW6432");
            }
            else
            {
                programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            string val = $@"{programFilesPath}\Zenvovex\Refdata\SSRcodes.json";
            List<SSRCodes> sSRCodes = new List<SSRCodes>();
            // A missing file gives an empty list, and DecodeSSRCode then returns its default value
            // for every code.
            if (File.Exists(val))
            {
                sSRCodes = JsonConvert.DeserializeObject<List<SSRCodes>>(File.ReadAllText(val));
            }
            else
            {
                Zenvovex.Common.Helper.DispShowPopup("Reference data missing", 10);
            }

            return sSRCodes;
        }

        /// <summary>
        /// This method deserializes a json object into a CLASS MODEL
        /// used to resolve Equipment group codes
        /// </summary>
        /// <returns>List<EquipmentGroupCodes> object</returns>
        public List<EquipmentGroupCodes> DeserializeJsonEquipGroupsDecoder()
        {
            // Same path resolution, reading EquipmentGroupCodes.json.
            string programFilesPath = string.Empty;
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                programFilesPath = Environment.GetEnvironmentVariable("ProgramW6432");
            }
            else
            {
                programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            string val = $@"{programFilesPath}\Zenvovex\Refdata\EquipmentGroupCodes.json";
            // Unlike the other loaders, this one writes straight into EquipmentGroupCodesList as
            // well as returning it. The property is reset before the file check, so a missing file
            // leaves it empty rather than keeping older data.
            this.EquipmentGroupCodesList = new List<EquipmentGroupCodes>();
            if (File.Exists(val))
            {
                string cxx = File.ReadAllText(val);

                this.EquipmentGroupCodesList = JsonConvert.DeserializeObject<List<EquipmentGroupCodes>>(cxx);
            }
            else
            {
                Zenvovex.Common.Helper.DispShowPopup("Reference data missing", 10);
            }

            return this.EquipmentGroupCodesList;
        }

        /// <summary>
        /// Get the smartpoint cached airports
        /// </summary>
        /// <returns>cached airports</returns>
        public static ObservableCollection<CityLocationModel> GetAirports()
        {
            // Static: reads the shared TravelDataCacheHelper instance, so it needs no booking
            // file.
            return TravelDataCacheHelper.Instance.UbietyModelObservableCollection;
        }

        /// <summary>
        /// Find a specific airport
        /// </summary>
        /// <param name="code">airport code</param>
        /// <returns>retdata</returns>
        public CityLocationModel FindAirport(string code)
        {
            // Returns the first cached airport whose IataCode equals code exactly
            // (case-sensitive), or null when none does.
            return GetAirports().FirstOrDefault(x => x.IataCode == code);
        }

        /// <summary>
        /// Decode a class of service based on the class code.
        /// </summary>
        /// <param name="code">code to decode</param>
        /// <returns>string return</returns>
        public string DecodeBookingClass(string code, string airlinecode)
        {
            // Decides the class description in three steps. An airline-specific entry in
            // CabinClassRefList wins. Otherwise C, D, I, J and Z mean Business, and P, F and A
            // mean First Class; anything else is Economy. For example, class J on an airline with
            // no reference entry gives "Business", and Y gives "Economy". CabinClassRefList must
            // be loaded first.
            this.ClassOfServiceDescription = string.Empty;
            Dictionary<string, string> busHits = new Dictionary<string, string>()
             {
                 { "C", "Business" }, { "D", "Business" }, { "I", "Business" }, { "J", "Business" }, { "Z", "Business" }
             };

            Dictionary<string, string> firstHits = new Dictionary<string, string>()
            {
                { "P", "First Class" }, { "F", "First Class" }, { "A", "First Class" }
            };

            // If several reference entries share the airline and class, the first in list order
            // gives the description; a null description there is returned as is.
            if (this.CabinClassRefList.Exists(c => c.ClassCode == code && c.AirlineCode == airlinecode))
            {
                this.ClassOfServiceDescription = (from cs in this.CabinClassRefList
                                                  where cs.AirlineCode == airlinecode && cs.ClassCode == code
                                                  select cs.Description).FirstOrDefault();
            }
            else if (busHits.ContainsKey(code))
            {
                this.ClassOfServiceDescription = busHits[code];
            }
            else if (firstHits.ContainsKey(code))
            {
                this.ClassOfServiceDescription = firstHits[code];
            }
            else
            {
                this.ClassOfServiceDescription = "Economy";
            }

            return this.ClassOfServiceDescription;
        }

        /// <summary>
        /// Decode an SSR code
        /// </summary>
        /// <param name="ssrcode">SSR code to decode</param>
        /// <returns>DecodedSSR</returns>
        public DecodedSSR DecodeSSRCode(string ssrcode)
        {
            // Returns default(DecodedSSR) untouched when the SSR table is empty or has no entry
            // for the code.
            DecodedSSR retdata;
            retdata = default(DecodedSSR);

            if (this.SSRCodesRefList.Any())
            {
                if (this.SSRCodesRefList.Exists(sc => sc.Code == ssrcode))
                {
                    // Both queries use the same filter over the same list, so Category and Service
                    // come from the same first matching entry.
                    retdata.Category = (from sc in this.SSRCodesRefList
                                        where sc.Code == ssrcode
                                        select sc.Category).FirstOrDefault();

                    retdata.Service = (from sc in this.SSRCodesRefList
                                       where sc.Code == ssrcode
                                       select sc.Description).FirstOrDefault();
                }
            }

            return retdata;
        }

        /// <summary>
        /// Decode equipment codes
        /// </summary>
        /// <param name="groupcode">group code to decode</param>
        /// <returns>string return</returns>
        public string DecodeEquimentGroupCodes(string groupcode)
        {
            // Reloads EquipmentGroupCodes.json on every call through
            // DeserializeJsonEquipGroupsDecoder. It returns the aircraft of the first entry with
            // that group code, or an empty string when none matches.
            this.AirCraft = string.Empty;
            this.EquipmentGroupCodesList = this.DeserializeJsonEquipGroupsDecoder();
            if (this.EquipmentGroupCodesList.Exists(eqgc => eqgc.Group_code == groupcode))
            {
                this.AirCraft = (from gc in this.EquipmentGroupCodesList
                                 where gc.Group_code == groupcode
                                 select gc.Aircraft).FirstOrDefault();
            }

            return this.AirCraft;
        }

        /// <summary>
        /// Decode hotel rate code
        /// </summary>
        /// <param name="code">code to decode</param>
        /// <returns>string return</returns>
        public string DecodeHotelRateCode(string code)
        {
            // Reads only the first three characters: room category, room count and bed type. For
            // example "A2KX" gives "Deluxe room 2 King size". "C0Q1" gives "Standard or
            // Condominium room  Queen size" with two spaces, because a 0 count is left out but
            // both separators stay.
            string decodeval = string.Empty;
            string roomType = string.Empty;
            string bedType = string.Empty;
            string roomcount = string.Empty;
            Dictionary<string, string> roomHits = new Dictionary<string, string>()
            {
                { "A", "Deluxe room" }, { "B", "Superior room" }, { "C", "Standard or Condominium room" }, { "D", "Moderate room" }, { "N", "Non-smoking room" }, { "S", "Suite" }
            };

            Dictionary<string, string> bedHits = new Dictionary<string, string>()
            {
                { "K", "King size" }, { "Q", "Queen size" }, { "D", "Double bed" }, { "T", "Twin bed" }, { "X", "Special bed" }, { "E", "Budget bed" }, { "S", "Single bed" }
            };

            // A null or empty code returns an empty string.
            if (!string.IsNullOrEmpty(code))
            {
                char[] roomcodes = code.ToCharArray();

                // At least four characters are required even though only the first three are read;
                // "A2K" returns an empty string.
                if (roomcodes.Count() > 3)
                {
                    char room = roomcodes[0];
                    char pieces = roomcodes[1];
                    char bed = roomcodes[2];

                    // A letter missing from either table leaves that part empty while its
                    // separator spaces remain.
                    if (roomHits.ContainsKey(room.ToString()))
                    {
                        roomType = roomHits[room.ToString()];
                    }

                    if (bedHits.ContainsKey(bed.ToString()))
                    {
                        bedType = bedHits[bed.ToString()];
                    }

                    // A second character that is not numeric leaves the room count empty.
                    if (char.IsNumber(pieces))
                    {
                        if (pieces.ToString() != "0")
                        {
                            roomcount = pieces.ToString();
                        }
                    }

                    decodeval = roomType + " " + roomcount + " " + bedType;
                }
            }

            return decodeval;
        }

        /// <summary>
        /// Decode Carrier meal codes
        /// </summary>
        /// <param name="code">Meal code</param>
        /// <returns>the complte meal description</returns>
        public string DecodeMealCodes(string code)
        {
            // Maps a one-character carrier meal code to text. "-" and "N" both mean no meal
            // service. A code not in the table, including any longer code, is returned unchanged:
            // "B" gives "Breakfast" and "X" gives "X".
            string retval = string.Empty;

            Dictionary<string, string> mealhits = new Dictionary<string, string>()
             {
                 { "-", "No meal service" },
                    { "B", "Breakfast" },
                    { "C", "Alcohol no cost" },
                    { "D", "Dinner" },
                    { "F", "Food to buy" },
                    { "G", "Meal at cost" },
                    { "H", "Hot meal" },
                    { "K", "Continental breakfast" },
                    { "L", "Lunch" },
                    { "M", "Meal" },
                    { "N", "No meal service" },
                    { "O", "Cold meal" },
                    { "P", "Alcohol to buy" },
                    { "R", "Refreshments" },
                    { "S", "Snack or Brunch" },
                    { "V", "Refreshment at cost" }
             };

            if (mealhits.ContainsKey(code))
            {
                retval = mealhits[code];
            }
            else
            {
                retval = code;
            }

            return retval;
        }

        /// <summary>
        /// Get the bookingfile essential info of bookingfile
        /// </summary>
        /// <returns>List containing bookingfile data</returns>
        public List<BookingfileInfo> GetBookingfileInfo()
        {
            // Builds a list holding exactly one BookingfileInfo. It first loads the reference
            // tables, so calling it also prepares DecodeBookingClass, DecodeSSRCode and
            // GetSegmentConfirmationCode.
            List<BookingfileInfo> retdata = new List<BookingfileInfo>();
            this.LoadSQLcerefData();

            var emaillist = bookingFile.EmailAddresses;

            List<BfTicketInformation> ticketInfo = new List<BfTicketInformation>();
            DateTime? timeVal;
            // Ends up holding the issue date of the last ticket processed across all passengers.
            // It stays null when the file has no ticket numbers or no ticket data comes back, and
            // this one value becomes the summary TicketIssueDate.
            timeVal = default(DateTime?);

            if (bookingFile.TicketNumbersExists)
            {
                this.TicketInfoList = new List<TicketInfo>();

                // Also refreshes the Passengers property, which GetPassenger reads later.
                this.Passengers = this.GetPassengers();

                if (this.Passengers.Any())
                {
                    foreach (Person psngrs in this.Passengers)
                    {
                        // A passenger for whom the factory returns null, or a ticket with no
                        // TicketData, adds no rows.
                        var ticket = this.GetValidTicketInfoMods(psngrs, "E");
                        if (ticket != null)
                        {
                            var tickdata = ticket.TicketData;

                            if (tickdata != null && tickdata.Any())
                            {
                                foreach (var tn in tickdata)
                                {
                                    // The number is the airline code followed by the ticket
                                    // number. When LastTicketNumber is set, it is added after a
                                    // hyphen, e.g. "125", "0000000001" and "02" give
                                    // "1250000000001-02".
                                    string ticketno = tn.AirlineCode + tn.TicketNumber;

                                    string ticketnolast = tn.LastTicketNumber;

                                    string ticketnumber = string.IsNullOrEmpty(tn.LastTicketNumber) ? ticketno : ticketno + "-" + ticketnolast;

                                    timeVal = tn.VendorIssueDate;

                                    ticketInfo.Add(new BfTicketInformation
                                    {
                                        TicketNumber = ticketnumber,
                                        PassengerNo = psngrs.PassengerNumber,
                                        PassengerFullName = psngrs.FullName,
                                        HasBeenTicketed = true,
                                        TicketIssueDate = tn.VendorIssueDate
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // FormOfPayment is the enum name of its TypeOfPayment, or empty when the booking file
            // has none. ToAddresses keeps only addresses flagged IsToAddress, and
            // UnAssociatedRemarks are the itinerary remarks with no segment.
            retdata.Add(new BookingfileInfo
            {
                RecordLocator = bookingFile.RecordLocator == null ? string.Empty : bookingFile.RecordLocator,
                IsFiledFaredataExists = bookingFile.IsFiledFaredataExists,
                IsTicketNumbersExists = bookingFile.TicketNumbersExists,
                IsSeatDataExists = bookingFile.IsSeatDataExists,
                IsVendorLocatorDataExists = bookingFile.IsVendorLocatorDataExists,
                TicketIssueDate = timeVal,
                FormOfPayment = bookingFile.FormOfPayment == null ? string.Empty : Enum.GetName(typeof(TypeOfPayment), bookingFile.FormOfPayment.TypeOfPayment),
                BfTicketInformation = ticketInfo,
                UnAssociatedRemarks = this.GetUnAssociatedRemarks(),
                ToAddresses = (from ta in emaillist
                               where ta.IsToAddress
                               select ta.Address).ToArray()
            });

            return retdata;
        }

        /// <summary>
        /// Test if ticket numbers exist
        /// </summary>
        /// <returns>bool</returns>
        public bool IsTicketNumberExists()
        {
            return bookingFile.TicketNumbersExists;
        }

        /// <summary>
        /// Test if air segments exist
        /// </summary>
        /// <returns>bool</returns>
        public bool IsAirSegmentsExists()
        {
            return bookingFile.AirSegments.Any();
        }

        /// <summary>
        /// Get the passengers in bookingfile
        /// </summary>
        /// <returns>List containing passenger objects</returns>
        public List<Person> GetPassengers()
        {
            // Copies the booking file's passengers into a new list stored in Passengers. A null
            // source gives an empty list, so Any() on the result does not throw.
            Passengers = new List<Person>();
            var itemList = bookingFile.Passengers;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    Passengers.Add(item);
                }
            }

            return Passengers;
        }

        /// <summary>
        /// Get a specific passenger
        /// </summary>
        /// <param name="passengerNumber">number of the passenger in the bookingfile</param>
        /// <returns>Passenger object</returns>
        public Person GetPassenger(int passengerNumber)
        {
            // Searches the Passengers property, not the booking file, and returns null when no
            // passenger has that number. While Passengers is still null the query throws
            // ArgumentNullException.
            return (from p in this.Passengers
                    where p.PassengerNumber.Equals(passengerNumber)
                    select p).FirstOrDefault();
        }

        /// <summary>
        /// Get the list of ticketinfo for all passengers in bookingfile
        /// </summary>
        /// <returns>List containing ticketinfo objects</returns>
        public List<TicketInfo> GetTicketInfoList()
        {
            // Gives one entry per passenger in passenger order. Whatever GetValidTicketInfoMods
            // returns is added without a check, so an entry can be null.
            this.TicketInfoList = new List<TicketInfo>();
            this.Passengers = this.GetPassengers();

            if (this.Passengers.Any())
            {
                foreach (Person psngrs in this.Passengers)
                {
                    this.TicketInfoList.Add(this.GetValidTicketInfoMods(psngrs, "E"));
                }
            }

            return this.TicketInfoList;
        }

        /// <summary>
        /// Get ticket info mods
        /// </summary>
        /// <param name="person">passenger function expects</param>
        /// <param name="ticketType">type of ticketselector for the passenger</param>
        /// <returns>TicketInfo object</returns>
        public TicketInfo GetValidTicketInfoMods(Person person, string ticketType)
        {
            // The desktop factory is cast with as, so it must be a GalileoFactory; any other type
            // yields null and the next line throws.
            GalileoFactory factory = Helper.GetDesktopFactory() as GalileoFactory;

            return factory.GetValidTicketInfoMods(person, ticketType);
        }

        /// <summary>
        /// Get eticket retrieval mods
        /// </summary>
        /// <param name="ticketRequest">eticket retrieval request</param>
        /// <returns>ETicketRetrievalResponse object</returns>
        public ETicketRetrievalResponse GetETicketRetrievalMods(ETicketRetrievalRequest ticketRequest)
        {
            ETicketRetrievalResponse retdata = new ETicketRetrievalResponse();

            return retdata;
        }

        /// <summary>
        /// Get the airsegments in bookingfile
        /// </summary>
        /// <returns>List containing airsegment objects</returns>
        public List<AirSegment> GetAirSegments()
        {
            // Copies into a fresh AirSegments list on each call; a null source gives an empty
            // list.
            AirSegments = new List<AirSegment>();
            var itemList = bookingFile.AirSegments;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    AirSegments.Add(item);
                }
            }

            return AirSegments;
        }

        public List<HotelSegment> GetHotelSegments()
        {
            // Copies into HotelSegments, which GetHotelSegment searches; a null source gives an
            // empty list.
            HotelSegments = new List<HotelSegment>();
            var itemList = bookingFile.HotelSegments;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    HotelSegments.Add(item);
                }
            }

            return HotelSegments;
        }

        public List<CarRentalSegment> GetCarRentalSegments()
        {
            // Copies into CarRentalSegments on each call; a null source gives an empty list.
            CarRentalSegments = new List<CarRentalSegment>();
            var itemList = bookingFile.CarRentalSegments;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    CarRentalSegments.Add(item);
                }
            }

            return CarRentalSegments;
        }

        /// <summary>
        /// Get the segments in bookingfile
        /// </summary>
        /// <returns>List containing segment objects</returns>
        public List<Segment> GetSegments()
        {
            // Fills Segments, which GetSegment and GetOtherSegment search. bookingFile.Segments
            // must be non-null here because Any() is called on it directly.
            Segments = new List<Segment>();
            var itemList = bookingFile.Segments;

            if (itemList.Any())
            {
                foreach (var item in itemList)
                {
                    Segments.Add(item);
                }
            }

            return Segments;
        }

        /// <summary>
        /// Get a specific segment
        /// </summary>
        /// <param name="segmentNumber">number of the segment in the bookingfile</param>
        /// <returns>Segment object</returns>
        public Segment GetSegment(int segmentNumber)
        {
            // Returns null when Segments holds no segment with that number.
            return (from s in this.Segments
                    where s.SegmentNumber.Equals(segmentNumber)
                    select s).FirstOrDefault();
        }

        /// <summary>
        /// Get a specific airsegment
        /// </summary>
        /// <param name="segmentNumber">number of the airsegment in the bookingfile</param>
        /// <returns>AirSegment object</returns>
        public AirSegment GetAirSegment(int segmentNumber)
        {
            // Searches the AirSegments property, so GetAirSegments must have run. A number
            // belonging to a non-air segment gives null.
            return (from s in this.AirSegments
                    where s.SegmentNumber.Equals(segmentNumber)
                    select s).FirstOrDefault();
        }

        /// <summary>
        /// Get a specific hotelsegment
        /// </summary>
        /// <param name="segmentNumber">number of the hotelsegment in the bookingfile</param>
        /// <returns>HotelSegment object</returns>
        public HotelSegment GetHotelSegment(int segmentNumber)
        {
            // Searches HotelSegments, so GetHotelSegments must have run; null when no hotel
            // segment has that number.
            return (from s in this.HotelSegments
                    where s.SegmentNumber.Equals(segmentNumber)
                    select s).FirstOrDefault();
        }

        /// <summary>
        /// Get a specific othersegment
        /// </summary>
        /// <param name="segmentNumber">number of the othersegment in the bookingfile</param>
        /// <returns>OtherSegment object</returns>
        public OtherSegment GetOtherSegment(int segmentNumber)
        {
            // The first segment with that number is cast to OtherSegment. A segment of another
            // type makes the cast throw InvalidCastException, while no match passes null through.
            return (OtherSegment)(from s in this.Segments
                                  where s.SegmentNumber.Equals(segmentNumber)
                                  select s).FirstOrDefault();
        }

        /// <summary>
        /// Decode airsegment segment status code
        /// </summary>
        /// <param name="code">airsegment status code</param>
        /// <returns>string value</returns>
        public string GetAirSegmentStatus(string code)
        {
            // Maps a two-letter segment status code to text, and unknown codes give an empty
            // string. Several codes share a text: HK, KK, AK and YK all give "Confirmed". A null
            // code makes ContainsKey throw.
            string retData = string.Empty;

            Dictionary<string, string> segmentcodehits = new Dictionary<string, string>()
                {
                    { "FS", "Free sale" }, { "HS", "Not Complete" }, { "IN", "If not holding need" }, { "IS", "If not holding sell" }, { "IX", "If holding cancel" },
                    { "LL", "Add to waitlist" }, { "NA", "Need alternate" }, { "NN", "Requesting segment" }, { "OX", "Cancel only if requested segment is available" },
                    { "RR", "Reconfirm" }, { "XK", "Cancel seg with change" }, { "XX", "Cancel segment" }, { "SS", "Sell segment" }, { "HX", "Cancel confirm hold" },
                    { "KK", "Confirmed" }, { "KL", "Waitlist confirmed" }, { "NO", "No action taken" }, { "TK", "Sched. chg. not AA" }, { "TL", "Sched. chg. waitlist" },
                    { "UC", "Unable to confirm/waitlist" }, { "US", "Unable to sell" }, { "UU", "Unable to confirm ReqWait" }, { "AK", "Confirmed" }, { "AL", "Waitlisted" },
                    { "BK", "Booked with carrier" }, { "BL", "Waitlist segment" }, { "BN", "Requested outside Galileo system" }, { "HK", "Confirmed" }, { "HL", "Waitlist" },
                    { "HN", "Need/Confirmed" }, { "PN", "Pending need" }, { "GK", "Gauranteed/Merged" }, { "ZK", "Passive" }, { "YK", "Confirmed" }, { "DL", "Deferred waitlist" },
                    { "DS", "Desires segment" }, { "GL", "Waitlist with carrier" }, { "GN", "Group booking" }, { "GO", "Option booking/mrg" }, { "MK", "Passive segment" },
                    { "ML", "Waitlisted" }, { "MN", "Not available" }, { "MR", "Requested" }, { "NS", "No show" }, { "PA", "Priority waitlist-emergency travel" },
                    { "PB", "Priority waitlist" }, { "PC", "Priority waitlist" }, { "PD", "Priority waitlist" }, { "PS", "Passive" }, { "PW", "Priority waitlist" },
                    { "SC", "Schedule change" }, { "TN", "Sched. chg. ReqHld" }, { "UN", "Unable - no flight" }, { "WK", "Sched. chg. of cnfrm" }, { "WL", "No longer waitlist" }
                };

            if (segmentcodehits.ContainsKey(code))
            {
                retData = segmentcodehits[code];
            }

            return retData;
        }

        /// <summary>
        /// get filed fare quote numbers
        /// </summary>
        /// <returns>Collection of filed fare quote numbers</returns>
        public Collection<int> GetfiledFareQuoteNumbers()
        {
            // Collects the Number of each filed fare in booking-file order; with no filed fares
            // the collection is empty.
            this.FiledFareQuoteNumbers = new Collection<int>();
            var itemList = bookingFile.FiledFares;

            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    this.FiledFareQuoteNumbers.Add(item.Number);
                }
            }

            return this.FiledFareQuoteNumbers;
        }

        /// <summary>
        /// get filed fare objects
        /// </summary>
        /// <returns>List of filed fare objects</returns>
        public List<AirFiledFareQuote> GetAirFiledFareQuotes()
        {
            // Each call asks the live terminal connection to retrieve the current booking file for
            // these quote numbers and copies the FiledFares of that response. Every method calling
            // this therefore goes to the host again. The connection's communication factory must
            // be a GalileoDesktopFactory, since the as cast would otherwise give null.
            this.FiledFareQuoteNumbers = this.GetfiledFareQuoteNumbers();

            this.AirFiledFareQuotes = new List<AirFiledFareQuote>();
            var nBookdFile = (UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory)
                .RetrieveCurrentBookingFile(this.FiledFareQuoteNumbers);

            var itemList = nBookdFile.FiledFares;
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    this.AirFiledFareQuotes.Add(item);
                }
            }

            return this.AirFiledFareQuotes;
        }

        /// <summary>
        /// Get itinerary remarks.
        /// </summary>
        /// <returns>Itineray remarks</returns>
        public ReadOnlyCollection<BookingFileRemark> GetItineraryRemarks()
        {
            // Returns the booking file's own read-only collection.
            return bookingFile.ItineraryRemarks;
        }

        /// <summary>
        /// Get segment remarks
        /// </summary>
        /// <returns>list of remarks</returns>
        public List<BookingFileRemark> GetSegmentItineraryRemarks(int segmentNumber)
        {
            // Keeps remarks whose SegmentNumber equals the given number, in their original order.
            return (from sr in this.GetItineraryRemarks()
                    where sr.SegmentNumber.Equals(segmentNumber)
                    select sr).ToList();
        }

        /// <summary>
        /// Gets Un Associated Remarks
        /// </summary>
        /// <returns>list of remarks</returns>
        public List<BookingFileRemark> GetUnAssociatedRemarks()
        {
            // Remarks whose SegmentNumber equals null are those not tied to any segment.
            return (from ir in this.GetItineraryRemarks()
                    where ir.SegmentNumber.Equals(null)
                    select ir).ToList();
        }

        /// <summary>
        /// Get vendor locators.
        /// </summary>
        /// <returns>Vendor locators</returns>
        public List<BookingFileVendorLocator> GetVendorLocators()
        {
            // A null VendorLocators collection gives an empty list.
            List<BookingFileVendorLocator> retData = new List<BookingFileVendorLocator>();
            var itemList = bookingFile.VendorLocators;

            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    retData.Add(item);
                }
            }

            return retData;
        }

        /// <summary>
        /// get segment vendor confirmation codes
        /// </summary>
        /// <param name="carriercode">carrier codes</param>
        /// <returns>return string</returns>
        public string GetSegmentConfirmationCode(string carriercode)
        {
            // Scans every vendor locator and keeps the record locator of the last one that
            // matches, so a later match overrides an earlier one. A locator matches when its
            // vendor code equals the carrier, or when AirVendorHostsRefList lists the carrier and
            // the host of its first entry equals the locator's vendor code. For example, a
            // reference entry XX with host YY and a locator under YY with record ABC123 make
            // carrier XX return "ABC123".
            this.SegmentConfirmationCode = string.Empty;
            this.VendorlocatorList = this.GetVendorLocators();
            foreach (BookingFileVendorLocator vendedlocs in this.VendorlocatorList)
            {
                if (carriercode == vendedlocs.Vendor.Code)
                {
                    this.SegmentConfirmationCode = vendedlocs.RecordLocator;
                }
                else if (this.AirVendorHostsRefList.Exists(c => c.Vendor == carriercode))
                {
                    string recordlocs = (from cc in this.AirVendorHostsRefList
                                         where cc.Vendor == carriercode
                                         select cc).Select(h => h.Host).FirstOrDefault();
                    if (recordlocs == vendedlocs.Vendor.Code)
                    {
                        this.SegmentConfirmationCode = vendedlocs.RecordLocator;
                    }
                }
            }

            return this.SegmentConfirmationCode;
        }

        /// <summary>
        /// Get seat allocations
        /// </summary>
        /// <returns>list of seat allocations</returns>
        public List<SeatAllocation> GetSeatAllocations()
        {
            List<SeatAllocation> retData = new List<SeatAllocation>();
            var itemList = bookingFile.SeatAllocations;

            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    retData.Add(item);
                }
            }

            return retData;
        }

        /// <summary>
        /// Get passengeer segment seat
        /// </summary>
        /// <param name="passengerNumber">passengernumber</param>
        /// <param name="segmentNumber">segmentnnumber</param>
        /// <returns>return string</returns>
        public string GetSegmentPassengerSeat(int passengerNumber, int segmentNumber)
        {
            // Joins the row number and then the seat letter of the first allocation for that
            // passenger and segment, e.g. row 23 and seat code "C" give "23C". With no allocation
            // both parts are null and the result is an empty string.
            this.PassSegmentSeat = string.Empty;
            this.SeatAllocationList = this.GetSeatAllocations();

            // Both queries use the same filter, so the letter and row come from the same first
            // matching allocation.
            string seatletter = (from sa in this.SeatAllocationList
                                 where sa.Passenger.PassengerNumber == passengerNumber && sa.Segment.SegmentNumber == segmentNumber
                                 select sa.SeatCode).FirstOrDefault();

            string seatNumber = (from sa in this.SeatAllocationList
                                 where sa.Passenger.PassengerNumber == passengerNumber && sa.Segment.SegmentNumber == segmentNumber
                                 select sa.RowNumber.ToString()).FirstOrDefault();

            this.PassSegmentSeat = seatNumber + seatletter;

            return this.PassSegmentSeat;
        }

        /// <summary>
        /// Get the programmatic ssrcodes in bookingfile
        /// </summary>
        /// <returns>List containing ssrs objects</returns>
        public List<BookingFileProgrammaticSsr> GetProgrammaticSsrs()
        {
            // A null ProgrammaticSsrs collection gives an empty list.
            List<BookingFileProgrammaticSsr> retData = new List<BookingFileProgrammaticSsr>();
            var itemList = bookingFile.ProgrammaticSsrs;

            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    retData.Add(item);
                }
            }

            return retData;
        }

        /// <summary>
        /// Get the manual or secure flight ssrcodes in bookingfile
        /// </summary>
        /// <returns>List containing ssrs objects</returns>
        public List<BookingFileManualSsr> GetManualSsrs()
        {
            // A null ManualSsrs collection gives an empty list.
            List<BookingFileManualSsr> retData = new List<BookingFileManualSsr>();
            var itemList = bookingFile.ManualSsrs;

            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    retData.Add(item);
                }
            }

            return retData;
        }

        /// <summary>
        /// Get all the special services for a passenger on a segment
        /// </summary>
        /// <param name="passengerNumber">the passenger for which to get the services</param>
        /// <param name="segmentNumber">the segment for which the serices applies</param>
        /// <returns>List containing specialservicerequest objects</returns>
        public List<SpecialServiceRequest> GetSegmentPassengerProgrammaticSsr(int passengerNumber, int segmentNumber, string showDOCS)
        {
            // Builds the SSR list for one passenger on one segment in two parts: programmatic
            // SSRs, then manual DOCS SSRs when showDOCS is the string "True".
            List<SpecialServiceRequest> retData = new List<SpecialServiceRequest>();
            this.ProgrammaticSsrList = this.GetProgrammaticSsrs();
            this.ManualSsrList = this.GetManualSsrs();
            List<BookingFileProgrammaticSsr> bfsegssrs = new List<BookingFileProgrammaticSsr>();
            List<BookingFileProgrammaticSsr> bfsegmentssrs = new List<BookingFileProgrammaticSsr>();

            // Codes left out of the programmatic part even when their status qualifies.
            List<string> excludessrs = new List<string>() { "ABAG", "BBAG", "CBAG", "TKNE" };

            if (this.ProgrammaticSsrList.Any())
            {
                // First narrows the list to SSRs attached to this segment; SSRs without a segment
                // are skipped.
                foreach (var item in this.ProgrammaticSsrList)
                {
                    if (item.Segment != null)
                    {
                        if (item.Segment.SegmentNumber == segmentNumber)
                        {
                            bfsegmentssrs.Add(item);
                        }
                    }
                }

                if (bfsegmentssrs.Any())
                {
                    // Then keeps those whose passenger list includes this passenger; SSRs without
                    // a passenger list are skipped.
                    foreach (var item in bfsegmentssrs)
                    {
                        if (item.Passengers != null)
                        {
                            if (item.Passengers.Any(p => p.PassengerNumber == passengerNumber))
                            {
                                bfsegssrs.Add(item);
                            }
                        }
                    }
                }
            }

            if (bfsegssrs.Any())
            {
                foreach (var item in bfsegssrs)
                {
                    // Only statuses HK, KK and HI are kept. Each one becomes a Service of
                    // "code-description" from the SSR table, with its category, quantity and text
                    // (empty when null) and the decoded status. HK gives "Confirmed", while HI is
                    // not in the status table and gives an empty Status.
                    if (item.StatusCode == "HK" || item.StatusCode == "KK" || item.StatusCode == "HI")
                    {
                        if (!excludessrs.Contains(item.Code))
                        {
                            var decodedssr = this.DecodeSSRCode(item.Code);
                            string cde = item.Code + "-" + decodedssr.Service;

                            string cat = decodedssr.Category;

                            string quantity = item.SSRQty == null ? string.Empty : item.SSRQty;

                            string desc = item.Text == null ? string.Empty : item.Text;

                            string stat = this.GetAirSegmentStatus(item.StatusCode);

                            retData.Add(new SpecialServiceRequest
                            {
                                Service = cde,
                                ServiceCategory = cat,
                                Quantity = quantity,
                                Description = desc,
                                Status = stat
                            });
                        }
                    }
                }
            }

            // Case-sensitive string comparison: only exactly "True" adds DOCS entries.
            if (showDOCS.Equals("True"))
            {
                if (this.ManualSsrList.Any())
                {
                    // GetAirSegment and GetPassenger read the cached AirSegments and Passengers,
                    // so both must be filled. The segment must also be an air segment, or the
                    // member accesses that follow throw.
                    AirSegment bfsegment = this.GetAirSegment(segmentNumber);
                    Person pass = this.GetPassenger(passengerNumber);
                    string carrier = bfsegment.Carrier.Code;

                    // The passenger name in LAST/FIRST form, used in the pattern below.
                    string name = pass.LastName + "/" + pass.FirstName;

                    List<BookingFileManualSsr> dsgssrs = new List<BookingFileManualSsr>();
                    var docs = this.ManualSsrList.Where(dc => dc.Code == "DOCS").ToList();

                    if (docs.Any())
                    {
                        // Manual DOCS SSRs with identical text are reduced to the first of each
                        // group. This list is drawn from all manual SSRs, not filtered by segment.
                        dsgssrs = docs.GroupBy(x => x.Text)
                                                     .Select(y => y.First()).ToList();
                    }

                    if (dsgssrs.Any())
                    {
                        foreach (var dsr in dsgssrs)
                        {
                            string text = dsr.Text;
                            // A DOCS text is kept when it starts with "P/" and later has "-1"
                            // immediately followed by LAST/FIRST. For example, passenger
                            // LAST/FIRST gives the pattern ^P\/.*-1LAST/FIRST, with the name used
                            // in the pattern as is.
                            Regex broken404err = new Regex("^P\\/.*-1" + name);
                            // Only HK DOCS entries are added, and their Quantity is always empty.
                            if (broken404err.IsMatch(text) && dsr.StatusCode == "HK")
                            {
                                var dcc = this.DecodeSSRCode(dsr.Code);
                                string cdes = dsr.Code + "-" + dcc.Service;

                                string cat = dcc.Category;
                                string quantit = string.Empty;
                                string desc = dsr.Text == null ? string.Empty : dsr.Text;

                                string stat = this.GetAirSegmentStatus(dsr.StatusCode);

                                retData.Add(new SpecialServiceRequest
                                {
                                    Service = cdes,
                                    ServiceCategory = cat,
                                    Quantity = quantit,
                                    Description = desc,
                                    Status = stat
                                });
                            }
                        }
                    }
                }
            }

            return retData;
        }

        /// <summary>
        /// Test if segment has filed fare information
        /// </summary>
        /// <param name="segmentNumber">Segment number being processed</param>
        /// <returns>bool</returns>
        public bool SegmentHasFiledFare(int segmentNumber)
        {
            // Returns true when any filed fare quote lists the segment number among its segments.
            // The quote-to-segments map is built only for this check, and the quotes are retrieved
            // from the host on every call.
            bool retdata = false;
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();

            List<SegmentsFiledFareQuotesMap> segfarequotes = new List<SegmentsFiledFareQuotesMap>();

            foreach (AirFiledFareQuote ffqsegs in this.AirFiledFareQuotes)
            {
                SegmentsFiledFareQuotesMap objectrow = new SegmentsFiledFareQuotesMap();
                List<int> segments = new List<int>();

                foreach (int segnobfq in ffqsegs.SegmentNumbers)
                {
                    segments.Add(segnobfq);
                }

                objectrow.FiledFareQuote = ffqsegs.Number;
                objectrow.Segments = segments;
                segfarequotes.Add(objectrow);
            }

            var segff = (from sf in segfarequotes
                         where sf.Segments.Contains(segmentNumber)
                         select sf).FirstOrDefault();
            if (segff != null)
            {
                retdata = true;
            }

            return retdata;
        }

        /// <summary>
        /// Test if ticket has filed fare information
        /// </summary>
        /// <param name="ticketNumber">Ticket number being processed</param>
        /// <returns>bool</returns>
        public bool TicketHasFiledFare(string ticketNumber)
        {
            // Collects ticket numbers from every quote's additional passenger information,
            // skipping quotes that have none.
            bool retdata = false;
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();

            List<string> bffticketnumbers = new List<string>();

            foreach (AirFiledFareQuote ffqsegs in this.AirFiledFareQuotes)
            {
                var passdata = ffqsegs.AdditionalPassengerInformation;
                if (passdata != null)
                {
                    foreach (var psgrdata in passdata)
                    {
                        bffticketnumbers.Add(psgrdata.TicketNumber);
                    }
                }
            }

            if (bffticketnumbers.Any())
            {
                // Exact string equality, so ticketNumber must be in the same format as the quote
                // records; no collected numbers gives false.
                retdata = bffticketnumbers.Contains(ticketNumber);
            }

            return retdata;
        }

        /// <summary>
        /// Get passenger segment baggage allowance
        /// </summary>
        /// <returns>list of bags</returns>
        public List<PassengerSegBaggageAllowance> GetPassengerSegBaggageAllowanceList()
        {
            // Adds one entry per fare of each quote, pairing the passenger numbers that fare
            // covers with its baggage allowance per segment. A passenger can appear in entries
            // from several quotes.
            this.PassengerSegBaggageAllowanceList = new List<PassengerSegBaggageAllowance>();
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();

            foreach (AirFiledFareQuote eq in this.AirFiledFareQuotes)
            {
                foreach (var item in eq.Fares)
                {
                    var vals = item.Passengers;
                    List<int> passengerNumbers = new List<int>();
                    List<SegBaggageAllowance> segallow = new List<SegBaggageAllowance>();

                    foreach (var pa in vals)
                    {
                        int pasno = pa.PassengerNumber;
                        passengerNumbers.Add(pasno);
                    }

                    foreach (var sf in item.SegmentInformation)
                    {
                        string bg = sf.BaggageAllowance;
                        int sg = sf.SegmentNumber;

                        segallow.Add(new SegBaggageAllowance
                        {
                            Baggage = bg,
                            SegNo = sg
                        });
                    }

                    this.PassengerSegBaggageAllowanceList.Add(new PassengerSegBaggageAllowance { PassengerNumbers = passengerNumbers, SegBaggageAllowanceList = segallow });
                }
            }

            return this.PassengerSegBaggageAllowanceList;
        }

        /// <summary>
        /// Get the baggage allowance for a passenger on a segment
        /// </summary>
        /// <param name="passengerNumber">the passenger for which to get the services</param>
        /// <param name="segmentNumber">the segment for which the serices applies</param>
        /// <returns>string value</returns>
        public string GetSegmentPassengerBaggageAllowance(int passengerNumber, int segmentNumber)
        {
            // Builds the baggage list twice, each time retrieving the filed fares from the host,
            // then takes the baggage of the first entry covering both the passenger and the
            // segment. An empty list returns an empty string, but entries with no match make
            // FirstOrDefault return null.
            this.BaggageAllowance = string.Empty;

            if (this.GetPassengerSegBaggageAllowanceList().Any())
            {
                this.PassengerSegBaggageAllowanceList = this.GetPassengerSegBaggageAllowanceList();

                var foundpasslist = this.PassengerSegBaggageAllowanceList.Where(pn => pn.PassengerNumbers.Contains(passengerNumber)).ToList();

                var newfoundpasslist = foundpasslist.Where(sb => sb.SegBaggageAllowanceList.Any(sn => sn.SegNo == segmentNumber));

                this.BaggageAllowance = (from sl in newfoundpasslist
                                         from sba in sl.SegBaggageAllowanceList
                                         where sba.SegNo == segmentNumber
                                         select sba.Baggage).FirstOrDefault();
            }

            return this.BaggageAllowance;
        }

        /// <summary>
        /// Get Ticket Segment Information List
        /// </summary>
        /// <returns>list of ticketsegment ticket information</returns>
        public List<TicketSegmentInformation> GetTicketSegmentInformationList()
        {
            // Adds one entry per quote with that quote's segment numbers. Each passenger record
            // contributes its ticketed flag, ticket number, fare guarantee code, passenger number
            // and the quote itself.
            this.TicketSegmentInformationList = new List<TicketSegmentInformation>();
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();
            foreach (var filedfq in this.AirFiledFareQuotes)
            {
                var itemList = filedfq.AdditionalPassengerInformation;
                List<TicketInformation> ticketPassInformationList = new List<TicketInformation>();
                var segnos = filedfq.SegmentNumbers;
                List<int> segmentNumbers = new List<int>();

                foreach (int vl in segnos)
                {
                    segmentNumbers.Add(vl);
                }

                foreach (var picked in itemList)
                {
                    var hasbeenticketed = picked.HasBeenTicketed;
                    var ticketnumber = picked.TicketNumber;
                    var fareguaranteecode = picked.FareGuaranteeCode;
                    int passengerno = picked.Passenger.PassengerNumber;
                    AirFiledFareQuote ffq = filedfq;

                    ticketPassInformationList.Add(new TicketInformation
                    {
                        HasBeenTicketed = hasbeenticketed,
                        TicketNumber = ticketnumber,
                        FareGuaranteeCode = fareguaranteecode,
                        PassengerNo = passengerno,
                        FiledFareQuote = ffq
                    });
                }

                this.TicketSegmentInformationList.Add(
                    new TicketSegmentInformation { SegmentNumbers = segmentNumbers, TicketPassInformationList = ticketPassInformationList });
            }

            return this.TicketSegmentInformationList;
        }

        /// <summary>
        /// Get eTicket number
        /// </summary>
        /// <returns>return string</returns>
        public string GetSegmentPassengerEticket(int passengerNumber, int segmentNumber)
        {
            // Takes the quotes covering the segment and returns the ticket number of the first
            // record for that passenger. No match gives null, not the empty string set here.
            this.ETicketNumber = string.Empty;
            this.TicketSegmentInformationList = this.GetTicketSegmentInformationList();

            var fTicketInformationList = this.TicketSegmentInformationList.Where(s => s.SegmentNumbers.Contains(segmentNumber)).ToList();
            this.ETicketNumber = (from tinf in fTicketInformationList
                                  from tn in tinf.TicketPassInformationList
                                  where tn.PassengerNo == passengerNumber
                                  select tn.TicketNumber).FirstOrDefault();
            return this.ETicketNumber;
        }

        /// <summary>
        /// Get service information for a segment
        /// </summary>
        /// <param name="segmentNumber">Segment number being processed</param>
        /// <returns>List containing service information</returns>
        public SegmentServiceInformation GetSegmentServiceInfo(int segmentNumber)
        {
            // Sends *SVC plus the segment number to the terminal (e.g. "*SVC2") and parses the
            // returned lines with regexes and the fixed-width layouts from GalileoFormatSchemas.
            // Three kinds of line start a record: a first-leg header, a continuation-leg header
            // and a CO2 emission line. Service lines are only collected under a leg.
            List<LegServiceInfo> servicelegs = new List<LegServiceInfo>();
            List<LegCarbonEmission> carbonemission = new List<LegCarbonEmission>();

            string cmd = "*SVC" + segmentNumber;
            // As cast: the communication factory must be a GalileoDesktopFactory.
            var sabreFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;

            var segsvcdata = sabreFactory.SendTerminalCommand(cmd);

            // First-leg header: digits or spaces, a two-character field, a four-character field, a
            // six-letter city pair, a three-character field, 31 characters, then digits, a colon
            // and digits.
            var cityflightpatern = @"^[0-9 ]+\s[A-Z0-9]{2}\s[0-9 ]{4}\s{2}.\s[A-Z]{6}\s{2}[A-Z0-9]{3}\s{2}.{31}[0-9 ]+:[0-9 ]+";

            // Service line: 22 spaces followed by at least 41 characters.
            var serviceflightpatern = @"^\s{22}.{41}";

            // Continuation-leg header: 14 spaces, a six-character city pair, a three-character
            // field, 31 characters, then digits, a colon and digits.
            var nextcityflightpatern = @"^\s{14}[A-Z0-9]{6}\s{2}[A-Z0-9]{3}\s{2}.{31}[0-9 ]+:[0-9 ]+";

            // CO2 line: four spaces, CO2, a city pair, then ECONOMY and PREMIUM amounts in KG.
            // Each (.) accepts any character as the decimal mark.
            var carbonemissionpatern = @"^\s{4}(CO2)\s{1}[A-Z0-9]{6}\s{1}(ECONOMY)\s[0-9 ]{7}(.)[0-9]{2}\s(KG)\s(PREMIUM)\s[0-9 ]{7}(.)[0-9]{2}\s(KG)\s{5}";
            int sgno = segmentNumber;

            for (int i = 0; i < segsvcdata.Count; i++)
            {
                string pdata = segsvcdata[i];

                if (Regex.IsMatch(pdata, cityflightpatern))
                {
                    var segmentdata = new FixedFileEngine<SegmentHeader>().ReadString(pdata);
                    var legInfo = new LegServiceInfo();

                    // If ReadString returns several records, the values of the last one are kept.
                    foreach (var leg in segmentdata)
                    {
                        legInfo.LegCityPair = leg.CityPair;
                        legInfo.MealCode = leg.MealCode;
                        legInfo.MealDescription = leg.Meal;
                    }

                    var secondsectionoflegInfo = new StringBuilder();
                    // Looks ahead from the next line and appends each service line's text followed
                    // by a space. It stops only at a continuation-leg header or at the end of the
                    // output.
                    for (int ii = i + 1; ii < segsvcdata.Count; ii++)
                    {
                        var pdata2 = segsvcdata[ii];
                        if (Regex.IsMatch(pdata2, serviceflightpatern))
                        {
                            var segmentdataa = new FixedFileEngine<OtherServicesSection>().ReadString(pdata2);
                            foreach (var leg in segmentdataa)
                            {
                                secondsectionoflegInfo.Append(leg.OtherFlightServices);
                                secondsectionoflegInfo.Append(" ");
                            }
                        }

                        if (Regex.IsMatch(pdata2, nextcityflightpatern))
                        {
                            break;
                        }
                    }

                    legInfo.OtherServices = secondsectionoflegInfo.ToString();
                    servicelegs.Add(legInfo);
                }
                else if (Regex.IsMatch(pdata, nextcityflightpatern))
                {
                    var segmentdata = new FixedFileEngine<LegSection>().ReadString(pdata);
                    var legInfo = new LegServiceInfo();
                    foreach (var leg in segmentdata)
                    {
                        legInfo.LegCityPair = leg.CityPair;
                        // Continuation legs get no meal code, only the meal text.
                        legInfo.MealCode = string.Empty;
                        legInfo.MealDescription = leg.Meal;
                    }

                    var secondsectionoflegInfo = new StringBuilder();
                    // As for a first leg, a continuation leg collects service lines until the next
                    // leg header line.
                    for (int ii = i + 1; ii < segsvcdata.Count; ii++)
                    {
                        var pdata2 = segsvcdata[ii];
                        if (Regex.IsMatch(pdata2, serviceflightpatern))
                        {
                            var segmentdataa = new FixedFileEngine<OtherServicesSection>().ReadString(pdata2);
                            foreach (var leg in segmentdataa)
                            {
                                secondsectionoflegInfo.Append(leg.OtherFlightServices);
                                secondsectionoflegInfo.Append(" ");
                            }
                        }

                        if (Regex.IsMatch(pdata2, nextcityflightpatern))
                        {
                            break;
                        }
                    }

                    legInfo.OtherServices = secondsectionoflegInfo.ToString();
                    servicelegs.Add(legInfo);
                }
                else if (Regex.IsMatch(pdata, carbonemissionpatern))
                {
                    var segmentdata = new FixedFileEngine<CarbonEmissionSection>().ReadString(pdata);
                    var legInfo = new LegCarbonEmission();
                    // If several records are read, the last one's emission values are kept.
                    foreach (var leg in segmentdata)
                    {
                        legInfo.ClegCityPair = leg.CityPair;
                        legInfo.CarbonEmission_Economy = leg.EconomyEmission;
                        legInfo.CarbonEmission_Premium = leg.PremiumEmission;
                    }

                    carbonemission.Add(legInfo);
                }
            }

            // The result is stored in SegmentServiceInfo as well as returned.
            this.SegmentServiceInfo = new SegmentServiceInformation()
            {
                SegmentNumber = sgno,
                LegCarbonEmissionList = carbonemission,
                LegServiceInfoList = servicelegs
            };

            return this.SegmentServiceInfo;
        }

        /// <summary>
        /// Get journey metrics for a segment
        /// </summary>
        /// <param name="segmentNumber">Segment number being processed</param>
        /// <returns>journey metrics of the segment</returns>
        public SegmentJourneyMetrics GetJourneyMetrics(int segmentNumber)
        {
            // Sends two terminal commands, TTB and FLS plus the segment number (e.g. "TTB3" and
            // "FLS3"), before parsing either output. Each matching time line gives one LegMetrics,
            // and distance lines set the flown miles.
            List<LegMetrics> legmetrics = new List<LegMetrics>();
            this.JourneyMetrics = new SegmentJourneyMetrics();

            string cmd = "TTB" + segmentNumber;
            string cmdd = "FLS" + segmentNumber;

            var sabreFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;

            var segmetricsdata = sabreFactory.SendTerminalCommand(cmd);

            var segmileagedata = sabreFactory.SendTerminalCommand(cmdd);

            // Time line: a space, three letters, four digits, eleven characters, three letters,
            // four digits, then 35 more characters.
            var jrnytimepattern = @"^\s[a-zA-Z]{3}\s\d{4}[A-Z0-9 ]{11}[a-zA-Z]{3}\s\d{4}.{35}";

            // Distance line: six letters or digits, a space, seven digits or spaces, a space, two
            // characters and 46 spaces.
            var jrnydistancepattern = @"^[a-zA-Z0-9]{6}\s[0-9 ]{7}\s.{2}\s{46}";

            int sgno = segmentNumber;

            int flownMiles = 0;

            foreach (var iMetrics in segmetricsdata)
            {
                if (Regex.IsMatch(iMetrics, jrnytimepattern))
                {
                    var segtimedata = new FixedFileEngine<JourneyTimeSection>().ReadString(iMetrics);
                    var metricsInfo = new LegMetrics();
                    foreach (var leg in segtimedata)
                    {
                        // Hours and minutes are joined as h:m and parsed, so "2" and "35" give
                        // "2:35", a TimeSpan of 2 hours 35 minutes. A value TimeSpan.Parse cannot
                        // read throws FormatException.
                        var flytimein = leg.FlyTimeHours + ":" + leg.FlyTimeMinutes;
                        var groundtimein = leg.GroundTimeHours + ":" + leg.GroundTimeMinutes;

                        // The leg city pair is the origin and destination codes joined without a
                        // separator.
                        metricsInfo.LegCityPair = leg.OriginCity + leg.DestinationCity;
                        metricsInfo.FlyTime = TimeSpan.Parse(flytimein);
                        metricsInfo.GroundTime = TimeSpan.Parse(groundtimein);
                        metricsInfo.FlightType = leg.FlightType;
                    }

                    legmetrics.Add(metricsInfo);
                }
            }

            // Each matching distance line overwrites flownMiles, so the last one's value is kept;
            // with no match it stays 0.
            foreach (var iMiles in segmileagedata)
            {
                if (Regex.IsMatch(iMiles, jrnydistancepattern))
                {
                    var segmilesdata = new FixedFileEngine<FlownMilesSection>().ReadString(iMiles);
                    foreach (var leg in segmilesdata)
                    {
                        flownMiles = leg.FlownMiles;
                    }
                }
            }

            this.JourneyMetrics.SegmentNumber = sgno;
            this.JourneyMetrics.FlownMiles = flownMiles;
            this.JourneyMetrics.LegMetricsList = legmetrics;

            return this.JourneyMetrics;
        }

        /// <summary>
        /// Get ticket information
        /// </summary>
        /// <returns>return listoftickets</returns>
        public List<TicketInformation> GetTicketInformationList()
        {
            // Flattens every quote's passenger records into one list, and each entry keeps a
            // reference to its quote. Calling it retrieves the filed fares from the host.
            List<TicketInformation> retdata = new List<TicketInformation>();
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();
            foreach (AirFiledFareQuote filedq in this.AirFiledFareQuotes)
            {
                var itemList = filedq.AdditionalPassengerInformation;
                AirFiledFareQuote ffq = filedq;
                foreach (var item in itemList)
                {
                    var hasbeenticketed = item.HasBeenTicketed;
                    var ticketnumber = item.TicketNumber;
                    var fareguaranteecode = item.FareGuaranteeCode;
                    var passengername = item.Passenger.FullName;
                    int passengerno = item.Passenger.PassengerNumber;

                    retdata.Add(new TicketInformation
                    {
                        HasBeenTicketed = hasbeenticketed,
                        TicketNumber = ticketnumber,
                        FareGuaranteeCode = fareguaranteecode,
                        PassengerNo = passengerno,
                        PassengerFullName = passengername,
                        FiledFareQuote = ffq
                    });
                }
            }

            return retdata;
        }

        /// <summary>
        /// Get Bookingfile ticket information
        /// </summary>
        /// <returns>return listoftickets</returns>
        public List<BfTicketInformation> GetBFTicketInformation()
        {
            // Same flattening as GetTicketInformationList but without the quote, and no issue date
            // is set.
            List<BfTicketInformation> retdata = new List<BfTicketInformation>();
            this.AirFiledFareQuotes = this.GetAirFiledFareQuotes();
            foreach (AirFiledFareQuote filedq in this.AirFiledFareQuotes)
            {
                var itemList = filedq.AdditionalPassengerInformation;

                foreach (var item in itemList)
                {
                    var ticketnumber = item.TicketNumber;
                    var passengername = item.Passenger.FullName;
                    int passengerno = item.Passenger.PassengerNumber;
                    var hasbeenticketed = item.HasBeenTicketed;

                    retdata.Add(new BfTicketInformation
                    {
                        TicketNumber = ticketnumber,
                        PassengerNo = passengerno,
                        PassengerFullName = passengername,
                        HasBeenTicketed = hasbeenticketed
                    });
                }
            }

            return retdata;
        }

        /// <summary>
        /// Get Filed fare segment information.
        /// </summary>
        /// <param name="sFare">Filed fare to get the segment info from.</param>
        /// <returns>list of segment information</returns>
        public List<FiledfareSegmentInfo> GetfiledfareSegmentInfo(AirFiledFare sFare)
        {
            // Copies each segment record of one fare in the order of its SegmentInformation.
            List<FiledfareSegmentInfo> retdata = new List<FiledfareSegmentInfo>();

            var segmentInfo = sFare.SegmentInformation;
            foreach (var info in segmentInfo)
            {
                var baggageallowance = info.BaggageAllowance;
                int segmentNumber = info.SegmentNumber;
                var farebasis = info.FareBasis;
                var notvalidbefore = info.NotValidBeforeDate;
                var notvalidafter = info.NotValidAfterDate;

                retdata.Add(new FiledfareSegmentInfo
                {
                    BaggageAllowance = baggageallowance,
                    SegmentNumber = segmentNumber,
                    FareBasis = farebasis,
                    NotValidAfterDate = notvalidafter,
                    NotValidBeforeDate = notvalidbefore
                });
            }

            return retdata;
        }

        /// <summary>
        /// get filed fare amount details
        /// </summary>
        /// <param name="aFFQ">Filedfare to use</param>
        /// <returns>filedfare breakdown info</returns>
        public FiledFareAmountsDetails GetfiledFareAmountsDetails(AirFiledFareQuote aFFQ, int passengerNumber)
        {
            // Uses the first fare in the quote that covers the passenger; if none does,
            // perPassengerdetail is null and the next line throws.
            var perPassengerdetail = (from pn in aFFQ.Fares
                                      where pn.Passengers.Any(p => p.PassengerNumber == passengerNumber)
                                      select pn).FirstOrDefault();

            double baseAmount = 0.0;
            string baseCurrency = string.Empty;
            int currencydecimal = 0;
            // When the total is in the base currency, the base amount is shown. Otherwise the
            // equivalent amount in the equivalent currency is shown, with 0 when it is missing.
            // For example, a base of 500 in one currency with a total and equivalent of 650 in
            // another gives BaseAmount 650 in that other currency.
            if (perPassengerdetail.TotalAmountCurrency.Equals(perPassengerdetail.BaseAmountCurrency))
            {
                baseAmount = perPassengerdetail.BaseAmount;
                baseCurrency = perPassengerdetail.BaseAmountCurrency;
                currencydecimal = perPassengerdetail.BaseAmountDecimalPlaces;
            }
            else
            {
                baseAmount = perPassengerdetail.EquivalentAmount == null ? 0 : perPassengerdetail.EquivalentAmount.Value;
                baseCurrency = perPassengerdetail.EquivalentAmountCurrency;
                currencydecimal = perPassengerdetail.EquivalentAmountDecimalPlaces;
            }

            var taxes = perPassengerdetail.Taxes;
            var taxAmount = perPassengerdetail.TaxAmount;
            // Taxes are rounded to the total's decimal places, since no tax-specific count is
            // read.
            int taxdlocaldecimal = perPassengerdetail.TotalAmountDecimalPlaces;
            var taxCurrency = perPassengerdetail.TaxCurrency;
            var totalAmount = perPassengerdetail.TotalAmount;
            var totalAmountCurrency = perPassengerdetail.TotalAmountCurrency;
            int totalAmountDecimalPlaces = perPassengerdetail.TotalAmountDecimalPlaces;
            // The passenger type is reported as its enum name.
            var passengerType = Enum.GetName(typeof(PassengerType), perPassengerdetail.PassengerType);
            var specificPassengerTypeCode = perPassengerdetail.SpecificPassengerTypeCode == null ? string.Empty : perPassengerdetail.SpecificPassengerTypeCode;
            var fareconstruction = perPassengerdetail.FareConstruction;
            List<FiledfareSegmentInfo> filedfareSegmentInfoList = this.GetfiledfareSegmentInfo(perPassengerdetail);
            // Each fare note is followed by " / ", including the last. Notes "A" and "B" give "A /
            // B / ", and no notes give an empty string.
            var endInfo = perPassengerdetail.FareNotes.Select(x => x).Aggregate(string.Empty, (current, next) => current + next + " / ");

            // Math.Round(double, int) rounds midpoints to even and throws when the decimal count
            // is outside 0 to 15.
            return new FiledFareAmountsDetails
            {
                BaseAmount = Math.Round(baseAmount, currencydecimal),
                BaseAmountCurrency = baseCurrency,
                TaxAmount = Math.Round(taxAmount, taxdlocaldecimal),
                Taxes = taxes,
                TaxCurrency = taxCurrency,
                TotalAmount = Math.Round(totalAmount, totalAmountDecimalPlaces),
                TotalAmountCurrency = totalAmountCurrency,
                PassengerType = passengerType,
                SpecificPassengerTypeCode = specificPassengerTypeCode,
                FareConstruction = fareconstruction,
                FiledfareSegmentInfoList = filedfareSegmentInfoList,
                EndorsmentInformation = endInfo
            };
        }

        /// <summary>
        /// Get Ticketinformation for selected passengers
        /// </summary>
        /// <param name="selectedPassengers">selected passengers</param>
        /// <param name="selectedSegments">selected segments</param>
        /// <returns>list of tickets</returns>
        public List<BfTicketInformation> GetSelectedPassegerTickets(List<int> selectedPassengers, List<int> selectedSegments)
        {
            // Returns tickets of the selected passengers that have a coupon on at least one
            // selected air segment. With no selected segments, or none that are air segments,
            // nothing is returned. GetAirSegment and GetPassenger search the cached AirSegments
            // and Passengers, so both must be filled first.
            List<BfTicketInformation> retdata = new List<BfTicketInformation>();

            if (selectedPassengers.Any())
            {
                List<AirSegment> easpasen = new List<AirSegment>();

                if (selectedSegments.Any())
                {
                    // Segment numbers that are not air segments are left out, as they have no
                    // coupons to match.
                    foreach (var item in selectedSegments)
                    {
                        var airSegment = this.GetAirSegment(item);
                        if (airSegment != null)
                        {
                            easpasen.Add(airSegment);
                        }
                    }
                }

                foreach (int i in selectedPassengers)
                {
                    var psnger = this.GetPassenger(i);

                    // Uses the same Galileo ticket lookup as GetBookingfileInfo; a null result or
                    // empty TicketData adds nothing for that passenger.
                    var ticket = this.GetValidTicketInfoMods(psnger, "E");

                    if (ticket != null)
                    {
                        var tickdata = ticket.TicketData;

                        if (tickdata != null && tickdata.Any())
                        {
                            foreach (var tn in tickdata)
                            {
                                var ticketSegments = tn.TicketSegments;
                                // A coupon matches a segment only when carrier, flight number,
                                // origin, destination, departure date and departure time all
                                // agree. The time is the segment start formatted HH:mm, e.g.
                                // "07:05".
                                if (easpasen.ToList().Where(a => ticketSegments.Any(b =>
                                (b.CarrierCode == a.Carrier.Code) &&
                                (b.FlightNumber == a.FlightNumber) &&
                                (b.OriginAirport == a.Origin.Code) &&
                                (b.DestinationAirport == a.Destination.Code) &&
                                (b.DepartureDate == a.StartDateTime.Date) &&
                                (b.DepartureTime == a.StartDateTime.ToString("HH:mm")))).Any())
                                {
                                    // Ticket numbers use the same format as in GetBookingfileInfo.
                                    // A ticket with several matching segments still adds only one
                                    // row.
                                    string ticketno = tn.AirlineCode + tn.TicketNumber;

                                    string ticketnolast = tn.LastTicketNumber;

                                    string ticketnumber = string.IsNullOrEmpty(tn.LastTicketNumber) ? ticketno : ticketno + "-" + ticketnolast;

                                    retdata.Add(new BfTicketInformation
                                    {
                                        TicketNumber = ticketnumber,
                                        PassengerNo = i,
                                        PassengerFullName = psnger.FullName,
                                        HasBeenTicketed = true,
                                        TicketIssueDate = tn.VendorIssueDate
                                    });
                                }
                            }
                        }
                    }
                }
            }

            return retdata;
        }
    }
}
