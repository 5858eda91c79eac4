/*
 * Holds four ints in left, top, right, bottom order, marshaled as sixteen bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct sdkRect
{
	public int left;

	public int top;

	public int right;

	public int bottom;
}
