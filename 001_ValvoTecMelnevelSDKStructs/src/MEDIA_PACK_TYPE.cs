/*
 * Uses the same numbers as MEDIA_DATA_TYPE without the STD_ prefix, so a cast between the two
 * keeps each member's counterpart.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum MEDIA_PACK_TYPE
    {
        FILE_HEAD = 0,
        VIDEO_I_FRAME = 1,
        VIDEO_B_FRAME = 2,
        VIDEO_P_FRAME = 3,
        VIDEO_BP_FRAME = 4,
        VIDEO_BBP_FRAME = 5,
        VIDEO_J_FRAME = 6,
        AUDIO_PACKET = 10,
    }
}
