// Stands in for WPFLocalizeExtension's LocalizeDictionary and ILocalizationProvider: an inherited attached
// property that hands the provider set on a view to the elements below it.
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Providers;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Engine")]
[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Providers")]

namespace WPFLocalizeExtension.Providers
{
    public interface ILocalizationProvider
    {
        /// <summary>
        /// The text of key in culture, or null when the provider has none.
        /// </summary>
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);
    }
}

namespace WPFLocalizeExtension.Engine
{
    public static class LocalizeDictionary
    {
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.RegisterAttached(
            "Provider", typeof(ILocalizationProvider), typeof(LocalizeDictionary),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static ILocalizationProvider GetProvider(DependencyObject obj)
        {
            return (ILocalizationProvider)obj.GetValue(ProviderProperty);
        }

        public static void SetProvider(DependencyObject obj, ILocalizationProvider value)
        {
            obj.SetValue(ProviderProperty, value);
        }
    }
}
