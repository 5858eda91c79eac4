/*
 * One member, FISHEYE_SETPARAM, implicitly zero and therefore also the default.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum FISHEYE_OPERATETYPE
    {
        FISHEYE_SETPARAM,
    }
}
