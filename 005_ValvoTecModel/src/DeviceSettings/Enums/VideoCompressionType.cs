/*
 * Video codecs with implicit values in declaration order, MPEG4 0 to SVAC 12, so reordering the
 * members changes their numbers.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum VideoCompressionType
    {
        MPEG4,
        MS_MPEG4,
        MPEG2,
        MPEG1,
        H_263,
        MJPG,
        FCC_MPEG4,
        H_264,
        H_264B,
        H_264E,
        H264_HC,
        H_265,
        SVAC
    }
}
