/*
 * Glasses kinds, with SUNGLASS at 1 and GLASS at 2; 0 is unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_GLASSES_TYPE
    {
        EM_GLASSES_UNKNOWN = 0,
        EM_GLASSES_SUNGLASS = 1,
        EM_GLASSES_GLASS = 2,
    }
}
