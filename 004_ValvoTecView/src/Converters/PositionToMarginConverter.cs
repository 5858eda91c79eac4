using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValvoTec.View
{
    /// <summary>
    /// Places an icon on a map by its margin: the values are its X and Y on the map image (MapDisplayView moves a
    /// dragged icon by the same margin).
    /// </summary>
    public class PositionToMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length == 2 && values[0] is double x && values[1] is double y ? new Thickness(x, y, 0, 0) : new Thickness();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
