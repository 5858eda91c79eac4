// Stands in for the Xceed WPF toolkit's WatermarkTextBox: the client uses it as a plain TextBox.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
    }
}
