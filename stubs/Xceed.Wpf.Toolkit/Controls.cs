// Stand-in for the Xceed Extended WPF Toolkit (Xceed.Wpf.Toolkit): a plain stand-in with the controls
// the 4.01 screens use, mapped to the toolkit's XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Shows its content; while IsBusy the content is disabled.</summary>
    public class BusyIndicator : System.Windows.Controls.ContentControl
    {
        public bool IsBusy
        {
            get { return !IsEnabled; }
            set { IsEnabled = !value; }
        }
    }
}
