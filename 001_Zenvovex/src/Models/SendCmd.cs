/*
 * Sends a terminal command through the current Smartpoint connection and wraps the lines it
 * returns with a success flag.
 */
using System.Collections.ObjectModel;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.TravelData.Factory;

namespace Zenvovex.Models
{
    public class SendCmd
    {
        #region Receive data from WebApp and Send again

        /// <summary>
        /// The Galileo factory is taken from the current terminal control's connection first, using
        /// an as cast. A null or empty command is not sent and gives IsSuccess false with no data;
        /// any other command gives IsSuccess true with whatever lines SendTerminalCommand returned.
        /// </summary>
        public CmdResponse SendCmdRequest(string command)
        {
            GalileoDesktopFactory comFactorty = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoDesktopFactory;
            if (!string.IsNullOrEmpty(command))
            {
                ReadOnlyCollection<string> response = comFactorty.SendTerminalCommand(command);
                return new CmdResponse { IsSuccess = true, CmdResponseData = response };
            }
            return new CmdResponse { IsSuccess = false };
        }
        #endregion
    }

    public class CmdResponse
    {
        public bool IsSuccess { get; set; }
        public ReadOnlyCollection<string> CmdResponseData { get; set; }
    }
}
