/*
 * Serializable browser choices numbered 0 to 4; an unset value is InternetExplorer, not Default.
 */
using System;

namespace ValvoTec.Model.Guardian.Response
{
    [Serializable]
    public enum BrowserType
    {
        InternetExplorer,
        MozillaFirefox,
        GoogleChrome,
        MicrosoftEdge,
        Default
    }
}
