/*
 * Holds one tax amount with its country code and currency.
 */
namespace Zenvovex.Models
{
	public class TdTax
	{
		public string CountryCode { get; set; }
		public string TaxCurrency { get; set; }
		public double TaxAmount { get; set; }
	}
}
