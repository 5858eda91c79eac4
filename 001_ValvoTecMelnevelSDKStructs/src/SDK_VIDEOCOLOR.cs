/*
 * Holds a time section, a color parameter block and an int, in that order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOCOLOR
{
	public SDK_TIMESECTION tsTimeSection;

	public SDK_VIDEOCOLOR_PARAM dstColor;

	public int iEnable;
}
