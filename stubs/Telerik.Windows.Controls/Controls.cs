// Stand-in for the Telerik UI for WPF control library (Telerik.Windows.Controls): a plain stand-in
// with the controls the 4.01 screens use, mapped to Telerik's XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadButton : System.Windows.Controls.Button
    {
    }
}
