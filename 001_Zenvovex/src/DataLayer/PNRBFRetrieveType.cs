/*
 * Maps the XML of a PNRBFRetrieve response onto classes for XmlSerializer, with PNRBFRetrieve as
 * the top element. It holds a Control block with a count and a list of Klr entries, then repeated
 * AirSeg, AirSegOpAirV and NonAirSeg elements, each gathered into its own list in document order.
 * All leaf values are strings, so counts, dates and times reach readers unparsed, and missing
 * elements leave properties null. These classes share the Zenvovex.DataLayer namespace with the
 * ticket types in the other data-layer file, so a new class name here must not repeat one there.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvovex.DataLayer
{
    /// <summary>
    /// One Klr entry, with its ID and NumOccur both stored as text.
    /// </summary>
    [XmlRoot(ElementName = "Klr")]
    public class Klr
    {
        [XmlElement(ElementName = "ID")]
        public string ID { get; set; }

        [XmlElement(ElementName = "NumOccur")]
        public string NumOccur { get; set; }
    }

    [XmlRoot(ElementName = "KlrAry")]
    public class KlrAry
    {
        [XmlElement(ElementName = "Klr")]
        public List<Klr> Klr { get; set; }
    }

    /// <summary>
    /// KLRCnt is read as its own string and is never checked against how many Klr entries KlrAry
    /// actually holds, so code that needs the real count has to use the list length.
    /// </summary>
    [XmlRoot(ElementName = "Control")]
    public class Control
    {
        [XmlElement(ElementName = "KLRCnt")]
        public string KLRCnt { get; set; }

        [XmlElement(ElementName = "KlrAry")]
        public KlrAry KlrAry { get; set; }
    }

    /// <summary>
    /// One air segment. SegNum, NumPsgrs, Dt, StartTm and EndTm are all strings, so sorting by
    /// SegNum compares text: "10" sorts before "2" unless the values are parsed first.
    /// </summary>
    [XmlRoot(ElementName = "AirSeg")]
    public class AirSeg
    {
        [XmlElement(ElementName = "SegNum")]
        public string SegNum { get; set; }

        [XmlElement(ElementName = "Status")]
        public string Status { get; set; }

        [XmlElement(ElementName = "Dt")]
        public string Dt { get; set; }

        /// <summary>
        /// DayChg is kept as the raw element text, and this class does not apply it to Dt or EndTm.
        /// </summary>
        [XmlElement(ElementName = "DayChg")]
        public string DayChg { get; set; }

        [XmlElement(ElementName = "AirV")]
        public string AirV { get; set; }

        [XmlElement(ElementName = "NumPsgrs")]
        public string NumPsgrs { get; set; }

        [XmlElement(ElementName = "StartAirp")]
        public string StartAirp { get; set; }

        [XmlElement(ElementName = "EndAirp")]
        public string EndAirp { get; set; }

        [XmlElement(ElementName = "StartTm")]
        public string StartTm { get; set; }

        [XmlElement(ElementName = "EndTm")]
        public string EndTm { get; set; }

        [XmlElement(ElementName = "BIC")]
        public string BIC { get; set; }

        [XmlElement(ElementName = "FltNum")]
        public string FltNum { get; set; }

        [XmlElement(ElementName = "OpSuf")]
        public string OpSuf { get; set; }

        [XmlElement(ElementName = "COG")]
        public string COG { get; set; }

        [XmlElement(ElementName = "TklessInd")]
        public string TklessInd { get; set; }

        [XmlElement(ElementName = "ConxInd")]
        public string ConxInd { get; set; }

        [XmlElement(ElementName = "FltFlownInd")]
        public string FltFlownInd { get; set; }

        [XmlElement(ElementName = "MarriageNum")]
        public string MarriageNum { get; set; }

        [XmlElement(ElementName = "SellType")]
        public string SellType { get; set; }

        [XmlElement(ElementName = "StopoverIgnoreInd")]
        public string StopoverIgnoreInd { get; set; }

        [XmlElement(ElementName = "TDSValidateInd")]
        public string TDSValidateInd { get; set; }

        [XmlElement(ElementName = "NonBillingInd")]
        public string NonBillingInd { get; set; }

        [XmlElement(ElementName = "PrevStatusCode")]
        public string PrevStatusCode { get; set; }

        [XmlElement(ElementName = "ScheduleValidationInd")]
        public string ScheduleValidationInd { get; set; }

        [XmlElement(ElementName = "VndLocInd")]
        public string VndLocInd { get; set; }
    }

    [XmlRoot(ElementName = "OpAirVInfo")]
    public class OpAirVInfo
    {
        [XmlElement(ElementName = "StartAirp")]
        public string StartAirp { get; set; }

        [XmlElement(ElementName = "EndAirp")]
        public string EndAirp { get; set; }

        [XmlElement(ElementName = "AirV")]
        public string AirV { get; set; }

        [XmlElement(ElementName = "AirVName")]
        public string AirVName { get; set; }
    }

    /// <summary>
    /// Holds one OpAirVInfo, not a list, so each AirSegOpAirV carries a single entry through this
    /// wrapper.
    /// </summary>
    [XmlRoot(ElementName = "OpAirVInfoAry")]
    public class OpAirVInfoAry
    {
        [XmlElement(ElementName = "OpAirVInfo")]
        public OpAirVInfo OpAirVInfo { get; set; }
    }

    [XmlRoot(ElementName = "AirSegOpAirV")]
    public class AirSegOpAirV
    {
        [XmlElement(ElementName = "OpAirVInfoAry")]
        public OpAirVInfoAry OpAirVInfoAry { get; set; }
    }

    /// <summary>
    /// A segment that is not air. StartDt, EndDt, NumPersons and NumNights stay strings, and any
    /// free text goes in Text.
    /// </summary>
    [XmlRoot(ElementName = "NonAirSeg")]
    public class NonAirSeg
    {
        [XmlElement(ElementName = "SegNum")]
        public string SegNum { get; set; }

        [XmlElement(ElementName = "Status")]
        public string Status { get; set; }

        [XmlElement(ElementName = "Type")]
        public string Type { get; set; }

        [XmlElement(ElementName = "StartDt")]
        public string StartDt { get; set; }

        [XmlElement(ElementName = "EndDt")]
        public string EndDt { get; set; }

        [XmlElement(ElementName = "Vnd")]
        public string Vnd { get; set; }

        [XmlElement(ElementName = "NumPersons")]
        public string NumPersons { get; set; }

        [XmlElement(ElementName = "NumNights")]
        public string NumNights { get; set; }

        [XmlElement(ElementName = "StartPt")]
        public string StartPt { get; set; }

        [XmlElement(ElementName = "EndPt")]
        public string EndPt { get; set; }

        [XmlElement(ElementName = "SellType")]
        public string SellType { get; set; }

        [XmlElement(ElementName = "Text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// The top-level element. Because each List property has XmlElement, repeated elements sit
    /// directly under PNRBFRetrieve with no wrapper tags. AirSeg and AirSegOpAirV are separate
    /// lists, and nothing in these classes links an entry in one to an entry in the other beyond
    /// the StartAirp and EndAirp values that both carry.
    /// </summary>
    [XmlRoot(ElementName = "PNRBFRetrieve")]
    public class PNRBFRetrieve
    {
        [XmlElement(ElementName = "Control")]
        public Control Control { get; set; }

        [XmlElement(ElementName = "AirSeg")]
        public List<AirSeg> AirSeg { get; set; }

        [XmlElement(ElementName = "AirSegOpAirV")]
        public List<AirSegOpAirV> AirSegOpAirV { get; set; }

        [XmlElement(ElementName = "NonAirSeg")]
        public List<NonAirSeg> NonAirSeg { get; set; }
    }
}
