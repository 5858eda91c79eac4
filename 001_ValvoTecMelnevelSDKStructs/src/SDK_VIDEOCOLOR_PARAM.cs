/*
 * Holds seven consecutive int fields, marshaled as a 28-byte block in declared order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOCOLOR_PARAM
{
	public int nBrightness;

	public int nContrast;

	public int nSaturation;

	public int nHue;

	public int mGain;

	public int mWhitebalance;

	public int nAcutance;
}
