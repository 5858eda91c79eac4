/*
 * Video encoding types with explicit values 0 to 12; 5 has no member, so casting 5 to this type
 * yields an unnamed value.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum ENCODE_VIDEO_TYPE
    {
        ENCODE_VIDEO_UNKNOWN = 0,
        ENCODE_VIDEO_MPEG4 = 1,
        ENCODE_VIDEO_HI_H264 = 2,
        ENCODE_VIDEO_JPEG = 3,
        ENCODE_VIDEO_DH_H264 = 4,
        ENCODE_VIDEO_JPEG2000 = 6,
        ENCODE_VIDEO_AVS = 7,
        ENCODE_VIDEO_STD_H264 = 8,
        ENCODE_VIDEO_MPEG2 = 9,
        ENCODE_VIDEO_VNC = 10,
        ENCODE_VIDEO_SVAC = 11,
        ENCODE_VIDEO_DH_H265 = 12,
    }
}
