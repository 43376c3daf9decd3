using Newtonsoft.Json;

namespace Zenvovex.Models
{
    /// <summary>
    /// Commands which are transferred between Web application and Agent desktop.
    /// </summary>
    public class WebAppData
    {
        /// <summary>
        /// Last message text shown via ShowMessagebox.
        /// </summary>
        public string WebCommand { get; set; }
        public void SendCommand(string command)
        {
            // Processes pending UI events before sending, so the terminal is not driven while
            // earlier UI work is queued.
            Travelport.Smartpoint.Helpers.Core.CoreHelper.Instance.DoEvents();
            if (!string.IsNullOrEmpty(command))
            {
                Common.Helper.SendTerminalCommand(command, true);
            }
        }
        /// <summary>
        /// Empty or null input still shows a box, with an empty message.
        /// </summary>
        public void ShowMessagebox(string command)
        {
            if (!string.IsNullOrEmpty(command))
            {
                this.WebCommand = command;
            }
            else
            {
                this.WebCommand = string.Empty;
            }
            Common.Helper.ShowMessageBox(this.WebCommand);
        }
    }

    // Placeholder for data that was sent to you
    public class Message
    {
        [JsonProperty("data")]
        public object Data { get; set; }
    }
}
