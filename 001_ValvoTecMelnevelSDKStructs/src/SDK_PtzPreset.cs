/*
 * Fixed array of 256 preset id ints, 1024 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzPreset
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public int[] nPresetId;
	}
}
