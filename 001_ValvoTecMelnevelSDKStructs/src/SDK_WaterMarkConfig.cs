/*
 * Holds a four-byte bool followed by two inline char buffers of 8 and 16 ANSI bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_WaterMarkConfig
{
	public bool bEnable;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public char[] sKey;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public char[] sUserData;
}
