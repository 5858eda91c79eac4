/*
 * Lays out a mixed native record: a four-byte bool, two CONFIG_IPAddress values, and three 64-char
 * buffers that each marshal as 64 ANSI bytes, ending with an int port.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VPNConfig
{
	public bool Enable;

	public CONFIG_IPAddress ServiceIp;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] UserName;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] Password;

	public CONFIG_IPAddress addr;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] ServerName;

	public int port;
}
