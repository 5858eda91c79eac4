/*
 * Has no combined value; HUMAN is 1 and VEHICLE is 2, with 0 unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_SMART_MOTION_TYPE
    {
        EM_SMART_MOTION_UNKNOWN = 0,
        EM_SMART_MOTION_HUMAN   = 1,
        EM_SMART_MOTION_VEHICLE = 2,
    }
}
