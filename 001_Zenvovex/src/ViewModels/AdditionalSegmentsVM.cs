/*
 * Builds grid rows for the booking's non-air segments: hotel and car rental segments, plus hotel,
 * car and surface items held as other segments. FillAdditionalSegmentlist walks the shared
 * PnrdataVM segment list in order. It matches hotel and car entries by segment number in their own
 * lists and turns each into a DgridSegment with a display string and a vendor name. The two
 * collection properties raise change notices for binding, while the fill method writes the backing
 * field directly and returns the collection it built. Segments of any other type produce no row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Zenvovex.Common;
using Zenvovex.Models;
using Travelport.MvvmHelper.ViewModels;
using Travelport.TravelData;

namespace Zenvovex.ViewModels
{
    class AdditionalSegmentsVM : ViewModelBase
    {
        /// <summary>
        /// Helper that turns car, hotel and air vendor codes into display names for the rows below.
        /// </summary>
        Utils util = new Utils();

        /// <summary>
        /// Rows built by the last FillAdditionalSegmentlist call; each call replaces it with a new
        /// collection.
        /// </summary>
        private ObservableCollection<DgridSegment> _additionalSegViewList = new ObservableCollection<DgridSegment>();
        /// <summary>
        /// Holds only what is assigned through AdditionalSelectedSegList; nothing in this class
        /// adds rows to it.
        /// </summary>
        private ObservableCollection<DgridSegment> _additionalSelectedSegList = new ObservableCollection<DgridSegment>();

        public AdditionalSegmentsVM()
        {

        }


        public ObservableCollection<DgridSegment> AdditionalSelectedSegList
        {
            get => _additionalSelectedSegList;
            // Replacing the whole collection raises a change notice, so bound controls pick up the
            // new instance.
            set { _additionalSelectedSegList = value; OnPropertyChanged("AdditionalSelectedSegList"); }
        }
        public ObservableCollection<DgridSegment> AdditionalSegViewList
        {
            get => _additionalSegViewList;
            set { _additionalSegViewList = value; OnPropertyChanged("AdditionalSegViewList"); }
        }

        /// <summary>
        /// Rebuilds the rows from PnrdataVM.Instance on every call and returns them; an empty
        /// segment list gives an empty collection. Every row gets flight number 0 and an empty
        /// destination city.
        /// </summary>
        public ObservableCollection<DgridSegment> FillAdditionalSegmentlist()
        {
            #region Local Variables
            // Each freshly created empty list is overwritten at once by what the shared PnrdataVM
            // returns.
            List<AirSegment> airSegList = new List<AirSegment>();
            airSegList = PnrdataVM.Instance.AirSegmentList;
            List<Segment> segmentList = new List<Segment>();
            segmentList = PnrdataVM.Instance.SegmentList;
            List<HotelSegment> hotelSegList = new List<HotelSegment>();
            hotelSegList = PnrdataVM.Instance.HotelSegmentList;
            List<CarRentalSegment> carSegList = new List<CarRentalSegment>();
            carSegList = PnrdataVM.Instance.CarSegmentList;

            // Assigned to the field rather than the property, so no change notice is raised;
            // callers get the new list from the return value.
            _additionalSegViewList = new ObservableCollection<DgridSegment>();
            #endregion
            if (segmentList.Any())
            {
                foreach (Segment seg in segmentList)
                {
                    // The enum member name is tested by substring, so branch order decides the
                    // case: a name containing Hotel is taken before CarRental or Other is checked.
                    string type = System.Enum.GetName(typeof(SegmentType), seg.SegmentType);

                    #region Hotel Segments
                    if (type.Contains("Hotel"))
                    {
                        // The detailed hotel record is found by SegmentNumber; when several share
                        // that number, the first is used.
                        var hseg = hotelSegList.Where(htls => htls.SegmentNumber == seg.SegmentNumber).FirstOrDefault();

                        // Equal to seg.SegmentNumber, since the match above was made on that
                        // value.
                        int SegNumber = hseg.SegmentNumber;

                        // A vendor code of ZZ is shown as ZZ itself; any other code shows the
                        // property name rather than a decoded vendor.
                        string hvendor = "ZZ";
                        if (!hseg.Vendor.Code.Equals("ZZ"))
                        {
                            hvendor = hseg.PropertyName;
                        }
                        // The raw code always goes into the carrier code column, even when the
                        // vendor column shows a name.
                        string vendorCode = hseg.Vendor.Code;
                        int flightNumber = 0;
                        string startCity = hseg.PropertyLocation.CityName;
                        // Hotel stamps carry the time: the dd-MMM-yyyy date, two spaces, then the
                        // culture's short time.
                        string startDateTime = hseg.StartDateTime.ToString("dd-MMM-yyyy")
                            + "  " + hseg.StartDateTime.ToShortTimeString();
                        string endCity = String.Empty;
                        string endDateTime = hseg.EndDateTime.ToString("dd-MMM-yyyy")
                            + "  " + hseg.EndDateTime.ToShortTimeString();
                        // Reads HOTEL - vendor - city (start)  -  (end), with both stamps in the
                        // format built above.
                        string hSegString = "HOTEL - " + hvendor + " - " + startCity + " (" + startDateTime + ")  -  (" + endDateTime + ") ";

                        _additionalSegViewList.Add(new DgridSegment
                        {
                            DgridSegmentNumber = SegNumber,
                            DgridCarrierCode = vendorCode,
                            DgridFlightNumber = flightNumber,
                            DgridOriginCity = startCity,
                            DgridStartDateTime = startDateTime,
                            DgridDestinationCity = endCity,
                            DgridEndDateTime = endDateTime,
                            DgridSegmentType = type,
                            DgridSegmentSubType = "Hotel",
                            DgridVendorName = hvendor,
                            DgridSegmentString = hSegString
                        });
                    }
                    #endregion

                    #region Car Rental Segments
                    else if (type.Contains("CarRental"))
                    {
                        // Car details are matched by SegmentNumber the same way, and the first
                        // match wins.
                        var cseg = carSegList.Where(crs => crs.SegmentNumber == seg.SegmentNumber).FirstOrDefault();

                        int SegNumber = cseg.SegmentNumber;

                        string cVendor = "ZZ";
                        if (!cseg.Vendor.Code.Equals("ZZ"))
                        {
                            // Car codes other than ZZ are turned into a vendor name by the Utils
                            // helper.
                            cVendor = util.DecodeCarRentalVendorCodes(cseg.Vendor.Code);
                        }
                        string vendorCode = cseg.Vendor.Code;
                        int flightNumber = 0;
                        string startCity = cseg.Location.CityName;
                        // Car stamps are date only, and the display string uses just the start
                        // date even though the end date is stored in the row.
                        string startDateTime = cseg.StartDateTime.ToString("dd-MMM-yyyy");
                        string endCity = String.Empty;
                        string endDateTime = cseg.EndDateTime.ToString("dd-MMM-yyyy");
                        string cSegString = "CAR - " + cVendor + " - " + startCity + " (" + startDateTime + ") ";

                        _additionalSegViewList.Add(new DgridSegment
                        {
                            DgridSegmentNumber = SegNumber,
                            DgridCarrierCode = vendorCode,
                            DgridFlightNumber = flightNumber,
                            DgridOriginCity = startCity,
                            DgridStartDateTime = startDateTime,
                            DgridDestinationCity = endCity,
                            DgridEndDateTime = endDateTime,
                            DgridSegmentType = type,
                            DgridSegmentSubType = "Car",
                            DgridVendorName = cVendor,
                            DgridSegmentString = cSegString
                        });
                    }
                    #endregion

                    #region Others
                    else if (type.Contains("Other"))
                    {
                        // A type name containing Other is treated as an OtherSegment, whose free
                        // subtype text decides which row kind is built.
                        OtherSegment oSeg = (OtherSegment)seg;

                        // The three subtype tests are separate ifs, not else-ifs. A subtype
                        // containing more than one of HTL, CAR and SUR adds one row for each, and
                        // one containing none adds no row.
                        if (oSeg.SegmentSubtype.Contains("HTL"))
                        {
                            int SegNumber = oSeg.SegmentNumber;

                            string hOvendor = "ZZ";
                            if (!oSeg.VendorCode.Equals("ZZ"))
                            {
                                // Unlike the hotel branch above, hotel items held as other
                                // segments decode the vendor code instead of showing a property
                                // name.
                                hOvendor = util.DecodeHotelVendorCodes(oSeg.VendorCode);
                            }
                            string vendorCode = oSeg.VendorCode;
                            int flightNumber = 0;
                            string startCity = oSeg.StartLocation.CityName;
                            string startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy")
                                + "  " + oSeg.StartDateTime.ToShortTimeString();
                            string endCity = String.Empty;
                            string endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy")
                                + "  " + oSeg.EndDateTime.ToShortTimeString();
                            string hOSegString = "HOTEL - " + hOvendor + " - " + startCity + " (" + startDateTime + ")  -  (" + endDateTime + ") ";

                            _additionalSegViewList.Add(new DgridSegment
                            {
                                DgridSegmentNumber = SegNumber,
                                DgridCarrierCode = vendorCode,
                                DgridFlightNumber = flightNumber,
                                DgridOriginCity = startCity,
                                DgridStartDateTime = startDateTime,
                                DgridDestinationCity = endCity,
                                DgridEndDateTime = endDateTime,
                                DgridSegmentType = type,
                                DgridSegmentSubType = "Hotel",
                                DgridVendorName = hOvendor,
                                DgridSegmentString = hOSegString
                            });
                        }

                        // Built like the car rental branch, but the city and dates come from the
                        // other segment's start and end fields.
                        if (oSeg.SegmentSubtype.Contains("CAR"))
                        {
                            int SegNumber = oSeg.SegmentNumber;

                            string cOvendor = "ZZ";
                            if (!oSeg.VendorCode.Equals("ZZ"))
                            {
                                cOvendor = util.DecodeCarRentalVendorCodes(oSeg.VendorCode);
                            }
                            string vendorCode = oSeg.VendorCode;
                            int flightNumber = 0;
                            string startCity = oSeg.StartLocation.CityName;
                            string startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
                            string endCity = String.Empty;
                            string endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
                            string cOSegString = "CAR - " + cOvendor + " - " + startCity + " (" + startDateTime + ") ";

                            _additionalSegViewList.Add(new DgridSegment
                            {
                                DgridSegmentNumber = SegNumber,
                                DgridCarrierCode = vendorCode,
                                DgridFlightNumber = flightNumber,
                                DgridOriginCity = startCity,
                                DgridStartDateTime = startDateTime,
                                DgridDestinationCity = endCity,
                                DgridEndDateTime = endDateTime,
                                DgridSegmentType = type,
                                DgridSegmentSubType = "Car",
                                DgridVendorName = cOvendor,
                                DgridSegmentString = cOSegString
                            });
                        }

                        if (oSeg.SegmentSubtype.Contains("SUR"))
                        {
                            int SegNumber = oSeg.SegmentNumber;

                            // The raw vendor code is the default name. It is replaced by the
                            // decoded short name only when the code is present in the cached air
                            // vendor collection.
                            string SUrvendor = oSeg.VendorCode;

                            if (Travelport.Smartpoint.CommonLibrary.Helpers.TravelDataCacheHelper.Instance.AirVendorObservableCollection.Where(vc => vc.Code == oSeg.VendorCode).Any())
                            {
                                SUrvendor = util.DecodeAirVendors(oSeg.VendorCode).ShortName;
                            }

                            string vendorCode = oSeg.VendorCode;
                            int flightNumber = 0;
                            string startCity = oSeg.StartLocation.CityName;
                            string startDateTime = oSeg.StartDateTime.ToString("dd-MMM-yyyy");
                            string endCity = String.Empty;
                            string endDateTime = oSeg.EndDateTime.ToString("dd-MMM-yyyy");
                            // Surface rows use the SURFACE/LIMO label and, like car rows, show
                            // only the start date.
                            string OSegString = "SURFACE/LIMO - " + SUrvendor + " - " + startCity + " (" + startDateTime + ") ";

                            _additionalSegViewList.Add(new DgridSegment
                            {
                                DgridSegmentNumber = SegNumber,
                                DgridCarrierCode = vendorCode,
                                DgridFlightNumber = flightNumber,
                                DgridOriginCity = startCity,
                                DgridStartDateTime = startDateTime,
                                DgridDestinationCity = endCity,
                                DgridEndDateTime = endDateTime,
                                DgridSegmentType = type,
                                DgridSegmentSubType = "Surface",
                                DgridVendorName = SUrvendor,
                                DgridSegmentString = OSegString
                            });
                        }
                    }
                    #endregion
                }
            }
            return _additionalSegViewList;
        }
    }
}
