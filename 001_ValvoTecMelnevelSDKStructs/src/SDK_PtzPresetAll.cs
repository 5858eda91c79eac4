/*
 * Sixty-four SDK_PtzPreset entries inline, 65536 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzPresetAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PtzPreset[] nPresetAll;
	}
}
