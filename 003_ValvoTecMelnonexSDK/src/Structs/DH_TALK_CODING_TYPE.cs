/*
 * Audio coding formats for talk; DHDEV_TALKDECODE_INFO stores one in encodeType.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 语音编码格式
    /// </summary>
    public enum DH_TALK_CODING_TYPE
    {
        /// <summary>
        /// 默认格式
        /// </summary>
        DH_TALK_DEFAULT = 0,
        DH_TALK_PCM = 1,
        DH_TALK_G711a = 2,
        DH_TALK_AMR = 3,
        DH_TALK_G711u = 4,
        DH_TALK_G726 = 5,
        DH_TALK_G723_53 = 6,
        DH_TALK_G723_63 = 7,
        DH_TALK_AAC = 8,
        DH_TALK_OGG = 9,
        DH_TALK_G729 = 10,
        DH_TALK_MPEG2 = 11,
        DH_TALK_MPEG2_Layer2 = 12,
        DH_TALK_G722_1 = 13,
        /// <summary>
        /// Numbering skips 14 to 20, so a native value in that gap casts to an unnamed member and
        /// ToString returns just the number.
        /// </summary>
        DH_TALK_ADPCM = 21,
        DH_TALK_MP3 = 22,
    }
}
