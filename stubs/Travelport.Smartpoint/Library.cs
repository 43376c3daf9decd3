// Stand-in for the host SDK's shared library (Travelport.Smartpoint.CommonLibrary and
// Travelport.MvvmHelper): the host's cached reference data (vendors, airports), the lookups over it,
// and the view-model base class. The cache is host state that tests and the example fill.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Travelport.Smartpoint.CommonLibrary.Model;
using Travelport.TravelData;

namespace Travelport.TravelData
{
    /// <summary>String helpers of the travel data model.</summary>
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }

    public class AirVendor
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public class CarRentalVendor
    {
        public static List<CarRentalVendor> Vendors { get; } = new List<CarRentalVendor>();
        public static ReadOnlyCollection<CarRentalVendor> AllCarVendors { get { return Vendors.AsReadOnly(); } }

        public string Code { get; set; }
        public string ShortName { get; set; }
    }

    public class HotelVendor
    {
        public static List<HotelVendor> Vendors { get; } = new List<HotelVendor>();
        public static ReadOnlyCollection<HotelVendor> AllHotelVendors { get { return Vendors.AsReadOnly(); } }

        public string Code { get; set; }
        public string Name { get; set; }
    }
}

namespace Travelport.Smartpoint.CommonLibrary.Model
{
    public class CityLocationModel
    {
        public string IataCode { get; set; }
        public string Name { get; set; }
        public string CityName { get; set; }
        public string CountryName { get; set; }
    }
}

namespace Travelport.Smartpoint.CommonLibrary.Helpers
{
    public class TravelDataCacheHelper
    {
        public static TravelDataCacheHelper Instance { get; } = new TravelDataCacheHelper();

        public ObservableCollection<AirVendor> AirVendorObservableCollection { get; } = new ObservableCollection<AirVendor>();
        public ObservableCollection<CityLocationModel> UbietyModelObservableCollection { get; } = new ObservableCollection<CityLocationModel>();
    }

    public static class Common
    {
        public static AirVendor FindAirline(string code, IEnumerable<AirVendor> vendors)
        {
            return vendors.FirstOrDefault(v => v.Code == code);
        }

        public static CarRentalVendor FindCarRentalVendor(string code, IEnumerable<CarRentalVendor> vendors)
        {
            return vendors.FirstOrDefault(v => v.Code == code);
        }

        public static HotelVendor FindHotelVendor(string code, IEnumerable<HotelVendor> vendors)
        {
            return vendors.FirstOrDefault(v => v.Code == code);
        }
    }
}

namespace Travelport.MvvmHelper.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
