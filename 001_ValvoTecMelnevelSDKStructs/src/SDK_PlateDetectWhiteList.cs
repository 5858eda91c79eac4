/*
 * A count followed by a 65536-character ANSI buffer, 65540 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PlateDetectWhiteList
	{
		public int iAddrCount;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 65536)]
		public char[] vWhiteListAddr;
	}
}
