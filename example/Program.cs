// The host's part, and no more: loads the plug-in, calls Execute, raises ready, opens a booking file
// read from a JSON file into the host stand-in, then types each line of standard input as a
// terminal entry. Terminal output and messages are printed by the host stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Travelport.Smartpoint.Common;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData;

namespace ZenvovexHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ZenvovexHost <booking.json>  (terminal entries on standard input)");
                return 2;
            }

            var booking = JObject.Parse(File.ReadAllText(args[0]));
            var control = UIHelper.Instance.CurrentTEControl;
            using (var reader = booking["sign_on"].CreateReader())
            {
                JsonSerializer.CreateDefault().Populate(reader, control.Connection.HostUserSettings);
            }
            control.Connection.CommunicationFactory.CurrentBookingFile = ReadBookingFile((JObject)booking["booking_file"]);

            try
            {
                var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zenvovex.dll"));
                var plugin = (HostPlugin)Activator.CreateInstance(assembly.GetType("Zenvovex.Plugin"));
                plugin.Execute();
                GiveTerminalWindowItsStyles(control);
                CoreHelper.Instance.RaiseSmartpointReady();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The plug-in stopped at its start: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }

            Console.WriteLine("Tools menu: " + string.Join(", ", UIHelper.Instance.ToolsMenu.SelectMany(m => m.Items).Select(i => i.Header)));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                CoreHelper.Instance.SendHostCommand(line, control, true);
            }

            return 0;
        }

        // The host's terminal window holds the style of the Tools menu's top items. Kept out of Main
        // because a method that names a WPF type fails as a whole where WPF is missing.
        static void GiveTerminalWindowItsStyles(TEControl control)
        {
            control.SmartTerminalWindow.Resources["TopItemSecundaryPopup"] = new System.Windows.Style();
        }

        static BookingFile ReadBookingFile(JObject json)
        {
            var segments = (JArray)json["Segments"];
            json.Remove("Segments");
            var bookingFile = json.ToObject<BookingFile>();
            foreach (JObject segment in segments)
            {
                switch ((string)segment["Type"])
                {
                    case "air": bookingFile.Segments.Add(segment.ToObject<AirSegment>()); break;
                    case "hotel": bookingFile.Segments.Add(segment.ToObject<HotelSegment>()); break;
                    case "car": bookingFile.Segments.Add(segment.ToObject<CarRentalSegment>()); break;
                    default: bookingFile.Segments.Add(segment.ToObject<OtherSegment>()); break;
                }
            }
            return bookingFile;
        }
    }
}
