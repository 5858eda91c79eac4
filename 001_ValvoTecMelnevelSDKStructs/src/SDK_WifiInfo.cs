/*
 * Holds two 32-char inline buffers, each marshaled as 32 ANSI bytes, followed by one int.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_WifiInfo
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] ssid;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] wifiVersion;

	public int advance;
}
