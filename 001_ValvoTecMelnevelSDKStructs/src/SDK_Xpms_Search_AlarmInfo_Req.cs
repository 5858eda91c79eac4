/*
 * Holds two 100-char inline buffers, two SDK_SYSTEM_TIME values, four ints and a 32-char tail
 * buffer, marshaled in that order with one byte per char.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_Xpms_Search_AlarmInfo_Req
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
	public char[] Uuid;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
	public char[] authCode;

	public SDK_SYSTEM_TIME StarTime;

	public SDK_SYSTEM_TIME EndTime;

	public int Channel;

	public int AlarmType;

	public int Number;

	public int Index;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] Res;
}
