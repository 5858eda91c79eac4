/*
 * Media packet kinds numbered 0 to 6, plus 10 for audio; MEDIA_PACK_TYPE uses the same numbers
 * member for member.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum MEDIA_DATA_TYPE
    {
        STD_FILE_HEAD = 0,
        STD_VIDEO_I_FRAME = 1,
        STD_VIDEO_B_FRAME = 2,
        STD_VIDEO_P_FRAME = 3,
        STD_VIDEO_BP_FRAME = 4,
        STD_VIDEO_BBP_FRAME = 5,
        STD_VIDEO_J_FRAME = 6,
        STD_AUDIO_PACKET = 10,
    }
}
