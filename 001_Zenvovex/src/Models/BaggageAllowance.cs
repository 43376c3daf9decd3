/*
 * Plain data holders for checked and carry-on baggage allowances, each pairing a numeric allowance
 * and its unit with a list of per-bag entries.
 */
using System.Collections.Generic;

namespace Zenvovex.Models
{
	public class BaggageAllowance
	{
		public int AllowanceValue { get; set; }
		public string AllowanceUnit { get; set; }
		public string PassengerType { get; set; }
		public List<BagDetails> BagDetailsList { get; set; }
	}

	public class CarryonAllowance
	{
		public int AllowanceValue { get; set; }
		public string AllowanceUnit { get; set; }
		public List<BagDetails> BagDetailsList { get; set; }
	}

	public class BagDetails
	{
		public string BagNumber { get; set; }
		public double BaggageFee { get; set; }
		public string Currency { get; set; }
		/// <summary>
		/// Cost is a string held beside the numeric BaggageFee and Currency, and nothing here keeps
		/// the two consistent.
		/// </summary>
		public string Cost { get; set; }
		public string Dimensions { get; set; }
	}
}
