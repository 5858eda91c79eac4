/*
 * HUMAN_AND_VEHICLE is 3, equal to HUMAN (1) combined bitwise with VEHICLE (2).
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_MOTION_DETECT_TYPE
    {
        EM_MOTION_DETECT_UNKNOWN = 0,
        EM_MOTION_DETECT_HUMAN = 1,
        EM_MOTION_DETECT_VEHICLE = 2,
        EM_MOTION_DETECT_HUMAN_AND_VEHICLE = 3,
    }
}
