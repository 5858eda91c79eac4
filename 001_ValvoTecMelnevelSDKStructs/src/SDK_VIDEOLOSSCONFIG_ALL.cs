/*
 * Wraps exactly 64 inline SDK_VIDEOLOSSCONFIG entries, marshaled as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOLOSSCONFIG_ALL
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public SDK_VIDEOLOSSCONFIG[] vGenericEventConfig;
}
