/*
 * Status record with 32- and 16-character text buffers, then a connection status code and a report
 * time, 56 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetinfoNetTransComm
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] LastReportTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public char[] KeyPadNu;

		public int ConnStatus;

		public int ReportTime;
	}
}
