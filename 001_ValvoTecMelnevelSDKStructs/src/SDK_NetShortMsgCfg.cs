/*
 * Holds an enable flag, marshaled as a 4-byte BOOL, then a 48-byte ANSI phone-number buffer and an
 * int send count.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetShortMsgCfg
	{
		public bool bEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
		public char[] pDesPhoneNum;

		public int sendTimes;
	}
}
