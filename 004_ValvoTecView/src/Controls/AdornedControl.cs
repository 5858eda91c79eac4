using System.Windows.Controls;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// Holds the content of a view that is shown while it loads (its LoadingAdorner); the views use it as a plain
    /// content control.
    /// </summary>
    public class AdornedControl : ContentControl
    {
    }
}
