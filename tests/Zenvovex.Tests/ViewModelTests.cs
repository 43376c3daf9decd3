/*
 * Runs three view models and the mailer with no windows open, in the shared "host" collection.
 */
using System;
using System.IO;
using System.Linq;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;
using Xunit;
using Zenvovex.Common;
using Zenvovex.Models;
using Zenvovex.ViewModels;

namespace Zenvovex.Tests
{
    /// <summary>The 4.01 screens' view models and mailer, which run without their windows.</summary>
    [Collection("host")]
    public class ViewModelTests
    {
        [Fact]
        public void PnrdataVM_FillTicketInfo_LeavesOutUsedTickets()
        {
            // The booking is opened before PnrdataVM is built, and FillPassengers runs before
            // FillTicketInfo.
            Host.InstallDfl();
            var booking = Host.Open(Host.SampleBooking());
            // A ticket for passenger 2 whose only coupon is USED; the expected result holds only
            // 1251234567890, airline code and number joined, so 1251234567891 must be left out.
            booking.Tickets.Add(new TicketRecord
            {
                PassengerNumber = 2, AirlineCode = "125", TicketNumber = "1234567891",
                TicketSegments = { new TicketSegment { CarrierCode = "BA", FlightNumber = 117, OriginAirport = "LHR", DestinationAirport = "JFK", DepartureTime = "08:30", CouponStatus = "USED" } }
            });
            var model = new PnrdataVM();
            model.FillPassengers();

            Assert.Equal(new[] { "1251234567890" }, model.FillTicketInfo().Select(t => t.DgridTicketNumber));
        }

        [Fact]
        public void ZenvovexSettingsVM_ReadsBothSavedFilesAtFirstUse()
        {
            // Both files must exist before the first read of ZenvovexSettingsVM.Instance in the
            // process, since the test expects them read at first use.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvovex");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "emailsettings.json"), "{ \"TemplatePath\": \"templates\" }");
            File.WriteAllText(Path.Combine(folder, "zenvovexsettings.json"), "{ \"ItineraryOptions\": {}, \"EticketOptions\": {} }");

            Assert.Equal("templates", ZenvovexSettingsVM.Instance.SavedEmailSettings.TemplatePath);
            Assert.NotNull(ZenvovexSettingsVM.SavedItineraryOptions);
        }

        [Fact]
        public void Mailer_Send_SaysWhyNothingWasSent()
        {
            // Cleared so that Single() and index 1 refer only to messages this test causes.
            UIHelper.Instance.Messages.Clear();
            var settings = new EmailSettings();

            // A new EmailSettings has no MailBox, so Send reports the missing settings.
            new Mailer(settings).Send(new MimeKit.MimeMessage());
            Assert.Equal("Mailbox settings are not configured.", UIHelper.Instance.Messages.Single());

            // Nothing listens on port 1 here.
            settings.MailBox = new MailBoxProperties("Agent", "agent@example.com", "", "", "localhost", 993, "None", "", "", "localhost", 1, "None", false);
            new Mailer(settings).Send(new MimeKit.MimeMessage());
            // The connection error arrives later, so the test polls up to 100 times 50 ms, five
            // seconds, for a second message.
            for (int i = 0; i < 100 && UIHelper.Instance.Messages.Count < 2; i++)
                System.Threading.Thread.Sleep(50);
            Assert.StartsWith("Error trying to connect: ", UIHelper.Instance.Messages[1]);
        }
    }
}
