/*
 * Fixed array of 64 SDK_PIRConfig entries laid out inline.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PIRConfigAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PIRConfig[] vPIRAll;
	}
}
