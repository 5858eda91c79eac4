/*
 * Holds 64 SDK_OSDInfoConfig entries inline, followed by the strEnc integer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OSDInfoConfigAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_OSDInfoConfig[] vOSDInfoAll;

		public int strEnc;
	}
}
