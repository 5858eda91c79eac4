/*
 * A hide flag, four inline SDK_PwdPresetQsPair entries of 260 bytes each, a 64-character mail
 * buffer and 20 reserved chars, 1128 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PasswordSafety
	{
		public bool bTipPageHide;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public SDK_PwdPresetQsPair[] PwdResetQs;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] resetMailAddr;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public char[] resv;
	}
}
