/*
 * V1_0 is 1 and V3_0 is 2, so values are ordinals, not version numbers.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_DETECT_VERSION_TYPE
    {
        EM_DETECT_VERSION_UNKNOW = 0,
        EM_DETECT_VERSION_V1_0 = 1,
        EM_DETECT_VERSION_V3_0 = 2,
    }
}
