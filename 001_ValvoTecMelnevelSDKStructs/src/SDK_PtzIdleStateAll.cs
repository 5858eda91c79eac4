/*
 * Sixty-four SDK_PtzIdleState entries inline, 1024 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzIdleStateAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PtzIdleState[] pPtzIdleStateAll;
	}
}
