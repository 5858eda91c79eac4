/*
 * Holds three int fields followed by an embedded SDK_URP_LINE_S, in declared order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_URP_TRIPWIRE_S
{
	public int iValid;

	public int iIsDoubleDirection;

	public int iForbiddenDirection;

	public SDK_URP_LINE_S stLine;
}
