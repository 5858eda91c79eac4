/*
 * A struct with no fields; it carries no data and occupies one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct CFG_PSTN_ALARM_SERVER
    {
    }
}
