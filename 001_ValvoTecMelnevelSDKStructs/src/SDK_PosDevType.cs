/*
 * Two device types, 0 and 1, followed by SDK_POS_NR as 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PosDevType
	{
		SDK_POS_TYPE_MANY_LINES,
		SDK_POS_TYPE_ONE_LINE,
		SDK_POS_NR
	}
}
