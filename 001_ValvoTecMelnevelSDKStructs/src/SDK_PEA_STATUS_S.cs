/*
 * Status record: one int, four reserved ints and one more int, 24 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PEA_STATUS_S
	{
		public int dwPerimeter;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public int[] iResv;

		public int avdStatue;
	}
}
