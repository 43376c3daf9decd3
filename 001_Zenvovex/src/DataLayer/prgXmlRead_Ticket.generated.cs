/*
 * Maps a ticket-information XML reply onto classes that System.Xml.Serialization.XmlSerializer can
 * read, then adds plain classes that nest one ticket's data together. TicketInfoDisplay_11 is the
 * root; it holds a PNRBFRetrieve element and a ValidTicketInfo element. ValidTicketInfo gathers
 * each repeated child (ticket numbers, passengers, segments, quotes, baggage, endorsements,
 * payments, fees and exchanges) into its own flat list. Every element name is set by attribute, so
 * renaming a C# property keeps the XML mapping, while editing an ElementName string changes which
 * element is read. The Custom POCO types carry no serialization attributes and hold single values
 * where ValidTicketInfo keeps lists.
 */
namespace Zenvovex.DataLayer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Every field is read as raw text, amounts and decimal-position values included. XmlSerializer
    /// does no numeric or date conversion on these properties. An element missing from the XML
    /// leaves its property null rather than an empty string, so callers must null-check before
    /// parsing.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "GenQuoteDetails")]
    public class GenQuoteDetails
    {
        /// <summary>
        /// UniqueKey and QuoteNum are the only element names this class shares with both
        /// BaggDispInfo and BaggDispFQandFQBB; nothing in these classes links records through them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UniqueKey")]
        public string UniqueKey { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteNum")]
        public string QuoteNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteType")]
        public string QuoteType { get; set; }

        /// <summary>
        /// Both dates stay in whatever text form the XML carries, so any comparison or date
        /// arithmetic needs explicit parsing elsewhere.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LastTkDt")]
        public string LastTkDt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteDt")]
        public string QuoteDt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "IntlSaleInd")]
        public string IntlSaleInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaseFareCurrency")]
        public string BaseFareCurrency { get; set; }

        /// <summary>
        /// Base, Equiv and Tot each come as a currency, an amount and a decimal-position element,
        /// all kept as separate strings; nothing in this class combines the three into one value.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaseFareAmt")]
        public string BaseFareAmt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "LowestOrNUCFare")]
        public string LowestOrNUCFare { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaseDecPos")]
        public string BaseDecPos { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EquivCurrency")]
        public string EquivCurrency { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EquivAmt")]
        public string EquivAmt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EquivDecPos")]
        public string EquivDecPos { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TotCurrency")]
        public string TotCurrency { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TotAmt")]
        public string TotAmt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TotDecPos")]
        public string TotDecPos { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ITNum")]
        public string ITNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "RteBasedQuote")]
        public string RteBasedQuote { get; set; }

        /// <summary>
        /// Each M-numbered element maps to exactly one property by its literal name; element
        /// matching is case-sensitive, so a differently spelled element is skipped, not mapped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M0")]
        public string M0 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M5")]
        public string M5 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M10")]
        public string M10 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M15")]
        public string M15 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M20")]
        public string M20 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "M25")]
        public string M25 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Spare1")]
        public string Spare1 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PrivFQd")]
        public string PrivFQd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PFOverrides")]
        public string PFOverrides { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "FlatFQd")]
        public string FlatFQd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DirMinApplied")]
        public string DirMinApplied { get; set; }

        /// <summary>
        /// Indicator fields like this are single strings whose allowed values the class does not
        /// restrict; any string the XML holds is accepted as is.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "VATIncInd")]
        public string VATIncInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PenApplies")]
        public string PenApplies { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteBasis")]
        public string QuoteBasis { get; set; }

        /// <summary>
        /// The one nested object in this class; when the element is absent the property stays null,
        /// so readers must check it before walking into it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "TaxDataAry")]
        public TaxDataAry TaxDataAry { get; set; }
    }

    /// <summary>
    /// XmlRootAttribute takes effect only when this type is serialized on its own. Inside
    /// ValidTicketInfo the element name comes from the XmlElementAttribute on the list property,
    /// which here uses the same string.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "BaggDispInfo")]
    public class BaggDispInfo
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UniqueKey")]
        public string UniqueKey { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteNum")]
        public string QuoteNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggType")]
        public string BaggType { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PsgrType")]
        public string PsgrType { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "StartPt")]
        public string StartPt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EndPt")]
        public string EndPt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggAllwnceVal")]
        public string BaggAllwnceVal { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggAllwnceUnit")]
        public string BaggAllwnceUnit { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Vnd")]
        public string Vnd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Spare")]
        public string Spare { get; set; }

        /// <summary>
        /// Both baggage types carry this same start and end segment-number pair as text, so
        /// comparing or range-checking segments needs explicit parsing first.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggTripStartSegNum")]
        public string BaggTripStartSegNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggTripEndSegNum")]
        public string BaggTripEndSegNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "URL")]
        public string URL { get; set; }
    }

    /// <summary>
    /// One fee record per element, with the fee, its currency and a weight or dimension value each
    /// kept as a separate string.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "BaggDispFQandFQBB")]
    public class BaggDispFQandFQBB
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "UniqueKey")]
        public string UniqueKey { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QuoteNum")]
        public string QuoteNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggNum")]
        public string BaggNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggFee")]
        public string BaggFee { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Currency")]
        public string Currency { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "WtDimension")]
        public string WtDimension { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggTripStartSegNum")]
        public string BaggTripStartSegNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggTripEndSegNum")]
        public string BaggTripEndSegNum { get; set; }
    }

    /// <summary>
    /// Three fixed slots rather than a list; an element named other than Endors1 to Endors3 has no
    /// property to map onto and is skipped.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "EndorsementBox")]
    public class EndorsementBox
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Endors1")]
        public string Endors1 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Endors2")]
        public string Endors2 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Endors3")]
        public string Endors3 { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "AddlDataID")]
    public class AddlDataID
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ID")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Dt")]
        public string Dt { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "AddlDataIDAry")]
    public class AddlDataIDAry
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AddlDataID")]
        public AddlDataID AddlDataID { get; set; }
    }

    /// <summary>
    /// Nests AddlDataIDAry, giving the chain OtherFOP, AddlDataIDAry, AddlDataID; any link can be
    /// null when its element is absent, so each step needs a null check.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OtherFOP")]
    public class OtherFOP
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "FOPID")]
        public string FOPID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Type")]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PmtCrncy")]
        public string PmtCrncy { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Amt")]
        public string Amt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AddlDataIDAry")]
        public AddlDataIDAry AddlDataIDAry { get; set; }
    }

    /// <summary>
    /// The currency code and number-of-decimals for OBFAmt sit beside it as separate strings; the
    /// amount is not scaled or parsed here.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OBFees")]
    public class OBFees
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFCollectInd")]
        public string OBFCollectInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFExemptInd")]
        public string OBFExemptInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFCurcyCode")]
        public string OBFCurcyCode { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFNbrDec")]
        public string OBFNbrDec { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFCommName")]
        public string OBFCommName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFSubCode")]
        public string OBFSubCode { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFAmt")]
        public string OBFAmt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFCommInd")]
        public string OBFCommInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFInterlineInd")]
        public string OBFInterlineInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFRefInd")]
        public string OBFRefInd { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Spare")]
        public string Spare { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFTaxAry")]
        public string OBFTaxAry { get; set; }
    }

    /// <summary>
    /// Kept whole as one list in ValidTicketInfo; XmlTicket has no property of this type.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ExchangeTicket")]
    public class ExchangeTicket
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OriginalTkNum")]
        public string OriginalTkNum { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ConjunctiveTkSuffix")]
        public string ConjunctiveTkSuffix { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResidualAmt")]
        public string ResidualAmt { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResidualCurrency")]
        public string ResidualCurrency { get; set; }
    }

    /// <summary>
    /// Each List property with XmlElementAttribute maps repeated sibling elements of that name
    /// directly under ValidTicketInfo, with no wrapper element. The serializer appends each
    /// occurrence as it reads it, so list order follows document order. The lists are independent:
    /// nothing in this class ties the n-th ETicketNum to the n-th GenQuoteDetails or to any
    /// passenger.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ValidTicketInfo")]
    public class ValidTicketInfo
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ETicketNum")]
        public List<ETicketNum> ETicketNum { get; set; }

        /// <summary>
        /// ErrText, like ExchangeTicket, has no matching property in XmlTicket.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ErrText")]
        public List<ErrText> ErrText { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AssocPsgrs")]
        public List<AssocPsgrs> AssocPsgrs { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "AirSegInfo")]
        public List<AirSegInfo> AirSegInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "FareConstruction")]
        public List <FareConstruction> FareConstruction { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "GenQuoteDetails")]
        public List<GenQuoteDetails> GenQuoteDetails { get; set; }

        /// <summary>
        /// Baggage allowance and baggage fee records arrive as two separate flat lists here;
        /// XmlBaggageDetail is the shape that pairs them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggDispInfo")]
        public List<BaggDispInfo> BaggDispInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "BaggDispFQandFQBB")]
        public List<BaggDispFQandFQBB> BaggDispFQandFQBB { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EndorsementBox")]
        public List<EndorsementBox> EndorsementBox { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OtherFOP")]
        public List<OtherFOP> OtherFOP { get; set; }                                             

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "OBFees")]
        public List<OBFees> OBFees { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ExchangeTicket")]
        public List<ExchangeTicket> ExchangeTicket { get; set; }
    }

    /// <summary>
    /// Root of the reply. An XmlSerializer built for this type expects a document element named
    /// TicketInfoDisplay_11 and throws InvalidOperationException when the root element has any
    /// other name.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "TicketInfoDisplay_11")]
    public class TicketInfoDisplay_11
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "PNRBFRetrieve")]
        public PNRBFRetrieve PNRBFRetrieve { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidTicketInfo")]
        public ValidTicketInfo ValidTicketInfo { get; set; }
    }


    #region Custom POCO


    /// <summary>
    /// Pairs one BaggDispInfo with a list of BaggDispFQandFQBB records; the class itself does not
    /// check that the paired records share a UniqueKey, QuoteNum or segment range.
    /// </summary>
    public class XmlBaggageDetail
    {
        public BaggDispInfo BaggDispInfo { get; set; }
        public List <BaggDispFQandFQBB> BaggDispFQandFQBB { get; set; }               

    }


    /// <summary>
    /// Where ValidTicketInfo keeps flat lists, this class holds one ETicketNum, one AssocPsgrs, one
    /// FareConstruction, one GenQuoteDetails and one EndorsementBox. Segments, baggage, other
    /// payment forms and fees remain lists.
    /// </summary>
    public class XmlTicket
    {        
        public ETicketNum ETicketNum { get; set; }
                        
        public AssocPsgrs AssocPsgrs { get; set; }                

        public List<AirSegInfo> AirSegInfo { get; set; }               
                
        public FareConstruction FareConstruction { get; set; }         
                
        public GenQuoteDetails GenQuoteDetails { get; set; }

        //Baggage contains both BaggDispInfo and BaggDispFQandFQBB
        public List<XmlBaggageDetail> XmlBaggageDetails { get; set; }

        public EndorsementBox EndorsementBox { get; set; }                

        public List<OtherFOP> OtherFOP { get; set; }               

        public List<OBFees> OBFees { get; set; }

        /// <summary>
        /// Carries no serialization attribute; it reads 0 until assigned, and that default cannot
        /// be told apart from an explicitly stored 0.
        /// </summary>
        public int PassengerNumber
        {
            get; set;
        }

        /// <summary>
        /// Defaults to false, so a ticket whose flag was never set reads as unused.
        /// </summary>
        public bool UsedTicket
        {
            get; set;
        }
    }

    /// <summary>
    /// Holds the same PNRBFRetrieve type as TicketInfoDisplay_11 alongside the XmlTicket list. Its
    /// PassengerNumber exists in addition to the one on each XmlTicket, and nothing here keeps the
    /// two in step.
    /// </summary>
    public class XmlValidTicketInfo
    {
        public PNRBFRetrieve PNRBFRetrieve { get; set; }

        public List<XmlTicket> XmlTickets { get; set; }

        public int PassengerNumber { get; set; }
    }

    /// <summary>
    /// Top-level counterpart to TicketInfoDisplay_11 that holds only the nested XmlValidTicketInfo,
    /// which stays null until assigned.
    /// </summary>
    public class XmlTicketInfoDisplay
    {
        public XmlValidTicketInfo XmlValidTicketInfo { get; set; }        
    }

    #endregion
}
