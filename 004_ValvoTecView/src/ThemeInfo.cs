using System.Windows;

// The default styles of the assembly's own controls (TimePicker) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
