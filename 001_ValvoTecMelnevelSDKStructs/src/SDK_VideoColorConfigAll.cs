/*
 * Holds exactly 64 inline SDK_CONFIG_VIDEOCOLOR records, marshaled as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VideoColorConfigAll
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public SDK_CONFIG_VIDEOCOLOR[] vVideoColorAll;
}
