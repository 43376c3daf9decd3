/*
 * Code-behind for a toolbar button view whose content is declared in XAML.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Travelport.MvvmHelper;

namespace Zenvovex.Views
{
    /// <summary>
    /// Interaction logic for ZenvovexToolBarButton.xaml
    /// </summary>
    public partial class ZenvovexToolBarButton
    {
        public ZenvovexToolBarButton()
        {
            // Builds the XAML-declared elements; named children are unavailable until this runs.
            InitializeComponent();
        }
    }
}
