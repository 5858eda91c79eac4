/*
 * Three int settings followed by 16 reserved chars, 28 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PresetPointTrack
	{
		public int iWatchPoint;

		public int iTrackTimeoutTime;

		public int iAllowedInterruptEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public char[] resv;
	}
}
