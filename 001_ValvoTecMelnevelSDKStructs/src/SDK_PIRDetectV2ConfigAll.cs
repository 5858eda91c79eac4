/*
 * Fixed array of 64 SDK_PIRDetectV2Config entries laid out inline.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PIRDetectV2ConfigAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PIRDetectV2Config[] vPIRDetectAll;
	}
}
