/*
 * Data shapes for booking file contents built around Travelport TravelData types: passenger ticket
 * numbers, booking-level flags and remarks, special service requests, per-segment baggage, ticket
 * groupings by segment, per-leg services, carbon emissions and journey metrics, and filed fare
 * amounts with per-segment fare rules. Per-leg classes such as LegServiceInfo, LegCarbonEmission
 * and LegMetrics are grouped under a segment number by SegmentServiceInformation and
 * SegmentJourneyMetrics.
 */
using System;
using System.Collections.Generic;
using Travelport.TravelData;

namespace Zenvovex.Models
{
	public class PassengerTickets
	{
		public int PassengerNumber { get; set; }
		public string PassengerName { get; set; }
		/// <summary>
		/// One passenger can hold several ticket numbers, so they are kept as a list.
		/// </summary>
		public List<string> TicketNumbers { get; set; }
	}

	public class BookingfileInfo
	{
		public string RecordLocator { get; set; }
		/// <summary>
		/// Flags recording whether filed fares, ticket numbers, seats and vendor locators exist;
		/// they are set independently of the lists below.
		/// </summary>
		public bool IsFiledFaredataExists { get; set; }
		public bool IsTicketNumbersExists { get; set; }
		public bool IsSeatDataExists { get; set; }
		public bool IsVendorLocatorDataExists { get; set; }
		public string FormOfPayment { get; set; }
		public DateTime? TicketIssueDate { get; set; }
		public List <BookingFileRemark> UnAssociatedRemarks { get; set; }
		public List<BfTicketInformation> BfTicketInformation { get; set; }
		/// <summary>
		/// Recipient addresses are held as a plain array of strings.
		/// </summary>
		public string[] ToAddresses { get; set; }
	}


	public class SpecialServiceRequest
	{
		public string Service { get; set; }
		public string ServiceCategory { get; set; }
		/// <summary>
		/// Quantity is held as text, not as a number.
		/// </summary>
		public string Quantity { get; set; }
		public string Description { get; set; }
		public string Status { get; set; }
	}

	public class SegBaggageAllowance
	{
		public int SegNo { get; set; }
		public string Baggage { get; set; }
	}

	/// <summary>
	/// One list of segment baggage entries applies to every passenger number listed, so passengers
	/// with the same allowances share one entry.
	/// </summary>
	public class PassengerSegBaggageAllowance
	{
		public List<int> PassengerNumbers { get; set; }
		public List<SegBaggageAllowance> SegBaggageAllowanceList { get; set; }
	}

	/// <summary>
	/// Unlike BfTicketInformation, carries the fare guarantee code and the full filed fare quote
	/// object from TravelData.
	/// </summary>
	public class TicketInformation
	{
		public bool HasBeenTicketed { get; set; }
		public string TicketNumber { get; set; }
		public string FareGuaranteeCode { get; set; }
		public int PassengerNo { get; set; }
		public string PassengerFullName { get; set; }
		public AirFiledFareQuote FiledFareQuote { get; set; }
	}
	public class BfTicketInformation
	{
		public string TicketNumber { get; set; }
		public int PassengerNo { get; set; }
		public string PassengerFullName { get; set; }
		public bool HasBeenTicketed { get; set; }
		public DateTime? TicketIssueDate { get; set; }		
	}

	/// <summary>
	/// Groups tickets with the segment numbers they cover.
	/// </summary>
	public class TicketSegmentInformation
	{
		public List<TicketInformation> TicketPassInformationList { get; set; }
		public List<int> SegmentNumbers { get; set; }
	}

	public class LegServiceInfo
	{
		public string LegCityPair { get; set; }
		public string MealCode { get; set; }
		public string MealDescription { get; set; }
		public string OtherServices { get; set; }
	}

	public class LegCarbonEmission
	{
		public string ClegCityPair { get; set; }
		/// <summary>
		/// Economy and premium emissions are decimals, matching the decimal fields of the
		/// fixed-width emission record.
		/// </summary>
		public decimal CarbonEmission_Economy { get; set; }
		public decimal CarbonEmission_Premium { get; set; }
	}

	public class SegmentServiceInformation
	{
		public int SegmentNumber { get; set; }
		public List<LegServiceInfo> LegServiceInfoList { get; set; }
		public List<LegCarbonEmission> LegCarbonEmissionList { get; set; }
	}

	public class LegMetrics
	{
		public string LegCityPair { get; set; }
		/// <summary>
		/// Fly time and ground time are TimeSpans here, whereas the fixed-width journey record
		/// keeps hours and minutes as two-character strings.
		/// </summary>
		public TimeSpan FlyTime { get; set; }
		public TimeSpan GroundTime { get; set; }
		public string FlightType { get; set; }
	}

	public class SegmentJourneyMetrics
	{
		public int SegmentNumber { get; set; }
		public int FlownMiles { get; set; }
		public List<LegMetrics> LegMetricsList { get; set; }
	}

	public class FiledfareSegmentInfo
	{
		public string BaggageAllowance { get; set; }
		public int SegmentNumber { get; set; }
		public string FareBasis { get; set; }
		/// <summary>
		/// Validity dates are nullable and stay null when a fare has no such limit.
		/// </summary>
		public DateTime? NotValidAfterDate { get; set; }
		public DateTime? NotValidBeforeDate { get; set; }
	}

	public class FiledFareAmountsDetails
	{
		public double BaseAmount { get; set; }
		public string BaseAmountCurrency { get; set; }
		/// <summary>
		/// The individual taxes come as a read-only TravelData collection, and TaxAmount is held
		/// separately rather than summed from it.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<AirTax> Taxes { get; set; }
		public double TaxAmount { get; set; }
		public string TaxCurrency { get; set; }
		public double TotalAmount { get; set; }
		public string TotalAmountCurrency { get; set; }
		public string PassengerType { get; set; }
		public string SpecificPassengerTypeCode { get; set; }
		public string FareConstruction { get; set; }
		public string EndorsmentInformation { get; set; }
		public List<FiledfareSegmentInfo> FiledfareSegmentInfoList { get; set; }
    }
}
