/*
 * Carries an enable flag, serial and server type codes, a 64-character server address buffer, a
 * port and a report time, in native sequential order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetTransCommData
	{
		public bool bEnable;

		public int SerialType;

		public int ServerType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] ServerAddr;

		public int ServerPort;

		public int ReportTime;
	}
}
