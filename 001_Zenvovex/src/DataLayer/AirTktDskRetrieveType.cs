/*
 * Maps the XML elements of a ticket retrieval response onto plain classes for the XmlSerializer in
 * System.Xml.Serialization. Each property's XmlElement attribute sets the element name it binds
 * to, so renaming a property is harmless, but changing an ElementName string breaks binding. Every
 * leaf value is a string, so no number, date or time is parsed during deserialization, and
 * conversion is left to whoever reads the object. Elements missing from the XML leave their
 * properties null. Nesting runs from AssocPsgrs to PsgrAry to Psgr, and from TaxDataAry to a list
 * of TaxData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvovex.DataLayer
{
    /// <summary>
    /// One ticket record. XmlRoot only matters when this class is the top element being
    /// deserialized; when it is nested, the parent property's XmlElement name decides the tag.
    /// </summary>
    [XmlRoot(ElementName = "ETicketNum")]
    public class ETicketNum
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "FirstStockCtrl")]
        public string FirstStockCtrl { get; set; }

        [XmlElement(ElementName = "LastStockCtrl")]
        public string LastStockCtrl { get; set; }

        [XmlElement(ElementName = "AirV")]
        public string AirV { get; set; }

        [XmlElement(ElementName = "FirstTkNum")]
        public string FirstTkNum { get; set; }

        [XmlElement(ElementName = "LastTkNum")]
        public string LastTkNum { get; set; }

        [XmlElement(ElementName = "ItinInvNum")]
        public string ItinInvNum { get; set; }

        [XmlElement(ElementName = "Currency")]
        public string Currency { get; set; }

        /// <summary>
        /// Fare arrives as raw text, so any reader has to parse it and handle a missing element,
        /// which leaves the property null.
        /// </summary>
        [XmlElement(ElementName = "Fare")]
        public string Fare { get; set; }

        [XmlElement(ElementName = "TkType")]
        public string TkType { get; set; }

        /// <summary>
        /// Dt and Tm are kept as separate strings, and this class never combines them into a single
        /// date and time.
        /// </summary>
        [XmlElement(ElementName = "Dt")]
        public string Dt { get; set; }

        [XmlElement(ElementName = "Tm")]
        public string Tm { get; set; }

        [XmlElement(ElementName = "VndIssueDt")]
        public string VndIssueDt { get; set; }

        [XmlElement(ElementName = "CurHistoryInd")]
        public string CurHistoryInd { get; set; }
    }

    /// <summary>
    /// Error details from the response. All four fields are copied verbatim as text, and a missing
    /// element leaves its field null.
    /// </summary>
    [XmlRoot(ElementName = "ErrText")]
    public class ErrText
    {
        [XmlElement(ElementName = "Err")]
        public string Err { get; set; }

        [XmlElement(ElementName = "KlrInErr")]
        public string KlrInErr { get; set; }

        [XmlElement(ElementName = "InsertedTextAry")]
        public string InsertedTextAry { get; set; }

        [XmlElement(ElementName = "Text")]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "Psgr")]
    public class Psgr
    {
        [XmlElement(ElementName = "LNameNum")]
        public string LNameNum { get; set; }

        [XmlElement(ElementName = "PsgrNum")]
        public string PsgrNum { get; set; }

        [XmlElement(ElementName = "AbsNameNum")]
        public string AbsNameNum { get; set; }
    }

    [XmlRoot(ElementName = "PsgrAry")]
    public class PsgrAry
    {
        /// <summary>
        /// Holds a single Psgr, not a list, so this class cannot carry more than one passenger
        /// object, unlike TaxDataAry below.
        /// </summary>
        [XmlElement(ElementName = "Psgr")]
        public Psgr Psgr { get; set; }
    }

    [XmlRoot(ElementName = "AssocPsgrs")]
    public class AssocPsgrs
    {
        [XmlElement(ElementName = "PsgrAry")]
        public PsgrAry PsgrAry { get; set; }
    }

    /// <summary>
    /// Per-coupon segment data. NotValidBeforeDt and NotValidAfterDt stay unparsed strings, like
    /// every other field here.
    /// </summary>
    [XmlRoot(ElementName = "AirSegInfo")]
    public class AirSegInfo
    {
        [XmlElement(ElementName = "CouponStatus")]
        public string CouponStatus { get; set; }

        [XmlElement(ElementName = "AirV")]
        public string AirV { get; set; }

        [XmlElement(ElementName = "FltNum")]
        public string FltNum { get; set; }

        [XmlElement(ElementName = "BIC")]
        public string BIC { get; set; }

        [XmlElement(ElementName = "Dt")]
        public string Dt { get; set; }

        [XmlElement(ElementName = "StartAirp")]
        public string StartAirp { get; set; }

        [XmlElement(ElementName = "EndAirp")]
        public string EndAirp { get; set; }

        [XmlElement(ElementName = "StartTm")]
        public string StartTm { get; set; }

        [XmlElement(ElementName = "Status")]
        public string Status { get; set; }

        [XmlElement(ElementName = "FIC")]
        public string FIC { get; set; }

        [XmlElement(ElementName = "CouponNum")]
        public string CouponNum { get; set; }

        [XmlElement(ElementName = "Crncy")]
        public string Crncy { get; set; }

        [XmlElement(ElementName = "Fare")]
        public string Fare { get; set; }

        [XmlElement(ElementName = "AllowCnt")]
        public string AllowCnt { get; set; }

        [XmlElement(ElementName = "AllowInd")]
        public string AllowInd { get; set; }

        [XmlElement(ElementName = "NotValidBeforeDt")]
        public string NotValidBeforeDt { get; set; }

        [XmlElement(ElementName = "NotValidAfterDt")]
        public string NotValidAfterDt { get; set; }
    }

    /// <summary>
    /// Fare construction text with its UniqueKey and QuoteNum, all kept as strings.
    /// </summary>
    [XmlRoot(ElementName = "FareConstruction")]
    public class FareConstruction
    {
        [XmlElement(ElementName = "UniqueKey")]
        public string UniqueKey { get; set; }

        [XmlElement(ElementName = "QuoteNum")]
        public string QuoteNum { get; set; }

        [XmlElement(ElementName = "FareConstructText")]
        public string FareConstructText { get; set; }
    }

    [XmlRoot(ElementName = "TaxData")]
    public class TaxData
    {
        [XmlElement(ElementName = "Country")]
        public string Country { get; set; }

        [XmlElement(ElementName = "Amt")]
        public string Amt { get; set; }
    }

    [XmlRoot(ElementName = "TaxDataAry")]
    public class TaxDataAry
    {
        /// <summary>
        /// XmlElement on a List maps repeated TaxData elements that sit directly inside TaxDataAry,
        /// with no extra wrapper element, and keeps them in document order.
        /// </summary>
        [XmlElement(ElementName = "TaxData")]
        public List<TaxData> TaxData { get; set; }
    }
}
