/*
 * Caller protocol codes; only cellular (0) is defined, which is also the default.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_CALLER_PROTOCOL_TYPE
    {
        EM_CALLER_PROTOCOL_CELLULAR = 0,//< 蜂窝
    }
}
