using System.Globalization;
using System.IO;
using System.Windows;
using ValvoTec.Core.Utils;
using WPFLocalizeExtension.Providers;

namespace ValvoTec.View.Localization
{
    /// <summary>
    /// Reads the views' texts from the CSV files beside the program (Localization/Texts.&lt;culture&gt;.csv,
    /// "key;value" lines), through FileUtils.
    /// </summary>
    public class CSVLocalizationProvider : ILocalizationProvider
    {
        /// <summary>
        /// The default language of LocalizationUtils, read when the asked culture has no text for a key.
        /// </summary>
        private static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("pt-BR");

        /// <summary>
        /// The files' path and name before the culture, relative to the program's folder.
        /// </summary>
        public string FileName { get; set; } = Path.Combine("Localization", "Texts");

        /// <summary>
        /// The text of key in culture (the current UI culture when null), else in the default language, else null.
        /// </summary>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            return FileUtils.GetLocalizedObjectFromLocalizationFile(key, FileName, false, culture ?? CultureInfo.CurrentUICulture)
                ?? FileUtils.GetLocalizedObjectFromLocalizationFile(key, FileName, false, DefaultCulture);
        }
    }
}
