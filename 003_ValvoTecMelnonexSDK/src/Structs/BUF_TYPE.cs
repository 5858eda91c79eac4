/*
 * Numbered from 1, so default(BUF_TYPE), which is 0, names no member.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum BUF_TYPE
    {
        BUF_VIDEO_SRC = 1,
        BUF_AUDIO_SRC = 2,
        BUF_VIDEO_RENDER = 3,
        BUF_AUDIO_RENDER = 4
    }
}
