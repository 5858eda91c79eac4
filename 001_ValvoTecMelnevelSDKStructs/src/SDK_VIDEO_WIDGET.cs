/*
 * Holds two uint fields, an sdkRect and two bools, with each bool marshaled as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEO_WIDGET
{
	public uint rgbaFrontground;

	public uint rgbaBackground;

	public sdkRect rcRelativePos;

	public bool bPreviewBlend;

	public bool bEncodeBlend;
}
