/*
 * H.264 profiles numbered 1 to 4, with NONE as 0.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum H264ProfileRank
    {
        NONE = 0,
        PROFILE_BASELINE = 1,
        PROFILE_MAIN = 2,
        PROFILE_EXTENDED = 3,
        PROFILE_HIGH = 4
    }
}
