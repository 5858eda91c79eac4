/*
 * Two modes: BITRATE_CBR is 0 and BITRATE_VBR is implicitly 1.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CFG_BITRATE_CONTROL
    {
        BITRATE_CBR = 0,
        BITRATE_VBR
    }
}
