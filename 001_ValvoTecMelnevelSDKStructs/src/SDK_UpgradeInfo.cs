/*
 * Lays out a fixed-size native record. Under the default ANSI char set, each char array marshals
 * as 64 single bytes, and uiLogoArea marshals as two inline 32-bit values.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_UpgradeInfo
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] szSerial;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] szHardware;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] szVendor;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
	public uint[] uiLogoArea;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] szLogoPartType;
}
