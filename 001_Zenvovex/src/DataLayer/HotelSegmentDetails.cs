using System;

namespace Zenvovex.DataLayer
{
    /// <summary>
    /// This class haandles defined Hotel segment related information
    /// </summary>
    public class HotelSegmentDetails
    {
        // <summary>
        ///  segmentNumber holds Hotel segment number.
        /// </summary>   
        public int segmentNumber { get; set; }

        // <summary>
        ///  segmentType holds Hotel segment type.
        /// </summary>   
        public string segmentType { get; set; }

        // <summary>
        ///  segmentStatus holds Hotel segment status.
        /// </summary>   
        public string segmentStatus { get; set; }

        // <summary>
        ///  vendorCode holds Hotel vendor code.
        /// </summary>   
        public string vendorCode { get; set; }

        // <summary>
        ///  vendorName holds Hotel vendor name.
        /// </summary>   
        public string vendorName { get; set; }

        // <summary>
        ///  propertyNumber holds Hotel property number.
        /// </summary>   
        public string propertyNumber { get; set; }

        // <summary>
        ///  hotelName holds Hotel name.
        /// </summary>   
        public string hotelName { get; set; }

        // <summary>
        ///  properyLocation holds Hotel segment location details.
        /// </summary>   
        public locationDetails properyLocation { get; set; }

        // <summary>
        ///  segmentStartDateTime holds Hotel check-in date and time.
        /// </summary>   
        public DateTime? segmentStartDateTime { get; set; }

        // <summary>
        ///  segmentEndDateTime holds Hotel check-out date and time.
        /// </summary>   
        public DateTime? segmentEndDateTime { get; set; }

        // <summary>
        ///  NumberOfNights holds total number of Hotel stay nights.
        /// </summary>   
        public int NumberOfNights { get; set; }

        // <summary>
        ///  NumberOfPersons holds total number of Hotel Guest persons.
        /// </summary>   
        public int NumberOfPersons { get; set; }

        // <summary>
        ///  NumberOfRooms holds total number of Hotel rooms.
        /// </summary>   
        public int NumberOfRooms { get; set; }

        // <summary>
        ///  hotelAddress holds Hotel address.
        /// </summary>   
        public string hotelAddress { get; set; }

        // <summary>
        ///  hotelPhoneNumber holds Hotel Phone number.
        /// </summary>   
        public string hotelPhoneNumber { get; set; }

        // <summary>
        ///  hotelFaxNumber holds Hotel Fax number.
        /// </summary>   
        public string hotelFaxNumber { get; set; }

        // <summary>
        ///  checkInTime holds Hotel check-in time.
        /// </summary>   
        public DateTime? checkInTime { get; set; }

        // <summary>
        ///  checkOutTime holds Hotel check-out time.
        /// </summary>   
        public DateTime? checkOutTime { get; set; }

        // <summary>
        ///  confirmationNumber holds Hotel confirmation number / locator.
        /// </summary>   
        public string confirmationNumber { get; set; }

        // <summary>
        ///  roomType holds Hotel room type.
        /// </summary>   
        public string roomType { get; set; }
    }
}
