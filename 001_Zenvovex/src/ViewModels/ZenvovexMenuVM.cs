/*
 * Backs a menu entry whose command parameter picks the action. #TD opens the document-maker
 * window, #TDSETTINGS goes to the settings routine, and any other text is sent to the terminal as
 * a command. The window and its view sit in static fields, so only one exists across all instances
 * of this view model. Asking again while it is open brings it forward, and closing it clears both
 * fields and records the state in a process environment variable.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Zenvovex.Common;
using Zenvovex.Models;
using Zenvovex.Views;
using Travelport.MvvmHelper;
using Travelport.MvvmHelper.ViewModels;
using Travelport.Smartpoint.Common;
using Travelport.Smartpoint.Helpers.UI;
using Travelport.Smartpoint.MenuNodeModel;
using Travelport.Smartpoint.ModeModel.Models;
using Travelport.Smartpoint.TerminalModel.Models;

namespace Zenvovex.ViewModels
{
    class ZenvovexMenuVM : ViewModelBase
    {
        static ISmartDialogWindow spWindow;
        static ZenvovexView csWindow;
        RelayCommand openCommand;

        public ICommand OpenCommand
        {
            get
            {
                // Built on first read and then reused, so every binding to OpenCommand gets the
                // same command object.
                return openCommand ?? (openCommand = new RelayCommand(a =>
                {
                    Open(a);
                }));
            }
        }
        private void Open(object param)
        {
            // A null parameter does nothing, not even terminal output. Matching uses ToString, so
            // any object whose text equals a keyword takes that branch.
            if (param != null)
            {
                if (param.ToString() == "#TD")
                {
                    StartZenvovexWindow();
                    Helper.SendTerminalOutput(string.Empty, true);
                }
                else if (param.ToString() == "#TDSETTINGS")
                {
                    StartZenvovexSettings();
                    Helper.SendTerminalOutput(string.Empty, true);
                }
                else
                {
                    Helper.SendTerminalCommand(param.ToString(), true);
                }
                Helper.SendTerminalOutput(string.Empty, true);
            }
        }

        #region Privates

        private void StartZenvovexWindow()
        {
            if (spWindow == null)
            {
                spWindow = UIHelper.Instance.CreateNewSmartDialogWindow("Zenvovex Travel Documents Maker");
                
                csWindow = new ZenvovexView
                {
                    DataContext = new PnrdataVM()
                };

                spWindow.Content = csWindow;

                spWindow.Loaded += (sender, e) =>
                {
                    // Owner is set in Loaded rather than earlier, using whichever terminal window
                    // is current when the dialog loads.
                    spWindow.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
                };

                spWindow.FooterVisibility = Visibility.Visible;
                spWindow.SizeToContent = SizeToContent.WidthAndHeight;
                spWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                spWindow.Title = Properties.Resources.WINDOW_TITLE;
                spWindow.Closed += SpWindow_Closed;
                // A process-wide flag that outside code can read for the window state;
                // SpWindow_Closed sets it back to Closed.
                Environment.SetEnvironmentVariable("csWindow", "Open");
                spWindow.Show();
            }
            else
            {
                spWindow.Activate();
            }
        }

        private void StartZenvovexSettings()
        {
        }
        
        private void SpWindow_Closed(object sender, EventArgs e)
        {
            // Unhooking and nulling both statics lets the next #TD build a fresh window and
            // PnrdataVM instead of calling Activate on a closed one.
            spWindow.Closed -= SpWindow_Closed;
            csWindow = null;
            spWindow = null;
            Environment.SetEnvironmentVariable("csWindow", "Closed");
        }
        #endregion
    }
}
