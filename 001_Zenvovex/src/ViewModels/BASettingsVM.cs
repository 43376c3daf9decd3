/*
 * Exposes one shared BASettingsVM, created once when the class is first used and returned by
 * Instance; the public constructor still allows separate instances.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Travelport.MvvmHelper.ViewModels;

namespace Zenvovex.ViewModels
{
    public class BASettingsVM : ViewModelBase
    {
        private static BASettingsVM _instance = new BASettingsVM();
        #region CTOR
        public BASettingsVM()
        {

        }
        #endregion

        #region props



        #endregion

        #region methods
        public static BASettingsVM Instance
        {
            get => _instance;
        }

        #endregion
    }
}
