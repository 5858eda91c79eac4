/*
 * Has the same layout as SDK_WifiStatusInfo: two ints and a 24-byte char buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_WirelessStatusInfo
{
	public int connectStatus;

	public int strength;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
	public char[] rev;
}
