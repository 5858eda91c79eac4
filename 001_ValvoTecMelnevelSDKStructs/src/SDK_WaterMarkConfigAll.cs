/*
 * Holds exactly 64 inline SDK_WaterMarkConfig records, marshaled as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_WaterMarkConfigAll
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public SDK_WaterMarkConfig[] vWaterMarkConfigAll;
}
