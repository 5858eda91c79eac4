/*
 * Two explicitly valued frame-count constants, 50 and 6.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum BUF_FRAME_NUM
    {
        MAX_DIS_FRAMES = 50,
        MIN_DIS_FRAMES = 6
    }
}
