/*
 * Font codes for overlay text; the values jump from 3 to 101, so they are not contiguous.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum DEFAULT_OSD_TXT_FONT
    {
        OSD_TXT_FONT_ARIAL = 1,
        OSD_TXT_FONT_SERIF = 2,
        OSD_TXT_FONT_SANS = 3,
        OSD_TXT_FONT_SIMSUN = 101,
        OSD_TXT_FONT_SIMHEI = 102,
    }
}
