/*
 * Holds two 100-char buffers, a 64-bit ID and a 32-char buffer, because a C# long always marshals
 * as eight bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_Xpms_Search_AlarmPic_Req
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
	public char[] Uuid;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
	public char[] authCode;

	public long ID;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] Res;
}
