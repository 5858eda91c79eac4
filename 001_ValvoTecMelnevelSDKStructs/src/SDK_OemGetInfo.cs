/*
 * Reports a connection count, a disk count, eight inline SDK_HardDiskInfo entries and two
 * 64-character text buffers. All eight slots exist natively regardless of iDisk.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OemGetInfo
	{
		public int iConnectNum;

		public int iDisk;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public SDK_HardDiskInfo[] cHardDisk;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] cRecordState;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] cVersion;
	}
}
