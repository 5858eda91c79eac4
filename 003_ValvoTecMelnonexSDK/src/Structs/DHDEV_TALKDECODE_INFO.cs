/*
 * Describes one talk audio format: coding type, audio bit count, sample rate and packet period.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 语音对讲编码信息
    /// </summary>
    public struct DHDEV_TALKDECODE_INFO
    {
        /// <summary>
        /// /<语音对讲编码参数
        /// </summary>
        public DH_TALK_CODING_TYPE encodeType;
        public int nAudioBit;
        public uint dwSampleRate;
        /// <summary>
        /// 音频包周期(单位:毫秒)
        /// </summary>
        public int nPacketPeriod;
        /// <summary>
        /// DHDEV_TALKFORMAT_LIST holds 64 of these inline, so resizing this array shifts that whole
        /// layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public char[] reserved;
    }
}
