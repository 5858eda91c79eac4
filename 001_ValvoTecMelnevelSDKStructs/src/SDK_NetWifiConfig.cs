/*
 * Holds an enable flag, a 36-character SSID, a channel, three 32-character type, encryption and
 * auth names, a key type and a 128-character key buffer, then three CONFIG_IPAddress values.
 * Sequential layout maps each field to its native offset in this order, so the field order must
 * not change.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetWifiConfig
	{
		public bool bEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
		public char[] sSSID;

		public int nChannel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sNetType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sEncrypType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] sAuth;

		public int nKeyType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] sKeys;

		public CONFIG_IPAddress HostIP;

		public CONFIG_IPAddress Submask;

		public CONFIG_IPAddress Gateway;
	}
}
