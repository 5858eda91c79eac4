/*
 * Push data kinds: plate is 0 and face is 1.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PushData_IA_Type
	{
		SDK_PUSHDATA_IA_PLATE,
		SDK_PUSHDATA_IA_FACE
	}
}
