/*
 * Zero is UNKNOWN, so an unset field of this type reads as unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_SEX_TYPE
    {
        EM_SEX_TYPE_UNKNOWN = 0,
        EM_SEX_TYPE_MALE = 1,      // 男
        EM_SEX_TYPE_FEMALE = 2,    // 女
    }
}
