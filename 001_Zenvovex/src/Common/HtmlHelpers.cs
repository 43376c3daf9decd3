using System.Data.SqlServerCe;
using System.Windows.Controls;
using Travelport.Smartpoint.Helpers.Core;
using Travelport.Smartpoint.Helpers.UI;

namespace Zenvovex.Common
{
  class HtmlHelpers
  {
    /// <summary>
    /// Sends text output to terminal screen
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="addSOM"></param>
    public static void SendTerminalOutput(string msg, bool addSOM = true)
    {
      UIHelper.Instance.AddMessageInTerminal(msg, UIHelper.Instance.CurrentTEControl, addSOM);
    }
    /// <summary>
    /// Sends command via terminal screen
    /// </summary>
    public static void SendTerminalCommand(string command, bool showInTE = true)
    {
      // The command goes to the host through the current terminal. showInTE is passed through
      // unchanged.
      CoreHelper.Instance.SendHostCommand(command, UIHelper.Instance.CurrentTEControl, showInTE);
    }

    public static void ShowPopup(string msg, int seconds = 10)
    {
      UIHelper.Instance.ShowPopup(msg, seconds);
    }

    public static void ShowMessageBox(string msg)
    {
      UIHelper.Instance.ShowMessageBox(msg);
    }
  }
}
