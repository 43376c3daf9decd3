/*
 * Backs a toolbar button that sends its command parameter to the terminal as text.
 * Convert.ToString turns a null parameter into an empty string rather than failing.
 */
using System;
using System.Windows.Input;
using Zenvovex.Common;
using Travelport.MvvmHelper;
using Zenvovex.Command;
using Travelport.MvvmHelper.ViewModels;
using Travelport.Smartpoint.Helpers.UI;

namespace Zenvovex.ViewModels
{
    class ZenvovexToolbarButtonVM : ViewModelBase
    {
        RelayCommand openCommand;

        public ICommand OpenCommand
        {
            get
            {
                return openCommand ?? (openCommand = new RelayCommand(a =>
                {
                    Open(a);
                }));
            }
        }
        private void Open(object param)
        {
            Helper.SendTerminalCommand(Convert.ToString(param), true);
        }
    }
}
