/*
 * Holds an int, a 64-char buffer, another int, and then 16-char and 32-char buffers. Each char
 * marshals as one ANSI byte by default.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SearchMode
{
	public int nType;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] szSerIP;

	public int nSerPort;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public char[] szSerialInfo;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] szPassWord;
}
