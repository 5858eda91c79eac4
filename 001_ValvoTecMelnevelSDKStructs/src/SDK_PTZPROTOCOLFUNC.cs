/*
 * A count followed by a single 3200-character buffer; nProNum does not resize the buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PTZPROTOCOLFUNC
	{
		public int nProNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3200)]
		public char[] vPTZProtocol;
	}
}
