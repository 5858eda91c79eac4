/*
 * Holds two ints and then a 24-char buffer, matching SDK_WirelessStatusInfo field for field.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_WifiStatusInfo
{
	public int connectStatus;

	public int strength;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
	public char[] rev;
}
