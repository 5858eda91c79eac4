/*
 * Holds three inline SDK_VIDEOCOLOR_PARAM_EX blocks followed by four int fields, so marshaling
 * copies exactly three array entries.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOCOLOR_PARAM_CUSTOM
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
	public SDK_VIDEOCOLOR_PARAM_EX[] VideoColor;

	public int Saturation;

	public int Gain;

	public int Acutance;

	public int AeWight;
}
