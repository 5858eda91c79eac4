/*
 * Holds a bool and an int, then three 64-char buffers and a 24-char one around an int Port. Each
 * char marshals as one ANSI byte and the bool as four bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_XMHeartbeatConfig
{
	public bool bEnable;

	public int iInterval;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] ServerName;

	public int Port;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] UserName;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public char[] Password;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
	public char[] resume;
}
