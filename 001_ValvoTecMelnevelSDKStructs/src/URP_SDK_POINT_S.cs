/*
 * Holds two 16-bit fields, X then Y, so each point marshals as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct URP_SDK_POINT_S
{
	public short X;

	public short Y;
}
