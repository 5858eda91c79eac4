/*
 * Holds two ints, then 32 inline bools and 32 inline SDK_CAPTURE_HVRCAPV2 records, and each bool
 * marshals as four bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VideoChannelManage
{
	public int nHVRCap;

	public int curMode;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public bool[] bhide;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public SDK_CAPTURE_HVRCAPV2[] HVRCap;
}
