/*
 * Pairs an SDK_VIDEO_WIDGET with a fixed 768-character ANSI text buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OSDInfoConfig
	{
		public SDK_VIDEO_WIDGET OSDInfoWidget;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 768)]
		public char[] ppInfo;
	}
}
