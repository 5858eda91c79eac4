/*
 * Describes one listed wireless network: a 36-character SSID, nRSSI and channel ints, and three
 * 32-character text fields. It is the element type of the 32-slot array in SDK_NetWifiDeviceAll.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetWifiDevice
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
		public char[] sSSID;

		public int nRSSI;

		public int nChannel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sNetType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sEncrypType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sAuth;
	}
}
