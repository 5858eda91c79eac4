/*
 * Names cloud upgrade check states 0 to 4; UNKNOWN is 0, so an unset field of this type reads as
 * unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_CLOUD_UPGRADER_CHECK_STATE
    {
        EM_CLOUD_UPGRADER_CHECK_STATE_UNKNOWN = 0,
        EM_CLOUD_UPGRADER_CHECK_STATE_NONE = 1,
        EM_CLOUD_UPGRADER_CHECK_STATE_REGULAR = 2,
        EM_CLOUD_UPGRADER_CHECK_STATE_EMERGENCY = 3,
        EM_CLOUD_UPGRADER_CHECK_STATE_AUTOMATIC = 4,
    }
}
