using System;
using System.Globalization;
using System.Windows.Data;
using ValvoTec.View.Localization;

namespace ValvoTec.View
{
    /// <summary>
    /// Turns a text key into its text from the localization CSV files named by FileName; a value that is no key
    /// (a channel's name) is shown as it is.
    /// </summary>
    public class LocalizationToValue : IValueConverter
    {
        private readonly CSVLocalizationProvider _provider = new CSVLocalizationProvider();

        public string FileName
        {
            get => _provider.FileName;
            set => _provider.FileName = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An enum value (a cell's status, a live event type) is looked up by its name.
            string key = value is Enum ? value.ToString() : value as string;
            if (string.IsNullOrEmpty(key))
            {
                return value;
            }
            return _provider.GetLocalizedObject(key, null, culture) ?? key;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
