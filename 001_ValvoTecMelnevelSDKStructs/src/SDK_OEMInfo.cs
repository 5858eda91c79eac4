/*
 * Identity record: an integer id, then three 128-character ANSI buffers, 388 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OEMInfo
	{
		public int nOEMID;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] sCompanyName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] sTel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] sAddr;
	}
}
