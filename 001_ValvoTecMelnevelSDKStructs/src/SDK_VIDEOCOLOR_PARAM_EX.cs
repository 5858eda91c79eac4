/*
 * Holds twelve consecutive int fields, so the struct marshals as 48 bytes, and the last field is
 * named reserved.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOCOLOR_PARAM_EX
{
	public int BrightnessRef;

	public int ContrastRef;

	public int ContrastThRef;

	public int ContrastSlopeRef;

	public int DarkBlfRef;

	public int DarkNfRef;

	public int DarkEcPthRef;

	public int DarkEcMthRef;

	public int DarkDcRef;

	public int CbGain;

	public int CrGain;

	public int reserved;
}
