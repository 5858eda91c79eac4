/*
 * Turns a System.Drawing image into a WPF BitmapFrame for one-way binding by re-encoding it as PNG
 * in memory; any other value becomes null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ValvoTec.View.Cloud
{
    /// <summary>
    /// Shows the verification image the cloud draws (a System.Drawing image) in a WPF Image.
    /// </summary>
    public class CaptchaImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is System.Drawing.Image image))
                return null;
            var stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            // OnLoad decodes the whole stream when the frame is created, so the frame does not
            // need the stream afterwards.
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
