/*
 * Holds an enable flag, a 64-character server name, a port, a 128-character box id and a
 * 24-character trailing buffer, in native sequential order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PMSConfig
	{
		public bool Enable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] servname;

		public int port;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] boxid;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
		public char[] resume;
	}
}
