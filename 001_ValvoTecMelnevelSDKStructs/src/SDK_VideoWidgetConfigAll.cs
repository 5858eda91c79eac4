/*
 * Holds exactly 64 inline SDK_CONFIG_VIDEOWIDGET records, marshaled as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VideoWidgetConfigAll
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public SDK_CONFIG_VIDEOWIDGET[] vVideoWidegetConfigAll;
}
