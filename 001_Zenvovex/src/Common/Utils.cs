/*
 * Holds the agency and agent profile that GetAgencyInformation copies from the current terminal
 * session. Alongside it are shared helpers: JSON serialization, writing bytes to a file, regex
 * checks for email and phone lists, URL-safe Base64, and lookups that turn vendor codes into names
 * through the travel-data vendor lists. The profile properties are plain fields with no change
 * notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.IO;
using System.Windows;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Travelport.MvvmHelper;
using Travelport.Smartpoint.CommonLibrary.Helpers;
using System.Text;

namespace Zenvovex.Common
{
    internal class Utils
    {
        /// <summary>
        /// Stays null until GetAgencyInformation assigns it.
        /// </summary>
        private string _AgencyName;
        public string AgencyName
        {
            get { return _AgencyName; }
            set { _AgencyName = value; }
        }

        private string _AgencyNumber;
        public string AgencyNumber
        {
            get { return _AgencyNumber; }
            set { _AgencyNumber = value; }
        }

        private string _AgencyAddress;
        public string AgencyAddress
        {
            get { return _AgencyAddress; }
            set { _AgencyAddress = value; }
        }

        private string _AgencyCity;
        public string AgencyCity
        {
            get { return _AgencyCity; }
            set { _AgencyCity = value; }
        }

        private string _AgencyCountry;
        public string AgencyCountry
        {
            get { return _AgencyCountry; }
            set { _AgencyCountry = value; }
        }

        private string _AgencyId;
        public string AgencyId
        {
            get { return _AgencyId; }
            set { _AgencyId = value; }
        }

        private string _AgencyPCC;
        public string AgencyPCC
        {
            get { return _AgencyPCC; }
            set { _AgencyPCC = value; }
        }

        private string _AgentId;
        public string AgentId
        {
            get { return _AgentId; }
            set { _AgentId = value; }
        }

        private string _AgentInitials;
        public string AgentInitials
        {
            get { return _AgentInitials; }
            set { _AgentInitials = value; }
        }

        /// <summary>
        /// Always sets AgentInitials, AgentId and AgencyPCC. The agency fields are set only when
        /// the settings carry agency information, and AgencyCountry only when that information
        /// includes a country. Otherwise earlier values are kept.
        /// </summary>
        public void GetAgencyInformation()
        {
            var userSettins = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings;
            var agentPcc = userSettins.CurrentPcc;
            var sessiondata = userSettins.CurrentSession.ActiveArea;
            var agentDuty = sessiondata.AgentDutyCode;
            var agentPCC = sessiondata.AgentPcc;
            AgentInitials = sessiondata.AgentInitials;
            var cityCode = sessiondata.CityCode;
            var agentId = sessiondata.SignOnIdentifier;
            var agentCity = sessiondata.SignOnCity;
            var agencyPcc = userSettins.CurrentPcc;

            AgentId = agentId;
            AgencyPCC = agencyPcc;
            var agencyDetails = userSettins.CurrentAgencyInformation;
            if (agencyDetails != null)
            {
                AgencyAddress = agencyDetails.Address;
                AgencyNumber = agencyDetails.AgencyAccountNumber;
                AgencyId = agencyDetails.Identifier;
                AgencyName = agencyDetails.Name;
                AgencyCity = agencyDetails.City;
                if (agencyDetails.Country != null)
                {
                    AgencyCountry = agencyDetails.Country.Name;
                }
            }
        }
        public string SerializeJsonObject(object obj)
        {
            string jsonString = string.Empty;
            // Indents the output, skips reference loops instead of throwing, and writes no type
            // names.
            jsonString = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None
            });
            return jsonString;
        }

        public bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                // FileMode.Create replaces any existing file with the same name.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                }
                return true;
            }
            catch (Exception exception)
            {
                // Any failure, including a null array, is shown in a message box and reported as
                // false instead of being thrown.
                Helper.ShowMessageBox(exception.ToString());
                return false;
            }
        }

        public bool IsValidEmail(string email)
        {
            Regex regex = new Regex("^((\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*)\\s*[;,.]{0,1}\\s*)+$");
            if (regex.IsMatch(email))
            {
                return true;
            }
            return false;
        }

        public bool IsValidEmailAddresses(string email)
        {
            Regex regex = new Regex("^(([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)(\\s*(;|,)\\s*|\\s*$))*$");
            if (regex.IsMatch(email))
            {
                return true;
            }
            return false;
        }

        public bool IsValidPhoneNumbers(string phones)
        {
            // Accepts a comma-separated list of numbers, each 7 to 12 digits with an optional +1
            // to 3 digit prefix. "+44 2071234567, 5551234" passes. "555-1234" fails, because
            // dashes are not allowed inside a number.
            Regex regex = new Regex("^(\\s*(?:\\+\\d{1,3}\\s*)?\\d{7,12}\\s*(?:,\\s*(?:\\+\\d{1,3}\\s*)?\\d{7,12}\\s*)*)$");
            if (regex.IsMatch(phones))
            {
                return true;
            }
            return false;
        }

        public string Base64UrlEncode(string input)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(input);
            // Standard Base64 with '+' and '/' swapped for '-' and '_' and the padding removed.
            // For example, "hi" encodes to "aGk=" and is returned as "aGk".
            return Convert.ToBase64String(plainTextBytes)
                            .Replace('+', '-')
                            .Replace('/', '_')
                            .Replace("=", String.Empty);
        }

        public static ObservableCollection<CarRentalVendor> GetCarRentalVendor()
        {
            // Copies the library's read-only list into a new collection on each call.
            ReadOnlyCollection<CarRentalVendor> allCarVendors = CarRentalVendor.AllCarVendors;
            ObservableCollection<CarRentalVendor> obsCarRentalVendor = new ObservableCollection<CarRentalVendor>();
            foreach (CarRentalVendor crvendor in allCarVendors)
            {
                obsCarRentalVendor.Add(crvendor);
            }
            return obsCarRentalVendor;
        }

        public ObservableCollection<HotelVendor> GetHotels()
        {
            ReadOnlyCollection<HotelVendor> htvendor = HotelVendor.AllHotelVendors;
            ObservableCollection<HotelVendor> obsHtVendor = new ObservableCollection<HotelVendor>();
            foreach (HotelVendor vendor in htvendor)
            {
                obsHtVendor.Add(vendor);
            }
            return obsHtVendor;
        }

        public AirVendor DecodeAirVendors(string vCode)
        {
            return Travelport.Smartpoint.CommonLibrary.Helpers.Common.FindAirline(vCode, TravelDataCacheHelper.Instance.AirVendorObservableCollection);
        }

        public string DecodeCarRentalVendorCodes(string cCode)
        {
            string vendorCode = string.Empty;
            ObservableCollection<CarRentalVendor> allCarRentalVendors = Utils.GetCarRentalVendor();
            // Rebuilds the vendor list on every call and matches the code exactly, with case
            // significant. A code with no match, such as "ZZ", is returned unchanged instead of a
            // short name.
            if (allCarRentalVendors.Where(cv => cv.Code.Equals(cCode)).Any())
            {
                vendorCode = Travelport.Smartpoint.CommonLibrary.Helpers.Common.FindCarRentalVendor(cCode, allCarRentalVendors).ShortName;
            }
            else
            {
                vendorCode = cCode;
            }

            return vendorCode;
        }

        public string DecodeHotelVendorCodes(string vCode)
        {
            string vendorCode = string.Empty;
            ObservableCollection<HotelVendor> allHotels = GetHotels();
            // Works like the car lookup but returns the vendor's Name. A code with no match is
            // returned unchanged.
            if (allHotels.Where(vc => vc.Code == vCode).Any())
            {
                vendorCode = Travelport.Smartpoint.CommonLibrary.Helpers.Common.FindHotelVendor(vCode, allHotels).Name;
            }
            else
            {
                vendorCode = vCode;
            }

            return vendorCode;
        }
    }


}
