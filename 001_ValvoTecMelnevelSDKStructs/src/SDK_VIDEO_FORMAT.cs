/*
 * Holds seven int fields, marshaled as a 28-byte block in declared order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEO_FORMAT
{
	public int iCompression;

	public int iResolution;

	public int iBitRateControl;

	public int iQuality;

	public int nFPS;

	public int nBitRate;

	public int iGOP;
}
