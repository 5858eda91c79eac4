/*
 * Holds two ints with height declared before width, and marshaling keeps that order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VGAresolution
{
	public int nHeight;

	public int nWidth;
}
