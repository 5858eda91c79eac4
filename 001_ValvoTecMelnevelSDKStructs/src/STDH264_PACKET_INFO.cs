/*
 * Lays out a fixed native record in which pPacketBuffer is an nint, so the struct's size differs
 * between 32-bit and 64-bit processes. Reserved marshals as six inline uints.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct STDH264_PACKET_INFO
{
	public int nPacketType;

	public nint pPacketBuffer;

	public uint dwPacketSize;

	public int nYear;

	public int nMonth;

	public int nDay;

	public int nHour;

	public int nMinute;

	public int nSecond;

	public uint dwTimeStamp;

	public uint dwFrameNum;

	public uint dwFrameRate;

	public ushort uWidth;

	public ushort uHeight;

	public uint nAudioEncodeType;

	public uint nBitsPerSample;

	public uint nSamplesPerSecond;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
	public uint[] Reserved;
}
