/*
 * An enum whose only member, SCERR_NoError, has the default value 0.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum SCHANDLE
    {
        SCERR_NoError,
    }
}
