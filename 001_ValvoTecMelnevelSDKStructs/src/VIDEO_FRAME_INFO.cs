/*
 * Lays out a native frame record that mixes nint pointers with ulong, uint and int fields. Field
 * order and alignment set its size, and the nint fields make that size differ between 32-bit and
 * 64-bit processes.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct VIDEO_FRAME_INFO
{
    public nint pHeader;

    public nint pContent;

    public ulong nLength;

    public ulong nFrameLength;

    public uint nType;

    public uint nSubType;

    public uint nEncodeType;

    public ulong nYear;

    public ulong nMonth;

    public ulong nDay;

    public ulong nHour;

    public ulong nMinute;

    public ulong nSecond;

    public ulong nTimeStamp;

    public uint nFrameRate;

    public int nWidth;

    public int nHeight;

    public ulong nRequence;

    public uint nChannels;

    public uint nBitsPerSample;

    public uint nSamplesPerSecond;

    public ulong nParam1;

    public ulong nParam2;
}
