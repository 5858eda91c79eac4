/*
 * Frame kinds: 0 for unknown and 1 for motion, both set explicitly.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_FRAME_TYPE
    {
        EM_FRAME_UNKOWN = 0,
        EM_FRAME_TYPE_MOTION = 1,
    }
}
