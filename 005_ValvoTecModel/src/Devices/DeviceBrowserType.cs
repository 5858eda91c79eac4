/*
 * Browser choices with implicit values; Default is last (4), not 0.
 */
namespace ValvoTec.Model.Devices
{
    public enum DeviceBrowserType
    {
        InternetExplorer,
        MozillaFirefox,
        GoogleChrome,
        MicrosoftEdge,
        Default
    }
}
