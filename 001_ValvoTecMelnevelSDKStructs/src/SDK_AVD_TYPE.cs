/*
 * Detection kinds 0 to 7, with AVD_TYPE_ALL at 8 equal to their count.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_AVD_TYPE
    {
        AVD_TYPE_BRIGHTABNML = 0,
        AVD_TYPE_CLARITY = 1,
        AVD_TYPE_NOISE = 2,
        AVD_TYPE_COLOR = 3,
        AVD_TYPE_FREEZE = 4,
        AVD_TYPE_CHANGE = 5,
        AVD_TYPE_INTERFERE = 6,
        AVD_TYPE_PTZLOSECTL = 7,
        AVD_TYPE_ALL = 8,
    }
}
