/*
 * Builds XML requests for the host connection, sends them through the current terminal's
 * communication factory and turns ticket responses into model objects. Every request goes through
 * SendXMLRequest, which needs an open booking file and returns the response re-indented as text.
 * The Get methods first check that the matching DFL file exists under Program Files, and they
 * return an empty string when it or the booking file is missing. GetXmlTicketInfoDisplay walks the
 * children of the ValidTicketInfo element in document order and groups the nodes after each
 * ETicketNum into one XmlTicket. The list methods repeat the single-passenger calls and leave the
 * last result in the public properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Zenvovex.Common;
using Zenvovex.Models;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Travelport.TravelData.Factory;

namespace Zenvovex.DataLayer
{
  public class ProcessXMLData
  {
    /// <summary>
    /// Static, so every instance shares one booking file, and each new ProcessXMLData replaces it
    /// for all existing instances too.
    /// </summary>
    private static BookingFile bookingFile;
    private Utils util = new Utils();
    /// <summary>
    /// The constructor
    /// </summary>
    public ProcessXMLData(BookingFile bFile)
    {
      bookingFile = bFile;
    }

    /// <summary>
    /// Holds the last response from SendXMLRequest, and every request sent through this class
    /// overwrites it.
    /// </summary>
    public string M_XMLResult { get; set; }

    public string TicketInfoDisplay { get; set; }

    public List<TicketInfoDisplay> TicketInfoDisplayList { get; set; }

    public XmlTicketInfoDisplay XmlTicketInfoDisplay { get; set; }


    private List<XmlTicketInfoDisplay> xmlTicketInfoDisplayList;

    /// <summary>
    /// This method executes the given XML request through NativeFactory.
    /// </summary>
    /// <param name="m_xmlRequest"></param>
    /// <returns>XML Response received</returns>
    public string SendXMLRequest(string m_xmlRequest)
    {
      string request = m_xmlRequest;
      // Cleared first so that a call with no booking file returns an empty string instead of the
      // previous response.
      M_XMLResult = string.Empty;

      GalileoDesktopFactory factory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;
      if (bookingFile == null || bookingFile.IsEmpty)
      {
        Helper.ShowMessageBox("Zenvovex: No booking file open.");
      }
      else
      {
        XmlDocument xmlRequestDoc = new XmlDocument();
        // LoadXml throws XmlException on malformed request text, and that exception is not caught
        // here.
        xmlRequestDoc.LoadXml(request);

        #region SendNativeXmlRequest
        var xmlResponse = ((CommunicationFactory)factory).SendNativeXmlRequest(xmlRequestDoc);
        #endregion

        #region INDENT PARSING
        XmlDocument xmlDoc = new XmlDocument();
        //Memory stream using which the data is to be parsed
        System.IO.MemoryStream mstream = new System.IO.MemoryStream();

        //Create an XmlTextWriter and have Xml Data parsed in it
        XmlTextWriter xWriter = new XmlTextWriter(mstream, System.Text.Encoding.Unicode);
        // The response is reloaded into a fresh document and written back with indentation, so
        // M_XMLResult holds the same XML laid out over many lines.
        xmlDoc.LoadXml(xmlResponse.CreateNavigator().OuterXml);
        xWriter.Formatting = System.Xml.Formatting.Indented;
        xmlDoc.WriteContentTo(xWriter);

        // Flushing pushes the writer's buffered text into the stream. Rewinding to position 0 lets
        // the reader start at the first byte; without the rewind ReadToEnd would return an empty
        // string.
        xWriter.Flush();
        mstream.Flush();

        mstream.Position = 0;

        //Have the XmlText into a TextReader for display.
        System.IO.StreamReader sReader = new System.IO.StreamReader(mstream);
        string xmlString = sReader.ReadToEnd();
        M_XMLResult = xmlString;

        mstream.Close();
        xWriter.Close();
        #endregion
      }
      return M_XMLResult;
    }
    /// <summary>
    /// THis method retrieves TicketInfo
    /// </summary>
    /// <param name="passengerNumber"></param>
    /// <returns></returns>
    public string GetTicketInfoDisplay(int passengerNumber)
    {
      // Reset so that a missing DFL file or booking file returns an empty string, not the previous
      // passenger's text.
      TicketInfoDisplay = string.Empty;
      string xmlRequest = string.Empty;
      string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
      // To Open the file
      string dfl_filename = string.Format(@"{0}\Common Files\Galileo International Shared\UtaDAA\DFL\TicketInfoDisplay_11.dfl", programFiles);

      System.Text.StringBuilder XmlString = new System.Text.StringBuilder();
      // The passenger number becomes the AbsNameNum of the only Psgr element, and as an int it
      // needs no XML escaping. For example, 2 gives <AbsNameNum>2</AbsNameNum>.
      XmlString.Append(@"<TicketInfoDisplay_11><PNRBFRetrieveMods><CurrentPNR/><RequiredData><PNRDataIDAry><PNRDataID>I</PNRDataID></PNRDataIDAry></RequiredData></PNRBFRetrieveMods><ValidTicketInfoMods><AssocPsgrs><PsgrAry><Psgr><AbsNameNum>");
      XmlString.Append(passengerNumber.ToString());
      XmlString.Append(@"</AbsNameNum></Psgr></PsgrAry></AssocPsgrs><TicketTypeMod><TicketType>A</TicketType></TicketTypeMod><ETKTRetrieval><BaggDisclosureInd>Y</BaggDisclosureInd></ETKTRetrieval></ValidTicketInfoMods></TicketInfoDisplay_11>");
      xmlRequest = XmlString.ToString();

      // The DFL file is only checked for existence and is never read. A missing file shows a popup
      // and returns an empty string without contacting the host.
      if (System.IO.File.Exists(dfl_filename))
      {
        // Send Request
        TicketInfoDisplay = SendXMLRequest(xmlRequest);
      }
      else
      {
        Helper.ShowPopup("DFL File Missing ", 10);
      }
      return TicketInfoDisplay;
    }
    /// <summary>
    /// Follows the same flow as GetTicketInfoDisplay for one flight's service details, but the
    /// reply text is only returned and not stored in a property.
    /// </summary>
    public string GetFlightService(string airVendor, int flightNumber, string startDate, string startCity, string endCity, string bookingClass)
    {
      string result = string.Empty;
      string xmlRequest = string.Empty;
      string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
      // To Open the file
      string dfl_filename = string.Format(@"{0}\Common Files\Galileo International Shared\UtaDAA\DFL\FlightService_6_0.dfl", programFiles);

      System.Text.StringBuilder XmlString = new System.Text.StringBuilder();
      XmlString.Append(@"<FlightService_6_0><InFltServiceMods><InFltServiceReq><AirV>");
      // Each string value is escaped with SecurityElement.Escape, so characters such as & and <
      // become entities and cannot break the request. For example, "A&B" is sent as "A&amp;B".
      XmlString.Append(System.Security.SecurityElement.Escape(airVendor));
      XmlString.Append(@"</AirV><FltNum>");
      XmlString.Append(flightNumber);
      XmlString.Append(@"</FltNum><OpSuf></OpSuf><StartDt>");
      XmlString.Append(System.Security.SecurityElement.Escape(startDate));
      XmlString.Append(@"</StartDt><StartCity>");
      XmlString.Append(System.Security.SecurityElement.Escape(startCity));
      XmlString.Append(@"</StartCity><EndCity>");
      XmlString.Append(System.Security.SecurityElement.Escape(endCity));
      XmlString.Append(@"</EndCity><BIC>");
      XmlString.Append(System.Security.SecurityElement.Escape(bookingClass));
      // OpSuf is always sent empty and CodeShareInd is fixed to N, so only the six parameters
      // vary.
      XmlString.Append(@"</BIC><CodeShareInd>N</CodeShareInd>");
      XmlString.Append(@"</InFltServiceReq></InFltServiceMods></FlightService_6_0>");
      xmlRequest = XmlString.ToString();

      if (System.IO.File.Exists(dfl_filename))
      {
        // Send Request
        result = SendXMLRequest(xmlRequest);
      }
      else
      {
        Helper.ShowPopup("DFL File Missing ", 10);
      }

      return result;
    }
    /// <summary>
    /// This method retrieves all the tickets that has been issued for a PNR
    /// </summary>
    /// <param name="passengerNumbers"></param>
    /// <returns></returns>
    public List<TicketInfoDisplay> GetBookingTicketInfoDisplay(List<int> passengerNumbers)
    {
      // Replaced on each call. One request is sent per number in list order, so a duplicate number
      // is sent twice and an empty list gives an empty list. The TicketInfoDisplay property ends
      // up holding the last number's response.
      TicketInfoDisplayList = new List<TicketInfoDisplay>();
      foreach (var number in passengerNumbers)
      {
        TicketInfoDisplay ticketInfoDisplay = new TicketInfoDisplay();
        // Send Request
        ticketInfoDisplay.TicketInfoDisplay1 = GetTicketInfoDisplay(number);
        ticketInfoDisplay.PassengerNumber = number;
        // Add to list
        TicketInfoDisplayList.Add(ticketInfoDisplay);
      }
      return TicketInfoDisplayList;
    }

    public XmlTicketInfoDisplay GetXmlTicketInfoDisplay(int passengerNumber)
    {
      // A fresh display object for each call, so results from earlier passengers are not mixed in.
      this.XmlTicketInfoDisplay = new XmlTicketInfoDisplay();
      XmlValidTicketInfo xmlValidTicketInfo = new XmlValidTicketInfo();
      PNRBFRetrieve pnrBFRetrieve = new PNRBFRetrieve();
      List<XmlTicket> xmlTicketsList = new List<XmlTicket>();
      // Send Request
      string result = GetTicketInfoDisplay(passengerNumber);
      // An empty result, from no booking file or a missing DFL file, skips parsing. The method
      // then returns a display with no tickets and an unfilled PNRBFRetrieve that still carries
      // the passenger number.
      if (!string.IsNullOrEmpty(result))
      {
        XmlDocument ticketInfoXml = new XmlDocument();
        ticketInfoXml.LoadXml(result);

        // Each XPath takes the first matching element anywhere in the response.
        XmlNode validTicketInfo = ticketInfoXml.SelectSingleNode("//ValidTicketInfo");
        XmlNode pnr = ticketInfoXml.SelectSingleNode("//PNRBFRetrieve");
        //To check if there are no errors for this TicketInfo
        XmlNodeList validTicketInfoChildNodes = validTicketInfo.ChildNodes;
        //To get PNR only once(all the passengers have same pnr)
        if (pnr.HasChildNodes)
        {
          // The PNR element's outer XML is deserialized on its own with an explicit root name, so
          // the serializer does not need the rest of the response.
          StringReader stringReader = new StringReader(pnr.OuterXml.ToString());
          XmlSerializer xmlTicketInfoDisplay = new XmlSerializer(typeof(PNRBFRetrieve), new XmlRootAttribute("PNRBFRetrieve"));
          pnrBFRetrieve = (PNRBFRetrieve)xmlTicketInfoDisplay.Deserialize(stringReader);
        }
        if (validTicketInfo.HasChildNodes)
        {
          int TktCount = 0;
          int iterateIndex = 0;
          for (int flightsIndex = 0; flightsIndex < validTicketInfoChildNodes.Count; flightsIndex++)
          {
            XmlNode innerNode = validTicketInfoChildNodes[flightsIndex];
            // The XmlNodeList indexer returns null past the last child, so for the final child
            // nextNode is null and empty stays true.
            XmlNode nextNode = validTicketInfoChildNodes[flightsIndex + 1];
            bool empty = true;
            // An ETicketNum starts a ticket only when a next sibling exists and is not ErrText.
            // For example, the children ETicketNum, ErrText, ETicketNum, AirSegInfo give one
            // ticket, built from the third node. An ETicketNum that is the last child is skipped.
            if (nextNode != null)
            {
              empty = nextNode.LocalName.Equals("ErrText");
            }
            // incase this is ErrText, move on to next item
            if (innerNode.LocalName.Equals("ETicketNum") && !empty)
            {
              // One XmlTicket is built for each accepted ETicketNum, with its own segment,
              // baggage, fee and payment lists.
              XmlNodeList xmlTicketInfo = innerNode.ChildNodes;
              TktCount++;
              XmlTicket xmlTicket = new XmlTicket();
              List<AirSegInfo> xmlAirSegInfoList = new List<AirSegInfo>();
              List<XmlBaggageDetail> xmlBaggageDetailsList = new List<XmlBaggageDetail>();
              List<OBFees> xmlOBFeesList = new List<OBFees>();
              List<OtherFOP> xmlOtherFOPList = new List<OtherFOP>();
              ETicketNum xmlETicketNum = new ETicketNum();
              xmlTicket.PassengerNumber = passengerNumber;
              // Child values are copied by element name. Unknown names are ignored, and a repeated
              // name keeps its last value.
              for (int ticketInfoIndex = 0; ticketInfoIndex < xmlTicketInfo.Count; ticketInfoIndex++)
              {
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("Name"))
                {
                  xmlETicketNum.Name = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("FirstStockCtrl"))
                {
                  xmlETicketNum.FirstStockCtrl = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("LastStockCtrl"))
                {
                  xmlETicketNum.LastStockCtrl = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("AirV"))
                {
                  xmlETicketNum.AirV = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("FirstTkNum"))
                {
                  xmlETicketNum.FirstTkNum = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("LastTkNum"))
                {
                  xmlETicketNum.LastTkNum = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("ItinInvNum"))
                {
                  xmlETicketNum.ItinInvNum = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("Currency"))
                {
                  xmlETicketNum.Currency = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("Fare"))
                {
                  xmlETicketNum.Fare = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("TkType"))
                {
                  xmlETicketNum.TkType = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("Dt"))
                {
                  xmlETicketNum.Dt = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("Tm"))
                {
                  xmlETicketNum.Tm = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("VndIssueDt"))
                {
                  xmlETicketNum.VndIssueDt = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                if (xmlTicketInfo[ticketInfoIndex].LocalName.Equals("CurHistoryInd"))
                {
                  xmlETicketNum.CurHistoryInd = xmlTicketInfo[ticketInfoIndex].InnerText;
                }
                // This is assigned inside the loop, so an ETicketNum with no children leaves the
                // ticket's ETicketNum unset.
                xmlTicket.ETicketNum = xmlETicketNum;
              }
              // Moves the outer index to the first node after the ETicketNum. The inner loop below
              // reads the ticket's details from there but does not move flightsIndex any further.
              flightsIndex = flightsIndex + 1;
              iterateIndex = validTicketInfoChildNodes.Count;
              // iterateIndex is the child count, so the inner scan runs to the end of the list
              // unless a later ETicketNum stops it.
              for (int flightIndex = flightsIndex; flightIndex < iterateIndex; flightIndex++)
              {
                innerNode = validTicketInfoChildNodes[flightIndex];
                // The node before the current one, or node 0 at index 0, used below to tell
                // whether a BaggDispInfo starts a run.
                XmlNode tempNode = flightIndex == 0 ? validTicketInfoChildNodes[0] : validTicketInfoChildNodes[flightIndex - 1];
                // nextNode is still the sibling after this ticket's own ETicketNum, which already
                // passed the not-ErrText test, so this stops at the next ETicketNum in the list.
                if (innerNode.LocalName.Equals("ETicketNum") && !nextNode.LocalName.Equals("ErrText"))
                {
                  break;
                }
                else
                {
                  // Node names not handled below, such as ErrText, are passed over.
                  if (innerNode.LocalName.Equals("AssocPsgrs"))
                  {
                    // Only the children of the first grandchild are read, so one Psgr is kept per
                    // ticket, and a later AssocPsgrs node replaces it.
                    XmlNodeList xmlAssocPsgrs = innerNode.FirstChild.FirstChild.ChildNodes;
                    Psgr psgr = new Psgr();
                    PsgrAry psgrAry = new PsgrAry { Psgr = psgr };
                    AssocPsgrs xmlAssocPsgrs1 = new AssocPsgrs { PsgrAry = psgrAry };
                    for (int assocPsgrsIndex = 0; assocPsgrsIndex < xmlAssocPsgrs.Count; assocPsgrsIndex++)
                    {
                      if (xmlAssocPsgrs[assocPsgrsIndex].LocalName.Equals("AbsNameNum"))
                      {
                        psgr.AbsNameNum = xmlAssocPsgrs[assocPsgrsIndex].InnerText;
                      }
                      if (xmlAssocPsgrs[assocPsgrsIndex].LocalName.Equals("LNameNum"))
                      {
                        psgr.LNameNum = xmlAssocPsgrs[assocPsgrsIndex].InnerText;
                      }
                      if (xmlAssocPsgrs[assocPsgrsIndex].LocalName.Equals("PsgrNum"))
                      {
                        psgr.PsgrNum = xmlAssocPsgrs[assocPsgrsIndex].InnerText;
                      }
                    }
                    xmlTicket.AssocPsgrs = xmlAssocPsgrs1;
                  }
                  else if (innerNode.LocalName.Equals("AirSegInfo"))
                  {
                    XmlNodeList xmlAirSegInfo = innerNode.ChildNodes;
                    AirSegInfo xmlAirSegInfoItem = new AirSegInfo();
                    for (int airSegInfoIndex = 0; airSegInfoIndex < xmlAirSegInfo.Count; airSegInfoIndex++)
                    {
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("AirV"))
                      {
                        xmlAirSegInfoItem.AirV = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("AllowCnt"))
                      {
                        xmlAirSegInfoItem.AllowCnt = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("AllowInd"))
                      {
                        xmlAirSegInfoItem.AllowInd = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("BIC"))
                      {
                        xmlAirSegInfoItem.BIC = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("CouponNum"))
                      {
                        xmlAirSegInfoItem.CouponNum = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("CouponStatus"))
                      {
                        xmlAirSegInfoItem.CouponStatus = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("Crncy"))
                      {
                        xmlAirSegInfoItem.Crncy = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("Dt"))
                      {
                        xmlAirSegInfoItem.Dt = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("EndAirp"))
                      {
                        xmlAirSegInfoItem.EndAirp = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("Fare"))
                      {
                        xmlAirSegInfoItem.Fare = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("FIC"))
                      {
                        xmlAirSegInfoItem.FIC = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("FltNum"))
                      {
                        xmlAirSegInfoItem.FltNum = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("NotValidAfterDt"))
                      {
                        xmlAirSegInfoItem.NotValidAfterDt = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("NotValidBeforeDt"))
                      {
                        xmlAirSegInfoItem.NotValidBeforeDt = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("StartAirp"))
                      {
                        xmlAirSegInfoItem.StartAirp = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("StartTm"))
                      {
                        xmlAirSegInfoItem.StartTm = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                      if (xmlAirSegInfo[airSegInfoIndex].LocalName.Equals("Status"))
                      {
                        xmlAirSegInfoItem.Status = xmlAirSegInfo[airSegInfoIndex].InnerText;
                      }
                    }
                    // Each AirSegInfo node adds one item, in document order.
                    xmlAirSegInfoList.Add(xmlAirSegInfoItem);
                  }
                  else if (innerNode.LocalName.Equals("FareConstruction"))
                  {
                    StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                    XmlSerializer xmlTicketInfoDisplay = new XmlSerializer(typeof(FareConstruction), new XmlRootAttribute("FareConstruction"));
                    FareConstruction fareConstruction = (FareConstruction)xmlTicketInfoDisplay.Deserialize(stringReader);
                    // FareConstruction, GenQuoteDetails and EndorsementBox hold one value each, so
                    // a second node of the same name replaces the first.
                    xmlTicket.FareConstruction = fareConstruction;
                  }
                  else if (innerNode.LocalName.Equals("GenQuoteDetails"))
                  {
                    StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                    XmlSerializer xmlTicketInfoDisplay = new XmlSerializer(typeof(GenQuoteDetails), new XmlRootAttribute("GenQuoteDetails"));
                    GenQuoteDetails genQuoteDetails = (GenQuoteDetails)xmlTicketInfoDisplay.Deserialize(stringReader);
                    xmlTicket.GenQuoteDetails = genQuoteDetails;
                  }
                  else if (innerNode.LocalName.Equals("BaggDispInfo"))
                  {
                    // Only the first BaggDispInfo of a run starts collecting. The whole run is
                    // read below, and the loop then skips past it.
                    if (!tempNode.LocalName.Equals("BaggDispInfo"))
                    {
                      int bagIndex = flightIndex;
                      // Each BaggDispInfo collects the BaggDispFQandFQBB nodes that directly
                      // follow it, until the next BaggDispInfo or another element. For example,
                      // Info, FQ, FQ, Info, FQ gives two details with two entries and one entry.
                      // Past the last child the node is null, which ends the run.
                      while (innerNode != null && (innerNode.LocalName.Equals("BaggDispInfo") || innerNode.LocalName.Equals("BaggDispFQandFQBB")))
                      {
                        if (innerNode.LocalName.Equals("BaggDispInfo"))
                        {
                          XmlBaggageDetail xmlBaggageDetails = new XmlBaggageDetail();
                          //To Serialize BaggDispInfo as XMLBaggageDetail
                          StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                          XmlSerializer xmlBaggageDetails1 = new XmlSerializer(typeof(BaggDispInfo), new XmlRootAttribute("BaggDispInfo"));
                          BaggDispInfo baggDispInfo = (BaggDispInfo)xmlBaggageDetails1.Deserialize(stringReader);
                          xmlBaggageDetails.BaggDispInfo = baggDispInfo;
                          //To Serialize BaggDispFQandFQBB as XMLBaggageDetail
                          List<BaggDispFQandFQBB> baggDispFQandFQBBs = new List<BaggDispFQandFQBB>();
                          // Moves to the node after the BaggDispInfo. Within this run bagIndex
                          // keeps pointing at innerNode, so after the run it is the index of the
                          // first node outside it.
                          bagIndex = bagIndex + 1;
                          innerNode = validTicketInfoChildNodes[bagIndex];
                          while (innerNode != null && innerNode.LocalName.Equals("BaggDispFQandFQBB"))
                          {
                            StringReader stringReader1 = new StringReader(innerNode.OuterXml.ToString());
                            XmlSerializer xmlTicketInfoDisplay1 = new XmlSerializer(typeof(BaggDispFQandFQBB), new XmlRootAttribute("BaggDispFQandFQBB"));
                            BaggDispFQandFQBB genQuoteDetails = (BaggDispFQandFQBB)xmlTicketInfoDisplay1.Deserialize(stringReader1);
                            baggDispFQandFQBBs.Add(genQuoteDetails);
                            bagIndex = bagIndex + 1;
                            innerNode = validTicketInfoChildNodes[bagIndex];
                          }
                          xmlBaggageDetails.BaggDispFQandFQBB = baggDispFQandFQBBs;
                          xmlBaggageDetailsList.Add(xmlBaggageDetails);
                        }
                      }
                      // Set one below the first node after the run, so the for loop's increment
                      // lands on that node. For example, Info at 5, FQ at 6 and 7, Info at 8, FQ
                      // at 9 and AirSegInfo at 10 end with bagIndex 10. flightIndex becomes 9, and
                      // the next pass reads node 10.
                      flightIndex = bagIndex - 1;
                      xmlTicket.XmlBaggageDetails = xmlBaggageDetailsList;
                    }
                  }
                  else if (innerNode.LocalName.Equals("EndorsementBox"))
                  {
                    //To Serialize EndorsementBox
                    StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                    XmlSerializer xmlEndorsementBox = new XmlSerializer(typeof(EndorsementBox), new XmlRootAttribute("EndorsementBox"));
                    EndorsementBox endorsementBox = (EndorsementBox)xmlEndorsementBox.Deserialize(stringReader);
                    xmlTicket.EndorsementBox = endorsementBox;
                  }
                  else if (innerNode.LocalName.Equals("OtherFOP"))
                  {
                    StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                    XmlSerializer xmlTicketInfoDisplay = new XmlSerializer(typeof(OtherFOP), new XmlRootAttribute("OtherFOP"));
                    OtherFOP otherFOP = (OtherFOP)xmlTicketInfoDisplay.Deserialize(stringReader);
                    xmlOtherFOPList.Add(otherFOP);
                    // OtherFOP and OBFees collect every node into lists that the ticket
                    // references, so the property is reassigned each time to the same growing
                    // list.
                    xmlTicket.OtherFOP = xmlOtherFOPList;
                  }
                  else if (innerNode.LocalName.Equals("OBFees"))
                  {
                    StringReader stringReader = new StringReader(innerNode.OuterXml.ToString());
                    XmlSerializer xmlTicketInfoDisplay = new XmlSerializer(typeof(OBFees), new XmlRootAttribute("OBFees"));
                    OBFees xmlOBFees = (OBFees)xmlTicketInfoDisplay.Deserialize(stringReader);
                    xmlOBFeesList.Add(xmlOBFees);
                    xmlTicket.OBFees = xmlOBFeesList;
                  }
                }
              }
              // A ticket counts as used unless at least one segment has coupon status OPEN, ARPT,
              // CKIN, IREG or FLWN, and a ticket with no AirSegInfo stays used. For example, one
              // OPEN segment among any others gives false.
              xmlTicket.UsedTicket = true;
              if (xmlAirSegInfoList.Any())
              {
                if (xmlAirSegInfoList.Where(os => os.CouponStatus == "OPEN" || os.CouponStatus == "ARPT" || os.CouponStatus == "CKIN" || os.CouponStatus == "IREG" || os.CouponStatus == "FLWN").ToList().Any())
                {
                  xmlTicket.UsedTicket = false;
                }
              }
              xmlTicket.AirSegInfo = xmlAirSegInfoList;
              xmlTicketsList.Add(xmlTicket);
            }
          }
        }
      }
      // Tickets and the PNR are attached even when empty. The same object is also kept in the
      // XmlTicketInfoDisplay property until the next call replaces it.
      xmlValidTicketInfo.XmlTickets = xmlTicketsList;
      xmlValidTicketInfo.PNRBFRetrieve = pnrBFRetrieve;
      this.XmlTicketInfoDisplay.XmlValidTicketInfo = xmlValidTicketInfo;
      this.XmlTicketInfoDisplay.XmlValidTicketInfo.PassengerNumber = passengerNumber;
      return this.XmlTicketInfoDisplay;
    }

    public List<XmlTicketInfoDisplay> GetXmlTicketInfoDisplayList(List<int> passengerNumbers)
    {
      // Replaced on each call. Each number triggers a full request and parse in list order, and
      // XmlTicketInfoDisplay ends up holding the last number's result.
      xmlTicketInfoDisplayList = new List<XmlTicketInfoDisplay>();
      foreach (var number in passengerNumbers)
      {
        XmlTicketInfoDisplay xmlTicketInfoDisplay = new XmlTicketInfoDisplay();
        xmlTicketInfoDisplay = GetXmlTicketInfoDisplay(number);
        // Add to list
        xmlTicketInfoDisplayList.Add(xmlTicketInfoDisplay);
      }
      return xmlTicketInfoDisplayList;
    }
  }
}
