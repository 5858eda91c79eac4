/*
 * Upgrade settings that use one-byte ANSI char flags. cEnable plus the 63-character address take
 * 64 bytes, so serverPort starts at offset 64. Four flags precede IgnoreCurTime, and the last flag
 * with rev fills 4 bytes, 80 bytes in total.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OnlineUpgradeCfg
	{
		public char cEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 63)]
		public char[] pServerAddr;

		public int serverPort;

		public char cAutoCheck;

		public char cAutoUpgradeImp;

		public char cIgnoreAllVersion;

		public char cIgnoreCurVersion;

		public uint IgnoreCurTime;

		public char cJustImpVersion;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public char[] rev;
	}
}
