using System;

namespace Zenvovex.DataLayer
{
    /// <summary>
/// This class haandles defined Car rental segment related information
/// </summary>
    public class CarRentalSegmentDetails
    {
        /// <summary>
        ///  segmentNumber holds Car segment number.
        /// </summary>   
        public int segmentNumber { get; set; }

        /// <summary>
        ///  segmentType holds Car segment type.
        /// </summary>   
        public string segmentType { get; set; }

        /// <summary>
        ///  segmentSubType holds Car segment sub type.
        /// </summary>   
        public string segmentSubType { get; set; }

        /// <summary>
        ///  segmentStatus holds Car segment status.
        /// </summary>   
        public string segmentStatus { get; set; }

        /// <summary>
        ///  vendorCode holds Car vendor code.
        /// </summary>   
        public string vendorCode { get; set; }

        /// <summary>
        ///  vendorName holds Car vendor name.
        /// </summary>   
        public string vendorName { get; set; }

        /// <summary>
        ///  startLocation holds Car segment start location.
        /// </summary>   
        public locationDetails startLocation { get; set; }

        /// <summary>
        ///  endLocation holds Car segment end location.
        /// </summary>   
        public locationDetails endLocation { get; set; }

        /// <summary>
        ///   segmentStartDateTime holds Car rental pick up date and time.
        /// </summary>   
        public DateTime? segmentStartDateTime { get; set; }

        /// <summary>
        ///  segmentEndDateTime holds Car rental drop of date and time.
        /// </summary>   
        public DateTime? segmentEndDateTime { get; set; }

        /// <summary>
        ///  numberOfCars holds Car rental number of cars.
        /// </summary>   
        public int numberOfCars { get; set; }

        /// <summary>
        ///  rateCode holds Car rental rate code.
        /// </summary>   
        public string rateCode { get; set; }

        /// <summary>
        ///  pickupTime holds Car rental pick up time.
        /// </summary>   
        public DateTime? pickupTime { get; set; }

        /// <summary>
        ///  dropOffTime holds Car rental drop off time.
        /// </summary>   
        public DateTime? dropOffTime { get; set; }

        /// <summary>
        ///  confirmationNumber holds Car rental confirmation number / locator.
        /// </summary>   
        public string confirmationNumber { get; set; }

        /// <summary>
        ///  carDescription holds Car rental description details.
        /// </summary>   
        public string carDescription { get; set; }

        /// <summary>
        ///  carType holds Car rental description type.
        /// </summary>   
        public string carType { get; set; }
    }
}
