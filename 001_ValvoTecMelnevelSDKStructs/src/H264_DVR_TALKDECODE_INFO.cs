/*
 * Audio settings: a coding type, nAudioBit and dwSampleRate, followed by 64 reserved chars
 * marshaled inline.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_TALKDECODE_INFO
    {
        public TALK_CODING_TYPE encodeType;
        public int nAudioBit;
        public uint dwSampleRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] reserved;
    }
}
